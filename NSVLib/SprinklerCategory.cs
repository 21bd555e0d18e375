using NSVLIBConstants.Enums;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace NSVLIBConstants
{
    /// <summary>The heads library categories as shown to the user, e.g. "Extended Coverage".</summary>
    public class SprinklerCategory
    {
        public List<string> Names { get; } = Enum.GetNames(typeof(SprinklerCategoryName)).Skip(1)
            .Select(n => Regex.Replace(n, "(?<=[a-z])(?=[A-Z])", " ")).ToList();
    }
}
