// Stand-in for the CAD host's point-defined entities (Autodesk.AutoCAD.DatabaseServices): each keeps its
// named points and point lists in the property bag, and TransformBy moves every one of them.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;

namespace Autodesk.AutoCAD.DatabaseServices
{
    public abstract class PointEntity : Entity
    {
        protected PointEntity() { }
        protected internal PointEntity(IntPtr p, bool a) : base(p, a) { }
        protected Point3d Pt(string key) => G(key, Point3d.Origin);
        protected List<Point3d> Pts => GL<Point3d>("Points");
        public double Elevation { get => G("Elevation", 0.0); set => S("Elevation", value); }
        internal override IEnumerable<Point3d> ExtentPoints() =>
            Native.P.Values.OfType<Point3d>().Concat(Pts).ToList();
        /// <summary>
        /// Only Point3d values in the property bag, the Points list and the Z of Elevation are
        /// moved. A value of any other type, such as a direction vector, is left unchanged, whereas
        /// the host's entities transform their directions and normals too. The keys are copied with
        /// ToList first because the loop assigns into the same dictionary it walks.
        /// </summary>
        public override void TransformBy(Matrix3d m)
        {
            foreach (var k in Native.P.Keys.ToList())
                if (Native.P[k] is Point3d p) Native.P[k] = p.TransformBy(m);
            for (int i = 0; i < Pts.Count; i++) Pts[i] = Pts[i].TransformBy(m);
            if (Native.P.ContainsKey("Elevation")) Elevation = new Point3d(0, 0, Elevation).TransformBy(m).Z;
        }
    }

    public class Ellipse : PointEntity
    {
        public Ellipse() { }
        protected internal Ellipse(IntPtr p, bool a) : base(p, a) { }
        public Point3d Center { get => Pt("Center"); set => S("Center", value); }
    }

    public class Ray : PointEntity
    {
        public Ray() { }
        protected internal Ray(IntPtr p, bool a) : base(p, a) { }
        public Point3d BasePoint { get => Pt("BasePoint"); set => S("BasePoint", value); }
    }

    public class Xline : PointEntity
    {
        public Xline() { }
        protected internal Xline(IntPtr p, bool a) : base(p, a) { }
        public Point3d BasePoint { get => Pt("BasePoint"); set => S("BasePoint", value); }
    }

    public class RasterImage : PointEntity
    {
        public RasterImage() { }
        protected internal RasterImage(IntPtr p, bool a) : base(p, a) { }
        public Point3d Position { get => Pt("Position"); set => S("Position", value); }
    }

    public class Polyline2d : PointEntity
    {
        public Polyline2d() { }
        protected internal Polyline2d(IntPtr p, bool a) : base(p, a) { }
    }

    public class Mline : PointEntity
    {
        public Mline() { }
        protected internal Mline(IntPtr p, bool a) : base(p, a) { }
        public Point3d VertexAt(int i) => Pts[i];
    }

    public class Solid : PointEntity
    {
        public Solid() { }
        protected internal Solid(IntPtr p, bool a) : base(p, a) { }
        public Point3d GetPointAt(int i) => Pts[i];
    }

    public class MLeader : PointEntity
    {
        public MLeader() { }
        protected internal MLeader(IntPtr p, bool a) : base(p, a) { }
        public Point3d GetFirstVertex(int leaderLine) => Pts[leaderLine];
    }

    public class Leader : PointEntity
    {
        public Leader() { }
        protected internal Leader(IntPtr p, bool a) : base(p, a) { }
        public int NumVertices => Pts.Count;
        public Point3d VertexAt(int i) => Pts[i];
        public void SetVertexAt(int i, Point3d p) => Pts[i] = p;
        public Point3d StartPoint => Pts[0];
    }

    public class Spline : PointEntity
    {
        public Spline() { }
        protected internal Spline(IntPtr p, bool a) : base(p, a) { }
        List<Point3d> Fit => GL<Point3d>("FitPoints");
        public int NumControlPoints => Pts.Count;
        public Point3d GetControlPointAt(int i) => Pts[i];
        public void SetControlPointAt(int i, Point3d p) => Pts[i] = p;
        public int NumFitPoints => Fit.Count;
        public Point3d GetFitPointAt(int i) => Fit[i];
        public void SetFitPointAt(int i, Point3d p) => Fit[i] = p;
        public override void TransformBy(Matrix3d m) { base.TransformBy(m); for (int i = 0; i < Fit.Count; i++) Fit[i] = Fit[i].TransformBy(m); }
    }

    public abstract class Dimension : PointEntity
    {
        protected Dimension() { }
        protected internal Dimension(IntPtr p, bool a) : base(p, a) { }
    }

    public class AlignedDimension : Dimension
    {
        public AlignedDimension() { }
        protected internal AlignedDimension(IntPtr p, bool a) : base(p, a) { }
        public Point3d XLine1Point { get => Pt("XLine1Point"); set => S("XLine1Point", value); }
        public Point3d XLine2Point { get => Pt("XLine2Point"); set => S("XLine2Point", value); }
        public Point3d DimLinePoint { get => Pt("DimLinePoint"); set => S("DimLinePoint", value); }
    }

    public class RotatedDimension : AlignedDimension
    {
        public RotatedDimension() { }
        protected internal RotatedDimension(IntPtr p, bool a) : base(p, a) { }
    }

    public class OrdinateDimension : Dimension
    {
        public OrdinateDimension() { }
        protected internal OrdinateDimension(IntPtr p, bool a) : base(p, a) { }
        public Point3d LeaderEndPoint { get => Pt("LeaderEndPoint"); set => S("LeaderEndPoint", value); }
        public Point3d Origin { get => Pt("Origin"); set => S("Origin", value); }
        public Point3d DefiningPoint { get => Pt("DefiningPoint"); set => S("DefiningPoint", value); }
    }
}
