// Stand-in for the host's API (Revit): a document that keeps its elements in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB.Events;

namespace Autodesk.Revit.DB
{
    public partial class Document : IDisposable
    {
        readonly SortedDictionary<long, Element> elements = new SortedDictionary<long, Element>();
        long nextId = 100000;
        internal readonly List<Action> undoLog = new List<Action>();
        internal Transaction openTransaction;
        internal readonly List<SubTransaction> openSubTransactions = new List<SubTransaction>();
        internal readonly List<TransactionGroup> openGroups = new List<TransactionGroup>();
        internal readonly HashSet<ElementId> added = new HashSet<ElementId>(), modified = new HashSet<ElementId>(), deleted = new HashSet<ElementId>();
        internal readonly List<FailureMessage> postedFailures = new List<FailureMessage>();
        internal bool loading;
        Units units = new Units(UnitSystem.Imperial);
        bool closed;

        /// <summary>Creates an empty project document (the host opens one from a model file with Application.OpenDocumentFile).</summary>
        internal Document(Application application, string pathName)
        {
            Application = application;
            PathName = pathName ?? "";
            Title = string.IsNullOrEmpty(pathName) ? "Project1" : System.IO.Path.GetFileNameWithoutExtension(pathName);
            Create = new Creation.Document(this);
            FamilyCreate = new Creation.FamilyItemFactory(this);
            Settings = new Settings(this);
            ParameterBindings = new BindingMap(this);
            loading = true;
            ProjectInformation = Add(new ProjectInfo { Name = "Project Information" }, BuiltInCategory.OST_ProjectInformation);
            foreach (var bp in new[] { new BasePoint(false), new BasePoint(true) })
            {
                Add(bp, bp.IsShared ? BuiltInCategory.OST_SharedBasePoint : BuiltInCategory.OST_ProjectBasePoint);
                foreach (var p in new[] { BuiltInParameter.BASEPOINT_EASTWEST_PARAM, BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM, BuiltInParameter.BASEPOINT_ELEVATION_PARAM })
                    bp.AddBuiltIn(p, StorageType.Double, 0.0);
                bp.AddBuiltIn(BuiltInParameter.BASEPOINT_ANGLETON_PARAM, StorageType.Double, 0.0, SpecTypeId.Angle);
            }
            var vft = Add(new ViewFamilyType(ViewFamily.ThreeDimensional) { Name = "3D View" }, BuiltInCategory.INVALID);
            Add(new ViewFamilyType(ViewFamily.FloorPlan) { Name = "Floor Plan" }, BuiltInCategory.INVALID);
            Add(new ViewFamilyType(ViewFamily.Section) { Name = "Section" }, BuiltInCategory.INVALID);
            Add(new ViewFamilyType(ViewFamily.Sheet) { Name = "Sheet" }, BuiltInCategory.INVALID);
            ActiveView = Add(new View3D { Name = "{3D}", typeId = vft.Id }, BuiltInCategory.OST_Views);
            loading = false;
        }

        public Application Application { get; }
        public string Title { get; internal set; }
        public string PathName { get; internal set; }
        public bool IsFamilyDocument { get; internal set; }
        public bool IsWorkshared { get; internal set; }
        /// <summary>
        /// IsLinked, IsDetached and IsReadOnly are fixed at false in this stub, whereas Revit
        /// reports the document's real state, for example true for a linked model.
        /// </summary>
        public bool IsLinked => false;
        public bool IsDetached => false;
        public bool IsReadOnly => false;
        public bool IsModified { get; internal set; }
        public bool IsValidObject => !closed;
        public bool IsModifiable => openTransaction != null;
        public bool IsReadOnlyFile => false;
        public ProjectInfo ProjectInformation { get; }
        public Settings Settings { get; }
        public Creation.Document Create { get; }
        public Creation.FamilyItemFactory FamilyCreate { get; }
        public BindingMap ParameterBindings { get; }
        public View ActiveView { get; internal set; }
        public DisplayUnit DisplayUnitSystem => units.UnitSystem == UnitSystem.Metric ? DisplayUnit.METRIC : DisplayUnit.IMPERIAL;
        public Units GetUnits() => units;
        public void SetUnits(Units u) { Changing(null); units = u; }
        public ElementId ActiveProjectLocation => ElementId.InvalidElementId;

        public Element GetElement(ElementId id) => id != null && elements.TryGetValue(id.Value, out var e) ? e : null;
        public Element GetElement(string uniqueId) => uniqueId == null ? null : elements.Values.FirstOrDefault(e => e.UniqueId == uniqueId);
        public Element GetElement(Reference reference) => reference == null ? null : GetElement(reference.ElementId);

        public ICollection<ElementId> Delete(ElementId id) => Delete(new List<ElementId> { id });
        public ICollection<ElementId> Delete(ICollection<ElementId> ids)
        {
            var gone = new List<Element>();
            void Collect(Element e)
            {
                if (e == null || gone.Contains(e)) return;
                if (!loading && !IsModifiable) throw new Autodesk.Revit.Exceptions.ModificationOutsideTransactionException("Attempt to modify the model outside of transaction.");
                gone.Add(e);
                foreach (var d in elements.Values.Where(x => x.DependsOn(e)).ToList()) Collect(d);
            }
            foreach (var id in ids.ToList())
            {
                var e = GetElement(id);
                if (e == null) throw new Autodesk.Revit.Exceptions.ArgumentException("The element " + id + " does not exist in the document.");
                Collect(e);
            }
            foreach (var e in gone)
            {
                (e as IConnectable)?.ConnectorManager?.DisconnectAll();
                elements.Remove(e.Id.Value);
                var el = e;
                LogUndo(() => elements[el.Id.Value] = el);
                if (!added.Remove(e.Id)) deleted.Add(e.Id);
                modified.Remove(e.Id);
            }
            return gone.Select(e => e.Id).ToList();
        }

        /// <summary>
        /// Regenerate and AutoJoinElements have empty bodies here, while Revit's Regenerate updates
        /// geometry and dependent data after changes, so code that relies on regenerated results
        /// sees no update.
        /// </summary>
        public void Regenerate() { }
        public void AutoJoinElements() { }

        public bool LoadFamily(string filename) => LoadFamily(filename, out Family _);
        /// <summary>Revit reads the .rfa file; here a family of that name (file name) is found or made, with one type of the same name.</summary>
        public bool LoadFamily(string filename, out Family family)
        {
            family = null;
            if (string.IsNullOrEmpty(filename) || !System.IO.File.Exists(filename)) return false;
            var name = System.IO.Path.GetFileNameWithoutExtension(filename);
            family = elements.Values.OfType<Family>().FirstOrDefault(f => f.Name == name);
            if (family != null) return false;
            Changing(null);
            family = Add(new Family { Name = name }, BuiltInCategory.INVALID);
            family.FamilyCategory = Categories.Get(BuiltInCategory.OST_GenericModel);
            var symbol = Add(new FamilySymbol { Name = name, familyId = family.Id }, BuiltInCategory.OST_GenericModel);
            return true;
        }
        /// <summary>As LoadFamily; a family of that name already loaded is kept when options answer OnFamilyFound with true (nothing is re-read here).</summary>
        public bool LoadFamily(string filename, IFamilyLoadOptions options, out Family family)
        {
            if (LoadFamily(filename, out family) || family == null) return family != null;
            var id = family.Id;
            var inUse = elements.Values.OfType<FamilyInstance>().Any(i => i.Symbol?.familyId == id);
            return options != null && options.OnFamilyFound(inUse, out _);
        }
        /// <summary>The first family type of the category: no type is made the default here.</summary>
        public ElementId GetDefaultFamilyTypeId(ElementId familyCategoryId) =>
            elements.Values.OfType<FamilySymbol>().FirstOrDefault(s => s.Category?.Id == familyCategoryId)?.Id ?? ElementId.InvalidElementId;
        public bool LoadFamilySymbol(string filename, string name) => LoadFamilySymbol(filename, name, out FamilySymbol _);
        public bool LoadFamilySymbol(string filename, string name, out FamilySymbol symbol)
        {
            symbol = null;
            if (!LoadFamily(filename, out var family) && family == null)
                family = elements.Values.OfType<Family>().FirstOrDefault(f => f.Name == System.IO.Path.GetFileNameWithoutExtension(filename ?? ""));
            if (family == null) return false;
            symbol = family.GetFamilySymbolIds().Select(GetElement).OfType<FamilySymbol>().FirstOrDefault(s => s.Name == name);
            return symbol != null;
        }

        public FailureMessageKey PostFailure(FailureMessage message)
        {
            postedFailures.Add(message);
            return new FailureMessageKey(postedFailures.Count);
        }

        // What only Revit can do (writing DWG/DXF/IFC, printing) does nothing here; the caller goes on.
        public bool Export(string folder, string name, ICollection<ElementId> views, DWGExportOptions options) => true;
        public bool Export(string folder, string name, ICollection<ElementId> views, DXFExportOptions options) => true;
        public bool Export(string folder, string name, IFCExportOptions options) => true;
        // Nothing is drawn: each view exported is a blank white PNG, PixelSize square, named as Revit names it.
        public void ExportImage(ImageExportOptions options)
        {
            var views = options.ExportRange == ExportRange.SetOfViews ? options.GetViewsAndSheets() : new[] { ActiveView?.Id };
            foreach (var view in views.Select(id => id == null ? null : GetElement(id) as View).Where(v => v != null))
                using (var image = new System.Drawing.Bitmap(options.PixelSize, options.PixelSize))
                {
                    using (var g = System.Drawing.Graphics.FromImage(image)) g.Clear(System.Drawing.Color.White);
                    var kind = view.ViewType == ViewType.ThreeD ? "3D View" : view.ViewType.ToString();
                    image.Save(System.IO.Path.ChangeExtension(options.FilePath, null) + " - " + kind + " - " + view.Name + ".png", System.Drawing.Imaging.ImageFormat.Png);
                }
        }

        public bool Close() => Close(false);
        /// <summary>
        /// The saveModified argument is ignored and nothing is written in this stub, while in Revit
        /// passing true saves the document before it closes.
        /// </summary>
        public bool Close(bool saveModified)
        {
            if (closed) return false;
            Application?.CloseDocument(this);
            closed = true;
            return true;
        }
        /// <summary>
        /// Save and SaveAs write no file here; they only reset IsModified, change the path and
        /// title in SaveAs, and call Application.RaiseSaved, while Revit writes the model to disk.
        /// </summary>
        public void Save() { IsModified = false; Application?.RaiseSaved(this); }
        public void SaveAs(string path) { var original = PathName; PathName = path; Title = System.IO.Path.GetFileNameWithoutExtension(path); IsModified = false; Application?.RaiseSaved(this, original); }
        public void Dispose() { }

        // The store. Elements come in through Add (creation methods, the model reader) and leave through Delete.
        internal IEnumerable<Element> Elements => elements.Values;
        internal T Add<T>(T e, BuiltInCategory category) where T : Element
        {
            if (!loading && !IsModifiable) throw new Autodesk.Revit.Exceptions.ModificationOutsideTransactionException("Attempt to modify the model outside of transaction.");
            e.Document = this;
            e.Id = new ElementId(nextId++);
            e.UniqueId = Guid.NewGuid().ToString() + "-" + e.Id.Value.ToString("x8");
            if (e.Category == null) e.Category = Categories.Get(category);
            if (e.Location != null) e.Location.owner = e;
            elements[e.Id.Value] = e;
            ParameterBindings.ApplyTo(e);
            if (!loading) { added.Add(e.Id); LogUndo(() => elements.Remove(e.Id.Value)); IsModified = true; }
            return e;
        }
        internal void Changing(Element e)
        {
            if (loading) return;
            if (!IsModifiable) throw new Autodesk.Revit.Exceptions.ModificationOutsideTransactionException("Attempt to modify the model outside of transaction.");
            if (e != null && e.Document == this && !added.Contains(e.Id)) modified.Add(e.Id);
            IsModified = true;
        }
        internal void LogUndo(Action undo) { if (!loading && IsModifiable) undoLog.Add(undo); }
        internal void UndoTo(int mark)
        {
            for (int i = undoLog.Count - 1; i >= mark; i--) undoLog[i]();
            undoLog.RemoveRange(mark, undoLog.Count - mark);
        }
    }

    public class ProjectInfo : Element
    {
        public string Number { get; set; } = "";
        public string ClientName { get; set; } = "";
        public string Address { get; set; } = "";
        public string Author { get; set; } = "";
        public string BuildingName { get; set; } = "";
        public string OrganizationName { get; set; } = "";
        public string OrganizationDescription { get; set; } = "";
        public string IssueDate { get; set; } = "";
        public string Status { get; set; } = "";
    }

    public class BasePoint : Element
    {
        internal BasePoint(bool shared) { IsShared = shared; }
        public bool IsShared { get; }
        public XYZ Position => new XYZ(get_Parameter(BuiltInParameter.BASEPOINT_EASTWEST_PARAM)?.AsDouble() ?? 0, get_Parameter(BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM)?.AsDouble() ?? 0, get_Parameter(BuiltInParameter.BASEPOINT_ELEVATION_PARAM)?.AsDouble() ?? 0);
        /// <summary>
        /// SharedPosition returns the same point as Position here, with no transform to shared
        /// coordinates as Revit applies.
        /// </summary>
        public XYZ SharedPosition => Position;
        public static BasePoint GetProjectBasePoint(Document doc) => doc.Elements.OfType<BasePoint>().First(b => !b.IsShared);
        public static BasePoint GetSurveyPoint(Document doc) => doc.Elements.OfType<BasePoint>().First(b => b.IsShared);
    }

    public class Settings : APIObject
    {
        internal Settings(Document doc) { }
        public Categories Categories { get; } = new Categories();
    }


    /// <summary>Parameters bound to categories: binding a definition adds it to every element of those categories.</summary>
    public class BindingMap : System.Collections.IEnumerable
    {
        readonly Document doc;
        readonly Dictionary<Definition, Binding> map = new Dictionary<Definition, Binding>();
        internal BindingMap(Document doc) { this.doc = doc; }
        public int Size => map.Count;
        public bool IsEmpty => map.Count == 0;
        public bool Contains(Definition d) => map.Keys.Any(k => k.Name == d.Name);
        public Binding get_Item(Definition d) => map.FirstOrDefault(k => k.Key.Name == d.Name).Value;
        [System.Runtime.CompilerServices.IndexerName("Items")] public Binding this[Definition d] => get_Item(d);
        public bool Insert(Definition d, Binding b) { if (Contains(d)) return false; Set(d, b); return true; }
        public bool Insert(Definition d, Binding b, ForgeTypeId group) => Insert(d, b);
        public bool ReInsert(Definition d, Binding b) { Remove(d); Set(d, b); return true; }
        public bool ReInsert(Definition d, Binding b, ForgeTypeId group) => ReInsert(d, b);
        public bool Remove(Definition d) { var k = map.Keys.FirstOrDefault(x => x.Name == d.Name); return k != null && map.Remove(k); }
        void Set(Definition d, Binding b)
        {
            doc.Changing(null);
            map[d] = b;
            foreach (var e in doc.Elements.ToList()) Apply(e, d, b);
        }
        internal void ApplyTo(Element e) { foreach (var kv in map) Apply(e, kv.Key, kv.Value); }
        static void Apply(Element e, Definition d, Binding b)
        {
            if (e.Category == null || !((ElementBinding)b).Categories.Contains(e.Category) || (b is TypeBinding) != (e is ElementType) || e.LookupParameter(d.Name) != null) return;
            var st = SpecTypeId.StorageOf(d.GetDataType());
            e.AddParameter(d.Name, st, st == StorageType.String ? "" : null, d.GetDataType(), (d as ExternalDefinition)?.GUID);
        }
        public DefinitionBindingMapIterator ForwardIterator() => new DefinitionBindingMapIterator(map.ToList());
        public System.Collections.IEnumerator GetEnumerator() => map.Values.GetEnumerator();
    }

    public class DefinitionBindingMapIterator : System.Collections.IEnumerator
    {
        readonly List<KeyValuePair<Definition, Binding>> items; int i = -1;
        internal DefinitionBindingMapIterator(List<KeyValuePair<Definition, Binding>> items) { this.items = items; }
        public Definition Key => items[i].Key;
        public object Current => items[i].Value;
        public bool MoveNext() => ++i < items.Count;
        public void Reset() => i = -1;
    }

    public abstract class Binding : APIObject { }
    public abstract class ElementBinding : Binding
    {
        protected ElementBinding(CategorySet categories) { Categories = categories ?? new CategorySet(); }
        public CategorySet Categories { get; set; }
    }
    public class InstanceBinding : ElementBinding { public InstanceBinding() : base(null) { } public InstanceBinding(CategorySet c) : base(c) { } }
    public class TypeBinding : ElementBinding { public TypeBinding() : base(null) { } public TypeBinding(CategorySet c) : base(c) { } }
}
