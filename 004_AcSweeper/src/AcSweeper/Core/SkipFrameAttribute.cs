using System;
using System.Linq;

namespace AcSweeper.Core
{
    /// <summary>
    /// Marks the method to be ignored by system to retrieve creation call-site.<para/>
    /// Used in method calls from (.e.g) extension classes not included in this assembly,
    /// or in cases calling methods from constructor chains.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class SkipFrameAttribute : Attribute { }
}
