using Autodesk.AutoCAD.DatabaseServices;

namespace GeneralEngineering
{
    /// <summary>The view helpers of the coverage part, under the name this part calls them.</summary>
    public class ScreenSize : SprinklerCoverage.Zoom { }

    public static class BlockReferenceExtensions
    {
        /// <summary>The block's own name; for a dynamic block, the name of its dynamic definition.</summary>
        public static string TrueName(this BlockReference block) =>
            block.IsDynamicBlock ? ((BlockTableRecord)block.DynamicBlockTableRecord.GetObject(OpenMode.ForRead)).Name : block.Name;
    }
}
