/*
 * Builds or reads the sheet of one spool assembly. Create, inside an open transaction, makes the
 * sheet in the title block and names and numbers it after the assembly type. readSpool then sorts
 * the members into FabPro cuts, materials, hangers and joints, and views and schedules are placed
 * through a BIMProSheetGrid that stacks elements within each position. Read rebuilds the same
 * state from an existing sheet, matching views by title suffix and schedules by name. The static
 * members write FP parameters onto elements, number node tags after the existing ones, and create
 * node tags in a view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Controllers;
using BradeLia.Data;
using BradeLia.Revit.ElementDistillation;
using Dimensions_Revit;
using Elements;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Families;
using ObroLix.ProjectManagement;
using ObroLix.Spools;
using ObroLix.Spools.Views;
using Tags.Model;
using ViewFrames.Sheets;
using ViewFrames_Revit.Schedules;
using ViewFrames_Revit.Views;
using static BradeLia.Data.KeyDefs.BIMPro;

namespace ViewFrames_Revit.Sheets
{
    /// <summary>
    /// The sheet of a spool (its assembly): the sheet, numbered with the spool's name, in its title
    /// block; the spool's views and schedules placed on it by the settings; the spool's cuts,
    /// materials, hangers and joints as FabPro items, their FP parameters and node tag numbers.
    /// </summary>
    public partial class SpoolSheet
    {
        /// <summary>
        /// Only the document is stored here; Sheet, SheetGrid and SpoolAssembly stay unset until
        /// Create or Read runs.
        /// </summary>
        public SpoolSheet(Document doc)
        {
            Document = doc;
        }

        public Document Document { get; }
        public ViewSheet Sheet { get; private set; }
        internal SpoolAssembly SpoolAssembly { get; private set; }
        public BIMProSheetGrid SheetGrid { get; private set; }

        public List<BIMProView> IsometricViews { get; } = new List<BIMProView>();
        public List<BIMProView> PlanViews { get; } = new List<BIMProView>();
        public List<BIMProView> ElevationViews { get; } = new List<BIMProView>();

        public BIMProSchedule BomSchedule { get; private set; }
        public BIMProSchedule SecondBomSchedule { get; private set; }
        public BIMProSchedule HangerBomSchedule { get; private set; }
        public BIMProSchedule CutListSchedule { get; private set; }
        public BIMProSchedule SecondCutListSchedule { get; private set; }
        public BIMProSchedule JointSchedule { get; private set; }

        /// <summary>
        /// Each of these four lists is replaced wholesale by readSpool on every Create or Read.
        /// </summary>
        internal List<FabProObject_Revit> FabProCuts { get; private set; } = new List<FabProObject_Revit>();
        internal List<FabProObject_Revit> FabProMaterials { get; private set; } = new List<FabProObject_Revit>();
        internal List<FabProObject_Revit> FabProHangers { get; private set; } = new List<FabProObject_Revit>();
        internal List<FabProObject_Revit> FabProJoints { get; private set; } = new List<FabProObject_Revit>();

        /// <summary> The schedules' names: the spool's name and these. </summary>
        private const string bom = " BOM", secondBom = " BOM (2)", hangerBom = " Hanger BOM", cutList = " Cut List", secondCutList = " Cut List (2)", joints = " Joints";

        /// <summary>
        /// Makes the spool's sheet in the settings' title block, its views (one for each view
        /// setting) and its schedules, each placed at its position on the sheet. Needs an open
        /// transaction.
        /// </summary>
        internal void Create(FabProObjectFactory factory, AssemblyInstance assembly, SpoolSheetSettings settings)
        {
            string spoolName = assembly.AssemblyTypeName;
            // When no title block loads, InvalidElementId is passed, which makes a sheet without a
            // title block.
            Sheet = ViewSheet.Create(Document, settings.LoadTitleblock(Document)?.Id ?? ElementId.InvalidElementId);
            Sheet.SheetNumber = spoolName;
            Sheet.Name = spoolName;
            // readSpool must run before any view is placed, because it creates SheetGrid and
            // SpoolAssembly, which place and the plan and section calls use.
            readSpool(factory, assembly, settings);
            foreach (var setting in settings.IsometricViewSettings)
                IsometricViews.Add(place(new BIMProViewIsometric(View3D.CreateIsometric(Document, viewFamilyType(ViewFamily.ThreeDimensional)), setting), spoolName));
            foreach (var setting in settings.PlanViewSettings)
                PlanViews.Add(place(new BIMProViewPlan(ViewPlan.Create(Document, viewFamilyType(ViewFamily.FloorPlan), SpoolAssembly.SpoolElements.Select(e => e.Element.LevelId).FirstOrDefault(id => id != ElementId.InvalidElementId) ?? ElementId.InvalidElementId), setting), spoolName));
            foreach (var setting in settings.ElevationViewSettings)
                ElevationViews.Add(place(new BIMProViewElevation(ViewSection.CreateSection(Document, viewFamilyType(ViewFamily.Section), SpoolAssembly.Bounds), setting), spoolName));
            if (settings.ShowBom)
            {
                BomSchedule = placeSchedule(spoolName + bom, settings.BomLocation);
                // The hanger BOM is made only when the spool has hangers. It shares the BOM's
                // position, so the grid stacks it below the BOM.
                if (FabProHangers.Count > 0)
                    HangerBomSchedule = placeSchedule(spoolName + hangerBom, settings.BomLocation);
            }
            // Create never makes the second BOM or second cut list. Those are only picked up by
            // Read when they already exist.
            if (settings.ShowCutList)
                CutListSchedule = placeSchedule(spoolName + cutList, settings.CutListLocation);
            if (settings.ShowJointTracking)
                JointSchedule = placeSchedule(spoolName + joints, settings.JointTrackingLocation);
        }

        /// <summary>
        /// Reads a spool's existing sheet: its items, its views (matched to the view settings by
        /// their title suffix) and its schedules (by name).
        /// </summary>
        internal void Read(FabProObjectFactory factory, ViewSheet sheet, AssemblyInstance assembly, SpoolSheetSettings settings)
        {
            // Sheet is set before readSpool because the grid is built around it.
            Sheet = sheet;
            readSpool(factory, assembly, settings);
            string spoolName = assembly.AssemblyTypeName;
            foreach (Viewport viewport in sheet.GetAllViewports().Select(Document.GetElement).OfType<Viewport>())
            {
                View view = Document.GetElement(viewport.ViewId) as View;
                // Every viewport goes into the grid at position None, whatever its view type, so
                // it is counted as content but tied to no configured cell.
                SheetGrid.AssignContents(new SheetElementDefinition(sheet, SheetGrid, SheetPositionType.None, viewport));
                // Picks the setting whose title suffix ends the view's name, preferring the
                // longest suffix. With suffixes " Plan" and " Upper Plan", the view "S-01 Upper
                // Plan" matches both, and " Upper Plan" wins. A null suffix counts as empty and so
                // matches any name. When nothing matches the result is null.
                ViewCreationSettings definition(IEnumerable<ViewCreationSettings> s) => s.Where(x => view.Name.EndsWith(x.TitleSuffix ?? string.Empty)).OrderByDescending(x => (x.TitleSuffix ?? string.Empty).Length).FirstOrDefault();
                // Views of other kinds are put into the grid above but are not added to any of the
                // three view lists.
                if (view is View3D)
                    IsometricViews.Add(new BIMProViewIsometric(view, definition(settings.IsometricViewSettings)));
                else if (view is ViewPlan)
                    PlanViews.Add(new BIMProViewPlan(view, definition(settings.PlanViewSettings)));
                else if (view is ViewSection)
                    ElevationViews.Add(new BIMProViewElevation(view, definition(settings.ElevationViewSettings)));
            }
            // Keeps the schedule instances placed on this sheet, dropping any whose schedule does
            // not resolve to a ViewSchedule.
            List<BIMProSchedule> schedules = new FilteredElementCollector(Document).OfClass(typeof(ScheduleSheetInstance)).Cast<ScheduleSheetInstance>().Where(s => s.OwnerViewId == sheet.Id)
                .Select(s => new BIMProSchedule(Document.GetElement(s.ScheduleId) as ViewSchedule, s)).Where(s => s.Schedule != null).ToList();
            BIMProSchedule named(string suffix, SheetPositionType position)
            {
                // Matches the exact name and takes the first when several instances match.
                BIMProSchedule schedule = schedules.FirstOrDefault(s => s.Schedule.Name == spoolName + suffix);
                // A found schedule enters the grid at its configured position. Because the calls
                // below run in order, schedules sharing a position stack BOM, then second BOM,
                // then hanger BOM.
                if (schedule != null)
                    SheetGrid.AssignContents(schedule.ScheduleDefinition = new SheetElementDefinition(sheet, SheetGrid, position, schedule.ScheduleInstance));
                return schedule;
            }
            BomSchedule = named(bom, settings.BomLocation);
            SecondBomSchedule = named(secondBom, settings.BomLocation);
            HangerBomSchedule = named(hangerBom, settings.BomLocation);
            CutListSchedule = named(cutList, settings.CutListLocation);
            SecondCutListSchedule = named(secondCutList, settings.CutListLocation);
            JointSchedule = named(joints, settings.JointTrackingLocation);
        }

        private void readSpool(FabProObjectFactory factory, AssemblyInstance assembly, SpoolSheetSettings settings)
        {
            // A missing bound becomes 0. With all four missing the grid has no size, and every
            // cell's top-left is the origin.
            SheetGrid = new BIMProSheetGrid(Sheet, settings.TitleblockMinX ?? 0, settings.TitleblockMinY ?? 0, settings.TitleblockMaxX ?? 0, settings.TitleblockMaxY ?? 0);
            // Members are looked up in the factory's pool, and entries that are not
            // BIMProElement_Revit are dropped.
            List<BIMProElement_Revit> members = assembly.GetMemberIds().Select(id => factory.ElementPool[id]).OfType<BIMProElement_Revit>().ToList();
            SpoolAssembly = new SpoolAssembly(members, assembly);
            List<FabProObject_Revit> objects = CreateFabProObjects(factory, members);
            FabProCuts = objects.Where(o => o.ObjectType == ObjectType.Cut).ToList();
            FabProMaterials = objects.Where(o => o.ObjectType == ObjectType.Material).ToList();
            FabProHangers = objects.Where(o => o.ObjectType == ObjectType.Hanger).ToList();
            FabProJoints = objects.Where(o => o.ObjectType == ObjectType.Joint).ToList();
        }

        /// <summary>
        /// Returns the first view family type of the family in collector order, or InvalidElementId
        /// when the document has none.
        /// </summary>
        private ElementId viewFamilyType(ViewFamily family)
            => new FilteredElementCollector(Document).OfClass(typeof(ViewFamilyType)).Cast<ViewFamilyType>().FirstOrDefault(t => t.ViewFamily == family)?.Id ?? ElementId.InvalidElementId;

        /// <summary> Names the view after the spool and its setting, gives it its template and places it on the sheet. </summary>
        private BIMProView place(BIMProView view, string spoolName)
        {
            // The view is named after the spool plus its setting's suffix; for example "S-01" with
            // " ISO" gives "S-01 ISO".
            view.View.Name = spoolName + (view.Definition.TitleSuffix ?? string.Empty);
            // The template is found by exact name. "<None>" or a name with no matching template
            // leaves the view without one.
            View template = new FilteredElementCollector(Document).OfClass(typeof(View)).Cast<View>().FirstOrDefault(v => v.IsTemplate && v.Name == view.Definition.ViewTemplateName);
            if (template != null)
                view.View.ViewTemplateId = template.Id;
            // The viewport is created at the cell's top-left first, so that it exists and has a
            // box to measure before it is moved.
            Viewport viewport = Viewport.Create(Document, Sheet.Id, view.View.Id, SheetGrid.GetCellTopLeft(view.Definition.Placement));
            // The definition takes its width, height and bottom-left from the viewport's box at
            // this first position.
            var definition = new SheetElementDefinition(Sheet, SheetGrid, view.Definition.Placement, viewport);
            SheetGrid.AssignContents(definition);
            ViewCreationSettings s = view.Definition;
            // A Custom placement with all four bounds centres the viewport in them, so MinX 1,
            // MaxX 3, MinY 0, MaxY 2 gives (2,1,0). Otherwise the centre is the insertion point
            // shifted half a width right and half a height down. Insertion (0.5,1.5), width 1 and
            // height 0.4 give (1.0,1.3).
            viewport.SetBoxCenter(s.Placement == SheetPositionType.Custom && s.MinX != null && s.MaxX != null && s.MinY != null && s.MaxY != null
                ? new XYZ((s.MinX.Value + s.MaxX.Value) / 2, (s.MinY.Value + s.MaxY.Value) / 2, 0)
                : definition.GetInsertionPoint() + new XYZ(definition.Width / 2, -definition.Height / 2, 0));
            return view;
        }

        /// <summary> A schedule of the spool, placed below what its position already holds. </summary>
        private BIMProSchedule placeSchedule(string name, SheetPositionType position)
        {
            // The schedule is created for the pipe curves category and named for its spool.
            ViewSchedule schedule = ViewSchedule.CreateSchedule(Document, new ElementId(BuiltInCategory.OST_PipeCurves));
            schedule.Name = name;
            ScheduleSheetInstance instance = ScheduleSheetInstance.Create(Document, Sheet.Id, schedule.Id, SheetGrid.GetCellTopLeft(position));
            var definition = new SheetElementDefinition(Sheet, SheetGrid, position, instance);
            SheetGrid.AssignContents(definition);
            // The instance is moved from the cell top-left to below whatever the position already
            // holds. It must be in the grid first, so that GetInsertionPoint finds only the
            // elements before it.
            instance.Point = definition.GetInsertionPoint();
            // The instance point is the top-left corner, so its bottom edge is one height lower.
            // Point (0,1.5) with height 0.3 gives BottomLeft (0,1.2), and the next element in the
            // cell starts there.
            definition.BottomLeft = instance.Point - new XYZ(0, definition.Height, 0);
            return new BIMProSchedule(schedule, instance, definition);
        }

        /// <summary>
        /// The FabPro items of the elements: a hanger, a cut (a straight), a joint (a coupling,
        /// weld or the like, carrying its own data) or a material, with the tag number the
        /// element holds; ignorable parts make none.
        /// </summary>
        internal static List<FabProObject_Revit> CreateFabProObjects(FabProObjectFactory factory, IEnumerable<BIMProElement_Revit> elements)
        {
            var objects = new List<FabProObject_Revit>();
            // Null elements and ignorable parts produce no item.
            foreach (BIMProElement_Revit element in elements.Where(e => e != null && !e.IsIgnorable))
            {
                // The tests run in order, so an element that is both a hanger and a straight
                // counts as a hanger. A straight is a cut even if its form type is a joint.
                ObjectType type = element.IsHanger ? ObjectType.Hanger : element.IsStraight ? ObjectType.Cut : element.FormType.IsJoint() ? ObjectType.Joint : ObjectType.Material;
                var item = new FabProObject_Revit
                {
                    ObjectType = type, FormType = element.FormType, MepType = element.MepType, BimProElement = element,
                    JointDataElement = type == ObjectType.Joint ? element : null, ConnectorDatas = element.ConnectorDatas,
                    ElementId = element.Id, UniqueId = element.UniqueId, RevitElementType = element.RevitElementType,
                };
                item.SetDescription();
                item.SetSize();
                item.SetMaterial();
                item.SetLength();
                item.SetWeight();
                item.SetServiceName();
                item.SetInsulation();
                item.SetSpoolName();
                // Joints read their number from FP Joint Tag and everything else from FP Tag
                // Number. The result is null when the parameter is missing.
                item.TagNumber = (type == ObjectType.Joint ? FpJointTag : FpTagNumber).GetPotentiallyDepricatedFamilyParameter(element.Element)?.AsString();
                // Ducts get duct end preps. All other items get pipe end preps, worked out from
                // the pool with the interpreted end prep setting.
                if (element.MepType == MepType.Duct)
                    item.SetDuctEndPreps();
                else
                    item.SetPipeEndPreps(factory.ElementPool, factory.Settings.UseInterpretedEndPreps);
                objects.Add(item);
            }
            return objects;
        }

        /// <summary>
        /// The members' FabPro items get their FP parameters (addParams: set, else cleared), and
        /// tag numbers by the approach, after those of the existing items.
        /// </summary>
        internal static void SetElementParameters(FabProObjectFactory factory, List<FabProObject> existingObjects, List<Element> members, SpoolSheetSettings settings, NumberingApproach approach, bool addParams)
            => SetElementParameters(factory, existingObjects, members.Select(m => factory.ElementPool[m.Id]).OfType<BIMProElement_Revit>().ToList(), settings, approach, addParams);

        /// <summary>
        /// The items are built again from the members. Parameters are written kind by kind, then
        /// numbers are assigned after existingObjects, with appendValues off.
        /// </summary>
        internal static void SetElementParameters(FabProObjectFactory factory, List<FabProObject> existingObjects, List<BIMProElement_Revit> members, SpoolSheetSettings settings, NumberingApproach approach, bool addParams)
        {
            List<FabProObject_Revit> objects = CreateFabProObjects(factory, members);
            var failedIds = new List<ElementId>();
            SetCutParameters(objects.Where(o => o.ObjectType == ObjectType.Cut), addParams, ref failedIds);
            SetMaterialParameters(objects.Where(o => o.ObjectType == ObjectType.Material), addParams, ref failedIds);
            SetHangerParameters(objects.Where(o => o.ObjectType == ObjectType.Hanger), addParams, ref failedIds);
            SetJointParameters(objects.Where(o => o.ObjectType == ObjectType.Joint), addParams, ref failedIds);
            SetNodeTagNumbers(existingObjects, objects, settings.GroupBom, settings.SortBom, settings.BomSortOrder, settings.TreatNonBoughtOutCapsAsCuts, settings.TreatNonBoughtOutNipplesAsCuts, settings.TreatNonBoughtOutOLetsAsCuts, false, settings.JointTagRule, approach);
        }

        internal static void SetCutParameters(IEnumerable<FabProObject_Revit> cuts, bool addParams, ref List<ElementId> failedIds)
            => setParameters(cuts, false, addParams, ref failedIds, (FpDescription, o => o.Description), (FpSize, o => o.Size), (FpMaterialName, o => o.MaterialName), (FpEndPrep1, o => o.EndPrep1), (FpEndPrep2, o => o.EndPrep2));

        internal static void SetMaterialParameters(IEnumerable<FabProObject_Revit> materials, bool addParams, ref List<ElementId> failedIds)
            => setParameters(materials, false, addParams, ref failedIds, (FpDescription, o => o.Description), (FpSize, o => o.Size), (FpMaterialName, o => o.MaterialName));

        /// <summary>
        /// The hanger's name and description parameters both receive the item's Description.
        /// </summary>
        internal static void SetHangerParameters(IEnumerable<FabProObject_Revit> hangers, bool addParams, ref List<ElementId> failedIds)
            => setParameters(hangers, false, addParams, ref failedIds, (FpHangerName, o => o.Description), (FpDescription, o => o.Description), (FpSize, o => o.Size));

        /// <summary>
        /// Joints are written onto their joint data element when they have one, otherwise onto
        /// their own element.
        /// </summary>
        internal static void SetJointParameters(IEnumerable<FabProObject_Revit> joints, bool addParams, ref List<ElementId> failedIds)
            => setParameters(joints, true, addParams, ref failedIds, (FpJointDescription, o => o.Description), (FpJointSize, o => o.Size), (FpJointMaterialName, o => o.MaterialName));

        /// <summary>
        /// Writes the values (with addParams; else clears them) into each item's element (a
        /// joint's data element); an element lacking a parameter, or with it read-only, is failed.
        /// </summary>
        private static void setParameters(IEnumerable<FabProObject_Revit> objects, bool onJointData, bool addParams, ref List<ElementId> failedIds, params (KeyDefinition Key, Func<FabProObject, string> Value)[] values)
        {
            // A null list is replaced so that failures can always be recorded.
            failedIds = failedIds ?? new List<ElementId>();
            foreach (FabProObject_Revit item in objects)
            {
                // The element is null when the chosen object is not a BIMProElement_Revit, and
                // such an item is skipped.
                Element element = ((onJointData ? item.JointDataElement ?? item.BimProElement : item.BimProElement) as BIMProElement_Revit)?.Element;
                if (element == null)
                    continue;
                foreach (var value in values)
                {
                    Parameter parameter = value.Key.GetPotentiallyDepricatedFamilyParameter(element);
                    // A parameter that is missing, read-only or not of string storage marks the
                    // element as failed once. The element's other keys are still attempted.
                    if (parameter == null || parameter.IsReadOnly || parameter.StorageType != StorageType.String)
                    {
                        if (!failedIds.Contains(element.Id))
                            failedIds.Add(element.Id);
                        continue;
                    }
                    // Without addParams every value is cleared to an empty string, and a null
                    // value is also written as empty.
                    parameter.Set(addParams ? value.Value(item) ?? string.Empty : string.Empty);
                }
            }
        }

        /// <summary>
        /// Numbers the new items' node tags (FP Tag Number; a joint's FP Joint Tag, lettered with
        /// alphabetical joint tags) after the existing items' highest number. Items alike
        /// (description and size) share a number when the BOM is grouped, and a joint tag unless
        /// joint tags are unique; with a sorted BOM the new items are numbered in the sort order's
        /// property (else by description and size). Do Not Set numbers nothing, Set Empty Values
        /// Only skips items that have a number; appendValues appends the number to the value there.
        /// </summary>
        internal static void SetNodeTagNumbers(IEnumerable<FabProObject> existingObjects, IEnumerable<FabProObject> newObjects, bool groupBom, bool sortBom, string bomSortOrder, bool treatNonBoughtOutCapsAsCuts, bool treatNonBoughtOutNipplesAsCuts, bool treatNonBoughtOutOLetsAsCuts, bool appendValues, SpoolSheetTagRule jointTagRule, NumberingApproach approach)
        {
            // DoNotSet leaves both the items and the parameters untouched.
            if (approach == NumberingApproach.DoNotSet)
                return;
            List<FabProObject> existing = (existingObjects ?? Enumerable.Empty<FabProObject>()).ToList();
            List<FabProObject> items = newObjects.ToList();
            // Non-joints and joints are numbered as separate sequences on different keys, so a cut
            // 1 and a joint 1 can both exist.
            number(existing.Where(o => o.ObjectType != ObjectType.Joint), items.Where(o => o.ObjectType != ObjectType.Joint), FpTagNumber, groupBom, sortBom, bomSortOrder, false, appendValues, approach);
            // Joints are grouped unless the rule asks for unique joint tags. With no rule at all,
            // they are grouped and numbered with digits.
            number(existing.Where(o => o.ObjectType == ObjectType.Joint), items.Where(o => o.ObjectType == ObjectType.Joint), FpJointTag, !(jointTagRule?.UniqueJointTags ?? false), sortBom, bomSortOrder, jointTagRule?.AlphabeticalJointTags ?? false, appendValues, approach);
        }

        private static void number(IEnumerable<FabProObject> existing, IEnumerable<FabProObject> items, KeyDefinition key, bool group, bool sort, string sortOrder, bool alphabetical, bool appendValues, NumberingApproach approach)
        {
            // Items are alike when both description and size match, for example "Elbow|2\"".
            string alike(FabProObject o) => o.Description + "|" + o.Size;
            var numbers = new Dictionary<string, int>();
            int last = 0;
            // The highest existing number becomes the starting point, and the first number seen
            // for each alike key is kept for grouping. Existing tags "3" and "7" mean the next new
            // number is 8.
            foreach (FabProObject o in existing)
            {
                int n = parse(o.TagNumber, alphabetical);
                last = Math.Max(last, n);
                if (n > 0 && !numbers.ContainsKey(alike(o)))
                    numbers[alike(o)] = n;
            }
            // The sort property is looked up on FabProObject by name through reflection. A null or
            // unknown name falls back to ordering by description and then size.
            var property = typeof(FabProObject).GetProperty(sortOrder ?? string.Empty);
            // Without sort the items keep their input order. Sorting compares strings while
            // ignoring case, so "10" sorts before "9".
            IEnumerable<FabProObject> ordered = !sort ? items : property != null
                ? items.OrderBy(o => property.GetValue(o)?.ToString(), StringComparer.OrdinalIgnoreCase)
                : items.OrderBy(o => o.Description, StringComparer.OrdinalIgnoreCase).ThenBy(o => o.Size, StringComparer.OrdinalIgnoreCase);
            foreach (FabProObject o in ordered.ToList())
            {
                // Skipped items do not advance the counter. Their existing number also does not
                // join the grouping table.
                if (approach == NumberingApproach.SetEmptyValuesOnly && !string.IsNullOrWhiteSpace(o.TagNumber))
                    continue;
                // A new number is taken when grouping is off or the key is unseen. Grouped, with
                // last at 7, two "Elbow|2" items both get 8 and a following "Tee|2" gets 9.
                if (!group || !numbers.TryGetValue(alike(o), out int n))
                    numbers[alike(o)] = n = ++last;
                string tag = alphabetical ? letters(n) : n.ToString();
                Element element = (o.ObjectType == ObjectType.Joint ? o.JointDataElement ?? o.BimProElement : o.BimProElement) is BIMProElement_Revit e ? e.Element : null;
                Parameter parameter = key.GetPotentiallyDepricatedFamilyParameter(element);
                // With appendValues the tag is appended to the parameter's current text, so "A-"
                // plus 5 gives "A-5".
                string value = appendValues && !string.IsNullOrEmpty(parameter?.AsString()) ? parameter.AsString() + tag : tag;
                // TagNumber is updated even when the parameter cannot be written.
                o.TagNumber = value;
                if (parameter != null && !parameter.IsReadOnly && parameter.StorageType == StorageType.String)
                    parameter.Set(value);
            }
        }

        /// <summary> A tag's number: 1, 2, ... or A, B, ... Z, AA, AB, ... (0 for none). </summary>
        private static int parse(string tag, bool alphabetical)
        {
            // A blank tag means no number, and so does any text that fails to parse.
            if (string.IsNullOrWhiteSpace(tag))
                return 0;
            if (!alphabetical)
                return int.TryParse(tag, out int n) ? n : 0;
            int value = 0;
            foreach (char c in tag.ToUpperInvariant())
            {
                if (c < 'A' || c > 'Z')
                    return 0;
                // The letters are read as base 26 with A as 1, case-insensitively. "AB" gives
                // 1*26+2 = 28, and "A1" gives 0 because of the digit.
                value = value * 26 + (c - 'A' + 1);
            }
            return value;
        }

        private static string letters(int n)
        {
            string text = string.Empty;
            // This reverses parse. For 28, (27 % 26) gives 'B' and n becomes 27/26 = 1, then 'A',
            // giving "AB". For 26 it gives "Z", and 0 or less gives an empty string.
            for (; n > 0; n = (n - 1) / 26)
                text = (char)('A' + (n - 1) % 26) + text;
            return text;
        }

        /// <summary>
        /// Tags the items in the view with their kind's tag type (cuts the cut tag, materials and
        /// hangers the material tag, joints the joint tag; one of tagSymbols), the head above the
        /// element's centre by the tag's height at the view's scale, with a leader as the tag rule
        /// says; an element that one of the existing tags of that type tags already is skipped.
        /// </summary>
        internal static List<IndependentTag> CreateNodeTags(View view, SpoolAssembly spoolAssembly, List<FabProObject_Revit> joints, List<FabProObject_Revit> materials, List<FabProObject_Revit> cuts, List<FabProObject_Revit> hangers, List<DimensionDefinition_4_4_2_2> existingDimensionDefinitions, List<IndependentTag> existingTags, List<TextNote> existingContinuations, List<FamilySymbolSize> tagSymbols, SpoolSheetSettings settings)
        {
            Document doc = view.Document;
            var tags = new List<IndependentTag>();
            // All family symbols are collected once and shared by the four calls to the local tag
            // function.
            var symbols = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().ToList();
            void tag(IEnumerable<FabProObject_Revit> items, FamilySymbolSize size, SpoolSheetTagRule rule, bool onJointData)
            {
                // A kind is tagged only when its configured tag size names a family and type that
                // also appears in tagSymbols, and that symbol exists in the document. Otherwise
                // the kind gets no tags.
                FamilySymbol symbol = size == null || !tagSymbols.Any(s => s != null && s.FamilyName == size.FamilyName && s.Name == size.Name) ? null
                    : symbols.FirstOrDefault(s => s.FamilyName == size.FamilyName && s.Name == size.Name);
                if (symbol == null)
                    return;
                // Collects the ids already tagged with this type, both from existingTags and from
                // tags made earlier in this call. The Add below then checks and marks each id in
                // one step, giving at most one tag per element and type.
                var tagged = new HashSet<ElementId>((existingTags ?? new List<IndependentTag>()).Concat(tags).Where(t => t.GetTypeId() == symbol.Id).SelectMany(t => t.GetTaggedLocalElementIds()));
                foreach (FabProObject_Revit item in items ?? new List<FabProObject_Revit>())
                {
                    Element element = ((onJointData ? item.JointDataElement ?? item.BimProElement : item.BimProElement) as BIMProElement_Revit)?.Element;
                    if (element == null || !tagged.Add(element.Id))
                        continue;
                    CoordinateModel c = item.BimProElement.GetCenter();
                    // The head sits at the element's centre, with missing coordinates taken as 0,
                    // raised along the view's up direction by the tag's height at the view's
                    // scale.
                    XYZ head = new XYZ(c.X ?? 0, c.Y ?? 0, c.Z ?? 0) + view.UpDirection * size.GetScaledHeight(view.Scale);
                    // No rule means no leader.
                    tags.Add(IndependentTag.Create(doc, symbol.Id, view.Id, new Reference(element), rule?.AddLeader ?? false, TagOrientation.Horizontal, head));
                }
            }
            tag(cuts, settings.CutTagSymbol, settings.CutTagRule, false);
            tag(materials, settings.MaterialTagSymbol, settings.MaterialTagRule, false);
            // Hangers use the material tag type and the material tag rule.
            tag(hangers, settings.MaterialTagSymbol, settings.MaterialTagRule, false);
            // Joints are tagged on their joint data element when they have one, matching where
            // their parameters are written.
            tag(joints, settings.JointTagSymbol, settings.JointTagRule, true);
            return tags;
        }
    }
}
