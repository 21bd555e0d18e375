using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace NSVLibUtils
{
    public static class Check
    {
        /// <summary>True when the point lies inside the closed outline of the polyline.</summary>
        public static bool IsPointInside(this Polyline polyline, Point3d point) => IsPointInside(Welmebex.Utilities.ToRegion(polyline), point);

        /// <summary>True when the point lies inside the region, holes excepted (even-odd rule on its edges).</summary>
        public static bool IsPointInside(this Region region, Point3d point)
        {
            var parts = new DBObjectCollection();
            region.Explode(parts);
            bool inside = false;
            foreach (DBObject part in parts)
            {
                if (part is Region piece) inside ^= IsPointInside(piece, point);
                else if (part is Line line && (line.StartPoint.Y > point.Y) != (line.EndPoint.Y > point.Y)
                    && point.X < line.StartPoint.X + (point.Y - line.StartPoint.Y) * (line.EndPoint.X - line.StartPoint.X) / (line.EndPoint.Y - line.StartPoint.Y))
                    inside = !inside;
            }
            return inside;
        }

        /// <summary>True when the point lies on the polyline within the tolerance.</summary>
        public static bool IsPointOnPolyline(Polyline polyline, Point3d point, double tolerance = 1e-6) =>
            polyline.GetClosestPointTo(point, false).DistanceTo(point) <= tolerance;
    }

    public static class PointExtensions
    {
        /// <summary>Distance from the point to the nearest point of the polyline.</summary>
        public static double GetDistanceToPl(this Point3d point, Polyline polyline) =>
            polyline.GetClosestPointTo(point, false).DistanceTo(point);
    }

    public static class PolylineExtensions
    {
        /// <summary>
        /// A copy without self-loops: where a vertex comes back to an earlier one, the vertices
        /// between them are dropped (a repeated vertex included).
        /// </summary>
        public static Polyline RemoveLoopsFromPolyline(this Polyline polyline)
        {
            var points = new List<Point2d>();
            for (int i = 0; i < polyline.NumberOfVertices; i++)
            {
                Point2d p = polyline.GetPoint2dAt(i);
                int k = points.FindIndex(q => q.GetDistanceTo(p) < 1e-6);
                if (k >= 0) points.RemoveRange(k + 1, points.Count - k - 1); else points.Add(p);
            }
            var result = new Polyline();
            foreach (Point2d p in points) result.AddVertexAt(result.NumberOfVertices, p, 0, 0, 0);
            result.Closed = polyline.Closed;
            return result;
        }
    }

    public static class RegionExtensions
    {
        /// <summary>True when the regions cover the same area (nothing is left of either less the other).</summary>
        public static bool AreTheSame(this Region region, Region other)
        {
            foreach (var (a, b) in new[] { (region, other), (other, region) })
            {
                var rest = (Region)a.Clone();
                rest.BooleanOperation(BooleanOperationType.BoolSubtract, (Region)b.Clone());
                if (rest.Area > 1e-6) return false;
            }
            return true;
        }
    }

    public static class RegionToPolyline
    {
        /// <summary>The region's loops as polylines chained from its edges end to start; each ends on its start point again.</summary>
        public static List<Polyline> ToPolyline(this Region region)
        {
            var edges = new List<Curve>();
            var parts = new DBObjectCollection();
            region.Explode(parts);
            foreach (DBObject part in parts)
                if (part is Region piece) foreach (Polyline loop in piece.ToPolyline()) edges.Add(loop);
                else if (part is Curve curve) edges.Add(curve);
            var loops = edges.OfType<Polyline>().ToList();
            var lines = edges.Where(e => !(e is Polyline)).ToList();
            while (lines.Count > 0)
            {
                var loop = new Polyline();
                Curve edge = lines[0];
                Point3d end = edge.StartPoint;
                while (edge != null)
                {
                    lines.Remove(edge);
                    loop.AddVertexAt(loop.NumberOfVertices, new Point2d(edge.StartPoint.X, edge.StartPoint.Y), 0, 0, 0);
                    end = edge.EndPoint;
                    edge = lines.FirstOrDefault(l => l.StartPoint.DistanceTo(end) < 1e-6);
                }
                loop.AddVertexAt(loop.NumberOfVertices, new Point2d(end.X, end.Y), 0, 0, 0);
                loops.Add(loop);
            }
            return loops;
        }
    }

    public static class BuldgeUtils
    {
        /// <summary>
        /// Bulge of the minor arc of the given radius over a chord of the given length, turning
        /// clockwise (so negative); a counter-clockwise outline that bulges outwards negates it.
        /// </summary>
        public static double GetBuldge(double radius, double chordLength) =>
            -Math.Tan(Math.Asin(Math.Min(1, chordLength / (2 * radius))) / 2);
    }

    public static class HatchExtensions
    {
        /// <summary>The hatch's loops as new closed polylines, not in any database.</summary>
        public static List<Curve> GetBoundary(this Hatch hatch)
        {
            var curves = new List<Curve>();
            for (int i = 0; i < hatch.NumberOfLoops; i++)
            {
                var pl = new Polyline();
                foreach (BulgeVertex v in hatch.GetLoopAt(i).Polyline)
                    pl.AddVertexAt(pl.NumberOfVertices, v.Vertex, v.Bulge, 0, 0);
                pl.Closed = true;
                curves.Add(pl);
            }
            return curves;
        }
    }
}

namespace NSVLibUtils.Welmebex
{
    public static class Utilities
    {
        /// <summary>Region bounded by the closed polyline; throws when it forms no closed loop.</summary>
        public static Region ToRegion(this Polyline polyline)
        {
            var copy = (Polyline)polyline.Clone();
            copy.Closed = true;
            return (Region)Region.CreateFromCurves(new DBObjectCollection { copy })[0];
        }

        /// <summary>Region bounded by the circle.</summary>
        public static Region ToRegion(this Circle circle) => (Region)Region.CreateFromCurves(new DBObjectCollection { (Circle)circle.Clone() })[0];

        /// <summary>
        /// A solid hatch filling the region, holes included, with the colour index and transparency
        /// in percent.
        /// </summary>
        public static Hatch ToHatch(this Region region, int colorIndex, int transparencyPercent)
        {
            var hatch = new Hatch();
            hatch.SetHatchPattern(HatchPatternType.PreDefined, "SOLID");
            hatch.ColorIndex = colorIndex;
            hatch.Transparency = new Autodesk.AutoCAD.Colors.Transparency((byte)(255 * (100 - transparencyPercent) / 100));
            var parts = new DBObjectCollection();
            region.Explode(parts);
            if (parts.Count > 0 && parts[0] is Region)
            {
                foreach (Region part in parts) AppendLoops(hatch, part);
            }
            else AppendLoops(hatch, region);
            return hatch;
        }

        static void AppendLoops(Hatch hatch, Region region)
        {
            var lines = new DBObjectCollection();
            region.Explode(lines);
            var vertices = new Point2dCollection();
            var bulges = new DoubleCollection();
            foreach (Line line in lines)
            {
                vertices.Add(new Point2d(line.StartPoint.X, line.StartPoint.Y));
                bulges.Add(0);
            }
            if (vertices.Count > 2) hatch.AppendLoop(HatchLoopTypes.Polyline, vertices, bulges);
        }
    }
}

namespace NSVLibUtils.Bahrani
{
    public static class Utilities
    {
        public static Region ToRegion(Polyline polyline) => Welmebex.Utilities.ToRegion(polyline);

        public static Hatch ToHatch(this Region region, int colorIndex, int transparencyPercent) => Welmebex.Utilities.ToHatch(region, colorIndex, transparencyPercent);
    }
}
