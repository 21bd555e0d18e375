/*
 * Holds one Unit value that is shared program-wide through a static property.
 */
using NSVLIBConstants.Enums;

namespace GardaVik.Objects
{
    internal class InputData
    {
        /// <summary>
        /// Being static, every reader sees whichever value was set last.
        /// </summary>
        public static Unit Unit { get; set; }
    }
}
