/*
 * Builds a closed four-vertex polyline box around a polyline at a given angle, then centres that
 * box on a given point. ComputeOrientedBoundingBox rotates the vertices by minus the angle, takes
 * their min and max in X and Y, and rotates the four corners back. DrawBoundingBox turns those
 * corners into a polyline. ModifyAccordingToCenter then makes each half-extent equal to the larger
 * distance from the centre's projection on a side to that side's ends, so the final box is
 * symmetric about the centre.
 */
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Geometry;
using Gile.AutoCAD.R20.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SprinklerCoverage
{
    public class BoundingBox
    {
        public static Polyline GetOrientedBoundingBox(Polyline pline, Point3d centroid, double degree)
        {
            return ModifyAccordingToCenter(DrawBoundingBox(ComputeOrientedBoundingBox(pline, centroid, degree)), centroid);
        }

        static List<Point3d> ComputeOrientedBoundingBox(Polyline pline, Point3d center, double angleDegrees)
        {
            double angleRadians = angleDegrees * Math.PI / 180.0;

            List<Point3d> vertices = new List<Point3d>();
            // Only vertex positions are read, so the bulge of arc segments is not taken into
            // account.
            for (int vertexIndex = 0; vertexIndex< pline.NumberOfVertices; vertexIndex++)
            {
                var point = pline.GetPoint2dAt(vertexIndex);
                // Rotating by minus the angle lines the box's axes up with X and Y, so a plain min
                // and max of the coordinates gives its extent.
                vertices.Add(RotatePoint(point, center, -angleRadians));
            }

            // Compute the bounding box of the vertices
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            // If the polyline has no vertices, these start values are never replaced and the
            // corners are built from the extreme double values.
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            foreach (var vertex in vertices)
            {
                if (vertex.X < minX) minX = vertex.X;
                if (vertex.Y < minY) minY = vertex.Y;
                if (vertex.X > maxX) maxX = vertex.X;
                if (vertex.Y > maxY) maxY = vertex.Y;
            }

            // Create the rotated bounding box corners
            var boxCorners = new List<Point3d>
            {
                new Point3d(minX, minY, 0), // bottom-left
                new Point3d(maxX, minY, 0), // bottom-right
                new Point3d(maxX, maxY, 0), // top-right
                new Point3d(minX, maxY, 0)  // top-left
            };

            // Rotate the corners back to the original orientation
            for (int i = 0; i < boxCorners.Count; i++)
            {
                // The corners are rotated back by the positive angle. Z is forced to 0.
                boxCorners[i] = RotatePoint(new Point2d(boxCorners[i].X, boxCorners[i].Y), center, angleRadians);
            }

            return boxCorners;
        }

        static Point3d RotatePoint(Point2d pt, Point3d center, double angle)
        {
            double cosA = Math.Cos(angle);
            double sinA = Math.Sin(angle);

            // Calculate the differences
            double dx = pt.X - center.X;
            double dy = pt.Y - center.Y;

            // Apply the rotation matrix to the differences
            double rotatedX = dx * cosA - dy * sinA;
            double rotatedY = dx * sinA + dy * cosA;
            // A positive angle turns the point counterclockwise about the centre. For pt (2,1),
            // centre (1,1) and 90°, dx=1 and dy=0 rotate to (0,1), which gives (1,2).
            return new Point3d(rotatedX+center.X, rotatedY+center.Y, 0);
        }

        static Polyline DrawBoundingBox(List<Point3d> corners)
        {
            var pline = new Polyline();
            for(int i = 0; i < corners.Count; i++)
            {
                pline.AddVertexAt(i, new Point2d (corners[i].X , corners[i].Y),0,0,0);
            }

            pline.Closed = true;
            return pline;
        }


        static Polyline ModifyAccordingToCenter(Polyline initialBoundingBox, Point3d center)
        {
            // Segment 0 runs from corner 0 to corner 1. Passing true extends the line, so cl1 is
            // the foot of the perpendicular from the centre. For an edge from (0,0) to (10,0) with
            // centre (3,5), cl1 is (3,0) and max is 7.
            var line1 = new Line(initialBoundingBox.GetLineSegmentAt(0).StartPoint, initialBoundingBox.GetLineSegmentAt(0).EndPoint);
            var cl1 = line1.GetClosestPointTo(center, true);
            var max = Math.Max(cl1.DistanceTo(line1.StartPoint), cl1.DistanceTo(line1.EndPoint));


            var vector = line1.StartPoint.GetVectorTo(line1.EndPoint).GetNormal();
            // The edge is rebuilt symmetric about cl1 with half-length max. In the example it runs
            // from (10,0) to (-4,0).
            line1 = new Line(cl1.Add(vector * max), cl1.Add(-vector * max));
            line1.ColorIndex = 3;


            var line2 = new Line(initialBoundingBox.GetLineSegmentAt(1).StartPoint, initialBoundingBox.GetLineSegmentAt(1).EndPoint);
            // The same is done for the adjacent side. For an edge from (10,0) to (10,4), cl2 is
            // (10,5) and max is 5.
            var cl2 = line2.GetClosestPointTo(center, true);
            max = Math.Max(cl2.DistanceTo(line2.StartPoint), cl2.DistanceTo(line2.EndPoint));

            vector = line2.StartPoint.GetVectorTo(line2.EndPoint).GetNormal();
            line2 = new Line(cl2.Add(vector * max), cl2.Add(-vector * max));
            line2.ColorIndex = 1;



            // These are the half-extent vectors, here (-7,0) and (0,-5).
            var vc1 = cl1.GetVectorTo(line1.EndPoint);
            var vc2 = cl2.GetVectorTo(line2.EndPoint);


            var pline = new Polyline();
            // The corners are the centre plus or minus each vector. In the example this gives a 14
            // by 10 box centred on (3,5), from (-4,0) to (10,10).
            var pt = center.Add(vc1 + vc2).Convert2d();
            var pt1 = center.Add(-(vc1) + vc2).Convert2d();
            var pt2 = center.Add(-(vc1) - vc2).Convert2d();
            var pt3 = center.Add((vc1) - vc2).Convert2d();
            pline.AddVertexAt(0, pt , 0, 0, 0);
            pline.AddVertexAt(1, pt1, 0, 0, 0);
            pline.AddVertexAt(2, pt2, 0, 0, 0);
            pline.AddVertexAt(3, pt3, 0, 0, 0);
            pline.Closed = true;
            return pline;
        }
    }
}
