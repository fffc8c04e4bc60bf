// Stand-in for the host's API (Revit): analysis display (colour maps) kept as data; nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Analysis
{
    /// <summary>
    /// Display styles, result schemas and spatial field managers are kept as plain objects. A
    /// style's settings are replaced whole through its setters. A static table maps each view to
    /// one manager. A manager numbers its primitives from zero in the order they are added, and
    /// each primitive keeps the last points, flattened values and result index given to it. In this
    /// stub the category and parameter numbers are its own sequence and do not match Revit's
    /// values, so an integer id read from a real model will not map to the same member here.
    /// </summary>
    public enum AnalysisDisplayStyleColorSettingsType { GradientColor, SolidColorRanges }

    public class AnalysisDisplayColorEntry : APIObject { public AnalysisDisplayColorEntry(Color color) { Color = color; } public Color Color { get; } }
    public class AnalysisDisplayColorSettings : APIObject
    {
        readonly List<AnalysisDisplayColorEntry> intermediate = new List<AnalysisDisplayColorEntry>();
        public AnalysisDisplayStyleColorSettingsType ColorSettingsType { get; set; }
        public Color MaxColor { get; set; } = new Color(255, 0, 0);
        public Color MinColor { get; set; } = new Color(0, 0, 255);
        public void SetIntermediateColors(IList<AnalysisDisplayColorEntry> map) { intermediate.Clear(); intermediate.AddRange(map); }
        public IList<AnalysisDisplayColorEntry> GetIntermediateColors() => intermediate.ToList();
    }
    public class AnalysisDisplayColoredSurfaceSettings : APIObject
    {
        public bool ShowGridLines { get; set; }
        public bool ShowContourLines { get; set; }
        public Color GridColor { get; set; } = new Color(0, 0, 0);
        public int GridLineWeight { get; set; } = 1;
        public int Transparency { get; set; }
    }
    public class AnalysisDisplayLegendSettings : APIObject { public bool ShowLegend { get; set; } = true; public bool ShowDataDescription { get; set; } = true; }

    public class AnalysisDisplayStyle : Element
    {
        public AnalysisDisplayColoredSurfaceSettings ColoredSurfaceSettings { get; private set; }
        public AnalysisDisplayColorSettings ColorSettings { get; private set; }
        public AnalysisDisplayLegendSettings LegendSettings { get; private set; }
        public void SetColoredSurfaceSettings(AnalysisDisplayColoredSurfaceSettings s) { Document.Changing(this); ColoredSurfaceSettings = s; }
        public void SetColorSettings(AnalysisDisplayColorSettings s) { Document.Changing(this); ColorSettings = s; }
        public void SetLegendSettings(AnalysisDisplayLegendSettings s) { Document.Changing(this); LegendSettings = s; }
        public static AnalysisDisplayStyle CreateAnalysisDisplayStyle(Document document, string name, AnalysisDisplayColoredSurfaceSettings surface, AnalysisDisplayColorSettings color, AnalysisDisplayLegendSettings legend)
        {
            if (document.Elements.OfType<AnalysisDisplayStyle>().Any(s => s.Name == name)) throw new Autodesk.Revit.Exceptions.ArgumentException("The name is already in use.");
            return document.Add(new AnalysisDisplayStyle { Name = name, ColoredSurfaceSettings = surface, ColorSettings = color, LegendSettings = legend }, BuiltInCategory.OST_AnalysisDisplayStyle);
        }
    }

    public class AnalysisResultSchema : APIObject
    {
        public AnalysisResultSchema(string name, string description) { Name = name; Description = description; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ElementId AnalysisDisplayStyleId { get; set; } = ElementId.InvalidElementId;
        public bool IsEqual(AnalysisResultSchema o) => o != null && o.Name == Name && o.Description == Description;
    }

    public abstract class FieldDomainPoints : APIObject { }
    public class FieldDomainPointsByUV : FieldDomainPoints { public FieldDomainPointsByUV(IList<UV> points) { Points = points.ToList(); } internal IList<UV> Points { get; } }
    public class ValueAtPoint : APIObject { public ValueAtPoint(IList<double> values) { Values = values.ToList(); } internal IList<double> Values { get; } }
    public class FieldValues : APIObject { public FieldValues(IList<ValueAtPoint> values) { Values = values.ToList(); } internal IList<ValueAtPoint> Values { get; } }

    /// <summary>A view's analysis results: primitives (the face, its domain points and their values, the result index) and
    /// the registered result schemas, kept in memory. As in Revit, they need no transaction and a view keeps its manager.</summary>
    public class SpatialFieldManager : Element
    {
        static readonly Dictionary<View, SpatialFieldManager> byView = new Dictionary<View, SpatialFieldManager>();
        readonly Dictionary<int, (Face face, IList<UV> points, IList<double> values, int result)> primitives = new Dictionary<int, (Face, IList<UV>, IList<double>, int)>();
        readonly List<AnalysisResultSchema> schemas = new List<AnalysisResultSchema>();
        int nextPrimitive;
        public int NumberOfMeasurements { get; private set; }
        public static SpatialFieldManager GetSpatialFieldManager(View view) => byView.TryGetValue(view, out var m) && m.IsValidObject ? m : null;
        public static SpatialFieldManager CreateSpatialFieldManager(View view, int numberOfMeasurements)
        {
            if (GetSpatialFieldManager(view) != null) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The view already has a spatial field manager.");
            var doc = view.Document; var loading = doc.loading;
            doc.loading = true;   // outside the model's transactions and undo
            try
            {
                var m = doc.Add(new SpatialFieldManager { NumberOfMeasurements = numberOfMeasurements }, BuiltInCategory.INVALID);
                m.OwnerViewId = view.Id; byView[view] = m;
                return m;
            }
            finally { doc.loading = loading; }
        }
        public int AddSpatialFieldPrimitive() => AddSpatialFieldPrimitive(null, Transform.Identity);
        public int AddSpatialFieldPrimitive(Face face, Transform t)
        {
            // Only a planar face is moved by the transform here, and any other face is stored as
            // given, whereas Revit places the primitive by the transform whatever the face type.
            primitives[nextPrimitive] = (face is PlanarFace f ? new PlanarFace(f.pts.Select(t.OfPoint).ToList()) : face, null, null, -1);
            return nextPrimitive++;
        }
        /// <summary>
        /// The reference is ignored, so this stub adds a primitive with no face, unlike Revit,
        /// which ties the new primitive to the referenced geometry.
        /// </summary>
        public int AddSpatialFieldPrimitive(Reference reference) => AddSpatialFieldPrimitive(null, Transform.Identity);
        public void UpdateSpatialFieldPrimitive(int idx, FieldDomainPoints points, FieldValues values, int resultIndex)
        {
            if (!primitives.ContainsKey(idx)) throw new Autodesk.Revit.Exceptions.ArgumentException("No primitive with this index.");
            primitives[idx] = (primitives[idx].face, (points as FieldDomainPointsByUV)?.Points, values.Values.SelectMany(v => v.Values).ToList(), resultIndex);
        }
        public void RemoveSpatialFieldPrimitive(int idx) => primitives.Remove(idx);
        public void Clear() => primitives.Clear();
        public int RegisterResult(AnalysisResultSchema schema) { schemas.Add(schema); return schemas.Count - 1; }
        public IList<int> GetRegisteredResults() => Enumerable.Range(0, schemas.Count).ToList();
        public AnalysisResultSchema GetResultSchema(int idx) => schemas[idx];
        public void SetResultSchema(int idx, AnalysisResultSchema schema) => schemas[idx] = schema;
    }
}
