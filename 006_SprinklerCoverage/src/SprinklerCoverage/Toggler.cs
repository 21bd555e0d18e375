using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Colors;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.Geometry;

using NSVLibUtils;

namespace SprinklerCoverage
{
    internal class Toggler
    {
        /// <summary>
        /// toggle the visibility of the chosen group of coverage objects
        /// </summary>
        /// <param name="result">the chosen group: Info, Sprinkler, Bounding or Covered</param>
        public static void Toggle(string result)
        {
            // Names are matched exactly and case-sensitively; any other name leaves toggler null.
            IToggle? toggler = null;
            if (result == "Info")
            {
                toggler = new ToggleInfo();
            }
            else if (result == "Sprinkler")
            {
                toggler = new ToggleSprinklerShare();
            }
            else if (result == "Bounding")
            {
                toggler = new ToggleBoundingBox();
            }
            else if (result == "Covered")
            {
                toggler = new ToggleCoveredHatch();
            }

            toggler.ToggleOnScreen();

        }


    }
}
