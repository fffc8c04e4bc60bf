// Stand-in for the host's API (Revit): reads a model file (JSON) into a document. Revit reads .rvt files; this host reads this plain format.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// The model file: one JSON object. Values are in Revit's internal units: lengths in feet, angles in radians, masses in kilograms.
    ///   title, units ("imperial"|"metric"), projectInformation { name, number, parameters },
    ///   levels [ { name, elevation } ],
    ///   floors [ { name, level, outline [ [x,y], ... ], thickness } ] (the outline at the level's elevation, the thickness below it),
    ///   systemTypes [ { name, kind: pipe|duct, classification, abbreviation } ],
    ///   curveTypes [ { name, kind: pipe|duct|conduit|cableTray, shape: round|rectangular|oval, parameters } ],
    ///   curves [ { key, kind, type, system, level, start [x,y,z], end [x,y,z], diameter | width+height, parameters } ] (the size and
    ///          length are the curve's built-in parameters: see MEPCurve.AllParameters),
    ///   families [ { name, category (a BuiltInCategory name), placement, symbols [ { name, partType, parameters, instanceParameters,
    ///                connectors [ { domain: piping|hvac|conduit|electrical, shape, origin, direction, radius | width+height } ] } ] } ],
    ///   instances [ { key, family, symbol, level, location [x,y,z], facing, hand, host (a curve key, or a level name for a level-hosted one), parameters } ],
    ///   selection [ keys ], picks [ [x,y,z], ... ] (the points PickPoint returns, one a call, in order; then the user cancels).
    /// A parameter value is a string, number (Double, a length unless given a type), bool (Yes/No) or
    /// { value, type: length|number|integer|yesno|text|mass|angle, guid, readOnly }; a name that is a BuiltInParameter is that parameter.
    /// Connectors whose points meet (pipe ends, fittings) are joined.
    /// </summary>
    static class ModelFile
    {
        internal static Document Read(ApplicationServices.Application app, string path)
        {
            if (!System.IO.File.Exists(path)) throw new Autodesk.Revit.Exceptions.FileNotFoundException("The model file does not exist: " + path);
            var root = JObject.Parse(System.IO.File.ReadAllText(path));
            var doc = new Document(app, path) { loading = true };
            try { Load(doc, root); }
            finally { doc.loading = false; }
            return doc;
        }

        static XYZ P(JToken t) => t == null ? XYZ.Zero : new XYZ((double)t[0], (double)t[1], (double)t[2]);
        static string S(JToken t, string name, string fallback = "") => (string)t[name] ?? fallback;
        static T Enum<T>(string s, T fallback) where T : struct => System.Enum.TryParse(s, true, out T v) ? v : fallback;

        static void Load(Document doc, JObject root)
        {
            if (root["title"] != null) doc.Title = (string)root["title"];
            if (S(root, "units") == "metric") doc.SetUnits(new Units(UnitSystem.Metric));
            var keys = new Dictionary<string, Element>();
            if (root["projectInformation"] is JObject pi)
            {
                if (pi["name"] != null) doc.ProjectInformation.Name = (string)pi["name"];
                doc.ProjectInformation.Number = S(pi, "number");
                Parameters(doc.ProjectInformation, pi["parameters"]);
            }
            var levels = new Dictionary<string, Level>();
            foreach (var l in root["levels"] ?? new JArray())
                levels[S(l, "name")] = doc.Add(new Level { Name = S(l, "name"), Elevation = (double?)l["elevation"] ?? 0 }, BuiltInCategory.OST_Levels);
            ElementId LevelId(JToken t) => t["level"] != null && levels.TryGetValue((string)t["level"], out var lv) ? lv.Id : levels.Values.FirstOrDefault()?.Id ?? ElementId.InvalidElementId;

            foreach (var f in root["floors"] ?? new JArray())
            {
                var level = doc.GetElement(LevelId(f)) as Level; var top = level?.Elevation ?? 0;
                var outline = (f["outline"] ?? new JArray()).Select(p => new XYZ((double)p[0], (double)p[1], top)).ToList();
                doc.Add(new Floor { Name = S(f, "name", "Floor"), LevelId = LevelId(f), solid = Solid.Prism(outline, -XYZ.BasisZ, (double?)f["thickness"] ?? 0.5) }, BuiltInCategory.OST_Floors);
            }

            var systemTypes = new Dictionary<string, MEPSystemType>();
            foreach (var s in root["systemTypes"] ?? new JArray())
            {
                MEPSystemType t = S(s, "kind") == "duct" ? (MEPSystemType)new MechanicalSystemType() : new PipingSystemType();
                t.Name = S(s, "name"); t.SystemClassification = Enum(S(s, "classification"), MEPSystemClassification.OtherPipe); t.Abbreviation = S(s, "abbreviation");
                systemTypes[t.Name] = doc.Add(t, t is PipingSystemType ? BuiltInCategory.OST_PipingSystem : BuiltInCategory.OST_DuctSystem);
            }

            var curveTypes = new Dictionary<string, MEPCurveType>();
            foreach (var c in root["curveTypes"] ?? new JArray())
            {
                var kind = S(c, "kind", "pipe");
                MEPCurveType t = kind == "duct" ? new DuctType() : kind == "conduit" ? new ConduitType() : kind == "cableTray" ? new CableTrayType() : (MEPCurveType)new PipeType();
                t.Name = S(c, "name"); t.shape = Enum(S(c, "shape", kind == "cableTray" ? "Rectangular" : "Round"), ConnectorProfileType.Round);
                t.FamilyName = kind == "duct" ? t.shape + " Duct" : kind == "conduit" ? "Conduit" : kind == "cableTray" ? "Cable Tray" : "Pipe Types";
                Parameters(t, c["parameters"]);
                curveTypes[kind + "/" + t.Name] = doc.Add(t, CategoryOf(kind));
            }

            foreach (var c in root["curves"] ?? new JArray())
            {
                var kind = S(c, "kind", "pipe");
                if (!curveTypes.TryGetValue(kind + "/" + S(c, "type"), out var type))
                    throw new Autodesk.Revit.Exceptions.ArgumentException($"Model file: no {kind} type '{S(c, "type")}'.");
                MEPCurve curve = kind == "duct" ? new Duct() : kind == "conduit" ? new Conduit() : kind == "cableTray" ? new CableTray() : (MEPCurve)new Pipe();
                curve.typeId = type.Id; curve.LevelId = LevelId(c);
                curve.Init(Line.CreateBound(P(c["start"]), P(c["end"])), kind == "duct" ? Domain.DomainHvac : kind == "pipe" ? Domain.DomainPiping : Domain.DomainCableTrayConduit, type.Shape);
                curve.SetSize((double?)c["diameter"] ?? 0, (double?)c["width"] ?? 0, (double?)c["height"] ?? 0);
                if (c["system"] != null && systemTypes.TryGetValue((string)c["system"], out var st))
                    curve.systemId = (st is PipingSystemType ? (MEPSystem)PipingSystem.ForType(doc, st.Id) : MechanicalSystem.ForType(doc, st.Id)).Id;
                doc.Add(curve, CategoryOf(kind));
                Parameters(curve, c["parameters"]);
                if (c["key"] != null) keys[(string)c["key"]] = curve;
            }

            var symbols = new Dictionary<string, FamilySymbol>();
            foreach (var f in root["families"] ?? new JArray())
            {
                var cat = Enum(S(f, "category"), BuiltInCategory.OST_GenericModel);
                var family = doc.Add(new Family { Name = S(f, "name"), FamilyPlacementType = Enum(S(f, "placement"), FamilyPlacementType.OneLevelBased) }, BuiltInCategory.INVALID);
                family.FamilyCategory = Categories.Get(cat);
                foreach (var s in f["symbols"] ?? new JArray())
                {
                    var sym = new FamilySymbol { Name = S(s, "name"), familyId = family.Id, partType = Enum(S(s, "partType"), PartType.Undefined) };
                    doc.Add(sym, cat);
                    Parameters(sym, s["parameters"]);
                    var template = new FamilyInstance();
                    Parameters(template, s["instanceParameters"]);
                    sym.instanceParameters.AddRange(template.parameters);
                    var cm = new ConnectorManager(sym);
                    foreach (var k in s["connectors"] ?? new JArray())
                    {
                        var d = S(k, "domain", "piping");
                        var con = cm.Add(d == "hvac" ? Domain.DomainHvac : d == "conduit" ? Domain.DomainCableTrayConduit : d == "electrical" ? Domain.DomainElectrical : Domain.DomainPiping,
                            Enum(S(k, "shape"), ConnectorProfileType.Round), P(k["origin"]), k["direction"] == null ? XYZ.BasisZ : P(k["direction"]));
                        con.radius = (double?)k["radius"] ?? 0; con.width = (double?)k["width"] ?? 0; con.height = (double?)k["height"] ?? 0;
                        sym.connectorTemplates.Add(con);
                    }
                    symbols[family.Name + "/" + sym.Name] = sym;
                }
            }

            foreach (var i in root["instances"] ?? new JArray())
            {
                if (!symbols.TryGetValue(S(i, "family") + "/" + S(i, "symbol"), out var sym))
                    throw new Autodesk.Revit.Exceptions.ArgumentException($"Model file: no family type '{S(i, "family")}: {S(i, "symbol")}'.");
                var host = i["host"] == null ? null : keys.TryGetValue((string)i["host"], out var h) ? h : levels.TryGetValue((string)i["host"], out var hl) ? hl : null;
                var hand = i["hand"] != null ? P(i["hand"]) : i["facing"] != null ? P(i["facing"]).CrossProduct(XYZ.BasisZ).Negate() : XYZ.BasisX;
                sym.Activate();
                var inst = doc.Create.Place(sym, P(i["location"]), hand, LevelId(i), host, Structure.StructuralType.NonStructural);
                if (i["facing"] != null) inst.SetOrientation(P(i["facing"]), hand);
                Parameters(inst, i["parameters"]);
                if (i["key"] != null) keys[(string)i["key"]] = inst;
            }

            // join connectors that meet
            var open = doc.Elements.OfType<IConnectable>().Where(x => x.ConnectorManager != null).SelectMany(x => x.ConnectorManager.all).ToList();
            for (int a = 0; a < open.Count; a++)
                for (int b = a + 1; b < open.Count; b++)
                    if (open[a].Owner != open[b].Owner && open[a].Domain == open[b].Domain && !open[a].IsConnected && !open[b].IsConnected && open[a].Origin.IsAlmostEqualTo(open[b].Origin, 1e-6))
                        open[a].ConnectTo(open[b]);

            foreach (var k in root["selection"] ?? new JArray())
                if (keys.TryGetValue((string)k, out var e)) doc.Selection.Add(e.Id);
            foreach (var p in root["picks"] ?? new JArray()) doc.Picks.Enqueue(P(p));
        }

        static BuiltInCategory CategoryOf(string kind) =>
            kind == "duct" ? BuiltInCategory.OST_DuctCurves : kind == "conduit" ? BuiltInCategory.OST_Conduit : kind == "cableTray" ? BuiltInCategory.OST_CableTray : BuiltInCategory.OST_PipeCurves;

        static void Parameters(Element e, JToken ps)
        {
            if (!(ps is JObject o)) return;
            foreach (var kv in o)
            {
                var v = kv.Value; string type = null; Guid? guid = null; bool ro = false;
                if (v is JObject spec) { type = (string)spec["type"]; guid = spec["guid"] != null ? Guid.Parse((string)spec["guid"]) : (Guid?)null; ro = (bool?)spec["readOnly"] ?? false; v = spec["value"]; }
                StorageType st; object value; ForgeTypeId dt;
                if (type == "integer" || type == "yesno" || v?.Type == JTokenType.Boolean)
                { st = StorageType.Integer; value = v?.Type == JTokenType.Boolean ? ((bool)v ? 1 : 0) : (int?)v ?? 0; dt = type == "integer" ? SpecTypeId.Int.Integer : SpecTypeId.Boolean.YesNo; }
                else if (type == "text" || v?.Type == JTokenType.String)
                { st = StorageType.String; value = (string)v ?? ""; dt = SpecTypeId.String.Text; }
                else
                { st = StorageType.Double; value = (double?)v ?? 0.0; dt = SpecTypeId.FromName(type ?? "length"); }
                if (System.Enum.TryParse(kv.Key, out BuiltInParameter bip) && bip != BuiltInParameter.INVALID) e.AddBuiltIn(bip, st, value, dt);
                else e.AddParameter(kv.Key, st, value, dt, guid, ro);
            }
        }
    }

    public partial class Document
    {
        /// <summary>The elements the user has selected (read from the model file; the UI's selection answers from it).</summary>
        internal readonly List<ElementId> Selection = new List<ElementId>();
        /// <summary>The points the user picks, one a PickPoint, in order (read from the model file).</summary>
        internal readonly Queue<XYZ> Picks = new Queue<XYZ>();
    }
}
