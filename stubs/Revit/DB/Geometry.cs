// Stand-in for the host's API (Revit): geometry that computes for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class XYZ
    {
        const double Eps = 1e-9;
        public XYZ() { }
        public XYZ(double x, double y, double z) { X = x; Y = y; Z = z; }
        public double X { get; }
        public double Y { get; }
        public double Z { get; }
        public double this[int i] => i == 0 ? X : i == 1 ? Y : Z;
        public static XYZ Zero => new XYZ(0, 0, 0);
        public static XYZ BasisX => new XYZ(1, 0, 0);
        public static XYZ BasisY => new XYZ(0, 1, 0);
        public static XYZ BasisZ => new XYZ(0, 0, 1);
        public bool IsZeroLength() => GetLength() < Eps;
        public bool IsUnitLength() => Math.Abs(GetLength() - 1) < 1e-6;
        public double GetLength() => Math.Sqrt(X * X + Y * Y + Z * Z);
        public XYZ Normalize() { var l = GetLength(); return l < Eps ? Zero : new XYZ(X / l, Y / l, Z / l); }
        public XYZ Add(XYZ o) => new XYZ(X + o.X, Y + o.Y, Z + o.Z);
        public XYZ Subtract(XYZ o) => new XYZ(X - o.X, Y - o.Y, Z - o.Z);
        public XYZ Multiply(double d) => new XYZ(X * d, Y * d, Z * d);
        public XYZ Divide(double d) => new XYZ(X / d, Y / d, Z / d);
        public XYZ Negate() => new XYZ(-X, -Y, -Z);
        public double DotProduct(XYZ o) => X * o.X + Y * o.Y + Z * o.Z;
        public XYZ CrossProduct(XYZ o) => new XYZ(Y * o.Z - Z * o.Y, Z * o.X - X * o.Z, X * o.Y - Y * o.X);
        public double TripleProduct(XYZ m, XYZ r) => DotProduct(m.CrossProduct(r));
        public double DistanceTo(XYZ o) => Subtract(o).GetLength();
        public double AngleTo(XYZ o)
        {
            var d = GetLength() * o.GetLength();
            return d < Eps ? 0 : Math.Acos(Math.Max(-1, Math.Min(1, DotProduct(o) / d)));
        }
        public double AngleOnPlaneTo(XYZ right, XYZ normal)
        {
            var n = normal.Normalize();
            var a = Subtract(n.Multiply(DotProduct(n))); var b = right.Subtract(n.Multiply(right.DotProduct(n)));
            var ang = Math.Atan2(n.DotProduct(a.CrossProduct(b)), a.DotProduct(b));
            return ang < 0 ? ang + 2 * Math.PI : ang;
        }
        public bool IsAlmostEqualTo(XYZ o) => IsAlmostEqualTo(o, 1e-9);
        public bool IsAlmostEqualTo(XYZ o, double tol) => o != null && Math.Abs(X - o.X) <= tol && Math.Abs(Y - o.Y) <= tol && Math.Abs(Z - o.Z) <= tol;
        public static bool IsWithinLengthLimits(XYZ p) => p != null && Math.Abs(p.X) < 1e9 && Math.Abs(p.Y) < 1e9 && Math.Abs(p.Z) < 1e9;
        public static XYZ operator +(XYZ a, XYZ b) => a.Add(b);
        public static XYZ operator -(XYZ a, XYZ b) => a.Subtract(b);
        public static XYZ operator -(XYZ a) => a.Negate();
        public static XYZ operator *(XYZ a, double d) => a.Multiply(d);
        public static XYZ operator *(double d, XYZ a) => a.Multiply(d);
        public static XYZ operator /(XYZ a, double d) => a.Divide(d);
        public override string ToString() => $"({X:0.000000000}, {Y:0.000000000}, {Z:0.000000000})";
    }

    public class UV
    {
        public UV() { }
        public UV(double u, double v) { U = u; V = v; }
        public double U { get; }
        public double V { get; }
        public double this[int i] => i == 0 ? U : V;
        public static UV Zero => new UV(0, 0);
        public static UV BasisU => new UV(1, 0);
        public static UV BasisV => new UV(0, 1);
        public double GetLength() => Math.Sqrt(U * U + V * V);
        public UV Normalize() { var l = GetLength(); return l == 0 ? Zero : new UV(U / l, V / l); }
        public UV Add(UV o) => new UV(U + o.U, V + o.V);
        public UV Subtract(UV o) => new UV(U - o.U, V - o.V);
        public UV Multiply(double d) => new UV(U * d, V * d);
        public double DotProduct(UV o) => U * o.U + V * o.V;
        public double CrossProduct(UV o) => U * o.V - V * o.U;
        public double DistanceTo(UV o) => Subtract(o).GetLength();
        public bool IsAlmostEqualTo(UV o) => Math.Abs(U - o.U) < 1e-9 && Math.Abs(V - o.V) < 1e-9;
        public static UV operator +(UV a, UV b) => a.Add(b);
        public static UV operator -(UV a, UV b) => a.Subtract(b);
        public static UV operator *(UV a, double d) => a.Multiply(d);
        public override string ToString() => $"({U}, {V})";
    }

    public class Transform : APIObject
    {
        public Transform(Transform source) { Origin = source.Origin; BasisX = source.BasisX; BasisY = source.BasisY; BasisZ = source.BasisZ; }
        Transform() { }
        public XYZ Origin { get; set; } = XYZ.Zero;
        public XYZ BasisX { get; set; } = XYZ.BasisX;
        public XYZ BasisY { get; set; } = XYZ.BasisY;
        public XYZ BasisZ { get; set; } = XYZ.BasisZ;
        public XYZ get_Basis(int i) => i == 0 ? BasisX : i == 1 ? BasisY : BasisZ;
        public static Transform Identity => new Transform();
        public bool IsIdentity => Origin.IsAlmostEqualTo(XYZ.Zero) && BasisX.IsAlmostEqualTo(XYZ.BasisX) && BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);
        public bool IsTranslation => BasisX.IsAlmostEqualTo(XYZ.BasisX) && BasisY.IsAlmostEqualTo(XYZ.BasisY) && BasisZ.IsAlmostEqualTo(XYZ.BasisZ);
        public double Scale => BasisX.GetLength();
        public double Determinant => BasisX.TripleProduct(BasisY, BasisZ);
        public static Transform CreateTranslation(XYZ v) => new Transform { Origin = v };
        public static Transform CreateRotation(XYZ axis, double angle) => CreateRotationAtPoint(axis, angle, XYZ.Zero);
        public static Transform CreateRotationAtPoint(XYZ axis, double angle, XYZ point)
        {
            var t = new Transform { BasisX = Rotate(XYZ.BasisX, axis, angle), BasisY = Rotate(XYZ.BasisY, axis, angle), BasisZ = Rotate(XYZ.BasisZ, axis, angle) };
            t.Origin = point.Subtract(t.OfVector(point));
            return t;
        }
        public static Transform CreateReflection(Plane plane)
        {
            var n = plane.Normal.Normalize();
            XYZ R(XYZ v) => v.Subtract(n.Multiply(2 * v.DotProduct(n)));
            var t = new Transform { BasisX = R(XYZ.BasisX), BasisY = R(XYZ.BasisY), BasisZ = R(XYZ.BasisZ) };
            t.Origin = plane.Origin.Subtract(t.OfVector(plane.Origin));
            return t;
        }
        static XYZ Rotate(XYZ v, XYZ axis, double a)
        {
            var k = axis.Normalize();
            return v.Multiply(Math.Cos(a)).Add(k.CrossProduct(v).Multiply(Math.Sin(a))).Add(k.Multiply(k.DotProduct(v) * (1 - Math.Cos(a))));
        }
        public XYZ OfVector(XYZ v) => BasisX.Multiply(v.X).Add(BasisY.Multiply(v.Y)).Add(BasisZ.Multiply(v.Z));
        public XYZ OfPoint(XYZ p) => Origin.Add(OfVector(p));
        public Transform Multiply(Transform r) => new Transform { BasisX = OfVector(r.BasisX), BasisY = OfVector(r.BasisY), BasisZ = OfVector(r.BasisZ), Origin = OfPoint(r.Origin) };
        public static Transform operator *(Transform a, Transform b) => a.Multiply(b);
        public Transform ScaleBasis(double s) => new Transform { Origin = Origin, BasisX = BasisX * s, BasisY = BasisY * s, BasisZ = BasisZ * s };
        public Transform Inverse
        {
            get
            {
                // rows of the inverse of the 3x3 basis matrix (columns BasisX, BasisY, BasisZ)
                double det = Determinant;
                var r0 = BasisY.CrossProduct(BasisZ) / det; var r1 = BasisZ.CrossProduct(BasisX) / det; var r2 = BasisX.CrossProduct(BasisY) / det;
                var t = new Transform { BasisX = new XYZ(r0.X, r1.X, r2.X), BasisY = new XYZ(r0.Y, r1.Y, r2.Y), BasisZ = new XYZ(r0.Z, r1.Z, r2.Z) };
                t.Origin = t.OfVector(Origin).Negate();
                return t;
            }
        }
        public bool AlmostEqual(Transform o) => Origin.IsAlmostEqualTo(o.Origin) && BasisX.IsAlmostEqualTo(o.BasisX) && BasisY.IsAlmostEqualTo(o.BasisY) && BasisZ.IsAlmostEqualTo(o.BasisZ);
    }

    public class BoundingBoxXYZ : APIObject
    {
        public BoundingBoxXYZ() { }
        public XYZ Min { get; set; } = XYZ.Zero;
        public XYZ Max { get; set; } = XYZ.Zero;
        public Transform Transform { get; set; } = Transform.Identity;
        public bool Enabled { get; set; } = true;
        /// <summary>
        /// Every bound reads as enabled and set_BoundEnabled drops its value in this stub, unlike
        /// Revit, which stores whether each minimum and maximum bound is enabled per dimension and
        /// reports that flag back.
        /// </summary>
        public bool get_MinEnabled(int dim) => true;
        public bool get_MaxEnabled(int dim) => true;
        public bool get_BoundEnabled(int b, int dim) => true;
        public void set_BoundEnabled(int b, int dim, bool v) { }
    }

    public class BoundingBoxUV : APIObject
    {
        public BoundingBoxUV() { }
        public BoundingBoxUV(double minU, double minV, double maxU, double maxV) { Min = new UV(minU, minV); Max = new UV(maxU, maxV); }
        public UV Min { get; set; } = UV.Zero;
        public UV Max { get; set; } = UV.Zero;
    }

    public class Outline : APIObject
    {
        public Outline(XYZ min, XYZ max) { MinimumPoint = min; MaximumPoint = max; }
        public Outline(Outline o) : this(o.MinimumPoint, o.MaximumPoint) { }
        public XYZ MinimumPoint { get; set; }
        public XYZ MaximumPoint { get; set; }
        public bool IsEmpty => MinimumPoint.X > MaximumPoint.X || MinimumPoint.Y > MaximumPoint.Y || MinimumPoint.Z > MaximumPoint.Z;
        public void AddPoint(XYZ p)
        {
            MinimumPoint = new XYZ(Math.Min(MinimumPoint.X, p.X), Math.Min(MinimumPoint.Y, p.Y), Math.Min(MinimumPoint.Z, p.Z));
            MaximumPoint = new XYZ(Math.Max(MaximumPoint.X, p.X), Math.Max(MaximumPoint.Y, p.Y), Math.Max(MaximumPoint.Z, p.Z));
        }
        public bool Contains(XYZ p, double tol) => p.X >= MinimumPoint.X - tol && p.Y >= MinimumPoint.Y - tol && p.Z >= MinimumPoint.Z - tol
            && p.X <= MaximumPoint.X + tol && p.Y <= MaximumPoint.Y + tol && p.Z <= MaximumPoint.Z + tol;
        public bool Intersects(Outline o, double tol) => !(o.MinimumPoint.X > MaximumPoint.X + tol || o.MaximumPoint.X < MinimumPoint.X - tol
            || o.MinimumPoint.Y > MaximumPoint.Y + tol || o.MaximumPoint.Y < MinimumPoint.Y - tol || o.MinimumPoint.Z > MaximumPoint.Z + tol || o.MaximumPoint.Z < MinimumPoint.Z - tol);
        public double GetDiagonalLength() => MaximumPoint.DistanceTo(MinimumPoint);
    }

    public class Plane : Surface
    {
        Plane(XYZ origin, XYZ x, XYZ y, XYZ normal) { Origin = origin; XVec = x; YVec = y; Normal = normal; }
        public XYZ Origin { get; }
        public XYZ Normal { get; }
        public XYZ XVec { get; }
        public XYZ YVec { get; }
        public static Plane CreateByNormalAndOrigin(XYZ normal, XYZ origin)
        {
            var n = normal.Normalize();
            var x = (Math.Abs(n.Z) < 0.99 ? XYZ.BasisZ.CrossProduct(n) : XYZ.BasisX.CrossProduct(n).CrossProduct(n).Negate()).Normalize();
            if (Math.Abs(n.Z) >= 0.99) x = XYZ.BasisY.CrossProduct(n).Normalize();
            return new Plane(origin, x, n.CrossProduct(x), n);
        }
        public static Plane CreateByOriginAndBasis(XYZ origin, XYZ basisX, XYZ basisY) => new Plane(origin, basisX.Normalize(), basisY.Normalize(), basisX.CrossProduct(basisY).Normalize());
        public static Plane CreateByThreePoints(XYZ a, XYZ b, XYZ c)
        {
            var x = (b - a).Normalize(); var n = x.CrossProduct(c - a).Normalize();
            return new Plane(a, x, n.CrossProduct(x), n);
        }
        public void Project(XYZ point, out UV uv, out double distance)
        {
            var d = point - Origin;
            uv = new UV(d.DotProduct(XVec), d.DotProduct(YVec));
            distance = Math.Abs(d.DotProduct(Normal));
        }
        public double SignedDistanceTo(XYZ p) => (p - Origin).DotProduct(Normal);
    }

    public abstract class Surface : APIObject { }

    public abstract class GeometryObject : APIObject
    {
        public ElementId GraphicsStyleId { get; set; } = ElementId.InvalidElementId;
        public int Id { get; set; } = -1;
        public Visibility Visibility { get; set; } = Visibility.Visible;
    }

    public enum Visibility { Invisible, Visible, Complex }

    public abstract class Curve : GeometryObject
    {
        protected bool bound = true;
        public bool IsBound => bound;
        /// <summary>
        /// IsCyclic is fixed at false here for every curve, arcs included, unlike Revit, where an
        /// arc is a cyclic curve with a period of 2π.
        /// </summary>
        public bool IsCyclic => false;
        public Reference Reference => new Reference(ElementId.InvalidElementId);
        public abstract XYZ GetEndPoint(int index);
        /// <summary>
        /// End parameters are fixed at 0 and 1 in this stub, and IsInside tests against that range.
        /// Yet the stub's own Evaluate with normalized false reads an angle for Arc and a distance
        /// for Line. In Revit, end parameters are given in the curve's raw parameterization, for
        /// example angles in radians for an arc.
        /// </summary>
        public double get_EndParameter(int index) => index == 0 ? 0 : 1;
        public abstract double Length { get; }
        public double ApproximateLength => Length;
        public double GetEndParameter(int index) => get_EndParameter(index);
        public Reference GetEndPointReference(int index) => Reference;
        public abstract XYZ Evaluate(double parameter, bool normalized);
        public abstract Transform ComputeDerivatives(double parameter, bool normalized);
        public abstract Curve CreateTransformed(Transform t);
        /// <summary>
        /// The base returns the same curve, unreversed. Only Line overrides it, so an Arc comes
        /// back with its ends in the original order. Revit instead returns a new curve that runs
        /// the other way.
        /// </summary>
        public virtual Curve CreateReversed() => this;
        public virtual IList<XYZ> Tessellate() => new List<XYZ> { GetEndPoint(0), GetEndPoint(1) };
        public abstract IntersectionResult Project(XYZ point);
        public double Distance(XYZ point) => Project(point).Distance;
        public virtual void MakeBound(double s, double e) { bound = true; }
        public virtual void MakeUnbound() { bound = false; }
        public Curve Clone() => CreateTransformed(Transform.Identity);
        public bool IsInside(double parameter) => parameter >= 0 && parameter <= 1;
        public SetComparisonResult Intersect(Curve other) => Intersect(other, out _);
        public virtual SetComparisonResult Intersect(Curve other, out IntersectionResultArray result)
        {
            result = null;
            var res = CurveMath.Intersect(this, other);
            if (res == null) return SetComparisonResult.Disjoint;
            if (res.Count == 0) return SetComparisonResult.Equal;
            result = new IntersectionResultArray(res);
            return SetComparisonResult.Overlap;
        }
    }

    public class Line : Curve
    {
        XYZ p0, p1;
        Line(XYZ a, XYZ b, bool isBound) { p0 = a; p1 = b; bound = isBound; }
        public static Line CreateBound(XYZ end0, XYZ end1)
        {
            if (end0.DistanceTo(end1) < 1.0 / 32 / 12) throw new Autodesk.Revit.Exceptions.ArgumentsInconsistentException("Curve length is too small for Revit's tolerance (as identified by Application.ShortCurveTolerance).");
            return new Line(end0, end1, true);
        }
        public static Line CreateUnbound(XYZ origin, XYZ direction) => new Line(origin, origin + direction.Normalize(), false);
        public XYZ Origin => p0;
        public XYZ Direction => (p1 - p0).Normalize();
        public override XYZ GetEndPoint(int index) { if (!bound) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The curve is unbound."); return index == 0 ? p0 : p1; }
        public override double Length => bound ? p0.DistanceTo(p1) : double.PositiveInfinity;
        public override XYZ Evaluate(double t, bool normalized) => p0 + (p1 - p0).Normalize() * (normalized ? t * p0.DistanceTo(p1) : t);
        public override Transform ComputeDerivatives(double t, bool normalized) { var r = Transform.Identity; r.Origin = Evaluate(t, normalized); r.BasisX = p1 - p0; r.BasisY = XYZ.Zero; r.BasisZ = XYZ.Zero; return r; }
        public override Curve CreateTransformed(Transform t) => new Line(t.OfPoint(p0), t.OfPoint(p1), bound);
        public override Curve CreateReversed() => new Line(p1, p0, bound);
        public override void MakeBound(double s, double e) { var a = Evaluate(s, false); var b = Evaluate(e, false); p0 = a; p1 = b; bound = true; }
        public override IntersectionResult Project(XYZ point)
        {
            var d = Direction; var t = (point - p0).DotProduct(d);
            if (bound) t = Math.Max(0, Math.Min(Length, t));
            var q = p0 + d * t;
            return new IntersectionResult { XYZPoint = q, Parameter = t, Distance = q.DistanceTo(point) };
        }
    }

    public class Arc : Curve
    {
        Arc(XYZ center, double radius, double a0, double a1, XYZ x, XYZ y) { Center = center; Radius = radius; start = a0; end = a1; XDirection = x.Normalize(); YDirection = y.Normalize(); }
        readonly double start, end;
        public XYZ Center { get; }
        public double Radius { get; }
        public XYZ XDirection { get; }
        public XYZ YDirection { get; }
        public XYZ Normal => XDirection.CrossProduct(YDirection).Normalize();
        public static Arc Create(XYZ center, double radius, double startAngle, double endAngle, XYZ xAxis, XYZ yAxis) => new Arc(center, radius, startAngle, endAngle, xAxis, yAxis);
        public static Arc Create(Plane plane, double radius, double startAngle, double endAngle) => new Arc(plane.Origin, radius, startAngle, endAngle, plane.XVec, plane.YVec);
        public static Arc Create(XYZ end0, XYZ end1, XYZ pointOnArc)
        {
            // circumcentre of the three points
            var a = end0 - pointOnArc; var b = end1 - pointOnArc; var axb = a.CrossProduct(b);
            var c = pointOnArc + (b * a.DotProduct(a) - a * b.DotProduct(b)).CrossProduct(axb) / (2 * axb.DotProduct(axb));
            var n = (pointOnArc - end0).CrossProduct(end1 - pointOnArc).Normalize();
            var x = (end0 - c).Normalize(); var y = n.CrossProduct(x); var e = end1 - c;
            double angle = Math.Atan2(e.DotProduct(y), e.DotProduct(x)); if (angle <= 0) angle += 2 * Math.PI;
            return new Arc(c, end0.DistanceTo(c), 0, angle, x, y);
        }
        XYZ At(double ang) => Center + XDirection * (Radius * Math.Cos(ang)) + YDirection * (Radius * Math.Sin(ang));
        public override XYZ GetEndPoint(int index) => At(index == 0 ? start : end);
        public override double Length => Radius * Math.Abs(end - start);
        public override XYZ Evaluate(double t, bool normalized) => At(normalized ? start + (end - start) * t : t);
        public override Transform ComputeDerivatives(double t, bool normalized)
        {
            var ang = normalized ? start + (end - start) * t : t;
            var r = Transform.Identity; r.Origin = At(ang);
            r.BasisX = XDirection * (-Radius * Math.Sin(ang)) + YDirection * (Radius * Math.Cos(ang)); r.BasisY = (Center - r.Origin); r.BasisZ = XYZ.Zero; return r;
        }
        public override Curve CreateTransformed(Transform t) => new Arc(t.OfPoint(Center), Radius * t.Scale, start, end, t.OfVector(XDirection), t.OfVector(YDirection));
        public override IList<XYZ> Tessellate() => Enumerable.Range(0, 17).Select(i => At(start + (end - start) * i / 16)).ToList();
        public override IntersectionResult Project(XYZ point)
        {
            var v = point - Center; var ang = Math.Atan2(v.DotProduct(YDirection), v.DotProduct(XDirection)); if (ang < start) ang += 2 * Math.PI;
            var q = ang <= end ? At(ang) : (point.DistanceTo(At(start)) < point.DistanceTo(At(end)) ? At(start) : At(end));
            return new IntersectionResult { XYZPoint = q, Parameter = ang, Distance = q.DistanceTo(point) };
        }
    }

    static class CurveMath
    {
        // null: disjoint; empty list: the same line; else the points where the curves meet
        internal static List<IntersectionResult> Intersect(Curve a, Curve b)
        {
            if (!(a is Line l1) || !(b is Line l2))
            {
                var pa = a.Tessellate(); var pb = b.Tessellate(); var hits = new List<IntersectionResult>();
                for (int i = 0; i + 1 < pa.Count; i++) for (int j = 0; j + 1 < pb.Count; j++)
                    {
                        var r = Intersect(Line.CreateBound(pa[i], pa[i + 1]), Line.CreateBound(pb[j], pb[j + 1]));
                        if (r != null && r.Count > 0) hits.AddRange(r);
                    }
                return hits.Count > 0 ? hits : null;
            }
            XYZ p = l1.Origin, d1 = l1.Direction, q = l2.Origin, d2 = l2.Direction;
            var n = d1.CrossProduct(d2); var w = q - p;
            if (n.GetLength() < 1e-9)
            {
                if (w.CrossProduct(d1).GetLength() > 1e-6) return null;
                if (!l1.IsBound || !l2.IsBound) return new List<IntersectionResult>();
                double s0 = (l2.GetEndPoint(0) - p).DotProduct(d1), s1 = (l2.GetEndPoint(1) - p).DotProduct(d1);
                return Math.Max(s0, s1) < -1e-9 || Math.Min(s0, s1) > l1.Length + 1e-9 ? null : new List<IntersectionResult>();
            }
            if (Math.Abs(w.DotProduct(n)) > 1e-6 * n.GetLength()) return null;
            var nn = n.DotProduct(n);
            double t = w.CrossProduct(d2).DotProduct(n) / nn, u = w.CrossProduct(d1).DotProduct(n) / nn;
            if (l1.IsBound && (t < -1e-9 || t > l1.Length + 1e-9)) return null;
            if (l2.IsBound && (u < -1e-9 || u > l2.Length + 1e-9)) return null;
            return new List<IntersectionResult> { new IntersectionResult { XYZPoint = p + d1 * t, Parameter = t } };
        }
    }

    public class IntersectionResult : APIObject
    {
        public XYZ XYZPoint { get; set; }
        public UV UVPoint { get; set; }
        public double Parameter { get; set; }
        public double Distance { get; set; }
        public double EdgeParameter { get; set; }
    }

    public class IntersectionResultArray : APIObject, IEnumerable
    {
        readonly List<IntersectionResult> items;
        public IntersectionResultArray() { items = new List<IntersectionResult>(); }
        internal IntersectionResultArray(List<IntersectionResult> r) { items = r; }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        [System.Runtime.CompilerServices.IndexerName("Items")] public IntersectionResult this[int i] => items[i];
        public IntersectionResult get_Item(int i) => items[i];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public enum SetComparisonResult { Disjoint = 1, Overlap = 2, Subset = 4, Superset = 8, Equal = 16, BothEmpty = 32, LeftEmpty = 64, RightEmpty = 128 }

    public class Point : GeometryObject
    {
        Point(XYZ c) { Coord = c; }
        public XYZ Coord { get; }
        public static Point Create(XYZ coord) => new Point(coord);
        public static Point Create(XYZ coord, ElementId graphicsStyleId) => new Point(coord) { GraphicsStyleId = graphicsStyleId };
    }

    public class CurveLoop : IEnumerable<Curve>
    {
        readonly List<Curve> curves = new List<Curve>();
        public CurveLoop() { }
        /// <summary>
        /// Create and Append take any curves in this stub without checking that each one starts
        /// where the previous one ends. Revit's CurveLoop rejects a curve that is not contiguous
        /// with the loop by throwing.
        /// </summary>
        public static CurveLoop Create(IList<Curve> curves) { var l = new CurveLoop(); l.curves.AddRange(curves); return l; }
        public void Append(Curve c) => curves.Add(c);
        public int NumberOfCurves() => curves.Count;
        public double GetExactLength() => curves.Sum(c => c.Length);
        public bool IsOpen() => curves.Count == 0 || !curves[0].GetEndPoint(0).IsAlmostEqualTo(curves[curves.Count - 1].GetEndPoint(1), 1e-6);
        public IEnumerator<Curve> GetEnumerator() => curves.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => curves.GetEnumerator();
    }
}
