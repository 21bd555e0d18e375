/*
 * Turns an open inscribed soffit polyline into one that runs from wall to wall. OpenInscribed
 * extends the soffit's last vertex one unit along its start-to-end direction and picks the
 * perpendicular that points out of the soffit's closed outline. It casts a ray that way from the
 * first vertex and from the extended end, and GetClosestPoint finds each ray's nearest hit on the
 * wall polyline given to the constructor. The result is wall hit, soffit vertices, extended end,
 * wall hit.
 */
using System;
using System.Linq;
using ZalriRex;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using NSVLibUtils;
using Gile.AutoCAD.R20.Geometry;
using Polyline = ZalriRex.Polyline;
using Line = ZalriRex.Line;

namespace GardaVik
{
    public class Inscribed
    {
        Polyline _WallPolyline;
        public Inscribed(Polyline wallPolyline)
        {
            _WallPolyline = wallPolyline;
        }
        /// <summary>
        /// The first and last vertices must differ, because the direction between them is divided
        /// by its length.
        /// </summary>
        public Polyline OpenInscribed(Polyline InscribedSoffit)
        {
            Polyline PolylineToBeBreaked = new Polyline();

            Point3d StartPoint = InscribedSoffit.GetPoint3dAt(0);
            Point3d EndPoint = InscribedSoffit.GetPoint3dAt(InscribedSoffit.NumberOfVertices - 1);
            Polyline PolylineClosed = new Polyline(InscribedSoffit.Clone() as Autodesk.AutoCAD.DatabaseServices.Polyline);
            PolylineClosed.Closed = true;
            Line ltemp = new Line(EndPoint, StartPoint);
            Vector3d tempvector = -1 * FindDirectionVector(ltemp);
            // From here EndPoint is the last vertex moved one unit on, away from the first.
            EndPoint = EndPoint.Add(tempvector);
            // Rotating the start-to-end direction a quarter turn and negating it gives a unit
            // perpendicular; for example, direction (1,0,0) becomes (0,-1,0).
            tempvector = -1 * tempvector.RotateBy(Math.PI / 2, Vector3d.ZAxis);
            Point3d tempPt = EndPoint.Add(tempvector);
            // If one unit along that perpendicular lands inside the closed copy, the vector is
            // flipped so that both rays head away from the soffit.
            if (Check.IsPointInside(PolylineClosed,tempPt))
            {
                tempvector = -1 * tempvector;
            }
            Point3d ptEnd = GetClosestPoint(_WallPolyline, EndPoint, tempvector);
            Point3d stEnd = GetClosestPoint(_WallPolyline, InscribedSoffit.GetPoint3dAt(0), tempvector);
            PolylineToBeBreaked.AddVertexAt(0, stEnd.Convert2d(), 0, 0, 0);

            for (int i = 0; i < InscribedSoffit.NumberOfVertices; i++)
            {
                PolylineToBeBreaked.AddVertexAt(i + 1, InscribedSoffit.GetPoint2dAt(i), 0, 0, 0);
            }

            PolylineToBeBreaked.AddVertexAt(PolylineToBeBreaked.NumberOfVertices, EndPoint.Convert2d(), 0, 0, 0);
            PolylineToBeBreaked.AddVertexAt(PolylineToBeBreaked.NumberOfVertices, ptEnd.Convert2d(), 0, 0, 0);

            return PolylineToBeBreaked;
        }
        private Vector3d FindDirectionVector(Line ln)
        {
            Vector3d lineDir = ln.StartPoint.GetVectorTo(ln.EndPoint) / ln.Length;
            return lineDir;
        }
        /// <summary>
        /// Find the closest point from a 3dpoint from a polyline with specific direction.
        /// </summary>
        /// <param name="wallPolyline">The polyline with which the ray's to be interseted.</param>
        /// <param name="pt">The point from which the ray to be cast.</param>
        /// <param name="vector">The direction in which the ray to be casted.</param>
        /// <returns></returns>
        private Point3d GetClosestPoint(Polyline wallPolyline, Point3d pt, Vector3d vector)
        {
            // The ray is a segment 100000 units long, so wall crossings beyond that distance are
            // not found.
            Line ray = new Line(pt, pt.Add(100000.0 * vector));
            Point3dCollection pts = new Point3dCollection();

            wallPolyline.IntersectWith(ray, Intersect.OnBothOperands, pts, IntPtr.Zero, IntPtr.Zero);

            double mindist = 10000000.0;
            // With no intersection the loop never runs and the origin is returned, which then
            // becomes a vertex of the result.
            Point3d closestPt = new Point3d();
            foreach (Point3d tempPt in pts)
            {
                if (mindist > tempPt.DistanceTo(pt))
                {
                    closestPt = tempPt;
                    mindist = tempPt.DistanceTo(pt);
                }
            }
            return closestPt;
        }

    }
}
