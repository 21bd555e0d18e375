using Autodesk.AutoCAD.DatabaseServices;

namespace GeneralEngineering
{
    /// <summary>The view helpers of the coverage part, under the name this part calls them.</summary>
    public class ScreenSize : SprinklerCoverage.Zoom { }
}
