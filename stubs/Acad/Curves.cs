// Stand-in for the CAD host's curves, regions and hatches (Autodesk.AutoCAD.DatabaseServices):
// real plane geometry on line and arc segments; region booleans hand on to Clipper2.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.AutoCAD.Geometry;
using Autodesk.AutoCAD.Runtime;
using Clipper2Lib;

namespace Autodesk.AutoCAD.DatabaseServices
{
    /// <summary>A plane segment from A to B; Bulge = tan(included angle / 4), positive counter-clockwise.</summary>
    internal struct Seg
    {
        public Point2d A, B; public double Bulge;
        public Seg(Point2d a, Point2d b, double bulge) { A = a; B = b; Bulge = bulge; }
        public bool IsArc => Math.Abs(Bulge) > 1e-12;
        public double Angle => 4 * Math.Atan(Bulge);
        public double Radius => A.DistanceTo(B) / (2 * Math.Abs(Math.Sin(Angle / 2)));
        public Point2d Center
        {
            get
            {
                var mid = A + (B - A) / 2; var chord = A.DistanceTo(B);
                var sagittaDist = chord / 2 / Math.Tan(Angle / 2); // signed distance from chord midpoint to centre
                return mid + (B - A).GetNormal().GetPerpendicularVector() * sagittaDist;
            }
        }
        public double Length => IsArc ? Math.Abs(Angle) * Radius : A.DistanceTo(B);
        public Point2d At(double t)
        {
            if (!IsArc) return A + (B - A) * t;
            var c = Center; return A.RotateBy(Angle * t, c);
        }
        public (Point2d p, double t) Closest(Point2d p, bool extend)
        {
            if (!IsArc)
            {
                var d = B - A; var l2 = d.DotProduct(d);
                var t = l2 == 0 ? 0 : (p - A).DotProduct(d) / l2;
                if (!extend) t = Math.Max(0, Math.Min(1, t));
                return (A + d * t, t);
            }
            var c = Center; var r = Radius;
            var dir = p - c; var q = dir.Length == 0 ? A : c + dir.GetNormal() * r;
            var tq = ParamOnArc(q);
            if (tq >= 0 && tq <= 1) return (q, tq);
            return p.DistanceTo(A) <= p.DistanceTo(B) ? (A, 0) : (B, 1);
        }
        public double ParamOnArc(Point2d q)
        {
            var c = Center; var a0 = Math.Atan2(A.Y - c.Y, A.X - c.X); var aq = Math.Atan2(q.Y - c.Y, q.X - c.X);
            var sweep = Angle; var d = aq - a0;
            if (sweep > 0) { while (d < -1e-12) d += 2 * Math.PI; while (d > 2 * Math.PI) d -= 2 * Math.PI; }
            else { while (d > 1e-12) d -= 2 * Math.PI; while (d < -2 * Math.PI) d += 2 * Math.PI; }
            return d / sweep;
        }
        public IEnumerable<Point2d> Discretize(double maxStep = Math.PI / 36)
        {
            yield return A;
            if (!IsArc) yield break;
            var n = Math.Max(2, (int)Math.Ceiling(Math.Abs(Angle) / maxStep));
            for (int i = 1; i < n; i++) yield return At((double)i / n);
        }
        public Seg Transform(Matrix3d m)
        {
            var a = new Point3d(A.X, A.Y, 0).TransformBy(m).Convert2d(); var b = new Point3d(B.X, B.Y, 0).TransformBy(m).Convert2d();
            return new Seg(a, b, m.Mirrors ? -Bulge : Bulge);
        }
        public Vector2d Tangent(double t)
        {
            if (!IsArc) return (B - A).GetNormal();
            var r = At(t) - Center; var v = r.GetPerpendicularVector().GetNormal();
            return Bulge > 0 ? v : -v;
        }
    }

    internal static class Geo
    {
        internal static Database DbOfNew;
        public static List<Seg> SegsOf(Entity e) => e is Curve c ? c.Segs() : e is Region r ? r.Loops.SelectMany(LoopSegs).ToList() : new List<Seg>();
        public static IEnumerable<Seg> LoopSegs(List<Point2d> loop) { for (int i = 0; i < loop.Count; i++) yield return new Seg(loop[i], loop[(i + 1) % loop.Count], 0); }
        public static double SignedArea(IList<Seg> segs)
        {
            double a = 0;
            foreach (var s in segs)
            {
                a += (s.A.X * s.B.Y - s.B.X * s.A.Y) / 2;
                if (s.IsArc) { var th = s.Angle; var r = s.Radius; a += Math.Sign(th) * r * r / 2 * (Math.Abs(th) - Math.Sin(Math.Abs(th))); }
            }
            return a;
        }
        public static double SignedArea(IList<Point2d> loop) => SignedArea(LoopSegs(loop.ToList()).ToList());
        public static List<Point2d> Polygon(IEnumerable<Seg> segs) => segs.SelectMany(s => s.Discretize()).ToList();
        public static IEnumerable<Point3d> ExtentPoints(IEnumerable<Seg> segs, double z)
        {
            foreach (var s in segs)
            {
                yield return new Point3d(s.A.X, s.A.Y, z); yield return new Point3d(s.B.X, s.B.Y, z);
                if (s.IsArc) { var c = s.Center; var r = s.Radius; foreach (var q in new[] { c + Vector2d.XAxis * r, c - Vector2d.XAxis * r, c + Vector2d.YAxis * r, c - Vector2d.YAxis * r }) { var t = s.ParamOnArc(q); if (t >= 0 && t <= 1) yield return new Point3d(q.X, q.Y, z); } }
            }
        }
        /// <summary>Intersections of two segment lists; extendA/B treat straight segments as infinite lines.</summary>
        public static List<Point3d> Intersections(List<Seg> a, List<Seg> b, Intersect mode, bool aIsLine, bool bIsLine)
        {
            bool exA = aIsLine && (mode == Intersect.ExtendThis || mode == Intersect.ExtendBoth);
            bool exB = bIsLine && (mode == Intersect.ExtendArgument || mode == Intersect.ExtendBoth);
            var res = new List<Point3d>();
            foreach (var s in a) foreach (var t in b)
                foreach (var p in SegSeg(s, t, exA, exB))
                    if (!res.Any(q => q.Convert2d().DistanceTo(p) < 1e-7)) res.Add(new Point3d(p.X, p.Y, 0));
            return res;
        }
        static IEnumerable<Point2d> SegSeg(Seg s, Seg t, bool exS, bool exT)
        {
            const double eps = 1e-9;
            if (!s.IsArc && !t.IsArc)
            {
                var d1 = s.B - s.A; var d2 = t.B - t.A; var den = d1.X * d2.Y - d1.Y * d2.X;
                if (Math.Abs(den) < 1e-12) yield break;
                var w = t.A - s.A; var u = (w.X * d2.Y - w.Y * d2.X) / den; var v = (w.X * d1.Y - w.Y * d1.X) / den;
                if ((exS || (u >= -eps && u <= 1 + eps)) && (exT || (v >= -eps && v <= 1 + eps))) yield return s.A + d1 * u;
                yield break;
            }
            if (s.IsArc && !t.IsArc) { foreach (var p in SegSeg(t, s, exT, exS)) yield return p; yield break; }
            var c = t.Center; var r = t.Radius;
            if (!s.IsArc)
            {
                var d = s.B - s.A; var f = s.A - c;
                double A = d.DotProduct(d), B = 2 * f.DotProduct(d), C = f.DotProduct(f) - r * r, disc = B * B - 4 * A * C;
                if (disc < -1e-9 * A * r * r) yield break;
                disc = Math.Sqrt(Math.Max(0, disc));
                foreach (var u in disc == 0 ? new[] { -B / (2 * A) } : new[] { (-B - disc) / (2 * A), (-B + disc) / (2 * A) })
                {
                    if (!exS && (u < -eps || u > 1 + eps)) continue;
                    var p = s.A + d * u; var tt = t.ParamOnArc(p);
                    if (tt >= -eps && tt <= 1 + eps) yield return p;
                }
                yield break;
            }
            var c0 = s.Center; var r0 = s.Radius; var dist = c0.DistanceTo(c);
            if (dist < 1e-12 || dist > r0 + r + 1e-9 || dist < Math.Abs(r0 - r) - 1e-9) yield break;
            var a = (r0 * r0 - r * r + dist * dist) / (2 * dist); var h = Math.Sqrt(Math.Max(0, r0 * r0 - a * a));
            var pm = c0 + (c - c0) * (a / dist); var perp = (c - c0).GetNormal().GetPerpendicularVector();
            foreach (var p in h < 1e-12 ? new[] { pm } : new[] { pm + perp * h, pm - perp * h })
            {
                var u = s.ParamOnArc(p); var v = t.ParamOnArc(p);
                if (u >= -eps && u <= 1 + eps && v >= -eps && v <= 1 + eps) yield return p;
            }
        }
        /// <summary>Chains curves end to end into closed loops (each closed curve is a loop of its own).</summary>
        public static List<List<Seg>> Loops(IEnumerable<Curve> curves)
        {
            var loops = new List<List<Seg>>(); var open = new List<List<Seg>>();
            foreach (var c in curves)
            {
                var s = c.Segs();
                if (s.Count == 0) continue;
                if (c.Closed || s[0].A.DistanceTo(s[s.Count - 1].B) < 1e-6) loops.Add(s); else open.Add(s);
            }
            while (open.Count > 0)
            {
                var chain = open[0]; open.RemoveAt(0);
                bool grown = true;
                while (grown && chain[0].A.DistanceTo(chain[chain.Count - 1].B) > 1e-6)
                {
                    grown = false;
                    for (int i = 0; i < open.Count; i++)
                    {
                        var end = chain[chain.Count - 1].B; var o = open[i];
                        if (o[0].A.DistanceTo(end) < 1e-6) { chain.AddRange(o); }
                        else if (o[o.Count - 1].B.DistanceTo(end) < 1e-6) { chain.AddRange(Reverse(o)); }
                        else continue;
                        open.RemoveAt(i); grown = true; break;
                    }
                }
                if (chain[0].A.DistanceTo(chain[chain.Count - 1].B) < 1e-6) loops.Add(chain);
            }
            return loops;
        }
        public static List<Seg> Reverse(List<Seg> s) => s.AsEnumerable().Reverse().Select(x => new Seg(x.B, x.A, -x.Bulge)).ToList();
        public static PathsD ToPaths(List<List<Point2d>> loops) { var p = new PathsD(); foreach (var l in loops) p.Add(new PathD(l.Select(q => new PointD(q.X, q.Y)))); return p; }
        public static List<List<Point2d>> FromPaths(PathsD p) => p.Select(l => l.Select(q => new Point2d(q.x, q.y)).ToList()).ToList();
    }

    public abstract class Curve : Entity
    {
        protected Curve() { }
        protected internal Curve(IntPtr p, bool a) : base(p, a) { }
        internal abstract List<Seg> Segs();
        internal virtual double Z => 0;
        public virtual Point3d StartPoint { get { var s = Segs(); return new Point3d(s[0].A.X, s[0].A.Y, Z); } set { } }
        public virtual Point3d EndPoint { get { var s = Segs(); return new Point3d(s[s.Count - 1].B.X, s[s.Count - 1].B.Y, Z); } set { } }
        public virtual bool Closed { get => false; set { } }
        public bool IsPlanar => true;
        public virtual double Area => Math.Abs(Geo.SignedArea(Segs()));
        internal double TotalLength => Segs().Sum(s => s.Length);
        public virtual double StartParam => 0;
        public virtual double EndParam => Segs().Count;
        internal virtual double ToParam(int seg, double t) => seg + t;
        internal virtual (int seg, double t) FromParam(double u)
        {
            var n = Segs().Count;
            if (u < -1e-9 || u > n + 1e-9) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "parameter out of range");
            var i = Math.Min(n - 1, Math.Max(0, (int)Math.Floor(u))); return (i, u - i);
        }
        internal override IEnumerable<Point3d> ExtentPoints() => Geo.ExtentPoints(Segs(), Z);
        /// <summary>
        /// Only a Line is extended in this stub; for any other curve extend is dropped and the
        /// point stays on the curve's own span, while AutoCAD also extends other curves, such as an
        /// arc to its full circle.
        /// </summary>
        public Point3d GetClosestPointTo(Point3d p, bool extend) { var r = Locate(p, extend && this is Line); return new Point3d(r.p.X, r.p.Y, Z); }
        /// <summary>
        /// The direction is ignored in this stub, so the nearest point is returned, while AutoCAD
        /// projects the point onto the curve along that direction.
        /// </summary>
        public Point3d GetClosestPointTo(Point3d p, Vector3d dir, bool extend) => GetClosestPointTo(p, extend);
        private (Point2d p, int seg, double t) Locate(Point3d p, bool extend)
        {
            var segs = Segs(); var best = (p: Point2d.Origin, seg: 0, t: 0.0); var bd = double.MaxValue;
            for (int i = 0; i < segs.Count; i++) { var c = segs[i].Closest(p.Convert2d(), extend); var d = c.p.DistanceTo(p.Convert2d()); if (d < bd) { bd = d; best = (c.p, i, c.t); } }
            return best;
        }
        public double GetParameterAtPoint(Point3d p)
        {
            var l = Locate(p, false);
            if (l.p.DistanceTo(p.Convert2d()) > 1e-6) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "point is not on the curve");
            return ToParam(l.seg, l.t);
        }
        public Point3d GetPointAtParameter(double u) { var (i, t) = FromParam(u); var q = Segs()[i].At(t); return new Point3d(q.X, q.Y, Z); }
        public double GetDistanceAtParameter(double u) { var (i, t) = FromParam(u); var s = Segs(); return s.Take(i).Sum(x => x.Length) + s[i].Length * t; }
        public double GetParameterAtDistance(double d)
        {
            var s = Segs();
            for (int i = 0; i < s.Count; i++) { if (d <= s[i].Length || i == s.Count - 1) return ToParam(i, s[i].Length == 0 ? 0 : d / s[i].Length); d -= s[i].Length; }
            return EndParam;
        }
        public double GetDistAtPoint(Point3d p) => GetDistanceAtParameter(GetParameterAtPoint(p));
        public Point3d GetPointAtDist(double d) => GetPointAtParameter(GetParameterAtDistance(d));
        /// <summary>
        /// This stub returns a unit tangent, while AutoCAD's first derivative has the length of the
        /// rate of change with the parameter, for example the radius on an arc or circle.
        /// </summary>
        public Vector3d GetFirstDerivative(double u) { var (i, t) = FromParam(u); var v = Segs()[i].Tangent(t); return new Vector3d(v.X, v.Y, 0); }
        public Vector3d GetFirstDerivative(Point3d p) => GetFirstDerivative(GetParameterAtPoint(p));
        public override Plane GetPlane() => new Plane(new Point3d(0, 0, Z), Vector3d.ZAxis);
        public override void Explode(DBObjectCollection result)
        {
            foreach (var s in Segs())
            {
                if (!s.IsArc) result.Add(new Line(new Point3d(s.A.X, s.A.Y, Z), new Point3d(s.B.X, s.B.Y, Z)) { Layer = Layer });
                else
                {
                    var c = s.Center; var a0 = Math.Atan2(s.A.Y - c.Y, s.A.X - c.X); var a1 = Math.Atan2(s.B.Y - c.Y, s.B.X - c.X);
                    result.Add(s.Bulge > 0 ? new Arc(new Point3d(c.X, c.Y, Z), s.Radius, a0, a1) { Layer = Layer } : new Arc(new Point3d(c.X, c.Y, Z), s.Radius, a1, a0) { Layer = Layer });
                }
            }
        }
    }

    public class Line : Curve
    {
        public Line() { }
        public Line(Point3d start, Point3d end) { StartPoint = start; EndPoint = end; }
        protected internal Line(IntPtr p, bool a) : base(p, a) { }
        public override Point3d StartPoint { get => G("StartPoint", Point3d.Origin); set => S("StartPoint", value); }
        public override Point3d EndPoint { get => G("EndPoint", Point3d.Origin); set => S("EndPoint", value); }
        internal override double Z => StartPoint.Z;
        public Vector3d Delta => EndPoint - StartPoint;
        public double Length => StartPoint.DistanceTo(EndPoint);
        public double Angle { get { var a = Math.Atan2(Delta.Y, Delta.X); return a < 0 ? a + 2 * Math.PI : a; } }
        public Vector3d Normal => Vector3d.ZAxis;
        internal override List<Seg> Segs() => new List<Seg> { new Seg(StartPoint.Convert2d(), EndPoint.Convert2d(), 0) };
        public override double EndParam => Length;
        internal override double ToParam(int seg, double t) => t * Length;
        internal override (int seg, double t) FromParam(double u) => (0, Length == 0 ? 0 : u / Length);
        internal override IEnumerable<Point3d> ExtentPoints() { yield return StartPoint; yield return EndPoint; }
        public override void TransformBy(Matrix3d m) { StartPoint = StartPoint.TransformBy(m); EndPoint = EndPoint.TransformBy(m); }
    }

    public class Circle : Curve
    {
        public Circle() { }
        /// <summary>
        /// The normal is ignored in this stub and every circle lies parallel to the XY plane, while
        /// AutoCAD builds the circle in the plane of that normal; the Normal setter below is
        /// ignored too.
        /// </summary>
        public Circle(Point3d center, Vector3d normal, double radius) { Center = center; Radius = radius; }
        protected internal Circle(IntPtr p, bool a) : base(p, a) { }
        public Point3d Center { get => G("Center", Point3d.Origin); set => S("Center", value); }
        public double Radius { get => G("Radius", 0.0); set => S("Radius", value); }
        public Vector3d Normal { get => Vector3d.ZAxis; set { } }
        public double Diameter => 2 * Radius;
        public double Circumference => 2 * Math.PI * Radius;
        public override bool Closed => true;
        internal override double Z => Center.Z;
        internal override List<Seg> Segs()
        {
            var c = Center.Convert2d(); var a = c + Vector2d.XAxis * Radius; var b = c - Vector2d.XAxis * Radius;
            return new List<Seg> { new Seg(a, b, 1), new Seg(b, a, 1) };
        }
        public override double EndParam => 2 * Math.PI;
        internal override double ToParam(int seg, double t) => (seg + t) * Math.PI;
        internal override (int seg, double t) FromParam(double u) { var x = u / Math.PI; var i = Math.Min(1, (int)Math.Floor(x)); return (i, x - i); }
        public override void TransformBy(Matrix3d m) { Center = Center.TransformBy(m); Radius *= m.ScaleFactor; }
    }

    public class Arc : Curve
    {
        public Arc() { }
        public Arc(Point3d center, double radius, double startAngle, double endAngle) { Center = center; Radius = radius; StartAngle = startAngle; EndAngle = endAngle; }
        public Arc(Point3d center, Vector3d normal, double radius, double startAngle, double endAngle) : this(center, radius, startAngle, endAngle) { }
        protected internal Arc(IntPtr p, bool a) : base(p, a) { }
        public Point3d Center { get => G("Center", Point3d.Origin); set => S("Center", value); }
        public double Radius { get => G("Radius", 0.0); set => S("Radius", value); }
        public double StartAngle { get => G("StartAngle", 0.0); set => S("StartAngle", Norm(value)); }
        public double EndAngle { get => G("EndAngle", 0.0); set => S("EndAngle", Norm(value)); }
        public Vector3d Normal { get => Vector3d.ZAxis; set { } }
        static double Norm(double a) { a %= 2 * Math.PI; return a < 0 ? a + 2 * Math.PI : a; }
        public double TotalAngle { get { var d = EndAngle - StartAngle; return d <= 0 ? d + 2 * Math.PI : d; } }
        public double Length => TotalAngle * Radius;
        internal override double Z => Center.Z;
        Point2d P(double a) => Center.Convert2d() + new Vector2d(Math.Cos(a), Math.Sin(a)) * Radius;
        internal override List<Seg> Segs() => new List<Seg> { new Seg(P(StartAngle), P(EndAngle), Math.Tan(TotalAngle / 4)) };
        public override double StartParam => StartAngle;
        public override double EndParam => StartAngle + TotalAngle;
        internal override double ToParam(int seg, double t) => StartAngle + t * TotalAngle;
        internal override (int seg, double t) FromParam(double u) => (0, (u - StartAngle) / TotalAngle);
        public override void TransformBy(Matrix3d m)
        {
            var s = Segs()[0].Transform(m); var c = s.Center;
            Center = Center.TransformBy(m); Radius *= m.ScaleFactor;
            var a0 = Math.Atan2(s.A.Y - c.Y, s.A.X - c.X); var a1 = Math.Atan2(s.B.Y - c.Y, s.B.X - c.X);
            if (s.Bulge > 0) { StartAngle = a0; EndAngle = a1; } else { StartAngle = a1; EndAngle = a0; }
        }
    }

    public class Polyline : Curve
    {
        public Polyline() { }
        public Polyline(int vertices) { }
        protected internal Polyline(IntPtr p, bool a) : base(p, a) { }
        internal List<Point2d> Pts => GL<Point2d>("Pts");
        internal List<double> Bulges { get { var b = GL<double>("Bulges"); while (b.Count < Pts.Count) b.Add(0); return b; } }
        public int NumberOfVertices => Pts.Count;
        public override bool Closed { get => G("Closed", false); set => S("Closed", value); }
        public double Elevation { get => G("Elevation", 0.0); set => S("Elevation", value); }
        public Vector3d Normal { get => Vector3d.ZAxis; set { } }
        public double ConstantWidth { get => G("ConstantWidth", 0.0); set => S("ConstantWidth", value); }
        public bool HasBulges => Bulges.Any(b => b != 0);
        internal override double Z => Elevation;
        public double Length => TotalLength;
        /// <summary>
        /// The start and end widths are dropped in this stub, while AutoCAD stores them for each
        /// vertex.
        /// </summary>
        public void AddVertexAt(int index, Point2d pt, double bulge, double startWidth, double endWidth)
        {
            var b = Bulges; Pts.Insert(index, pt); b.Insert(index, bulge);
        }
        public void RemoveVertexAt(int index) { var b = Bulges; Pts.RemoveAt(index); b.RemoveAt(index); }
        public Point2d GetPoint2dAt(int i) => Pts[Check(i)];
        public Point3d GetPoint3dAt(int i) { var p = Pts[Check(i)]; return new Point3d(p.X, p.Y, Elevation); }
        public void SetPointAt(int i, Point2d p) => Pts[Check(i)] = p;
        public double GetBulgeAt(int i) => Bulges[Check(i)];
        public void SetBulgeAt(int i, double b) => Bulges[Check(i)] = b;
        /// <summary>
        /// Widths always read as zero and the setters do nothing in this stub, unlike AutoCAD,
        /// which keeps a start and end width for each vertex.
        /// </summary>
        public double GetStartWidthAt(int i) => 0;
        public double GetEndWidthAt(int i) => 0;
        public void SetStartWidthAt(int i, double w) { }
        public void SetEndWidthAt(int i, double w) { }
        int Check(int i) { if (i < 0 || i >= Pts.Count) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "vertex index out of range"); return i; }
        int SegCount => Closed ? Pts.Count : Math.Max(0, Pts.Count - 1);
        public SegmentType GetSegmentType(int i)
        {
            if (i >= SegCount) return SegmentType.Empty;
            var s = Seg(i);
            return s.A.DistanceTo(s.B) < 1e-12 ? SegmentType.Coincident : s.IsArc ? SegmentType.Arc : SegmentType.Line;
        }
        Seg Seg(int i) => new Seg(Pts[i], Pts[(i + 1) % Pts.Count], Bulges[i]);
        public LineSegment3d GetLineSegmentAt(int i) { var s = Seg(Check(i)); return new LineSegment3d(new Point3d(s.A.X, s.A.Y, Elevation), new Point3d(s.B.X, s.B.Y, Elevation)); }
        public LineSegment2d GetLineSegment2dAt(int i) { var s = Seg(Check(i)); return new LineSegment2d(s.A, s.B); }
        public CircularArc2d GetArcSegment2dAt(int i) { var s = Seg(Check(i)); var c = s.Center; var a0 = Math.Atan2(s.A.Y - c.Y, s.A.X - c.X); return new CircularArc2d(c, s.Radius, a0, a0 + s.Angle); }
        public CircularArc3d GetArcSegmentAt(int i) { var a = GetArcSegment2dAt(i); return new CircularArc3d(new Point3d(a.Center.X, a.Center.Y, Elevation), Vector3d.ZAxis, Vector3d.XAxis, a.Radius, a.StartAngle, a.EndAngle); }
        internal override List<Seg> Segs() => Enumerable.Range(0, SegCount).Select(Seg).ToList();
        public override double EndParam => SegCount;
        public override Point3d StartPoint { get => GetPoint3dAt(0); set => SetPointAt(0, value.Convert2d()); }
        public override Point3d EndPoint { get => Closed ? GetPoint3dAt(0) : GetPoint3dAt(Pts.Count - 1); set => SetPointAt(Pts.Count - 1, value.Convert2d()); }
        public override void TransformBy(Matrix3d m)
        {
            var mir = m.Mirrors;
            for (int i = 0; i < Pts.Count; i++) Pts[i] = new Point3d(Pts[i].X, Pts[i].Y, Elevation).TransformBy(m).Convert2d();
            if (mir) { var b = Bulges; for (int i = 0; i < b.Count; i++) b[i] = -b[i]; }
            Elevation = new Point3d(0, 0, Elevation).TransformBy(m).Z;
        }
    }

    public class Region : Entity
    {
        public Region() { }
        protected internal Region(IntPtr p, bool a) : base(p, a) { }
        /// <summary>Boundary polygons (arcs flattened): outer loops counter-clockwise, holes clockwise.</summary>
        internal List<List<Point2d>> Loops => GL<List<Point2d>>("Loops");
        public double Area => Math.Abs(Loops.Sum(l => Geo.SignedArea(l)));
        public double Perimeter => Loops.Sum(l => Geo.LoopSegs(l).Sum(s => s.Length));
        public bool IsNull => Loops.Count == 0;
        internal override IEnumerable<Point3d> ExtentPoints() => Loops.SelectMany(l => l).Select(p => new Point3d(p.X, p.Y, 0));
        public static DBObjectCollection CreateFromCurves(DBObjectCollection curves)
        {
            var res = new DBObjectCollection();
            foreach (var loop in Geo.Loops(curves.L.OfType<Curve>()))
            {
                var poly = Geo.Polygon(loop);
                if (Geo.SignedArea(poly) < 0) poly.Reverse();
                var r = new Region(); r.S("Loops", new List<List<Point2d>> { poly });
                if (curves.Count > 0 && curves[0] is Entity e0) r.S("Layer", e0.Layer);
                res.Add(r);
            }
            if (res.Count == 0) throw new Autodesk.AutoCAD.Runtime.Exception(ErrorStatus.InvalidInput, "no closed loop");
            return res;
        }
        /// <summary>Like the host, the argument region is emptied by the operation.</summary>
        public void BooleanOperation(BooleanOperationType op, Region other)
        {
            var a = Geo.ToPaths(Loops); var b = Geo.ToPaths(other.Loops);
            var ct = op == BooleanOperationType.BoolUnite ? ClipType.Union : op == BooleanOperationType.BoolIntersect ? ClipType.Intersection : ClipType.Difference;
            var r = Clipper.BooleanOp(ct, a, b, FillRule.NonZero, 6);
            S("Loops", Geo.FromPaths(r).Where(l => l.Count > 2).ToList());
            other.S("Loops", new List<List<Point2d>>());
        }
        public override void TransformBy(Matrix3d m)
        {
            var loops = Loops.Select(l => l.Select(p => new Point3d(p.X, p.Y, 0).TransformBy(m).Convert2d()).ToList()).ToList();
            if (m.Mirrors) loops.ForEach(l => l.Reverse());
            S("Loops", loops);
        }
        public override void Explode(DBObjectCollection result)
        {
            if (Loops.Count > 1) { foreach (var l in Loops) { var r = new Region(); r.S("Loops", new List<List<Point2d>> { new List<Point2d>(l) }); result.Add(r); } return; }
            // Loops hold flattened polygons, so a single-loop region explodes into straight Lines
            // only in this stub, while AutoCAD gives back its arcs as Arc objects.
            foreach (var l in Loops) foreach (var s in Geo.LoopSegs(l)) result.Add(new Line(s.A.Convert3d(), s.B.Convert3d()) { Layer = Layer });
        }
        public Point3d Centroid2d()
        {
            double ax = 0, ay = 0, a = 0;
            foreach (var l in Loops) for (int i = 0; i < l.Count; i++) { var p = l[i]; var q = l[(i + 1) % l.Count]; var c = p.X * q.Y - q.X * p.Y; a += c; ax += (p.X + q.X) * c; ay += (p.Y + q.Y) * c; }
            return new Point3d(ax / (3 * a), ay / (3 * a), 0);
        }
    }

    public enum HatchPatternType { UserDefined = 0, PreDefined = 1, CustomDefined = 2 }
    [Flags] public enum HatchLoopTypes { Default = 0, External = 1, Polyline = 2, Derived = 4, Textbox = 8, Outermost = 16 }
    public enum HatchObjectType { HatchObject = 0, GradientObject = 1 }

    public class BulgeVertex
    {
        public BulgeVertex(Point2d v, double bulge) { Vertex = v; Bulge = bulge; }
        public Point2d Vertex { get; set; }
        public double Bulge { get; set; }
    }
    public class BulgeVertexCollection : System.Collections.ObjectModel.Collection<BulgeVertex> { }

    public class HatchLoop
    {
        internal HatchLoop(List<Seg> segs, HatchLoopTypes type) { this.segs = segs; LoopType = type; }
        private readonly List<Seg> segs;
        public HatchLoopTypes LoopType { get; }
        /// <summary>
        /// Fixed to true in this stub, while AutoCAD gives true only for loops that are stored as
        /// polyline vertices rather than as edge curves.
        /// </summary>
        public bool IsPolyline => true;
        public BulgeVertexCollection Polyline { get { var c = new BulgeVertexCollection(); foreach (var s in segs) c.Add(new BulgeVertex(s.A, s.Bulge)); return c; } }
        public Curve2dCollection Curves { get { var c = new Curve2dCollection(); foreach (var s in segs) c.Add(s.IsArc ? (Curve2d)new CircularArc2d(s.Center, s.Radius, Math.Atan2(s.A.Y - s.Center.Y, s.A.X - s.Center.X), Math.Atan2(s.A.Y - s.Center.Y, s.A.X - s.Center.X) + s.Angle) : new LineSegment2d(s.A, s.B)); return c; } }
    }
    public class Curve2dCollection : System.Collections.ObjectModel.Collection<Curve2d> { }

    public class Hatch : Entity
    {
        public Hatch() { }
        protected internal Hatch(IntPtr p, bool a) : base(p, a) { }
        /// <summary>Loops as closed vertex lists with their bulges.</summary>
        internal List<List<Point2d>> LoopPts => GL<List<Point2d>>("Loops");
        internal List<List<double>> LoopBulges => GL<List<double>>("LoopBulges");
        internal List<int> LoopTypes => GL<int>("LoopTypes");
        public string PatternName => G("PatternName", "SOLID");
        public HatchPatternType PatternType => (HatchPatternType)G("PatternType", 1);
        public double PatternScale { get => G("PatternScale", 1.0); set => S("PatternScale", value); }
        public double PatternAngle { get => G("PatternAngle", 0.0); set => S("PatternAngle", value); }
        public double PatternSpace { get => G("PatternSpace", 1.0); set => S("PatternSpace", value); }
        public bool Associative { get => G("Associative", false); set => S("Associative", value); }
        public HatchObjectType HatchObjectType { get => (HatchObjectType)G("HatchObjectType", 0); set => S("HatchObjectType", (int)value); }
        public Vector3d Normal { get => Vector3d.ZAxis; set { } }
        public double Elevation { get => G("Elevation", 0.0); set => S("Elevation", value); }
        public Colors.Color BackgroundColor { get => G("BackgroundColor", Colors.Color.FromColorIndex(Colors.ColorMethod.None, 257)); set => S("BackgroundColor", value); }
        public void SetHatchPattern(HatchPatternType type, string name) { S("PatternType", (int)type); S("PatternName", name); }
        public int NumberOfLoops => LoopPts.Count;
        internal List<Seg> LoopSegs(int i) { var p = LoopPts[i]; var b = LoopBulges[i]; return Enumerable.Range(0, p.Count).Select(k => new Seg(p[k], p[(k + 1) % p.Count], k < b.Count ? b[k] : 0)).ToList(); }
        public HatchLoop GetLoopAt(int i) => new HatchLoop(LoopSegs(i), (HatchLoopTypes)LoopTypes[i]);
        internal void AddLoop(List<Seg> segs, HatchLoopTypes type)
        {
            LoopPts.Add(segs.Select(s => s.A).ToList()); LoopBulges.Add(segs.Select(s => s.Bulge).ToList()); LoopTypes.Add((int)type);
        }
        public void AppendLoop(HatchLoopTypes type, ObjectIdCollection ids)
        {
            var curves = ids.L.Select(id => (Curve)id.Db.Open(id, false)).ToList();
            foreach (var l in Geo.Loops(curves)) AddLoop(l, type);
        }
        public void AppendLoop(HatchLoopTypes type, Point2dCollection vertices, DoubleCollection bulges)
        {
            var pts = vertices.L.ToList();
            if (pts.Count > 1 && pts[0].DistanceTo(pts[pts.Count - 1]) < 1e-9) pts.RemoveAt(pts.Count - 1);
            AddLoop(pts.Select((p, k) => new Seg(p, pts[(k + 1) % pts.Count], k < bulges.Count ? bulges[k] : 0)).ToList(), type);
        }
        public void AppendLoop(HatchLoop loop) => AddLoop(loop.Polyline.Select((v, k) => new Seg(v.Vertex, loop.Polyline[(k + 1) % loop.Polyline.Count].Vertex, v.Bulge)).ToList(), loop.LoopType);
        public void RemoveLoopAt(int i) { LoopPts.RemoveAt(i); LoopBulges.RemoveAt(i); LoopTypes.RemoveAt(i); }
        /// <summary>
        /// Does nothing in this stub, while AutoCAD computes the pattern fill from the loops.
        /// </summary>
        public void EvaluateHatch(bool underestimateNumLines) { }
        public double Area
        {
            get
            {
                // even-odd: the outer loops add, islands inside them subtract
                var paths = Geo.ToPaths(Enumerable.Range(0, NumberOfLoops).Select(i => Geo.Polygon(LoopSegs(i))).ToList());
                var u = Clipper.Union(paths, FillRule.EvenOdd);
                return Math.Abs(u.Sum(p => Clipper.Area(p)));
            }
        }
        internal override IEnumerable<Point3d> ExtentPoints() => Enumerable.Range(0, NumberOfLoops).SelectMany(i => Geo.ExtentPoints(LoopSegs(i), Elevation));
        public override void TransformBy(Matrix3d m)
        {
            var loops = Enumerable.Range(0, NumberOfLoops).Select(i => LoopSegs(i).Select(s => s.Transform(m)).ToList()).ToList();
            var types = LoopTypes.ToList();
            S("Loops", new List<List<Point2d>>()); S("LoopBulges", new List<List<double>>()); S("LoopTypes", new List<int>());
            for (int i = 0; i < loops.Count; i++) AddLoop(loops[i], (HatchLoopTypes)types[i]);
        }
    }
}
