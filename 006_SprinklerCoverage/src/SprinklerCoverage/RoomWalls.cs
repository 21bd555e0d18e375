/*
 * Holds a room's wall outline as a polyline, together with a region built from it, and lets the
 * user draw that outline interactively. The constructor converts the polyline into a region and
 * turns any failure into an exception with a fixed message. Create runs a closed-polyline jig in
 * the current unit, with its first point optionally pinned for a retry. It then draws the result
 * in the active database and returns a new polyline built from it.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices.Core;
using System;
using ZalriRex;
using NSVLibUtils;
using NSVJigPolyline;
using Autodesk.AutoCAD.EditorInput;

namespace SprinklerCoverage
{
    public class RoomWalls
    {
        public ZalriRex.Polyline WallPolyline { get; private set; }
        public ZalriRex.Region WallRegion { get; private set; }

        public RoomWalls(ZalriRex.Polyline wallPolyline)
        {
            WallPolyline = wallPolyline;
            try
            {
                WallRegion = new ZalriRex.Region(NSVLibUtils.Bahrani.Utilities.ToRegion(WallPolyline));
            }
            catch (Exception)
            {
                throw new Exception("could not create wall region from NSVWall polyline");
            }

        }



        public static ZalriRex.Polyline Create(Point3d? fixFirstPoint = null) //first point to fix when used to retry
        {
            Autodesk.AutoCAD.ApplicationServices.Document? currentDocument = Application.DocumentManager.MdiActiveDocument;
            Database db = currentDocument.Database;
            try
            {

                ZalriRex.Polyline wallPolyline;


                CreateUnAlignedWall jig = new CreateUnAlignedWall(unit: InputData.Unit, closed: true);
                if (fixFirstPoint.HasValue) jig.FixStartPoint(fixFirstPoint.Value); // for retries
                wallPolyline = new ZalriRex.Polyline(jig.Move());

                // A one-vertex result makes Create return null, and
                // SprinklerFactory.SelectOnScreen then returns null instead of a list.
                if (wallPolyline is null || wallPolyline.NumberOfVertices == 1)
                    return null;
                // The drawn polyline stays in the database so the user sees the outline, while the
                // caller receives a separate polyline object.
                ObjectsUtils.DrawObjects(db, wallPolyline); //update screen
                return new ZalriRex.Polyline(wallPolyline);

            }


            catch (Exception)
            {

                throw;
            }

        }
    }
}
