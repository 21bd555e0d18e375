using GardaVik.Properties;
using NSVLibUtils;
using ZalriRex;
using System.Collections.Generic;

#if !_ZWCAD
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
#else
using ZwSoft.ZwCAD.Geometry;
using ZwSoft.ZwCAD.ApplicationServices;
using ZwSoft.ZwCAD.DatabaseServices;
#endif


namespace GardaVik.Objects
{
    internal static class LocalUtils
    {
        public static Point3d FindReflectionOnPolyline(this Point3d pt, ZalriRex.Polyline pl, double MAXVALUE = 100000)
        {
            Point3d closestPoint = pt.Add(new Vector3d(MAXVALUE, MAXVALUE, MAXVALUE));
            int segmentCount = pl.Closed ? pl.NumberOfVertices : pl.NumberOfVertices - 1;
            for (int i = 0; i < segmentCount; i++)
            {
                Point3d point = pl.GetLineSegmentAt(i).GetClosestPointTo(pt).Point;
                if (point.DistanceTo(pt) < closestPoint.DistanceTo(pt))
                {
                    closestPoint = point;
                }
            }
            return closestPoint;
        }
        internal static ObjectId GetIntermediateBlock(string blkName)
        {
            string interMName = GetIntermediateName(blkName);
            if (!BlockDefs.TryGetBlock(interMName, out ObjectId id))
            {
                return ObjectId.Null;
            }
            return id;
        }
        internal static ObjectId GetIntermediateBlock(ObjectId blkRefID)
        {
            ObjectId result;
            using (Transaction transaction = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                result = LocalUtils.GetIntermediateBlock((transaction.GetObject(blkRefID, OpenMode.ForWrite) as BlockTableRecord).Name);
                transaction.Commit();
            }
            return result;
        }
        internal static string GetIntermediateName(string ordinaryName)
        {
            if (ordinaryName.Contains("high"))
            {
                ordinaryName = ordinaryName.Replace("high", "Intermediate");
            }
            else if (ordinaryName.Contains("ordinary"))
            {
                ordinaryName = ordinaryName.Replace("ordinary", "Intermediate");
            }
            else
            {
                return "";
            }
            return ordinaryName;
        }
        internal static void ToggleEntitiesVisibilityState(IEnumerable<Entity> entities, bool visible)
        {
            using (Transaction transaction = Application.DocumentManager.MdiActiveDocument.Database.TransactionManager.StartTransaction())
            {
                foreach (Entity entity in entities)
                {
                    if (entity.Database == null)
                    {
                        break;
                    }
                    (transaction.GetObject(entity.ObjectId, OpenMode.ForWrite) as Entity).Visible = visible;
                }
                transaction.Commit();
            }
        }
        internal static double GetDistanceToPl(Point3d vertex, ZalriRex.Polyline pl)
        {
            double distance = double.MaxValue;
            int segmentCount = pl.Closed ? pl.NumberOfVertices : pl.NumberOfVertices - 1;
            for (int i = 0; i < segmentCount; i++)
            {
                if (pl.GetSegmentType(i) != SegmentType.Line)
                {
                    throw new System.NotImplementedException("Not implemented for curved polylines yet");
                }
                LineSegment3d lineSegment3d = pl.GetLineSegmentAt(i);

                ZalriRex.Line l = new ZalriRex.Line(lineSegment3d.StartPoint, lineSegment3d.EndPoint);
                l.ColorIndex = 3;
                Point3d closestPoint = lineSegment3d.GetClosestPointTo(vertex).Point;
                double magnitude = closestPoint.DistanceTo(vertex);
                if (distance >= magnitude)
                {
                    distance = magnitude;
                }
            }
            return distance;
        }
    }
}
