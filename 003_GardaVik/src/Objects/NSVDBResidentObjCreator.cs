/*
 * Turns a selected obstacle outline, either a four-vertex polyline or a circle, into a hidden mark
 * on the covered-area layer. The mark carries the object's type, ceiling distance and thickness as
 * XData. For CWDiff and CABox polylines, the outline is first snapped onto the wall or a soffit
 * and clipped to the wall region; every other type keeps the outline grown by 0.1 on each side.
 * Before each new mark is drawn, hidden marks on that layer centred inside the obstacle are
 * erased, so running again on the same obstacle replaces marks rather than stacking them. Wall and
 * soffits come from Structures, and the unit from InputData or the caller.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;

using Gile.AutoCAD.R20.Geometry;

using NSVLIBConstants.Enums;

using NSVLibUtils;
using NSVLibUtils.Welmebex;

using ZalriRex;

using PAcad = Autodesk.AutoCAD.ApplicationServices.Core.Application;
using Polyline = ZalriRex.Polyline;
using Region = ZalriRex.Region;

namespace GardaVik.Objects
{
    internal class NSVDBResidentObjCreator
    {
        /// <summary>
        /// Set once the "not on any wall or soffit" box has been shown, and nothing here clears it,
        /// so the box appears at most once while the class stays loaded.
        /// </summary>
        public static bool HasShownOnWallError { get; private set; }
        public static void CreatePolyline(Polyline obstaclePl, NSVObjects.ObjectType objectType, double thickness, double elevation, Unit _unit)
        {

            // Falls back to a region built with no arguments when no wall is defined, so the
            // clones below always have a source.
            Region? wallReg = new Region();
            if (Structures.Wall != null)
                wallReg = new Region(Structures.Wall.ToRegion());


            var db = PAcad.DocumentManager.MdiActiveDocument.Database;

            // Only four-vertex outlines are handled, because SortPl throws for any other count;
            // others are dropped here without a message.
            if (obstaclePl.NumberOfVertices != 4)
                return;

            // Default mark shape: the outline in corner order, grown outward by 0.1 at each
            // corner, so (0,0)-(10,10) becomes (-0.1,-0.1)-(10.1,10.1). Only CWDiff and CABox
            // replace it below.
            var ExtendedPl = ExtendPl(SortPl(obstaclePl), 0.1);
            var reg = ExtendedPl.ToRegion();
            if (objectType == NSVObjects.ObjectType.CWDiff || objectType == NSVObjects.ObjectType.CABox)
            {
                // A CABox is always snapped to the wall, even when none of its vertices is near
                // it. The result is clipped to the wall region, and a clone of wallReg is passed
                // so wallReg itself is never the operand.
                if (objectType == NSVObjects.ObjectType.CABox || IsDiffuserOnWall(obstaclePl))
                {
                    obstaclePl = StickToPl(obstaclePl, Structures.Wall);

                    obstaclePl = SortPl(obstaclePl);
                    reg = obstaclePl.ToRegion();
                    reg.BooleanOperation(BooleanOperationType.BoolIntersect, new Region(wallReg.Clone() as Autodesk.AutoCAD.DatabaseServices.Region));
                }
                // Tested after the wall snap, so it sees the moved outline. Snapping to the soffit
                // and then to the wall lets the outline settle against both.
                if (IsDiffuserOnSoffit(obstaclePl, out var soffitPl))
                {
                    obstaclePl = StickToPl(obstaclePl, soffitPl);
                    obstaclePl = StickToPl(obstaclePl, Structures.Wall);

                    obstaclePl = SortPl(obstaclePl);
                    reg = obstaclePl.ToRegion();
                    // The clip area is the wall region minus the soffit, so the mark keeps only
                    // the part of the outline that lies outside the soffit.
                    Region intersection = new(wallReg.Clone() as Autodesk.AutoCAD.DatabaseServices.Region);
                    intersection.BooleanOperation(BooleanOperationType.BoolSubtract, soffitPl.ToRegion());
                    reg.BooleanOperation(BooleanOperationType.BoolIntersect, new Region(intersection.Clone() as Autodesk.AutoCAD.DatabaseServices.Region));

                }


                // Warns when the final outline is near neither the wall nor any soffit; the mark
                // is still created from the current region.
                if (!IsDiffuserOnWall(obstaclePl) && !IsDiffuserOnSoffit(obstaclePl, out _) && !HasShownOnWallError)
                {
                    _ = MessageBox.Show($"selected {objectType} not located on any defined wall or soffit\n");
                    HasShownOnWallError = true;
                }
            }






            // An empty result, for example an outline lying wholly outside the wall, leaves
            // nothing to mark, and no old mark is removed.
            if (reg.Area == 0)
                return;
            // Only the first polyline made from the region is used.
            var newPl = reg.ToPolyline()[0];
            // Old marks are removed before the new one is drawn. The removal picks every hidden
            // mark centred in the outline, so it would otherwise erase the new mark as well.
            DeleteOldShit(new Polyline(obstaclePl.Clone() as Autodesk.AutoCAD.DatabaseServices.Polyline));



            // Drops the last vertex and relies on Closed instead. What remains must have exactly
            // four vertices, or SortPl below throws.
            newPl.RemoveVertexAt(newPl.NumberOfVertices - 1);
            newPl.Closed = true;

            newPl = SortPl(new Polyline(newPl));

            newPl.Layer = NSVLIBConstants.Enums.NSVLayers.NSVConstCoveredArea.ToString();
            newPl.LineWeight = LineWeight.LineWeight060;
            // Hidden marks are what the removal step and NSVObjectCollection pick up; both skip
            // visible entities on this layer.
            newPl.Visible = false;
            db.DrawObjects([newPl]);
            // Runs after DrawObjects because AddXData reopens the entity by its ObjectId, which
            // needs the entity to be in the database.
            AddXData(objectType, newPl, thickness, elevation, _unit);


        }
        /// <summary>
        /// Moves the outline towards plToStickTo. From each edge midpoint it finds the reflection
        /// on that polyline and groups the offsets by rounded direction, keeping the shortest per
        /// direction. It then adds up the offsets shorter than the tolerance. For example, an
        /// outline whose top edge is 10 below the wall, with all other offsets 50 or more, is
        /// shifted up by 10.
        /// </summary>
        private static Polyline StickToPl(Polyline obstaclePl, Polyline plToStickTo)
        {
            Dictionary<Vector2d, Vector2d> dic = new();

            // 50 in metric and 5 otherwise; offsets at or beyond this length are not applied.
            var tolerance = InputData.Unit == Unit.Metric ? 50 : 5;
            for (int i = 0; i < obstaclePl.NumberOfVertices; i++)
            {
                var midPoint = obstaclePl.GetLineSegment2dAt(i).MidPoint;
                var seg2d = midPoint.Convert3d().FindReflectionOnPolyline(plToStickTo, 100000).Convert2d();
                Vector2d vector = midPoint.GetVectorTo(seg2d);

                // Rounding to four decimals lets nearly parallel offsets share a key, so two edges
                // facing the same way move the outline only once.
                Vector2d vector2d = new(Math.Round(vector.GetNormal().X, 4), Math.Round(vector.GetNormal().Y, 4));
                // A near-zero direction means a midpoint already lies on the target, and the
                // outline is returned unmoved.
                if (Math.Abs(vector2d.X) < 0.01 && Math.Abs(vector2d.Y) < 0.01)
                    return obstaclePl;

                if (dic.ContainsKey(vector2d))
                {
                    if (dic[vector2d].Length > vector.Length)
                        dic[vector2d] = vector;
                }
                else
                {
                    dic.Add(vector2d, vector);
                }
            }

            Vector2d addedVector = new(0, 0);
            foreach (var vector in dic.Values)
            {
                if (vector.Length < tolerance)
                    addedVector = addedVector.Add(vector);
            }

            // Moves the passed polyline in place and returns that same object.
            obstaclePl.TransformBy(Matrix3d.Displacement(addedVector.Convert3d()));
            return obstaclePl;

        }
        /// <summary>
        /// Reports the first soffit that any vertex of the outline is within tolerance of; soffit
        /// is null when there is none.
        /// </summary>
        public static bool IsDiffuserOnSoffit(Polyline obstaclePl, out Polyline soffit)
        {
            var tolerance = InputData.Unit == Unit.Metric ? 50 : 2;

            for (int i = 0; i < obstaclePl.NumberOfVertices; i++)
            {
                Point3d midPoint = obstaclePl.GetPoint3dAt(i);

                // A null soffit list counts as empty and gives false.
                foreach (var plSoffit in Structures.SoffitStructures ?? [])
                {
                    if (midPoint.GetDistanceToPl(plSoffit) <= tolerance)
                    {
                        soffit = plSoffit;
                        return true;
                    }
                }
            }
            soffit = null;
            return false;
        }
        /// <summary>
        /// True when any vertex lies within 50 (metric) or 2 of the wall polyline; edge midpoints
        /// are not tested.
        /// </summary>
        public static bool IsDiffuserOnWall(Polyline obstaclePl)
        {
            var tolerance = InputData.Unit == Unit.Metric ? 50 : 2;
            for (int i = 0; i < obstaclePl.NumberOfVertices; i++)
            {
                Point3d midPoint = obstaclePl.GetPoint3dAt(i);
                if (midPoint.GetDistanceToPl(Structures.Wall) <= tolerance)
                    return true;
            }
            return false;
        }


        /// <summary>
        /// Replaces the hidden marks centred inside the circle with one hidden circle of the same
        /// centre and radius, then tags that circle with XData.
        /// </summary>
        public static void CreateCircle(Circle obstacleCircle, NSVObjects.ObjectType objType, double thickness, double elevation, Unit unit)
        {
            var db = PAcad.DocumentManager.MdiActiveDocument.Database;

            DeleteOldShit(obstacleCircle.Clone() as Circle);

            Circle circle = new();

            circle.Layer = NSVLIBConstants.Enums.NSVLayers.NSVConstCoveredArea.ToString();
            circle.Visible = false;
            circle.Center = obstacleCircle.Center;
            circle.Radius = obstacleCircle.Radius;
            circle.LineWeight = LineWeight.LineWeight060;
            db.DrawObjects([circle]);
            AddXData(objType, circle, thickness, elevation, unit);

        }
        /// <summary>
        /// Stores type, ToCeiling and Thickness as strings under the NSVXdata application name. In
        /// metric both numbers are multiplied by 25.4, so an elevation of 10 is stored as "254";
        /// otherwise they are stored unchanged.
        /// </summary>
        private static void AddXData(NSVObjects.ObjectType objType, Entity entity, double thickness, double elevation, Unit unit)
        {
            var db = PAcad.DocumentManager.MdiActiveDocument.Database;
            double convertionFactor = 1;
            if (unit == Unit.Metric)
            {
                convertionFactor = 25.4;
            }

            using Transaction tr = db.TransactionManager.StartTransaction();
            Entity? e = tr.GetObject(entity.ObjectId, OpenMode.ForWrite) as Entity;
            Dictionary<string, string> data = new()
            {
                { "type", objType.ToString() },
                { "ToCeiling", (elevation * convertionFactor).ToString() },
                { "Thickness", (thickness * convertionFactor).ToString() }
            };

            XDataUtil.SetXdata(tr, e!, NSVLIBConstants.Enums.NSVRegAppNames.NSVXdata.ToString(), data);
            tr.Commit();
        }
        /// <summary>
        /// Reorders a four-vertex outline as bottom-left, bottom-right, top-right, top-left, which
        /// is the order ExtendPl depends on.
        /// </summary>
        private static Polyline SortPl(Polyline sourcePl)
        {
            if (sourcePl == null)
                throw new ArgumentNullException(nameof(sourcePl));

            if (sourcePl.NumberOfVertices != 4)
                throw new ArgumentException("Polyline must have exactly 4 vertices.", nameof(sourcePl));



            // Extract points from the polyline
            var points = new List<Point2d>();
            for (int i = 0; i < sourcePl.NumberOfVertices; i++)
            {
                points.Add(sourcePl.GetPoint2dAt(i));
            }

            // Find the bounding box corners
            var minX = points.Min(p => p.X);
            var maxX = points.Max(p => p.X);
            var minY = points.Min(p => p.Y);
            var maxY = points.Max(p => p.Y);

            // Each corner must match a bounding-box corner within 0.001, so the outline must be an
            // axis-aligned rectangle. In a rotated one, no point has both the minimum X and the
            // minimum Y, and First throws.
            var bottomLeft = points.First(p => Math.Abs(p.X - minX) < 0.001 && Math.Abs(p.Y - minY) < 0.001);
            var bottomRight = points.First(p => Math.Abs(p.X - maxX) < 0.001 && Math.Abs(p.Y - minY) < 0.001);
            var topRight = points.First(p => Math.Abs(p.X - maxX) < 0.001 && Math.Abs(p.Y - maxY) < 0.001);
            var topLeft = points.First(p => Math.Abs(p.X - minX) < 0.001 && Math.Abs(p.Y - maxY) < 0.001);

            // Create a new polyline with sorted points
            var sortedPl = new Polyline();
            sortedPl.AddVertexAt(0, bottomLeft, 0, 0, 0);
            sortedPl.AddVertexAt(1, bottomRight, 0, 0, 0);
            sortedPl.AddVertexAt(2, topRight, 0, 0, 0);
            sortedPl.AddVertexAt(3, topLeft, 0, 0, 0);

            sortedPl.Closed = true;
            return sortedPl;
        }
        /// <summary>
        /// Expects SortPl's corner order and moves each corner outward diagonally by extensionValue
        /// in both X and Y, so each side grows by twice that value.
        /// </summary>
        private static Polyline ExtendPl(Polyline sourcePl, double extensionValue)
        {
            PAcad.DocumentManager.MdiActiveDocument.Database.Pdmode = 34;
            Polyline extendedPl = new();

            Autodesk.AutoCAD.Geometry.Vector2d vector = new(extensionValue, extensionValue);
            Autodesk.AutoCAD.Geometry.Vector2d vector2 = new(-extensionValue, extensionValue);


            // With the square (0,0)-(10,10) and 0.1, bottom-right becomes (10.1,-0.1) and top-left
            // becomes (-0.1,10.1).
            var bottomLeft = sourcePl.GetPoint2dAt(0) + vector.Negate();
            var bottomRight = sourcePl.GetPoint2dAt(1) + vector2.Negate();
            var topRight = sourcePl.GetPoint2dAt(2) + vector;
            var topLeft = sourcePl.GetPoint2dAt(3) + vector2;


            extendedPl.AddVertexAt(0, bottomLeft, 0, 0, 0);
            extendedPl.AddVertexAt(1, bottomRight, 0, 0, 0);
            extendedPl.AddVertexAt(2, topRight, 0, 0, 0);
            extendedPl.AddVertexAt(3, topLeft, 0, 0, 0);

            extendedPl.Closed = true;
            return extendedPl;
        }


        /// <summary>
        /// Erases hidden circle and lightweight polyline marks on the covered-area layer whose
        /// centre lies inside sourceObj. Any other entity type returns without erasing anything.
        /// </summary>
        private static void DeleteOldShit(Entity sourceObj)
        {
            var ed = PAcad.DocumentManager.MdiActiveDocument.Editor;
            var db = PAcad.DocumentManager.MdiActiveDocument.Database;
            db.Pdmode = 34;

            Region reg;

            // A polyline is matched with a margin of 3 around its sorted outline, so it must be an
            // axis-aligned four-vertex rectangle; a circle is matched by its own area.
            if (sourceObj is Polyline polyline)
                reg = new Region(ExtendPl(SortPl(new Polyline(polyline)), 3).ToRegion());
            else if (sourceObj is Circle circle)
                reg = new Region(circle.ToRegion());
            else return;

            SelectionFilter filter = new(
            [
                new TypedValue((int)DxfCode.Start, "CIRCLE,LWPOLYLINE"),
                new TypedValue((int)DxfCode.LayerName, NSVLIBConstants.Enums.NSVLayers.NSVConstCoveredArea.ToString())
            ]);
            // When the selection finds nothing or fails, nothing is erased.
            var res = ed.SelectAll(filter);
            if (res.Status != PromptStatus.OK) return;



            using Transaction tr = db.TransactionManager.StartTransaction();
            foreach (ObjectId item in res.Value.GetObjectIds())
            {
                if (tr.GetObject(item, OpenMode.ForWrite) is not Entity entToBeDeleted)
                    continue;
                if (entToBeDeleted.Visible) continue;
                Point3d center;
                if (entToBeDeleted is Autodesk.AutoCAD.DatabaseServices.Polyline markPolyline)
                    center = markPolyline.Centroid();
                else if (entToBeDeleted is Circle markCircle)
                    center = markCircle.Center;
                else continue;

                // Only the mark's centre is tested, so a mark that overlaps the outline but is
                // centred outside it stays.
                if (reg.IsPointInside(center))
                {
                    // Marks whose type XData is missing or is not a known ObjectType are kept.
                    if (Enum.TryParse(XDataUtil.ReadXData(tr, entToBeDeleted.ObjectId, NSVLIBConstants.Enums.NSVRegAppNames.NSVXdata.ToString(), "type"), out NSVObjects.ObjectType objType))
                    {
                        entToBeDeleted.Erase();
                    }
                }



            }

            tr.Commit();
        }
    }
}
