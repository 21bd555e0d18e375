/*
 * Builds a zone region in front of an obstacle polyline that sits on a wall or soffit.
 * FindPointsOnWall picks the obstacle's two vertices nearest that wall or soffit.
 * FindPerpendicularVector finds the obstacle side that leaves the first of those vertices at right
 * angles. CreateTrapezoid extends these into a closed seven-vertex outline and returns it as a
 * region.
 */
using System;
using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Gile.AutoCAD.R20.Geometry;
using NSVLIBConstants.Enums;
using NSVLibUtils.Welmebex;
using ZalriRex;
using Polyline = ZalriRex.Polyline;
using Region = ZalriRex.Region;

namespace GardaVik.Objects
{
    class TrapizoidCreator
    {
        public static Region CreateTrapezoid(Polyline obstaclePl, int baseLength, int heightLength, Unit unit)
        {
            Document document = Application.DocumentManager.MdiActiveDocument;

            // Every call sets the drawing-wide point display mode as a side effect.
            document.Database.Pdmode = 34;
            var (pointOnWall1, pointOnWall2) = FindPointsOnWall(obstaclePl, unit);
            Vector3d v1 = pointOnWall1.GetVectorTo(pointOnWall2);
            // Despite their names, v1Unit and v2Unit are directions scaled to baseLength and
            // heightLength, not unit vectors.
            Vector3d v1Unit = v1.GetNormal() * baseLength;
            Vector3d v2 = FindPerpendicularVector(obstaclePl, pointOnWall1, v1);
            Vector3d v2Unit = v2.GetNormal() * heightLength;

            // Example: wall points (0,0) and (100,0), baseLength 20, v2 (0,50) and heightLength 30
            // give the vertices (-20,0), (50,0), (120,0), (120,50), (100,80), (0,80), (-20,50).
            // That is a base widened by 20 on each side, running to the obstacle depth and then
            // tapering back to the obstacle width.
            Polyline pl = new();
            Point3d pt1 = pointOnWall1 - v1Unit;
            pl.AddVertexAt(0, pt1.Convert2d(), 0, 0, 0);
            Point3d ptMid = new((pointOnWall1.X + pointOnWall2.X) / 2, (pointOnWall1.Y + pointOnWall2.Y) / 2, (pointOnWall1.Z + pointOnWall2.Z) / 2);
            pl.AddVertexAt(1, ptMid.Convert2d(), 0, 0, 0);
            pt1 = pointOnWall2 + v1Unit;
            pl.AddVertexAt(2, pt1.Convert2d(), 0, 0, 0);
            pt1 += v2;
            pl.AddVertexAt(3, pt1.Convert2d(), 0, 0, 0);
            pt1 += v2Unit - v1Unit;
            pl.AddVertexAt(4, pt1.Convert2d(), 0, 0, 0);
            pt1 -= v1;
            pl.AddVertexAt(5, pt1.Convert2d(), 0, 0, 0);
            pt1 -= v1Unit + v2Unit;
            pl.AddVertexAt(6, pt1.Convert2d(), 0, 0, 0);
            pl.Closed = true;

            return new Region(pl.ToRegion());
        }

        /// <summary>
        /// Returns the vector from pointOnWall to the first other vertex in a direction at right
        /// angles to the wall, which gives the obstacle's depth. It throws if no such vertex
        /// exists.
        /// </summary>
        static Vector3d FindPerpendicularVector(Polyline obstaclePl, Point3d pointOnWall, Vector3d vectorOnWall)
        {

            for (int i = 0; i < obstaclePl.NumberOfVertices; i++)
            {
                Point3d point3d = obstaclePl.GetPoint3dAt(i);
                if (!point3d.IsEqualTo(pointOnWall, Tolerance.Global))
                {
                    Vector3d vector3d = pointOnWall.GetVectorTo(point3d);
                    if (vector3d.IsPerpendicularTo(vectorOnWall))
                    {
                        return vector3d;
                    }
                }
            }
            throw new Exception("Couldn't find V2 perpendicular vector");
        }
        static (Point3d, Point3d) FindPointsOnWall(Polyline obstaclePl,Unit unit)
        {
            (Point3d PointOnWallFirst, double PointOnWallFirstDistance) = (new Point3d(), double.MaxValue); //find the nearest vertex to wall
            (Point3d PointOnWallSecond, double PointOnWallSecondDistance) = (new Point3d(), double.MaxValue); // find nearest vertext with second priority
            // Keeps the two smallest distances seen so far. Because ties use <=, the later vertex
            // wins: distances 0, 0, 40, 40 make vertex 1 first and vertex 0 second. If the
            // obstacle is on neither a wall nor a soffit, every distance stays 0.
            for (int i = 0; i < obstaclePl.NumberOfVertices; i++)
            {
                Point3d pt = obstaclePl.GetPoint3dAt(i);
                double distanceToWall = 0;
                if (NSVDBResidentObjCreator.IsDiffuserOnWall(obstaclePl))
                {
                    distanceToWall = LocalUtils.GetDistanceToPl(pt, Structures.Wall);
                }
                else if(NSVDBResidentObjCreator.IsDiffuserOnSoffit(obstaclePl, out Polyline soffit))
                {
                    distanceToWall = LocalUtils.GetDistanceToPl(pt, soffit);
                }
                if (distanceToWall <= PointOnWallFirstDistance)
                {
                    (PointOnWallSecond, PointOnWallSecondDistance) = (PointOnWallFirst, PointOnWallFirstDistance);
                    (PointOnWallFirst, PointOnWallFirstDistance) = (pt, distanceToWall);
                }
                else if (distanceToWall <= PointOnWallSecondDistance)
                {
                    (PointOnWallSecond, PointOnWallSecondDistance) = (pt, distanceToWall);
                }

            }
            // The pair is ordered so the returned first point lies to the right of, or below, the
            // other. Both (100,0),(0,0) and (0,0),(100,0) come back as (100,0) then (0,0).
            if (PointOnWallFirst.X > PointOnWallSecond.X || PointOnWallFirst.Y < PointOnWallSecond.Y)
            {
                return (PointOnWallFirst, PointOnWallSecond);

            }
            else
            {
                return (PointOnWallSecond, PointOnWallFirst);
            }
        }
    }
}
