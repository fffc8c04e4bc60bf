// Stand-in for the host's API (Revit): views, sheets, schedules and viewports, kept as elements without drawing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ViewType { Undefined, FloorPlan, CeilingPlan, Elevation, ThreeD, Schedule, DrawingSheet, ProjectBrowser, Report, DraftingView, Legend, EngineeringPlan, AreaPlan, Section, Detail, CostReport, LoadsReport, PresureLossReport, ColumnSchedule, PanelSchedule, Walkthrough, Rendering, SystemsAnalysisReport, Internal }
    public enum ViewFamily { Invalid, Schedule, ThreeDimensional, Walkthrough, ImageView, CostReport, LoadsReport, PressureLossReport, PanelSchedule, GraphicalColumnSchedule, StructuralPlan, Elevation, Section, Detail, FloorPlan, CeilingPlan, AreaPlan, Drafting, Sheet, Legend, SystemsAnalysisReport }
    public enum ViewDetailLevel { Undefined, Coarse, Medium, Fine }
    public enum DisplayStyle { Undefined, Wireframe, HLR, Shading, ShadingWithEdges, Rendering, Realistic, FlatColors, RealisticWithEdges, Raytrace }
    public enum ViewDuplicateOption { Duplicate, AsDependent, WithDetailing }
    public enum TemporaryViewMode { RevealHiddenElements, TemporaryHideIsolate, WorksharingDisplay, TemporaryViewProperties, RevealConstraints }
    public enum BoxPlacement { TopLeft, TopRight, BottomLeft, BottomRight, Center }

    public class View : Element
    {
        internal HashSet<ElementId> hidden = new HashSet<ElementId>(), hiddenCategories = new HashSet<ElementId>(), tempHidden = new HashSet<ElementId>();
        internal HashSet<ElementId> isolated;
        Dictionary<ElementId, OverrideGraphicSettings> overrides = new Dictionary<ElementId, OverrideGraphicSettings>();
        protected View() { }
        public virtual ViewType ViewType => ViewType.Undefined;
        public int Scale { get; set; } = 96;
        public string Title => Name;
        public bool IsTemplate { get; internal set; }
        public ElementId ViewTemplateId { get; set; } = ElementId.InvalidElementId;
        public ViewDetailLevel DetailLevel { get; set; } = ViewDetailLevel.Medium;
        public DisplayStyle DisplayStyle { get; set; } = DisplayStyle.HLR;
        public XYZ Origin { get; internal set; } = XYZ.Zero;
        public XYZ RightDirection { get; internal set; } = XYZ.BasisX;
        public XYZ UpDirection { get; internal set; } = XYZ.BasisY;
        public XYZ ViewDirection { get; internal set; } = XYZ.BasisZ;
        public BoundingBoxXYZ CropBox { get; set; } = new BoundingBoxXYZ { Min = new XYZ(-100, -100, -100), Max = new XYZ(100, 100, 100) };
        public bool CropBoxActive { get; set; }
        public bool CropBoxVisible { get; set; }
        /// <summary>
        /// Always the unit square in this stub, unlike Revit, which gives the view's bounds on
        /// paper.
        /// </summary>
        public BoundingBoxUV Outline => new BoundingBoxUV(0, 0, 1, 1);
        public Level GenLevel => Document?.GetElement(LevelId) as Level;
        public SketchPlane SketchPlane { get; set; }
        public ElementId AnalysisDisplayStyleId { get; set; } = ElementId.InvalidElementId;
        public bool CanBePrinted => true;
        public bool IsAssemblyView => false;
        public ElementId AssociatedAssemblyInstanceId => ElementId.InvalidElementId;
        public bool AreGraphicsOverridesAllowed() => true;
        public bool AllowsAnalysisDisplay() => !(this is ViewSchedule) && !(this is ViewSheet);
        public void ShowActiveWorkPlane() { }
        public bool IsTemporaryHideIsolateActive() => isolated != null || tempHidden.Count > 0;

        internal bool Shows(Element e) => !hidden.Contains(e.Id) && !(e.Category != null && hiddenCategories.Contains(e.Category.Id));
        public void HideElements(ICollection<ElementId> ids) { Document.Changing(this); foreach (var i in ids) hidden.Add(i); }
        public void UnhideElements(ICollection<ElementId> ids) { Document.Changing(this); foreach (var i in ids) hidden.Remove(i); }
        public void HideElementsTemporary(ICollection<ElementId> ids) { foreach (var i in ids) tempHidden.Add(i); }
        /// <summary>
        /// Hiding a category temporarily does nothing in this stub, unlike Revit, which hides it
        /// until the temporary mode ends.
        /// </summary>
        public void HideCategoryTemporary(ElementId id) { }
        public void HideCategoriesTemporary(ICollection<ElementId> ids) { }
        public void IsolateElementsTemporary(ICollection<ElementId> ids) => isolated = new HashSet<ElementId>(ids);
        public void IsolateElementTemporary(ElementId id) => isolated = new HashSet<ElementId> { id };
        /// <summary>
        /// Categories isolated temporarily are ignored here, unlike Revit, which then shows only
        /// those categories.
        /// </summary>
        public void IsolateCategoriesTemporary(ICollection<ElementId> ids) { }
        /// <summary>
        /// This stub leaves the temporary hidden and isolated sets as they are, unlike Revit, which
        /// turns them into permanent hiding.
        /// </summary>
        public void ConvertTemporaryHideIsolateToPermanent() { }
        public void DisableTemporaryViewMode(TemporaryViewMode mode) { if (mode == TemporaryViewMode.TemporaryHideIsolate) { isolated = null; tempHidden.Clear(); } }
        public bool CanCategoryBeHidden(ElementId categoryId) => true;
        public bool GetCategoryHidden(ElementId categoryId) => hiddenCategories.Contains(categoryId);
        public void SetCategoryHidden(ElementId categoryId, bool hide) { Document.Changing(this); if (hide) hiddenCategories.Add(categoryId); else hiddenCategories.Remove(categoryId); }
        public OverrideGraphicSettings GetElementOverrides(ElementId id) => overrides.TryGetValue(id, out var o) ? o : new OverrideGraphicSettings();
        public void SetElementOverrides(ElementId id, OverrideGraphicSettings o) { Document.Changing(this); overrides[id] = o; }
        /// <summary>
        /// Category and filter overrides share one dictionary, keyed by id, with element overrides
        /// here, whereas Revit keeps each kind apart.
        /// </summary>
        public OverrideGraphicSettings GetCategoryOverrides(ElementId id) => GetElementOverrides(id);
        public void SetCategoryOverrides(ElementId id, OverrideGraphicSettings o) => SetElementOverrides(id, o);
        Dictionary<ElementId, bool> filters = new Dictionary<ElementId, bool>();
        public ICollection<ElementId> GetFilters() => filters.Keys.ToList();
        public void AddFilter(ElementId id) { Document.Changing(this); filters[id] = true; }
        public void RemoveFilter(ElementId id) { Document.Changing(this); filters.Remove(id); }
        public bool IsFilterApplied(ElementId id) => filters.ContainsKey(id);
        public bool GetFilterVisibility(ElementId id) => filters.TryGetValue(id, out var v) && v;
        public void SetFilterVisibility(ElementId id, bool v) { Document.Changing(this); filters[id] = v; }
        public OverrideGraphicSettings GetFilterOverrides(ElementId id) => GetElementOverrides(id);
        public void SetFilterOverrides(ElementId id, OverrideGraphicSettings o) => SetElementOverrides(id, o);
        public bool CanViewBeDuplicated(ViewDuplicateOption option) => !(this is ViewSheet);
        /// <summary>
        /// The option is ignored: AsDependent and WithDetailing give the same plain copy here,
        /// unlike Revit.
        /// </summary>
        public ElementId Duplicate(ViewDuplicateOption option)
        {
            var copy = (View)MemberwiseClone();
            copy.Reset();
            copy.hidden = new HashSet<ElementId>(hidden); copy.hiddenCategories = new HashSet<ElementId>(hiddenCategories); copy.tempHidden = new HashSet<ElementId>();
            copy.overrides = new Dictionary<ElementId, OverrideGraphicSettings>(overrides); copy.filters = new Dictionary<ElementId, bool>(filters);
            var n = 1; string name;
            do name = Name + " Copy " + n++; while (Document.Elements.OfType<View>().Any(v => v.Name == name));
            copy.Name = name;
            return Document.Add(copy, Category?.BuiltInCategory ?? BuiltInCategory.OST_Views).Id;
        }
        public View CreateViewTemplate()
        {
            var id = Duplicate(ViewDuplicateOption.Duplicate);
            var t = (View)Document.GetElement(id); t.IsTemplate = true; t.Name = Name;
            return t;
        }
        /// <summary>
        /// No template parameters are applied to this view in this stub, unlike Revit.
        /// </summary>
        public void ApplyViewTemplateParameters(View template) { }
        /// <summary>
        /// Always empty here, unlike Revit, which lists the view's dependent views.
        /// </summary>
        public IList<ElementId> GetDependentViewIds() => new List<ElementId>();
        /// <summary>
        /// Never gives NotApplicable or PartiallyPlaced in this stub, unlike Revit, which gives
        /// NotApplicable for kinds of view that cannot go on a sheet.
        /// </summary>
        public ViewPlacementOnSheetStatus GetPlacementOnSheetStatus() => Document.Elements.OfType<Viewport>().Any(v => v.ViewId == Id) ? ViewPlacementOnSheetStatus.CompletelyPlaced : ViewPlacementOnSheetStatus.NotPlaced;
        /// <summary>
        /// Any valid id passes here, unlike Revit, which checks that the id names a template fit
        /// for the view.
        /// </summary>
        public static bool IsValidViewTemplate(ElementId id) => id != ElementId.InvalidElementId;
        internal override bool DependsOn(Element e) => false;
    }

    public enum ViewPlacementOnSheetStatus { NotApplicable, NotPlaced, CompletelyPlaced, PartiallyPlaced }

    public class SketchPlane : Element
    {
        public Plane GetPlane() => plane;
        internal Plane plane;
        public static SketchPlane Create(Document doc, Plane plane) => doc.Add(new SketchPlane { plane = plane }, BuiltInCategory.INVALID);
        /// <summary>
        /// The face is ignored and the plane is always the XY plane through the origin here, unlike
        /// Revit, which uses the face's plane.
        /// </summary>
        public static SketchPlane Create(Document doc, Reference planarFace) => doc.Add(new SketchPlane { plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, XYZ.Zero) }, BuiltInCategory.INVALID);
        public static SketchPlane Create(Document doc, ElementId levelId) =>
            doc.Add(new SketchPlane { plane = Plane.CreateByNormalAndOrigin(XYZ.BasisZ, new XYZ(0, 0, (doc.GetElement(levelId) as Level)?.Elevation ?? 0)) }, BuiltInCategory.INVALID);
    }

    public class OverrideGraphicSettings : APIObject
    {
        public Color ProjectionLineColor { get; private set; } = Color.InvalidColorValue;
        public Color SurfaceForegroundPatternColor { get; private set; } = Color.InvalidColorValue;
        public ElementId SurfaceForegroundPatternId { get; private set; } = ElementId.InvalidElementId;
        public int Transparency { get; private set; }
        public bool Halftone { get; private set; }
        public OverrideGraphicSettings SetProjectionLineColor(Color c) { ProjectionLineColor = c; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternColor(Color c) { SurfaceForegroundPatternColor = c; return this; }
        public OverrideGraphicSettings SetSurfaceForegroundPatternId(ElementId id) { SurfaceForegroundPatternId = id; return this; }
        /// <summary>
        /// The colour is dropped in this stub, unlike Revit, which keeps it.
        /// </summary>
        public OverrideGraphicSettings SetCutForegroundPatternColor(Color c) => this;
        public OverrideGraphicSettings SetSurfaceTransparency(int t) { Transparency = t; return this; }
        public OverrideGraphicSettings SetHalftone(bool h) { Halftone = h; return this; }
    }

    public class ViewFamilyType : ElementType
    {
        internal ViewFamilyType(ViewFamily family) { ViewFamily = family; }
        public ViewFamily ViewFamily { get; }
    }

    public class View3D : View
    {
        BoundingBoxXYZ sectionBox;
        public override ViewType ViewType => ViewType.ThreeD;
        public bool IsPerspective => false;
        public bool IsLocked { get; private set; }
        /// <summary>
        /// Setting true does nothing here, whereas Revit turns the section box on.
        /// </summary>
        public bool IsSectionBoxActive { get => sectionBox != null; set { if (!value) sectionBox = null; } }
        public static View3D CreateIsometric(Document document, ElementId viewFamilyTypeId) =>
            document.Add(new View3D { typeId = viewFamilyTypeId, Name = "3D View " + (document.Elements.OfType<View3D>().Count() + 1), ViewDirection = new XYZ(-1, 1, -1).Normalize().Negate() }, BuiltInCategory.OST_Views);
        /// <summary>
        /// Gives an isometric view here, unlike Revit, which makes a perspective one.
        /// </summary>
        public static View3D CreatePerspective(Document document, ElementId viewFamilyTypeId) => CreateIsometric(document, viewFamilyTypeId);
        public void OrientTo(XYZ forwardDirection)
        {
            Document.Changing(this);
            var f = forwardDirection.Normalize(); ViewDirection = f.Negate();
            var right = f.CrossProduct(XYZ.BasisZ); if (right.IsZeroLength()) right = XYZ.BasisX;
            RightDirection = right.Normalize(); UpDirection = RightDirection.CrossProduct(f).Normalize();
        }
        public void SaveOrientation() { }
        public void SaveOrientationAndLock() { IsLocked = true; }
        public void Unlock() { IsLocked = false; }
        public BoundingBoxXYZ GetSectionBox() => sectionBox;
        public void SetSectionBox(BoundingBoxXYZ box) { Document.Changing(this); sectionBox = box; }
    }

    public class ViewPlan : View
    {
        /// <summary>
        /// Always FloorPlan here, whatever the view family type, whereas Revit gives CeilingPlan,
        /// AreaPlan and the like by type.
        /// </summary>
        public override ViewType ViewType => ViewType.FloorPlan;
        public static ViewPlan Create(Document document, ElementId viewFamilyTypeId, ElementId levelId) =>
            document.Add(new ViewPlan { typeId = viewFamilyTypeId, LevelId = levelId, Name = (document.GetElement(levelId)?.Name ?? "Plan") }, BuiltInCategory.OST_Views);
    }

    public class ViewSection : View
    {
        public override ViewType ViewType => ViewType.Section;
        public static ViewSection CreateSection(Document document, ElementId viewFamilyTypeId, BoundingBoxXYZ sectionBox) =>
            document.Add(new ViewSection { typeId = viewFamilyTypeId, CropBox = sectionBox, Name = "Section " + (document.Elements.OfType<ViewSection>().Count() + 1) }, BuiltInCategory.OST_Views);
    }

    public class ViewDrafting : View
    {
        public override ViewType ViewType => ViewType.DraftingView;
        public static ViewDrafting Create(Document document, ElementId viewFamilyTypeId) => document.Add(new ViewDrafting { typeId = viewFamilyTypeId, Name = "Drafting View" }, BuiltInCategory.OST_Views);
    }

    public class ViewSheet : View
    {
        string sheetNumber = "";
        public override ViewType ViewType => ViewType.DrawingSheet;
        public string SheetNumber
        {
            get => sheetNumber;
            set
            {
                if (Document != null && Document.Elements.OfType<ViewSheet>().Any(s => s != this && s.sheetNumber == value)) throw new Autodesk.Revit.Exceptions.ArgumentException("Sheet number is already in use.");
                Document?.Changing(this); sheetNumber = value;
            }
        }
        public bool IsPlaceholder => false;
        public static ViewSheet Create(Document document, ElementId titleBlockTypeId)
        {
            var n = 1; while (document.Elements.OfType<ViewSheet>().Any(s => s.sheetNumber == "A" + n)) n++;
            var sheet = document.Add(new ViewSheet { sheetNumber = "A" + n, Name = "Unnamed" }, BuiltInCategory.OST_Sheets);
            if (document.GetElement(titleBlockTypeId) is FamilySymbol tb)
            {
                tb.Activate();
                document.Create.NewFamilyInstance(XYZ.Zero, tb, sheet);
            }
            return sheet;
        }
        /// <summary>
        /// Makes an ordinary sheet here, unlike Revit, whose placeholder sheet has IsPlaceholder
        /// true.
        /// </summary>
        public static ViewSheet CreatePlaceholder(Document document) => Create(document, ElementId.InvalidElementId);
        public ISet<ElementId> GetAllPlacedViews() => new HashSet<ElementId>(Document.Elements.OfType<Viewport>().Where(v => v.SheetId == Id).Select(v => v.ViewId));
        public ICollection<ElementId> GetAllViewports() => Document.Elements.OfType<Viewport>().Where(v => v.SheetId == Id).Select(v => v.Id).ToList();
        /// <summary>
        /// Always empty here, unlike Revit, which lists the revisions on the sheet.
        /// </summary>
        public IList<ElementId> GetAllRevisionIds() => new List<ElementId>();
    }

    public class Viewport : Element
    {
        XYZ center;
        public ElementId ViewId { get; private set; }
        public ElementId SheetId { get; private set; }
        public XYZ GetBoxCenter() => center;
        public void SetBoxCenter(XYZ p) { Document.Changing(this); center = p; }
        public Outline GetBoxOutline() { var v = (Document.GetElement(ViewId) as View)?.CropBox; var h = v == null ? 0.25 : (v.Max.X - v.Min.X) / (Document.GetElement(ViewId) as View).Scale / 2; return new Outline(center - new XYZ(h, h, 0), center + new XYZ(h, h, 0)); }
        public Outline GetLabelOutline() => GetBoxOutline();
        /// <summary>
        /// The sheet id is not checked here, and a legend can go on only one sheet, unlike Revit.
        /// </summary>
        public static bool CanAddViewToSheet(Document document, ElementId viewSheetId, ElementId viewId) =>
            document.GetElement(viewId) is View v && !(v is ViewSheet) && !(v is ViewSchedule) && !document.Elements.OfType<Viewport>().Any(x => x.ViewId == viewId);
        public static Viewport Create(Document document, ElementId viewSheetId, ElementId viewId, XYZ point)
        {
            if (!CanAddViewToSheet(document, viewSheetId, viewId)) throw new Autodesk.Revit.Exceptions.ArgumentException("The view cannot be added to the sheet.");
            var vp = document.Add(new Viewport { ViewId = viewId, SheetId = viewSheetId, center = point }, BuiltInCategory.OST_Viewports);
            vp.OwnerViewId = viewSheetId;
            return vp;
        }
        internal override bool DependsOn(Element e) => e.Id == ViewId || e.Id == SheetId;
    }

    public class ScheduleSheetInstance : Element
    {
        public ElementId ScheduleId { get; private set; }
        public XYZ Point { get; set; }
        public bool IsTitleblockRevisionSchedule => false;
        public static ScheduleSheetInstance Create(Document document, ElementId viewSheetId, ElementId scheduleId, XYZ origin)
        {
            var s = document.Add(new ScheduleSheetInstance { ScheduleId = scheduleId, Point = origin }, BuiltInCategory.OST_ScheduleGraphics);
            s.OwnerViewId = viewSheetId;
            return s;
        }
        internal override bool DependsOn(Element e) => e.Id == ScheduleId || e.Id == OwnerViewId;
    }

    public class ImagePlacementOptions : APIObject
    {
        public ImagePlacementOptions() { }
        public ImagePlacementOptions(XYZ location, BoxPlacement placement) { Location = location; PlacementPoint = placement; }
        public XYZ Location { get; set; } = XYZ.Zero;
        public BoxPlacement PlacementPoint { get; set; } = BoxPlacement.Center;
    }

    public class ImageTypeOptions : APIObject
    {
        /// <summary>
        /// useRelativePath and source are dropped in this stub, unlike Revit, which keeps both.
        /// </summary>
        public ImageTypeOptions(string path, bool useRelativePath, ImageTypeSource source) { Path = path; }
        public string Path { get; set; }
    }
    public enum ImageTypeSource { Import, Link }

    public class ImageType : ElementType
    {
        public string Path { get; private set; }
        public static ImageType Create(Document document, ImageTypeOptions options)
        {
            if (!System.IO.File.Exists(options.Path)) throw new Autodesk.Revit.Exceptions.ArgumentException("The image file does not exist.");
            var t = document.Add(new ImageType { Path = options.Path, Name = System.IO.Path.GetFileName(options.Path) }, BuiltInCategory.OST_RasterImages);
            t.AddParameter("Width", StorageType.Double, 1.0); t.AddParameter("Height", StorageType.Double, 1.0);
            return t;
        }
    }

    /// <summary>An image placed in a view: only its size and place are kept.</summary>
    public class ImageInstance : Element
    {
        public double Width { get => LookupParameter("Width").AsDouble(); set => LookupParameter("Width").Set(value); }
        public double Height { get => LookupParameter("Height").AsDouble(); set => LookupParameter("Height").Set(value); }
        public static ImageInstance Create(Document document, View view, ElementId imageTypeId, ImagePlacementOptions options)
        {
            var i = document.Add(new ImageInstance { typeId = imageTypeId, Location = new LocationPoint(options.Location) }, BuiltInCategory.OST_RasterImages);
            i.Location.owner = i; i.OwnerViewId = view.Id;
            var t = document.GetElement(imageTypeId);
            i.AddParameter("Width", StorageType.Double, t?.LookupParameter("Width")?.AsDouble() ?? 1.0);
            i.AddParameter("Height", StorageType.Double, t?.LookupParameter("Height")?.AsDouble() ?? 1.0);
            return i;
        }
    }

    public class ParameterFilterElement : Element
    {
        readonly List<ElementId> categories = new List<ElementId>();
        ElementFilter filter;
        public static ParameterFilterElement Create(Document document, string name, ICollection<ElementId> categories)
        {
            var p = document.Add(new ParameterFilterElement { Name = name }, BuiltInCategory.INVALID);
            p.categories.AddRange(categories);
            return p;
        }
        public static ParameterFilterElement Create(Document document, string name, ICollection<ElementId> categories, ElementFilter filter) { var p = Create(document, name, categories); p.filter = filter; return p; }
        public static bool IsNameUnique(Document document, string name) => !document.Elements.OfType<ParameterFilterElement>().Any(p => p.Name == name);
        public ICollection<ElementId> GetCategories() => categories.ToList();
        public bool SetCategories(ICollection<ElementId> c) { Document.Changing(this); categories.Clear(); categories.AddRange(c); return true; }
        public ElementFilter GetElementFilter() => filter;
        public bool SetElementFilter(ElementFilter f) { Document.Changing(this); filter = f; return true; }
    }
}
