/*
 * Builds offset zone regions around an object: either a circle enlarged by the offset, or a
 * four-sided column grown outward on every side with rounded corners.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using NSVLIBConstants.Enums;
using NSVLibUtils.Welmebex;
using ZalriRex;
using Polyline = ZalriRex.Polyline;
using Region = ZalriRex.Region;

namespace GardaVik.Objects
{
    class OffsetCreator
    {
        /// <summary>
        /// Vertices 0 to 3 must run bottom-left, bottom-right, top-right, top-left on an
        /// axis-aligned outline. Each side is moved outward by offset along its own axis, and
        /// neighbouring moved sides are joined by an arc, which gives eight vertices.
        /// </summary>
        public static Region Rectangular(Polyline columnPolyline, int offset)
        {
            Point2d point2d = columnPolyline.GetPoint2dAt(1).Add(-Vector2d.YAxis * offset);

            // The chord of each corner arc runs from the corner moved down to the same corner
            // moved right. For an offset of 10 it is √200 ≈ 14.14, and this one bulge is reused
            // for all four corners.
            double distance = point2d.GetDistanceTo(columnPolyline.GetPoint2dAt(1).Add(Vector2d.XAxis * offset));

            double buldge = NSVLibUtils.BuldgeUtils.GetBuldge(offset, distance);

            Polyline transtionalPolyline = new();
            transtionalPolyline.SetDatabaseDefaults();
            transtionalPolyline.ColorIndex = 1;
            transtionalPolyline.AddVertexAt(0, columnPolyline.GetPoint2dAt(0).Add(-Vector2d.YAxis * offset), 0, 0, 0);
            transtionalPolyline.AddVertexAt(1, columnPolyline.GetPoint2dAt(1).Add(-Vector2d.YAxis * offset), buldge, 0, 0);
            transtionalPolyline.AddVertexAt(2, columnPolyline.GetPoint2dAt(1).Add(Vector2d.XAxis * offset), 0, 0, 0);
            transtionalPolyline.AddVertexAt(3, columnPolyline.GetPoint2dAt(2).Add(Vector2d.XAxis * offset), buldge, 0, 0);
            transtionalPolyline.AddVertexAt(4, columnPolyline.GetPoint2dAt(2).Add(Vector2d.YAxis * offset), 0, 0, 0);
            transtionalPolyline.AddVertexAt(5, columnPolyline.GetPoint2dAt(3).Add(Vector2d.YAxis * offset), buldge, 0, 0);
            transtionalPolyline.AddVertexAt(6, columnPolyline.GetPoint2dAt(3).Add(-Vector2d.XAxis * offset), 0, 0, 0);
            transtionalPolyline.AddVertexAt(7, columnPolyline.GetPoint2dAt(0).Add(-Vector2d.XAxis * offset), buldge, 0, 0);
            transtionalPolyline.Closed = true;
            return new Region(transtionalPolyline.ToRegion());
        }
        public static Region Circular(Circle circle, int offset)
        {
            // Only the center and the enlarged radius matter. For example, radius 50 with offset
            // 20 gives a 70-unit zone, and the temporary circle is disposed after its region is
            // built.
            using var circle1 = new Circle();
            circle1.Center = circle.Center;
            circle1.Radius = circle.Radius + offset;
            return new Region(circle1.ToRegion());
        }
    }
}
