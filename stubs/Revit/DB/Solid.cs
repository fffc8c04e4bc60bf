// Stand-in for the host's API (Revit): solids made of planar faces, element geometry, references and ray casting.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public class Options : APIObject
    {
        public Options() { }
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public bool ComputeReferences { get; set; }
        public bool IncludeNonVisibleObjects { get; set; }
        public View View { get; set; }
    }

    public class GeometryElement : GeometryObject, IEnumerable<GeometryObject>
    {
        readonly List<GeometryObject> items;
        internal GeometryElement(List<GeometryObject> items) { this.items = items; }
        public GeometryElement GetTransformed(Transform t) => new GeometryElement(items.Select(i => i is Solid s ? (GeometryObject)SolidUtils.CreateTransformed(s, t) : i is Curve c ? c.CreateTransformed(t) : i).ToList());
        /// <summary>
        /// Gives the box of the first solid only, and null when there is none; Revit bounds the
        /// whole geometry.
        /// </summary>
        public BoundingBoxXYZ GetBoundingBox() { var s = items.OfType<Solid>().Select(x => x.GetBoundingBox()).FirstOrDefault(); return s; }
        public IEnumerator<GeometryObject> GetEnumerator() => items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class GeometryInstance : GeometryObject
    {
        readonly GeometryElement symbolGeometry; readonly Transform transform;
        internal GeometryInstance(GeometryElement symbolGeometry, Transform t) { this.symbolGeometry = symbolGeometry; transform = t; }
        public Transform Transform => transform;
        public GeometryElement SymbolGeometry => symbolGeometry;
        public GeometryElement GetSymbolGeometry() => symbolGeometry;
        public GeometryElement GetInstanceGeometry() => symbolGeometry.GetTransformed(transform);
        public GeometryElement GetInstanceGeometry(Transform t) => symbolGeometry.GetTransformed(t.Multiply(transform));
    }

    /// <summary>A closed solid bounded by planar polygon faces.</summary>
    public class Solid : GeometryObject
    {
        internal readonly List<PlanarFace> faces;
        internal Solid(List<PlanarFace> faces) { this.faces = faces; foreach (var f in faces) f.owner = this; }
        public FaceArray Faces => new FaceArray(faces);
        public EdgeArray Edges
        {
            get
            {
                var edges = new List<Edge>();
                foreach (var f in faces) foreach (var e in f.Edges())
                        if (!edges.Any(x => x.Same(e))) edges.Add(e);
                return new EdgeArray(edges);
            }
        }
        public double SurfaceArea => faces.Sum(f => f.Area);
        public double Volume
        {
            get
            {
                // divergence theorem over the triangulated faces
                double v = 0;
                foreach (var f in faces) { var p = f.pts; for (int i = 1; i + 1 < p.Count; i++) v += p[0].DotProduct(p[i].CrossProduct(p[i + 1])); }
                return Math.Abs(v) / 6;
            }
        }
        internal Outline Bounds
        {
            get
            {
                var pts = faces.SelectMany(f => f.pts).ToList();
                if (pts.Count == 0) return new Outline(XYZ.Zero, XYZ.Zero);
                return new Outline(new XYZ(pts.Min(p => p.X), pts.Min(p => p.Y), pts.Min(p => p.Z)), new XYZ(pts.Max(p => p.X), pts.Max(p => p.Y), pts.Max(p => p.Z)));
            }
        }
        public BoundingBoxXYZ GetBoundingBox() { var b = Bounds; return new BoundingBoxXYZ { Min = b.MinimumPoint, Max = b.MaximumPoint }; }
        /// <summary>
        /// Averages the face corners, each counted once for every face that holds it, so this is
        /// not the volume centroid that Revit computes.
        /// </summary>
        public XYZ ComputeCentroid() { var pts = faces.SelectMany(f => f.pts).ToList(); return pts.Count == 0 ? XYZ.Zero : new XYZ(pts.Average(p => p.X), pts.Average(p => p.Y), pts.Average(p => p.Z)); }

        internal static Solid Box(XYZ min, XYZ max)
        {
            XYZ P(int i) => new XYZ((i & 1) == 0 ? min.X : max.X, (i & 2) == 0 ? min.Y : max.Y, (i & 4) == 0 ? min.Z : max.Z);
            int[][] quads = { new[] { 0, 2, 3, 1 }, new[] { 4, 5, 7, 6 }, new[] { 0, 1, 5, 4 }, new[] { 2, 6, 7, 3 }, new[] { 0, 4, 6, 2 }, new[] { 1, 3, 7, 5 } };
            return new Solid(quads.Select(q => new PlanarFace(q.Select(P).ToList())).ToList());
        }
        internal static Solid Prism(IList<XYZ> polygon, XYZ direction, double distance)
        {
            var d = direction.Normalize() * distance;
            var bottom = polygon.ToList(); var top = polygon.Select(p => p + d).ToList();
            var n = PlanarFace.NormalOf(bottom);
            if (n.DotProduct(d) > 0) { bottom.Reverse(); top.Reverse(); }   // bottom faces away from the extrusion
            var faces = new List<PlanarFace> { new PlanarFace(bottom) };
            var topRev = top.ToList(); topRev.Reverse(); faces.Add(new PlanarFace(topRev));
            for (int i = 0; i < bottom.Count; i++) { int j = (i + 1) % bottom.Count; faces.Add(new PlanarFace(new List<XYZ> { bottom[i], top[i], top[j], bottom[j] })); }
            return new Solid(faces);
        }
    }

    public abstract class Face : GeometryObject
    {
        internal Solid owner;
        public abstract double Area { get; }
        public abstract Mesh Triangulate();
        /// <summary>
        /// The level of detail is ignored; Revit uses it to choose how finely the face is
        /// triangulated.
        /// </summary>
        public Mesh Triangulate(double levelOfDetail) => Triangulate();
        public abstract EdgeArrayArray EdgeLoops { get; }
        public abstract BoundingBoxUV GetBoundingBox();
        public abstract XYZ Evaluate(UV point);
        public abstract XYZ ComputeNormal(UV point);
        public abstract IntersectionResult Project(XYZ point);
        public abstract SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results);
        public SetComparisonResult Intersect(Curve curve) => Intersect(curve, out _);
        public abstract bool IsInside(UV point);
        /// <summary>
        /// Every face gives a reference with an invalid element id here, whatever
        /// Options.ComputeReferences says; Revit gives a reference to the face itself.
        /// </summary>
        public Reference Reference => new Reference(ElementId.InvalidElementId);
        /// <summary>
        /// Material is always the invalid id and no face is two-sided here; Revit reports the
        /// face's own values.
        /// </summary>
        public ElementId MaterialElementId => ElementId.InvalidElementId;
        public bool IsTwoSided => false;
    }

    public class PlanarFace : Face
    {
        internal readonly List<XYZ> pts;
        internal PlanarFace(List<XYZ> pts) { this.pts = pts; }
        internal static XYZ NormalOf(IList<XYZ> p)
        {
            var n = XYZ.Zero;
            for (int i = 0; i < p.Count; i++) n = n + p[i].CrossProduct(p[(i + 1) % p.Count]);
            return n.Normalize();
        }
        public XYZ FaceNormal => NormalOf(pts);
        public XYZ Origin => pts[0];
        public XYZ XVector => (pts[1] - pts[0]).Normalize();
        public XYZ YVector => FaceNormal.CrossProduct(XVector);
        public override double Area { get { var n = XYZ.Zero; for (int i = 0; i < pts.Count; i++) n = n + pts[i].CrossProduct(pts[(i + 1) % pts.Count]); return n.GetLength() / 2; } }
        internal IEnumerable<Edge> Edges() { for (int i = 0; i < pts.Count; i++) yield return new Edge(pts[i], pts[(i + 1) % pts.Count]); }
        public override EdgeArrayArray EdgeLoops => new EdgeArrayArray(new List<EdgeArray> { new EdgeArray(Edges().ToList()) });
        public override Mesh Triangulate()
        {
            var tris = new List<MeshTriangle>();
            for (int i = 1; i + 1 < pts.Count; i++) tris.Add(new MeshTriangle(pts[0], pts[i], pts[i + 1]));
            return new Mesh(pts.ToList(), tris);
        }
        UV ToUV(XYZ p) { var d = p - Origin; return new UV(d.DotProduct(XVector), d.DotProduct(YVector)); }
        public override BoundingBoxUV GetBoundingBox() { var uv = pts.Select(ToUV).ToList(); return new BoundingBoxUV(uv.Min(p => p.U), uv.Min(p => p.V), uv.Max(p => p.U), uv.Max(p => p.V)); }
        public override XYZ Evaluate(UV p) => Origin + XVector * p.U + YVector * p.V;
        public override XYZ ComputeNormal(UV p) => FaceNormal;
        public override bool IsInside(UV p)
        {
            // even-odd test in the face's own plane
            var poly = pts.Select(ToUV).ToList(); bool inside = false;
            for (int i = 0, j = poly.Count - 1; i < poly.Count; j = i++)
                if ((poly[i].V > p.V) != (poly[j].V > p.V) && p.U < (poly[j].U - poly[i].U) * (p.V - poly[i].V) / (poly[j].V - poly[i].V) + poly[i].U) inside = !inside;
            return inside;
        }
        public override IntersectionResult Project(XYZ point)
        {
            var uv = ToUV(point);
            if (!IsInside(uv)) return null;
            var q = Evaluate(uv);
            return new IntersectionResult { XYZPoint = q, UVPoint = uv, Distance = q.DistanceTo(point) };
        }
        public override SetComparisonResult Intersect(Curve curve, out IntersectionResultArray results)
        {
            results = null;
            var n = FaceNormal; var a = curve is Line l && !l.IsBound ? l.Origin : curve.GetEndPoint(0);
            var dir = curve is Line l2 ? l2.Direction : (curve.GetEndPoint(1) - a).Normalize();
            var den = dir.DotProduct(n);
            if (Math.Abs(den) < 1e-12) return SetComparisonResult.Disjoint;
            var t = (Origin - a).DotProduct(n) / den;
            if (curve.IsBound && (t < -1e-9 || t > curve.Length + 1e-9)) return SetComparisonResult.Disjoint;
            var p = a + dir * t; var uv = ToUV(p);
            if (!IsInside(uv)) return SetComparisonResult.Disjoint;
            results = new IntersectionResultArray(new List<IntersectionResult> { new IntersectionResult { XYZPoint = p, UVPoint = uv, Parameter = t } });
            return SetComparisonResult.Overlap;
        }
    }

    public class Edge : GeometryObject
    {
        readonly XYZ a, b;
        internal Edge(XYZ a, XYZ b) { this.a = a; this.b = b; }
        internal bool Same(Edge o) => (a.IsAlmostEqualTo(o.a) && b.IsAlmostEqualTo(o.b)) || (a.IsAlmostEqualTo(o.b) && b.IsAlmostEqualTo(o.a));
        public Curve AsCurve() => Line.CreateBound(a, b);
        /// <summary>
        /// The face is ignored, so the curve keeps the edge's stored direction; Revit orients it
        /// along that face's loop.
        /// </summary>
        public Curve AsCurveFollowingFace(Face f) => AsCurve();
        public double ApproximateLength => a.DistanceTo(b);
        public XYZ Evaluate(double p) => a + (b - a) * p;
        public IList<XYZ> Tessellate() => new List<XYZ> { a, b };
        public Reference Reference => new Reference(ElementId.InvalidElementId);
    }

    public class Mesh : GeometryObject
    {
        readonly List<XYZ> vertices; readonly List<MeshTriangle> triangles;
        internal Mesh(List<XYZ> v, List<MeshTriangle> t) { vertices = v; triangles = t; }
        public IList<XYZ> Vertices => vertices;
        public int NumTriangles => triangles.Count;
        public MeshTriangle get_Triangle(int i) => triangles[i];
        public Mesh get_Transformed(Transform t) => new Mesh(vertices.Select(t.OfPoint).ToList(), triangles.Select(x => new MeshTriangle(t.OfPoint(x.get_Vertex(0)), t.OfPoint(x.get_Vertex(1)), t.OfPoint(x.get_Vertex(2)))).ToList());
        /// <summary>
        /// Always the invalid id, unlike Revit, which gives the mesh's material.
        /// </summary>
        public ElementId MaterialElementId => ElementId.InvalidElementId;
    }

    public class MeshTriangle : APIObject
    {
        readonly XYZ[] v;
        internal MeshTriangle(XYZ a, XYZ b, XYZ c) { v = new[] { a, b, c }; }
        public XYZ get_Vertex(int i) => v[i];
    }

    public class FaceArray : IEnumerable
    {
        readonly List<PlanarFace> items;
        internal FaceArray(List<PlanarFace> items) { this.items = items; }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public Face get_Item(int i) => items[i];
        [System.Runtime.CompilerServices.IndexerName("Items")] public Face this[int i] => items[i];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class EdgeArray : IEnumerable
    {
        readonly List<Edge> items;
        internal EdgeArray(List<Edge> items) { this.items = items; }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public Edge get_Item(int i) => items[i];
        [System.Runtime.CompilerServices.IndexerName("Items")] public Edge this[int i] => items[i];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class EdgeArrayArray : IEnumerable
    {
        readonly List<EdgeArray> items;
        internal EdgeArrayArray(List<EdgeArray> items) { this.items = items; }
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public EdgeArray get_Item(int i) => items[i];
        [System.Runtime.CompilerServices.IndexerName("Items")] public EdgeArray this[int i] => items[i];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class CurveArray : IEnumerable
    {
        readonly List<Curve> items = new List<Curve>();
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public void Append(Curve c) => items.Add(c);
        public Curve get_Item(int i) => items[i];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class SolidOptions : APIObject
    {
        public SolidOptions(ElementId materialId, ElementId graphicsStyleId) { MaterialId = materialId; GraphicsStyleId = graphicsStyleId; }
        public ElementId MaterialId { get; set; }
        public ElementId GraphicsStyleId { get; set; }
    }

    public static class GeometryCreationUtilities
    {
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist) => CreateExtrusionGeometry(profileLoops, extrusionDir, extrusionDist, null);
        /// <summary>
        /// Only the first loop is read, so inner loops make no holes, each curve counts only by its
        /// start point, and the options are ignored; Revit extrudes every loop with its true curves
        /// and applies the options.
        /// </summary>
        public static Solid CreateExtrusionGeometry(IList<CurveLoop> profileLoops, XYZ extrusionDir, double extrusionDist, SolidOptions options)
        {
            var loop = profileLoops.FirstOrDefault() ?? throw new Autodesk.Revit.Exceptions.ArgumentException("No profile loop.");
            if (loop.IsOpen()) throw new Autodesk.Revit.Exceptions.ArgumentException("The profile loop is not closed.");
            return Solid.Prism(loop.Select(c => c.GetEndPoint(0)).ToList(), extrusionDir, extrusionDist);
        }
    }

    static class SolidUtils
    {
        public static Solid CreateTransformed(Solid solid, Transform t) => new Solid(solid.faces.Select(f => new PlanarFace(f.pts.Select(t.OfPoint).ToList())).ToList());
        public static Solid Clone(Solid solid) => CreateTransformed(solid, Transform.Identity);
    }

    public enum BooleanOperationsType { Union, Difference, Intersect }

    /// <summary>Boolean operations. Two upright prisms (an outline with vertical sides, as a floor or an extruded profile is),
    /// one of them convex in plan, intersect exactly: their outlines are clipped and the heights overlapped. Other solids
    /// go by their bounding boxes (the stand-in clips no other shapes).</summary>
    public static class BooleanOperationsUtils
    {
        public static Solid ExecuteBooleanOperation(Solid a, Solid b, BooleanOperationsType type)
        {
            Outline oa = a.Bounds, ob = b.Bounds;
            switch (type)
            {
                case BooleanOperationsType.Intersect:
                    if (Upright(a, out var pa) && Upright(b, out var pb) && (Convex(pb) || Convex(pa)))
                    {
                        var plan = Convex(pb) ? Clip(pa, pb) : Clip(pb, pa);
                        double z0 = Math.Max(oa.MinimumPoint.Z, ob.MinimumPoint.Z), z1 = Math.Min(oa.MaximumPoint.Z, ob.MaximumPoint.Z);
                        return plan.Count >= 3 && z1 > z0 && new PlanarFace(plan).Area > 1e-9
                            ? Solid.Prism(plan.Select(p => new XYZ(p.X, p.Y, z0)).ToList(), XYZ.BasisZ, z1 - z0) : new Solid(new List<PlanarFace>());
                    }
                    var min = new XYZ(Math.Max(oa.MinimumPoint.X, ob.MinimumPoint.X), Math.Max(oa.MinimumPoint.Y, ob.MinimumPoint.Y), Math.Max(oa.MinimumPoint.Z, ob.MinimumPoint.Z));
                    var max = new XYZ(Math.Min(oa.MaximumPoint.X, ob.MaximumPoint.X), Math.Min(oa.MaximumPoint.Y, ob.MaximumPoint.Y), Math.Min(oa.MaximumPoint.Z, ob.MaximumPoint.Z));
                    return min.X < max.X && min.Y < max.Y && min.Z < max.Z ? Solid.Box(min, max) : new Solid(new List<PlanarFace>());
                // Union gives the box around both solids, not their joined shape as in Revit.
                case BooleanOperationsType.Union:
                    var u = new Outline(oa.MinimumPoint, oa.MaximumPoint); u.AddPoint(ob.MinimumPoint); u.AddPoint(ob.MaximumPoint);
                    return Solid.Box(u.MinimumPoint, u.MaximumPoint);
                // Difference and any other type give an unchanged copy of a; Revit removes b from
                // a.
                default:
                    return SolidUtils.Clone(a);
            }
        }

        /// <summary>One face looking down, one looking up, the others vertical: the bottom face is the outline.</summary>
        static bool Upright(Solid s, out List<XYZ> outline)
        {
            var down = s.faces.Where(f => f.FaceNormal.Z < -1 + 1e-9).ToList();
            outline = down.Count == 1 ? down[0].pts : null;
            return outline != null && s.faces.Count(f => f.FaceNormal.Z > 1 - 1e-9) == 1 && s.faces.All(f => Math.Abs(Math.Abs(f.FaceNormal.Z) - 1) < 1e-9 || Math.Abs(f.FaceNormal.Z) < 1e-9);
        }

        static double Turn(XYZ a, XYZ b, XYZ p) => (b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X);
        static bool Convex(List<XYZ> p)
        {
            var turns = p.Select((x, i) => Turn(x, p[(i + 1) % p.Count], p[(i + 2) % p.Count])).Where(t => Math.Abs(t) > 1e-12).ToList();
            return turns.All(t => t > 0) || turns.All(t => t < 0);
        }

        /// <summary>The part of a plan polygon inside a convex one (Sutherland-Hodgman), without points closer than Revit's short curve tolerance.</summary>
        static List<XYZ> Clip(List<XYZ> subject, List<XYZ> convex)
        {
            double sense = Math.Sign(Enumerable.Range(0, convex.Count).Sum(i => Turn(XYZ.Zero, convex[i], convex[(i + 1) % convex.Count])));
            var output = subject.ToList();
            for (int i = 0; i < convex.Count && output.Count > 0; i++)
            {
                XYZ a = convex[i], b = convex[(i + 1) % convex.Count];
                var input = output; output = new List<XYZ>();
                for (int j = 0; j < input.Count; j++)
                {
                    XYZ p = input[j], q = input[(j + 1) % input.Count];
                    double sp = sense * Turn(a, b, p), sq = sense * Turn(a, b, q);
                    if (sp >= 0) output.Add(p);
                    if ((sp < 0 && sq > 0) || (sp > 0 && sq < 0)) output.Add(p + (q - p) * (sp / (sp - sq)));
                }
            }
            var kept = new List<XYZ>();
            foreach (var p in output) if (kept.Count == 0 || p.DistanceTo(kept[kept.Count - 1]) >= 1.0 / 32 / 12) kept.Add(p);
            while (kept.Count > 1 && kept[0].DistanceTo(kept[kept.Count - 1]) < 1.0 / 32 / 12) kept.RemoveAt(kept.Count - 1);
            return kept;
        }
    }

    public enum ElementReferenceType { REFERENCE_TYPE_NONE, REFERENCE_TYPE_LINEAR, REFERENCE_TYPE_SURFACE, REFERENCE_TYPE_FOREIGN, REFERENCE_TYPE_INSTANCE, REFERENCE_TYPE_CUT_EDGE, REFERENCE_TYPE_MESH, REFERENCE_TYPE_SUBELEMENT }

    public class Reference : APIObject
    {
        public Reference(Element element) : this(element.Id) { }
        internal Reference(ElementId id) { ElementId = id; }
        public ElementId ElementId { get; }
        /// <summary>
        /// Always the invalid id, even for references into links, unlike Revit.
        /// </summary>
        public ElementId LinkedElementId => ElementId.InvalidElementId;
        public XYZ GlobalPoint { get; internal set; }
        public UV UVPoint { get; internal set; }
        public ElementReferenceType ElementReferenceType { get; internal set; } = ElementReferenceType.REFERENCE_TYPE_NONE;
        public string ConvertToStableRepresentation(Document doc) => (doc.GetElement(ElementId)?.UniqueId ?? ElementId.ToString()) + ":0";
        /// <summary>
        /// Gives this same reference back; Revit builds a new reference that can be used from the
        /// host document.
        /// </summary>
        public Reference CreateReferenceInLink() => this;
        public bool EqualTo(Reference o) => o != null && o.ElementId == ElementId;
    }

    public class ReferenceArray : IEnumerable
    {
        readonly List<Reference> items = new List<Reference>();
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public void Append(Reference r) => items.Add(r);
        public Reference get_Item(int i) => items[i];
        [System.Runtime.CompilerServices.IndexerName("Items")] public Reference this[int i] => items[i];
        public IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public enum FindReferenceTarget { Element, Mesh, Edge, Curve, Face, All }

    public class ReferenceWithContext : APIObject
    {
        readonly Reference reference;
        internal ReferenceWithContext(Reference r, double proximity) { reference = r; Proximity = proximity; }
        public double Proximity { get; }
        public Reference GetReference() => reference;
        /// <summary>
        /// Always identity here; Revit gives the transform of the instance or link that was hit.
        /// </summary>
        public Transform GetInstanceTransform() => Transform.Identity;
    }

    /// <summary>Casts rays against the bounding boxes of the elements that pass the filter and are shown in the view.</summary>
    public class ReferenceIntersector : APIObject
    {
        readonly ElementFilter filter; readonly View3D view; readonly ICollection<ElementId> ids;
        public ReferenceIntersector(View3D view) { this.view = view; }
        public ReferenceIntersector(ElementFilter filter, FindReferenceTarget target, View3D view) { this.filter = filter; TargetType = target; this.view = view; }
        public ReferenceIntersector(ElementId targetElementId, FindReferenceTarget target, View3D view) { ids = new List<ElementId> { targetElementId }; TargetType = target; this.view = view; }
        public ReferenceIntersector(ICollection<ElementId> targetElementIds, FindReferenceTarget target, View3D view) { ids = targetElementIds; TargetType = target; this.view = view; }
        /// <summary>
        /// Neither this flag nor TargetType is honoured in Find: every hit is a surface reference
        /// to an element of this document, whereas Revit searches links when asked and returns the
        /// targeted kind of reference.
        /// </summary>
        public bool FindReferencesInRevitLinks { get; set; }
        public FindReferenceTarget TargetType { get; set; } = FindReferenceTarget.All;
        public View3D ViewId => view;
        public IList<ReferenceWithContext> Find(XYZ origin, XYZ direction)
        {
            var list = new List<ReferenceWithContext>();
            if (view == null) return list;
            var d = direction.Normalize();
            foreach (var e in view.Document.Elements.Where(e => !(e is ElementType) && !(e is View) && view.Shows(e) && (ids == null || ids.Contains(e.Id)) && (filter == null || filter.PassesFilter(e))))
            {
                var box = e.get_BoundingBox(view);
                if (box == null) continue;
                if (Ray(origin, d, box.Min, box.Max, out var t))
                    list.Add(new ReferenceWithContext(new Reference(e.Id) { GlobalPoint = origin + d * t, ElementReferenceType = ElementReferenceType.REFERENCE_TYPE_SURFACE }, t));
            }
            return list.OrderBy(r => r.Proximity).ToList();
        }
        public ReferenceWithContext FindNearest(XYZ origin, XYZ direction) => Find(origin, direction).FirstOrDefault();
        static bool Ray(XYZ o, XYZ d, XYZ min, XYZ max, out double t)
        {
            double t0 = 0, t1 = double.MaxValue; t = 0;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12) { if (o[i] < min[i] || o[i] > max[i]) return false; continue; }
                double a = (min[i] - o[i]) / d[i], b = (max[i] - o[i]) / d[i];
                if (a > b) (a, b) = (b, a);
                t0 = Math.Max(t0, a); t1 = Math.Min(t1, b);
                if (t0 > t1) return false;
            }
            t = t0; return true;
        }
    }

    public class RevitLinkInstance : Element
    {
        /// <summary>
        /// No link document is ever loaded here, so this gives null and both transforms are
        /// identity; Revit gives the loaded link's document and its placement.
        /// </summary>
        public Document GetLinkDocument() => null;
        public Transform GetTransform() => Transform.Identity;
        public Transform GetTotalTransform() => Transform.Identity;
    }
}
