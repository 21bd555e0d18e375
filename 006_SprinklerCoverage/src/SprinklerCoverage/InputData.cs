/*
 * Holds the user's chosen settings as shared static properties with no validation, readable
 * anywhere once set; EntityAppender.Append reads MergeHatches to decide whether coverage hatches
 * inside one wall are fused.
 */
using Autodesk.AutoCAD.DatabaseServices;
using NSVLIBConstants.Enums;

namespace SprinklerCoverage
{
    public static class InputData
    {
        public static Unit Unit { get; set; }
        public static SprinklerType SprinklerType { get; set; }
        public static string PendentCoverage { get; set; }
        public static string PendentSpacing { get; set; }
        public static LineWeight LineWeight { get; set; }
        public static bool UseLineWeight { get; set; }
        public static bool ShowActualSprinklerShare { get; set; }
        public static bool ShowBoundingBox { get; set; }
        public static bool ShowSxL { get; set; }
        public static bool MergeHatches { get; set; }
    }
}
