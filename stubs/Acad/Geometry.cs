// Stand-in for the CAD host's managed geometry API (Autodesk.AutoCAD.Geometry): plain value types
// with real math, written from what the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace Autodesk.AutoCAD.Geometry
{
    public class Tolerance
    {
        public Tolerance(double equalVector, double equalPoint) { EqualVector = equalVector; EqualPoint = equalPoint; }
        public double EqualVector { get; }
        public double EqualPoint { get; }
        public static Tolerance Global { get; set; } = new Tolerance(1e-10, 1e-10);
    }

    public struct Vector2d
    {
        public double X, Y;
        public Vector2d(double x, double y) { X = x; Y = y; }
        public static Vector2d XAxis => new Vector2d(1, 0);
        public static Vector2d YAxis => new Vector2d(0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y);
        public double Angle { get { var a = Math.Atan2(Y, X); return a < 0 ? a + 2 * Math.PI : a; } }
        public Vector2d GetNormal() { var l = Length; return l == 0 ? this : new Vector2d(X / l, Y / l); }
        public double DotProduct(Vector2d v) => X * v.X + Y * v.Y;
        public double GetAngleTo(Vector2d v) { var c = DotProduct(v) / (Length * v.Length); return Math.Acos(Math.Max(-1, Math.Min(1, c))); }
        public Vector2d GetPerpendicularVector() => new Vector2d(-Y, X);
        public Vector2d Negate() => new Vector2d(-X, -Y);
        public Vector2d Add(Vector2d v) => this + v;
        public Vector3d Convert3d() => new Vector3d(X, Y, 0);
        public bool IsParallelTo(Vector2d v) => Math.Abs(X * v.Y - Y * v.X) <= 1e-9 * Length * v.Length;
        public Vector2d RotateBy(double a) => new Vector2d(X * Math.Cos(a) - Y * Math.Sin(a), X * Math.Sin(a) + Y * Math.Cos(a));
        public static Vector2d operator +(Vector2d a, Vector2d b) => new Vector2d(a.X + b.X, a.Y + b.Y);
        public static Vector2d operator -(Vector2d a, Vector2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static Vector2d operator -(Vector2d a) => new Vector2d(-a.X, -a.Y);
        public static Vector2d operator *(Vector2d a, double f) => new Vector2d(a.X * f, a.Y * f);
        public static Vector2d operator *(double f, Vector2d a) => new Vector2d(a.X * f, a.Y * f);
        public static Vector2d operator /(Vector2d a, double f) => new Vector2d(a.X / f, a.Y / f);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1})", X, Y);
    }

    public struct Point2d
    {
        public double X, Y;
        public Point2d(double x, double y) { X = x; Y = y; }
        public static Point2d Origin => new Point2d(0, 0);
        public double DistanceTo(Point2d p) => (p - this).Length;
        public double GetDistanceTo(Point2d p) => DistanceTo(p);
        public Vector2d GetVectorTo(Point2d p) => p - this;
        public Point2d Add(Vector2d v) => this + v;
        public Point2d Subtract(Vector2d v) => this - v;
        public Vector2d GetAsVector() => new Vector2d(X, Y);
        public bool IsEqualTo(Point2d p) => DistanceTo(p) <= Tolerance.Global.EqualPoint;
        public bool IsEqualTo(Point2d p, Tolerance t) => DistanceTo(p) <= t.EqualPoint;
        public Point3d Convert3d() => new Point3d(X, Y, 0);
        public Point2d RotateBy(double a, Point2d c) => c + (this - c).RotateBy(a);
        public static Vector2d operator -(Point2d a, Point2d b) => new Vector2d(a.X - b.X, a.Y - b.Y);
        public static Point2d operator +(Point2d a, Vector2d v) => new Point2d(a.X + v.X, a.Y + v.Y);
        public static Point2d operator -(Point2d a, Vector2d v) => new Point2d(a.X - v.X, a.Y - v.Y);
        /// <summary>
        /// This compares coordinates exactly. AutoCAD's Point2d equality operator compares within
        /// Tolerance.Global, so two points that differ only by rounding count as unequal in this
        /// stub but equal in the host.
        /// </summary>
        public static bool operator ==(Point2d a, Point2d b) => a.X == b.X && a.Y == b.Y;
        public static bool operator !=(Point2d a, Point2d b) => !(a == b);
        public override bool Equals(object o) => o is Point2d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 31);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1})", X, Y);
    }

    public struct Vector3d
    {
        public double X, Y, Z;
        public Vector3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public static Vector3d XAxis => new Vector3d(1, 0, 0);
        public static Vector3d YAxis => new Vector3d(0, 1, 0);
        public static Vector3d ZAxis => new Vector3d(0, 0, 1);
        public double Length => Math.Sqrt(X * X + Y * Y + Z * Z);
        public Vector3d GetNormal() { var l = Length; return l == 0 ? this : this / l; }
        public double DotProduct(Vector3d v) => X * v.X + Y * v.Y + Z * v.Z;
        public Vector3d CrossProduct(Vector3d v) => new Vector3d(Y * v.Z - Z * v.Y, Z * v.X - X * v.Z, X * v.Y - Y * v.X);
        public double GetAngleTo(Vector3d v) { var c = DotProduct(v) / (Length * v.Length); return Math.Acos(Math.Max(-1, Math.Min(1, c))); }
        public double GetAngleTo(Vector3d v, Vector3d refAxis)
        {
            var a = GetAngleTo(v);
            return CrossProduct(v).DotProduct(refAxis) < 0 ? 2 * Math.PI - a : a;
        }
        public bool IsParallelTo(Vector3d v) => CrossProduct(v).Length <= 1e-9 * Length * v.Length;
        /// <summary>
        /// The tolerance argument is ignored and the fixed relative test of the overload above is
        /// used instead. AutoCAD applies the tolerance that is passed in.
        /// </summary>
        public bool IsParallelTo(Vector3d v, Tolerance t) => IsParallelTo(v);
        public bool IsPerpendicularTo(Vector3d v) => Math.Abs(DotProduct(v)) <= 1e-9 * Length * v.Length;
        public bool IsCodirectionalTo(Vector3d v) => IsParallelTo(v) && DotProduct(v) > 0;
        public bool IsZeroLength() => Length <= Tolerance.Global.EqualVector;
        public Vector3d Negate() => -this;
        public Vector3d GetPerpendicularVector() => Math.Abs(X) < 0.9 ? CrossProduct(XAxis).GetNormal() : CrossProduct(YAxis).GetNormal();
        public Vector2d Convert2d() => new Vector2d(X, Y);
        public Vector3d TransformBy(Matrix3d m) => m.Apply(this, false);
        public Vector3d RotateBy(double a, Vector3d axis) => TransformBy(Matrix3d.Rotation(a, axis, Point3d.Origin));
        public static Vector3d operator +(Vector3d a, Vector3d b) => new Vector3d(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
        public static Vector3d operator -(Vector3d a, Vector3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Vector3d operator -(Vector3d a) => new Vector3d(-a.X, -a.Y, -a.Z);
        public static Vector3d operator *(Vector3d a, double f) => new Vector3d(a.X * f, a.Y * f, a.Z * f);
        public static Vector3d operator *(double f, Vector3d a) => a * f;
        public static Vector3d operator /(Vector3d a, double f) => new Vector3d(a.X / f, a.Y / f, a.Z / f);
        /// <summary>
        /// Components are compared exactly here. AutoCAD's Vector3d equality operator compares
        /// within Tolerance.Global.
        /// </summary>
        public static bool operator ==(Vector3d a, Vector3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Vector3d a, Vector3d b) => !(a == b);
        public override bool Equals(object o) => o is Vector3d v && v == this;
        public override int GetHashCode() => X.GetHashCode() ^ Y.GetHashCode() ^ Z.GetHashCode();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    public struct Point3d
    {
        public double X, Y, Z;
        public Point3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public Point3d(double[] xyz) { X = xyz[0]; Y = xyz[1]; Z = xyz.Length > 2 ? xyz[2] : 0; }
        public static Point3d Origin => new Point3d(0, 0, 0);
        public double DistanceTo(Point3d p) => (p - this).Length;
        public Vector3d GetVectorTo(Point3d p) => p - this;
        public Point3d Add(Vector3d v) => this + v;
        public Point3d Subtract(Vector3d v) => this - v;
        public Vector3d GetAsVector() => new Vector3d(X, Y, Z);
        public bool IsEqualTo(Point3d p) => DistanceTo(p) <= Tolerance.Global.EqualPoint;
        public bool IsEqualTo(Point3d p, Tolerance t) => DistanceTo(p) <= t.EqualPoint;
        public Point2d Convert2d() => new Point2d(X, Y);
        /// <summary>
        /// The plane argument is ignored here and X and Y are copied unchanged. AutoCAD instead
        /// expresses the point in the plane's own coordinate system, so results differ for any
        /// plane other than the world XY plane.
        /// </summary>
        public Point2d Convert2d(Plane plane) => new Point2d(X, Y);
        public Point3d TransformBy(Matrix3d m) => m.Apply(this);
        public Point3d RotateBy(double a, Vector3d axis, Point3d c) => TransformBy(Matrix3d.Rotation(a, axis, c));
        public Point3d MultiplyBy(double f) => new Point3d(X * f, Y * f, Z * f);
        public double this[int i] => i == 0 ? X : i == 1 ? Y : Z;
        public double[] ToArray() => new[] { X, Y, Z };
        public static Vector3d operator -(Point3d a, Point3d b) => new Vector3d(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
        public static Point3d operator +(Point3d a, Vector3d v) => new Point3d(a.X + v.X, a.Y + v.Y, a.Z + v.Z);
        public static Point3d operator -(Point3d a, Vector3d v) => new Point3d(a.X - v.X, a.Y - v.Y, a.Z - v.Z);
        /// <summary>
        /// Coordinates are compared exactly here. AutoCAD's Point3d equality operator compares
        /// within Tolerance.Global. The same applies to Equals below, so a Point3dCollection lookup
        /// with Contains or IndexOf also needs bit-identical points in this stub.
        /// </summary>
        public static bool operator ==(Point3d a, Point3d b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
        public static bool operator !=(Point3d a, Point3d b) => !(a == b);
        public override bool Equals(object o) => o is Point3d p && p == this;
        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 31) ^ (Z.GetHashCode() * 17);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    public struct Scale3d
    {
        public double X, Y, Z;
        public Scale3d(double f) { X = Y = Z = f; }
        public Scale3d(double x, double y, double z) { X = x; Y = y; Z = z; }
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0},{1},{2})", X, Y, Z);
    }

    /// <summary>4x4 row-major affine matrix.</summary>
    public struct Matrix3d
    {
        private double[] m;
        private double[] M => m ?? (m = new double[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });
        private Matrix3d(double[] v) { m = v; }
        public static Matrix3d Identity => new Matrix3d(null);
        public double this[int r, int c] => M[r * 4 + c];
        internal Point3d Apply(Point3d p) => new Point3d(M[0] * p.X + M[1] * p.Y + M[2] * p.Z + M[3], M[4] * p.X + M[5] * p.Y + M[6] * p.Z + M[7], M[8] * p.X + M[9] * p.Y + M[10] * p.Z + M[11]);
        internal Vector3d Apply(Vector3d p, bool _) => new Vector3d(M[0] * p.X + M[1] * p.Y + M[2] * p.Z, M[4] * p.X + M[5] * p.Y + M[6] * p.Z, M[8] * p.X + M[9] * p.Y + M[10] * p.Z);
        /// <summary>Uniform scale factor of the linear part (length of the transformed X axis).</summary>
        internal double ScaleFactor => Apply(Vector3d.XAxis, false).Length;
        internal bool Mirrors => Apply(Vector3d.XAxis, false).CrossProduct(Apply(Vector3d.YAxis, false)).Z < 0;
        public static Matrix3d operator *(Matrix3d a, Matrix3d b)
        {
            var r = new double[16];
            for (int i = 0; i < 4; i++) for (int j = 0; j < 4; j++) { double s = 0; for (int k = 0; k < 4; k++) s += a.M[i * 4 + k] * b.M[k * 4 + j]; r[i * 4 + j] = s; }
            return new Matrix3d(r);
        }
        public Matrix3d PreMultiplyBy(Matrix3d l) => l * this;
        public Matrix3d PostMultiplyBy(Matrix3d r) => this * r;
        public static Matrix3d Displacement(Vector3d v) => new Matrix3d(new double[] { 1, 0, 0, v.X, 0, 1, 0, v.Y, 0, 0, 1, v.Z, 0, 0, 0, 1 });
        public static Matrix3d Scaling(double f, Point3d c) => Displacement(c.GetAsVector()) * new Matrix3d(new double[] { f, 0, 0, 0, 0, f, 0, 0, 0, 0, f, 0, 0, 0, 0, 1 }) * Displacement(-c.GetAsVector());
        public static Matrix3d Rotation(double a, Vector3d axis, Point3d c)
        {
            var u = axis.GetNormal(); double cs = Math.Cos(a), sn = Math.Sin(a), t = 1 - cs;
            var r = new Matrix3d(new double[] {
                t*u.X*u.X+cs, t*u.X*u.Y-sn*u.Z, t*u.X*u.Z+sn*u.Y, 0,
                t*u.X*u.Y+sn*u.Z, t*u.Y*u.Y+cs, t*u.Y*u.Z-sn*u.X, 0,
                t*u.X*u.Z-sn*u.Y, t*u.Y*u.Z+sn*u.X, t*u.Z*u.Z+cs, 0, 0,0,0,1 });
            return Displacement(c.GetAsVector()) * r * Displacement(-c.GetAsVector());
        }
        /// <summary>
        /// Only the X and Y of the direction are used, and Z passes through unchanged. The result
        /// is a reflection within the XY plane across the line's projection. AutoCAD mirrors about
        /// the 3D line itself, which is a half turn about that line and also flips Z for a line
        /// lying in the XY plane.
        /// </summary>
        public static Matrix3d Mirroring(Line3d line)
        {
            var d = line.Direction.GetNormal(); var p = line.PointOnLine;
            var r = new Matrix3d(new double[] { 2*d.X*d.X-1, 2*d.X*d.Y, 0, 0, 2*d.X*d.Y, 2*d.Y*d.Y-1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 });
            return Displacement(p.GetAsVector()) * r * Displacement(-p.GetAsVector());
        }
        public static Matrix3d AlignCoordinateSystem(Point3d o1, Vector3d x1, Vector3d y1, Vector3d z1, Point3d o2, Vector3d x2, Vector3d y2, Vector3d z2)
            => FromCs(o2, x2, y2, z2) * FromCs(o1, x1, y1, z1).Inverse();
        static Matrix3d FromCs(Point3d o, Vector3d x, Vector3d y, Vector3d z)
            => new Matrix3d(new double[] { x.X, y.X, z.X, o.X, x.Y, y.Y, z.Y, o.Y, x.Z, y.Z, z.Z, o.Z, 0, 0, 0, 1 });
        public static Matrix3d PlaneToWorld(Vector3d normal)
        {
            var z = normal.GetNormal();
            var x = Math.Abs(z.X) < 1.0 / 64 && Math.Abs(z.Y) < 1.0 / 64 ? Vector3d.YAxis.CrossProduct(z).GetNormal() : Vector3d.ZAxis.CrossProduct(z).GetNormal();
            return FromCs(Point3d.Origin, x, z.CrossProduct(x), z);
        }
        public static Matrix3d PlaneToWorld(Plane p) => PlaneToWorld(p.Normal) is var m ? Displacement(p.PointOnPlane.GetAsVector()) * m : Identity;
        public static Matrix3d WorldToPlane(Vector3d normal) => PlaneToWorld(normal).Inverse();
        public static Matrix3d WorldToPlane(Plane p) => PlaneToWorld(p).Inverse();
        public Matrix3d Inverse()
        {
            // affine inverse: invert the 3x3 linear part, then the translation
            double a = M[0], b = M[1], c = M[2], d = M[4], e = M[5], f = M[6], g = M[8], h = M[9], i = M[10];
            double det = a * (e * i - f * h) - b * (d * i - f * g) + c * (d * h - e * g);
            var r = new double[] { (e*i-f*h)/det, (c*h-b*i)/det, (b*f-c*e)/det, 0, (f*g-d*i)/det, (a*i-c*g)/det, (c*d-a*f)/det, 0, (d*h-e*g)/det, (b*g-a*h)/det, (a*e-b*d)/det, 0, 0, 0, 0, 1 };
            var inv = new Matrix3d(r);
            var t = inv.Apply(new Vector3d(M[3], M[7], M[11]), false);
            r[3] = -t.X; r[7] = -t.Y; r[11] = -t.Z;
            return inv;
        }
        public Vector3d Translation => new Vector3d(M[3], M[7], M[11]);
    }

    public class Plane
    {
        public Plane() : this(Point3d.Origin, Vector3d.ZAxis) { }
        public Plane(Point3d origin, Vector3d normal) { PointOnPlane = origin; Normal = normal.GetNormal(); }
        public Point3d PointOnPlane { get; }
        public Vector3d Normal { get; }
    }

    public class Point3dCollection : IEnumerable
    {
        internal readonly List<Point3d> L = new List<Point3d>();
        public Point3dCollection() { }
        public Point3dCollection(Point3d[] pts) { L.AddRange(pts); }
        public int Count => L.Count;
        public Point3d this[int i] { get => L[i]; set => L[i] = value; }
        public int Add(Point3d p) { L.Add(p); return L.Count - 1; }
        public void Insert(int i, Point3d p) => L.Insert(i, p);
        public void RemoveAt(int i) => L.RemoveAt(i);
        public void Clear() => L.Clear();
        public bool Contains(Point3d p) => L.Contains(p);
        public int IndexOf(Point3d p) => L.IndexOf(p);
        public void Dispose() { }
        public IEnumerator GetEnumerator() => L.GetEnumerator();
    }

    public class Point2dCollection : IEnumerable
    {
        internal readonly List<Point2d> L = new List<Point2d>();
        public int Count => L.Count;
        public Point2d this[int i] { get => L[i]; set => L[i] = value; }
        public int Add(Point2d p) { L.Add(p); return L.Count - 1; }
        public IEnumerator GetEnumerator() => L.GetEnumerator();
    }

    public class DoubleCollection : IEnumerable
    {
        internal readonly List<double> L = new List<double>();
        public int Count => L.Count;
        public double this[int i] => L[i];
        public int Add(double d) { L.Add(d); return L.Count - 1; }
        public IEnumerator GetEnumerator() => L.GetEnumerator();
    }

    public abstract class Entity3d : IDisposable { public void Dispose() { } }
    public abstract class Curve3d : Entity3d { }
    public abstract class Curve2d : IDisposable { public void Dispose() { } }

    public class Line3d : Curve3d
    {
        public Line3d(Point3d p, Vector3d dir) { PointOnLine = p; Direction = dir; }
        public Line3d(Point3d a, Point3d b) : this(a, b - a) { }
        public Point3d PointOnLine { get; }
        public Vector3d Direction { get; }
    }

    public class LineSegment3d : Curve3d
    {
        public LineSegment3d(Point3d s, Point3d e) { StartPoint = s; EndPoint = e; }
        public Point3d StartPoint { get; }
        public Point3d EndPoint { get; }
        public Point3d MidPoint => StartPoint + (EndPoint - StartPoint) / 2;
        public double Length => StartPoint.DistanceTo(EndPoint);
        public Vector3d Direction => (EndPoint - StartPoint).GetNormal();
        public PointOnCurve3d GetClosestPointTo(Point3d p)
        {
            var d = EndPoint - StartPoint;
            var t = d.Length == 0 ? 0 : Math.Max(0, Math.Min(1, (p - StartPoint).DotProduct(d) / d.DotProduct(d)));
            return new PointOnCurve3d(StartPoint + d * t);
        }
    }

    public class PointOnCurve3d
    {
        internal PointOnCurve3d(Point3d p) { Point = p; }
        public Point3d Point { get; }
    }

    public class LineSegment2d : Curve2d
    {
        public LineSegment2d(Point2d s, Point2d e) { StartPoint = s; EndPoint = e; }
        public Point2d StartPoint { get; }
        public Point2d EndPoint { get; }
        public Point2d MidPoint => StartPoint + (EndPoint - StartPoint) / 2;
        public double Length => StartPoint.DistanceTo(EndPoint);
        public Vector2d Direction => (EndPoint - StartPoint).GetNormal();
    }

    public class CircularArc2d : Curve2d
    {
        public CircularArc2d(Point2d center, double radius, double start, double end) { Center = center; Radius = radius; StartAngle = start; EndAngle = end; }
        public Point2d Center { get; }
        public double Radius { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }
        public Point2d StartPoint => Center + new Vector2d(Math.Cos(StartAngle), Math.Sin(StartAngle)) * Radius;
        public Point2d EndPoint => Center + new Vector2d(Math.Cos(EndAngle), Math.Sin(EndAngle)) * Radius;
    }

    public class CircularArc3d : Curve3d
    {
        /// <summary>
        /// The reference vector is ignored here, and the normal is stored but not used for
        /// geometry. AutoCAD measures the start and end angles from the reference vector in the
        /// plane given by the normal.
        /// </summary>
        public CircularArc3d(Point3d center, Vector3d normal, Vector3d refVec, double radius, double start, double end) { Center = center; Normal = normal; Radius = radius; StartAngle = start; EndAngle = end; }
        public Point3d Center { get; }
        public Vector3d Normal { get; }
        public double Radius { get; }
        public double StartAngle { get; }
        public double EndAngle { get; }
        /// <summary>
        /// Start and end points are computed in the world XY plane at the centre's Z, whatever the
        /// normal is. AutoCAD places them in the arc's own plane, measured from its reference
        /// vector.
        /// </summary>
        public Point3d StartPoint => Center + new Vector3d(Math.Cos(StartAngle), Math.Sin(StartAngle), 0) * Radius;
        public Point3d EndPoint => Center + new Vector3d(Math.Cos(EndAngle), Math.Sin(EndAngle), 0) * Radius;
    }
}
