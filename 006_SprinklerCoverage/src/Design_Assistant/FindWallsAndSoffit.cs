using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using NSVLibUtils;
using NSVLIBConstants.Enums;
using System;

namespace Design_Assistant
{
    public static class FindWallsAndSoffit
    {
        /// <summary>
        /// Returns a copy of the first wall polyline on the NSVWall layer whose region contains the
        /// picked point, usable after the transaction ends; throws when none is found or the layer
        /// holds no polylines.
        /// </summary>
        public static Polyline GetWallsAndSoffitbyClick(Point3d pickedPoint)
        {
            var doc = Application.DocumentManager.MdiActiveDocument;
            SelectionFilter selWallPlFilter = new SelectionFilter(new TypedValue[]
                                        {
                    new TypedValue((int) DxfCode.Start, "LWPOLYLINE")
                    , new TypedValue((int) DxfCode.LayerName, NSVLayers.NSVWall.ToString()),
                                        });

            PromptSelectionResult selWallPls = doc.Editor.SelectAll(selWallPlFilter);

            // SelectAll reports a non-OK status when nothing matches the filter, so an empty wall
            // layer fails here.
            if (selWallPls.Status != PromptStatus.OK) throw new ArgumentException("could not detect any NSVWall Polyline!");

            using (Transaction tr = doc.Database.TransactionManager.StartTransaction())
            {
                foreach (ObjectId id in selWallPls.Value.GetObjectIds())
                {
                    Polyline wall = tr.GetObject(id, OpenMode.ForRead) as Polyline;

                    if (Check.IsPointInside(NSVLibUtils.Welmebex.Utilities.ToRegion(wall), pickedPoint))
                        return wall.Clone() as Polyline;
                }
                tr.Commit();
            }
            throw new ArgumentException("could not detect any NSVWall Polyline!");
        }
    }
}
