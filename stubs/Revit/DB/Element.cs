// Stand-in for the host's API (Revit): elements, ids, categories and locations kept in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB.ExtensibleStorage;

namespace Autodesk.Revit.DB
{
    public class APIObject : IDisposable
    {
        public virtual bool IsReadOnly => false;
        public virtual bool IsValidObject => true;
        public virtual void Dispose() { }
    }

    public class ElementId : IComparable<ElementId>, IEquatable<ElementId>
    {
        public ElementId(int id) { Value = id; }
        public ElementId(long id) { Value = id; }
        public ElementId(BuiltInCategory c) { Value = (int)c; }
        public ElementId(BuiltInParameter p) { Value = (int)p; }
        public static ElementId InvalidElementId => new ElementId(-1);
        public int IntegerValue => (int)Value;
        public long Value { get; }
        public int Compare(ElementId other) => Value.CompareTo(other.Value);
        public int CompareTo(ElementId other) => Value.CompareTo(other.Value);
        public bool Equals(ElementId other) => !(other is null) && other.Value == Value;
        public override bool Equals(object obj) => Equals(obj as ElementId);
        public override int GetHashCode() => Value.GetHashCode();
        public override string ToString() => Value.ToString();
        public static bool operator ==(ElementId a, ElementId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(ElementId a, ElementId b) => !(a == b);
        public static bool operator <(ElementId a, ElementId b) => a.Value < b.Value;
        public static bool operator >(ElementId a, ElementId b) => a.Value > b.Value;
        public static bool operator <=(ElementId a, ElementId b) => a.Value <= b.Value;
        public static bool operator >=(ElementId a, ElementId b) => a.Value >= b.Value;
    }

    public partial class Element : IDisposable
    {
        internal List<Parameter> parameters = new List<Parameter>();
        internal Dictionary<Guid, Entity> entities = new Dictionary<Guid, Entity>();
        internal ElementId typeId = ElementId.InvalidElementId;
        string name = "";

        protected Element() { }
        public Document Document { get; internal set; }
        public ElementId Id { get; internal set; } = ElementId.InvalidElementId;
        public string UniqueId { get; internal set; } = "";
        public virtual string Name { get => name; set { Document?.Changing(this); name = value ?? ""; } }
        public Category Category { get; internal set; }
        public Location Location { get; internal set; }
        public ElementId LevelId { get; set; } = ElementId.InvalidElementId;
        public ElementId OwnerViewId { get; internal set; } = ElementId.InvalidElementId;
        public ElementId AssemblyInstanceId { get; internal set; } = ElementId.InvalidElementId;
        public ElementId GroupId { get; internal set; } = ElementId.InvalidElementId;
        public bool Pinned { get; set; }
        public bool ViewSpecific => OwnerViewId != ElementId.InvalidElementId;
        public bool IsValidObject => Document != null && Document.GetElement(Id) == this;
        public bool IsModifiable => Document?.IsModifiable ?? false;

        public ParameterSet Parameters { get { var s = new ParameterSet(); foreach (var p in AllParameters()) s.Insert(p); return s; } }
        internal virtual IEnumerable<Parameter> AllParameters() => parameters;
        public IList<Parameter> GetOrderedParameters() => AllParameters().ToList();
        public IList<Parameter> GetParameters(string name) => AllParameters().Where(p => p.Definition.Name == name).ToList();
        public Parameter LookupParameter(string name) => AllParameters().FirstOrDefault(p => p.Definition.Name == name);
        public Parameter get_Parameter(Guid guid) => AllParameters().FirstOrDefault(p => p.guid == guid);
        public Parameter get_Parameter(Definition definition) => definition is InternalDefinition d && d.BuiltInParameter != BuiltInParameter.INVALID
            ? get_Parameter(d.BuiltInParameter) : AllParameters().FirstOrDefault(p => p.Definition == definition || p.Definition.Name == definition?.Name);
        public Parameter get_Parameter(BuiltInParameter bip) => AllParameters().FirstOrDefault(p => p.BuiltIn == bip) ?? BuiltInParameters.Make(this, bip);

        /// <summary>Adds or replaces a parameter of this element (used by the model reader and by parameter bindings).</summary>
        public Parameter AddParameter(string name, StorageType storageType, object value = null, ForgeTypeId dataType = null, Guid? guid = null, bool isReadOnly = false)
        {
            parameters.RemoveAll(p => p.Definition.Name == name);
            var p = new Parameter(this, new InternalDefinition(name, dataType ?? Parameter.DefaultSpec(storageType), BuiltInParameter.INVALID), storageType, value) { guid = guid, readOnly = isReadOnly };
            parameters.Add(p);
            return p;
        }
        internal Parameter AddBuiltIn(BuiltInParameter bip, StorageType st, object value, ForgeTypeId spec = null)
        {
            parameters.RemoveAll(p => p.BuiltIn == bip);
            var p = new Parameter(this, new InternalDefinition(BuiltInParameters.NameOf(bip), spec ?? Parameter.DefaultSpec(st), bip), st, value);
            parameters.Add(p);
            return p;
        }

        public virtual ElementId GetTypeId() => typeId;
        public virtual Element ChangeTypeId(ElementId newTypeId)
        {
            Document?.Changing(this);
            var old = typeId; typeId = newTypeId;
            Document?.LogUndo(() => typeId = old);
            return this;
        }
        public static ICollection<ElementId> ChangeTypeId(Document document, ICollection<ElementId> ids, ElementId typeId)
        {
            foreach (var id in ids) document.GetElement(id)?.ChangeTypeId(typeId);
            return ids;
        }
        public bool IsValidType(ElementId typeId) => Document?.GetElement(typeId) is ElementType;
        public ICollection<ElementId> GetValidTypes() => Document == null ? new List<ElementId>()
            : Document.Elements.OfType<ElementType>().Where(t => t.Category?.Id == Category?.Id && t.GetType() == Document.GetElement(typeId)?.GetType()).Select(t => t.Id).ToList();

        public virtual BoundingBoxXYZ get_BoundingBox(View view)
        {
            var pts = GeometryPoints();
            if (pts.Count == 0) return null;
            var half = HalfSize();
            return new BoundingBoxXYZ
            {
                Min = new XYZ(pts.Min(p => p.X) - half, pts.Min(p => p.Y) - half, pts.Min(p => p.Z) - half),
                Max = new XYZ(pts.Max(p => p.X) + half, pts.Max(p => p.Y) + half, pts.Max(p => p.Z) + half)
            };
        }
        internal virtual List<XYZ> GeometryPoints()
        {
            switch (Location)
            {
                case LocationCurve lc: return new List<XYZ> { lc.Curve.GetEndPoint(0), lc.Curve.GetEndPoint(1) };
                case LocationPoint lp: return new List<XYZ> { lp.Point };
                default: return new List<XYZ>();
            }
        }
        internal virtual double HalfSize() => Location is LocationPoint ? 0.25 : 0;
        /// <summary>
        /// Geometry here is a single box solid that spans the bounding box, not the element's real
        /// shape as in Revit, and an element with no point or curve location gives null.
        /// </summary>
        public virtual GeometryElement get_Geometry(Options options)
        {
            var box = get_BoundingBox(null);
            return box == null ? null : new GeometryElement(new List<GeometryObject> { Solid.Box(box.Min, box.Max) });
        }
        public BoundingBoxXYZ get_BoundingBox_Safe(View view) => get_BoundingBox(view);

        public ICollection<ElementId> GetDependentElements(ElementFilter filter) =>
            Document?.Elements.Where(e => e.DependsOn(this) && (filter == null || filter.PassesFilter(e))).Select(e => e.Id).ToList() ?? new List<ElementId>();
        internal virtual bool DependsOn(Element e) => false;
        /// <summary>
        /// Material ids are always empty and volumes and areas always zero in this stub, while
        /// Revit derives them from the element's geometry and materials.
        /// </summary>
        public ICollection<ElementId> GetMaterialIds(bool returnPaintMaterials) => new List<ElementId>();
        public double GetMaterialVolume(ElementId materialId) => 0;
        public double GetMaterialArea(ElementId materialId, bool usePaintMaterial) => 0;
        public bool CanBeHidden(View view) => view != null;
        public bool IsHidden(View view) => view != null && view.hidden.Contains(Id);
        public bool CanBeLocked() => false;
        public ElementId GetGeneratingElementIds(GeometryObject o) => Id;

        public Entity GetEntity(Schema schema) => schema != null && entities.TryGetValue(schema.GUID, out var e) ? new Entity(e) : new Entity();
        public void SetEntity(Entity entity)
        {
            Document?.Changing(this);
            var g = entity.Schema.GUID; entities.TryGetValue(g, out var old);
            entities[g] = new Entity(entity);
            Document?.LogUndo(() => { if (old == null) entities.Remove(g); else entities[g] = old; });
        }
        public bool DeleteEntity(Schema schema)
        {
            if (!entities.TryGetValue(schema.GUID, out var old)) return false;
            Document?.Changing(this); entities.Remove(schema.GUID);
            Document?.LogUndo(() => entities[schema.GUID] = old);
            return true;
        }
        public IList<Guid> GetEntitySchemaGuids() => entities.Keys.ToList();

        public virtual void Dispose() { }
        public override string ToString() => GetType().FullName;
    }

    public enum CategoryType { Invalid, Model, Annotation, Internal, AnalyticalModel }

    public class Category : APIObject
    {
        internal Category(BuiltInCategory bic, string name, CategoryType type) { BuiltInCategory = bic; Id = new ElementId(bic); Name = name; CategoryType = type; }
        public ElementId Id { get; }
        public string Name { get; set; }
        public BuiltInCategory BuiltInCategory { get; }
        public CategoryType CategoryType { get; }
        public Category Parent { get; internal set; }
        public bool AllowsBoundParameters => CategoryType == CategoryType.Model;
        public bool CanAddSubcategory => CategoryType == CategoryType.Model;
        /// <summary>
        /// IsCuttable is fixed at false here, while Revit returns true for categories that can be
        /// cut in section, such as walls.
        /// </summary>
        public bool IsCuttable => false;
        public bool HasMaterialQuantities => CategoryType == CategoryType.Model;
        public bool IsTagCategory => CategoryType == CategoryType.Annotation && Name.EndsWith("Tags");
        public Material Material { get; set; }
        public Color LineColor { get; set; } = new Color(0, 0, 0);
        public bool get_Visible(View view) => view == null || !view.hiddenCategories.Contains(Id);
        public void set_Visible(View view, bool visible) { if (visible) view.hiddenCategories.Remove(Id); else view.hiddenCategories.Add(Id); }
        /// <summary>
        /// The document argument is ignored, because every category comes from one static table
        /// shared by all documents, unlike Revit, where each document holds its own categories.
        /// </summary>
        public static Category GetCategory(Document document, BuiltInCategory categoryId) => Categories.Get(categoryId);
        public static Category GetCategory(Document document, ElementId categoryId) => Categories.Get((BuiltInCategory)categoryId.IntegerValue);
        public static bool IsBuiltInCategoryValid(BuiltInCategory c) => c != BuiltInCategory.INVALID;
        public override bool Equals(object o) => o is Category c && c.Id == Id;
        public override int GetHashCode() => Id.GetHashCode();
    }

    public class Categories : System.Collections.IEnumerable
    {
        static readonly Dictionary<BuiltInCategory, Category> all = new Dictionary<BuiltInCategory, Category>();
        static readonly Dictionary<BuiltInCategory, string> names = new Dictionary<BuiltInCategory, string>
        {
            [BuiltInCategory.OST_PipeCurves] = "Pipes", [BuiltInCategory.OST_DuctCurves] = "Ducts", [BuiltInCategory.OST_Conduit] = "Conduits",
            [BuiltInCategory.OST_CableTray] = "Cable Trays", [BuiltInCategory.OST_GenericModel] = "Generic Models", [BuiltInCategory.OST_FlexPipeCurves] = "Flex Pipes",
            [BuiltInCategory.OST_FlexDuctCurves] = "Flex Ducts", [BuiltInCategory.OST_PipingSystem] = "Piping Systems", [BuiltInCategory.OST_DuctSystem] = "Duct Systems",
            [BuiltInCategory.OST_FabricationPipework] = "MEP Fabrication Pipework", [BuiltInCategory.OST_FabricationDuctwork] = "MEP Fabrication Ductwork",
            [BuiltInCategory.OST_FabricationHangers] = "MEP Fabrication Hangers", [BuiltInCategory.OST_FabricationContainment] = "MEP Fabrication Containment",
            [BuiltInCategory.OST_IOSModelGroups] = "Model Groups", [BuiltInCategory.OST_Assemblies] = "Assemblies", [BuiltInCategory.OST_StructConnections] = "Structural Connections",
        };
        internal static Category Get(BuiltInCategory bic)
        {
            if (bic == BuiltInCategory.INVALID || !Enum.IsDefined(typeof(BuiltInCategory), bic)) return null;
            lock (all)
            {
                if (!all.TryGetValue(bic, out var c))
                {
                    var s = bic.ToString();
                    if (!names.TryGetValue(bic, out var name)) name = System.Text.RegularExpressions.Regex.Replace(s.Substring(4), "(?<=[a-z])(?=[A-Z])", " ");
                    var annotation = s.EndsWith("Tags") || s.Contains("Text") || s.Contains("Dimension") || s == "OST_TitleBlocks" || s == "OST_Viewports";
                    all[bic] = c = new Category(bic, name, annotation ? CategoryType.Annotation : s.StartsWith("OST_Views") || s == "OST_Sheets" || s == "OST_Schedules" ? CategoryType.Internal : CategoryType.Model);
                }
                return c;
            }
        }
        public int Size => Enum.GetValues(typeof(BuiltInCategory)).Length - 1;
        public bool IsEmpty => false;
        public Category get_Item(BuiltInCategory c) => Get(c);
        [System.Runtime.CompilerServices.IndexerName("Items")] public Category this[BuiltInCategory c] => Get(c);
        [System.Runtime.CompilerServices.IndexerName("Items")] public Category this[string name] => get_Item(name);
        public Category get_Item(string name) => All().FirstOrDefault(c => c.Name == name);
        public Category get_Item(ElementId id) => Get((BuiltInCategory)id.IntegerValue);
        public bool Contains(string name) => get_Item(name) != null;
        static IEnumerable<Category> All() => Enum.GetValues(typeof(BuiltInCategory)).Cast<BuiltInCategory>().Select(Get).Where(c => c != null);
        public System.Collections.IEnumerator GetEnumerator() => All().GetEnumerator();
    }

    public class CategorySet : System.Collections.IEnumerable
    {
        readonly List<Category> items = new List<Category>();
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Insert(Category c) { if (c == null || Contains(c)) return false; items.Add(c); return true; }
        public bool Contains(Category c) => items.Any(i => i.Id == c.Id);
        public int Erase(Category c) => items.RemoveAll(i => i.Id == c.Id);
        public void Clear() => items.Clear();
        public System.Collections.IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public abstract class Location : APIObject
    {
        internal Element owner;
        public abstract bool Move(XYZ translation);
        public abstract bool Rotate(Line axis, double angle);
    }

    public class LocationPoint : Location
    {
        XYZ point = XYZ.Zero; double rotation;
        public LocationPoint(XYZ point) { this.point = point; }
        public XYZ Point { get => point; set { var old = point; owner?.Document?.Changing(owner); point = value; owner?.Document?.LogUndo(() => point = old); } }
        public double Rotation { get => rotation; internal set => rotation = value; }
        public override bool Move(XYZ v) { Point = point + v; return true; }
        public override bool Rotate(Line axis, double angle)
        {
            var t = Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin);
            var oldR = rotation; Point = t.OfPoint(point); rotation += angle;
            owner?.Document?.LogUndo(() => rotation = oldR);
            (owner as FamilyInstance)?.RotateOrientation(t);
            return true;
        }
    }

    public class LocationCurve : Location
    {
        Curve curve;
        public LocationCurve(Curve curve) { this.curve = curve; }
        public Curve Curve
        {
            get => curve;
            set { var old = curve; owner?.Document?.Changing(owner); curve = value; owner?.Document?.LogUndo(() => curve = old); (owner as MEPCurve)?.CurveChanged(); }
        }
        public override bool Move(XYZ v) { Curve = curve.CreateTransformed(Transform.CreateTranslation(v)); return true; }
        public override bool Rotate(Line axis, double angle) { Curve = curve.CreateTransformed(Transform.CreateRotationAtPoint(axis.Direction, angle, axis.Origin)); return true; }
    }

    public class ElementSet : System.Collections.IEnumerable
    {
        readonly List<Element> items = new List<Element>();
        public int Size => items.Count;
        public bool IsEmpty => items.Count == 0;
        public bool Insert(Element e) { if (items.Contains(e)) return false; items.Add(e); return true; }
        public bool Contains(Element e) => items.Contains(e);
        public int Erase(Element e) => items.Remove(e) ? 1 : 0;
        public void Clear() => items.Clear();
        public System.Collections.IEnumerator GetEnumerator() => items.GetEnumerator();
    }

    public class Level : Element
    {
        double elevation;
        public Level() { }
        public double Elevation { get => elevation; set { Document?.Changing(this); var o = elevation; elevation = value; Document?.LogUndo(() => elevation = o); } }
        public double ProjectElevation => elevation;
        public Reference GetPlaneReference() => new Reference(Id);
        public static Level Create(Document document, double elevation)
        {
            var l = new Level { elevation = elevation, Name = "Level " + (document.Elements.OfType<Level>().Count() + 1) };
            return document.Add(l, BuiltInCategory.OST_Levels);
        }
    }

    public class Material : Element
    {
        public Color Color { get; set; } = new Color(127, 127, 127);
        public string MaterialClass { get; set; } = "";
        public string MaterialCategory { get; set; } = "";
        public int Transparency { get; set; }
        public static ElementId Create(Document document, string name) => document.Add(new Material { Name = name }, BuiltInCategory.OST_Materials).Id;
    }

    public class Color : APIObject
    {
        public Color(byte red, byte green, byte blue) { Red = red; Green = green; Blue = blue; }
        public byte Red { get; set; }
        public byte Green { get; set; }
        public byte Blue { get; set; }
        /// <summary>
        /// IsValid is fixed at true and InvalidColorValue is black, so the invalid color cannot be
        /// told apart from black here, while in Revit InvalidColorValue reports IsValid as false.
        /// </summary>
        public bool IsValid => true;
        public static Color InvalidColorValue => new Color(0, 0, 0);
    }
}
