// Stand-in for the host's API (Revit): schedules with their fields, filters and sort groups (the table is not drawn).
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum ScheduleSortOrder { Ascending, Descending }
    public enum ScheduleFilterType { Invalid, Equal, NotEqual, GreaterThan, GreaterThanOrEqual, LessThan, LessThanOrEqual, Contains, NotContains, BeginsWith, NotBeginsWith, EndsWith, NotEndsWith, HasParameter, HasValue, HasNoValue, IsAssociatedWithGlobalParameter, IsNotAssociatedWithGlobalParameter }
    public enum ScheduleFieldType { Instance, ElementType, Count, ViewBased, Formula, Percentage, Room, FromRoom, ToRoom, ProjectInfo, Material, MaterialQuantity, RevitLinkInstance, RevitLinkType, StructuralMaterial, Space, Analytical }
    public enum ScheduleFieldDisplayType { Standard, Totals, MinMax, Max, Min }
    public enum SectionType { None = -1, Header = 0, Body = 1, Summary = 2, Footer = 3 }

    public class ScheduleFieldId : IEquatable<ScheduleFieldId>
    {
        public ScheduleFieldId(int id) { IntegerValue = id; }
        public int IntegerValue { get; }
        public bool Equals(ScheduleFieldId o) => o != null && o.IntegerValue == IntegerValue;
        public override bool Equals(object o) => Equals(o as ScheduleFieldId);
        public override int GetHashCode() => IntegerValue;
    }

    public class SchedulableField : APIObject
    {
        public SchedulableField(ScheduleFieldType type, ElementId parameterId) { FieldType = type; ParameterId = parameterId; }
        internal SchedulableField(ScheduleFieldType type, ElementId parameterId, string name) : this(type, parameterId) { name_ = name; }
        readonly string name_;
        public ScheduleFieldType FieldType { get; }
        public ElementId ParameterId { get; }
        public string GetName(Document doc) => name_ ?? "";
    }

    public class ScheduleField : APIObject
    {
        internal ScheduleField(ScheduleDefinition owner, ScheduleFieldId id, SchedulableField source)
        { this.owner = owner; FieldId = id; FieldType = source.FieldType; ParameterId = source.ParameterId; name = source.GetName(null); ColumnHeading = name; }
        readonly ScheduleDefinition owner; readonly string name;
        public ScheduleFieldId FieldId { get; }
        public ScheduleFieldType FieldType { get; }
        public ElementId ParameterId { get; }
        public string ColumnHeading { get; set; }
        public bool IsHidden { get; set; }
        public double GridColumnWidth { get; set; } = 1.0 / 12;
        public double SheetColumnWidth { get; set; } = 1.0 / 12;
        public ScheduleFieldDisplayType DisplayType { get; set; }
        /// <summary>
        /// This is always false in this stub, including for Formula and Percentage fields, unlike
        /// Revit, which reports true for calculated-value fields.
        /// </summary>
        public bool IsCalculatedField => false;
        public bool CanTotal() => FieldType != ScheduleFieldType.Count;
        public string GetName() => name;
        public SchedulableField GetSchedulableField() => new SchedulableField(FieldType, ParameterId, name);
        public int FieldIndex => owner.order.IndexOf(FieldId);
    }

    public class ScheduleFilter : APIObject
    {
        public ScheduleFilter() { }
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType type) { FieldId = fieldId; FilterType = type; }
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType type, string value) : this(fieldId, type) { Value = value; }
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType type, double value) : this(fieldId, type) { Value = value; }
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType type, int value) : this(fieldId, type) { Value = value; }
        public ScheduleFilter(ScheduleFieldId fieldId, ScheduleFilterType type, ElementId value) : this(fieldId, type) { Value = value; }
        public ScheduleFieldId FieldId { get; set; }
        public ScheduleFilterType FilterType { get; set; }
        internal object Value { get; private set; }
        public bool IsStringValue => Value is string;
        public bool IsDoubleValue => Value is double;
        public bool IsIntegerValue => Value is int;
        public string GetStringValue() => Value as string;
        public double GetDoubleValue() => Value is double d ? d : 0;
        public void SetValue(string v) => Value = v;
        public void SetValue(double v) => Value = v;
    }

    public class ScheduleSortGroupField : APIObject
    {
        public ScheduleSortGroupField() { }
        public ScheduleSortGroupField(ScheduleFieldId fieldId) : this(fieldId, ScheduleSortOrder.Ascending) { }
        public ScheduleSortGroupField(ScheduleFieldId fieldId, ScheduleSortOrder order) { FieldId = fieldId; SortOrder = order; }
        public ScheduleFieldId FieldId { get; set; }
        public ScheduleSortOrder SortOrder { get; set; }
        public bool ShowHeader { get; set; }
        public bool ShowFooter { get; set; }
        public bool ShowBlankLine { get; set; }
    }

    public class ScheduleDefinition : APIObject
    {
        readonly ViewSchedule schedule;
        readonly Dictionary<ScheduleFieldId, ScheduleField> fields = new Dictionary<ScheduleFieldId, ScheduleField>();
        internal readonly List<ScheduleFieldId> order = new List<ScheduleFieldId>();
        readonly List<ScheduleFilter> filters = new List<ScheduleFilter>();
        readonly List<ScheduleSortGroupField> sorts = new List<ScheduleSortGroupField>();
        int nextField;
        internal ScheduleDefinition(ViewSchedule s, ElementId categoryId) { schedule = s; CategoryId = categoryId; }
        public ElementId CategoryId { get; }
        public bool IsItemized { get; set; } = true;
        public bool ShowGrandTotal { get; set; }
        public bool ShowGrandTotalTitle { get; set; }
        public bool ShowGrandTotalCount { get; set; }
        public string GrandTotalTitle { get; set; } = "Grand total";
        public bool ShowHeaders { get; set; } = true;
        public bool ShowTitle { get; set; } = true;
        public bool IncludeLinkedFiles { get; set; }
        public bool IsKeySchedule => false;

        /// <summary>The fields a schedule of this category can show: count, family, type, and every parameter found on its elements and their types.</summary>
        public IList<SchedulableField> GetSchedulableFields()
        {
            var doc = schedule.Document;
            var list = new List<SchedulableField>
            {
                new SchedulableField(ScheduleFieldType.Count, ElementId.InvalidElementId, "Count"),
                new SchedulableField(ScheduleFieldType.ElementType, new ElementId(BuiltInParameter.ELEM_FAMILY_AND_TYPE_PARAM), "Family and Type"),
                new SchedulableField(ScheduleFieldType.ElementType, new ElementId(BuiltInParameter.ELEM_TYPE_PARAM), "Type"),
                new SchedulableField(ScheduleFieldType.Instance, new ElementId(-1001100), "Family"),
            };
            var seen = new HashSet<string>(list.Select(f => f.GetName(doc)));
            foreach (var e in doc.Elements.Where(e => e.Category?.Id == CategoryId && !(e is ElementType)))
            {
                foreach (var p in e.AllParameters()) if (seen.Add(p.Definition.Name)) list.Add(new SchedulableField(ScheduleFieldType.Instance, p.Id, p.Definition.Name));
                if (doc.GetElement(e.GetTypeId()) is ElementType t)
                    foreach (var p in t.AllParameters()) if (seen.Add(p.Definition.Name)) list.Add(new SchedulableField(ScheduleFieldType.ElementType, p.Id, p.Definition.Name));
            }
            return list;
        }
        /// <summary>
        /// This stub accepts every field and always returns true, unlike Revit, which returns false
        /// for a field that the schedule's category cannot show.
        /// </summary>
        public bool IsSchedulableField(SchedulableField f) => true;
        public ScheduleField AddField(SchedulableField f) { var fld = new ScheduleField(this, new ScheduleFieldId(nextField++), f); fields[fld.FieldId] = fld; order.Add(fld.FieldId); return fld; }
        public ScheduleField AddField(ScheduleFieldType type, ElementId parameterId) => AddField(new SchedulableField(type, parameterId, schedule.Document.Elements.SelectMany(e => e.AllParameters()).FirstOrDefault(p => p.Id == parameterId)?.Definition.Name));
        public ScheduleField AddField(ScheduleFieldType type) => AddField(new SchedulableField(type, ElementId.InvalidElementId, type.ToString()));
        public ScheduleField InsertField(SchedulableField f, int index) { var fld = AddField(f); order.Remove(fld.FieldId); order.Insert(index, fld.FieldId); return fld; }
        public void RemoveField(int index) => RemoveField(order[index]);
        public void RemoveField(ScheduleFieldId id) { fields.Remove(id); order.Remove(id); filters.RemoveAll(x => x.FieldId.Equals(id)); sorts.RemoveAll(x => x.FieldId.Equals(id)); }
        public int GetFieldCount() => order.Count;
        public IList<ScheduleFieldId> GetFieldOrder() => order.ToList();
        public void SetFieldOrder(IList<ScheduleFieldId> o) { order.Clear(); order.AddRange(o); }
        public ScheduleField GetField(int index) => fields[order[index]];
        public ScheduleField GetField(ScheduleFieldId id) => fields.TryGetValue(id, out var f) ? f : null;
        public ScheduleFieldId GetFieldId(int index) => order[index];
        public int GetFieldIndex(ScheduleFieldId id) => order.IndexOf(id);
        public void ClearFields() { fields.Clear(); order.Clear(); filters.Clear(); sorts.Clear(); }
        public void AddFilter(ScheduleFilter f) { if (!fields.ContainsKey(f.FieldId)) throw new Autodesk.Revit.Exceptions.ArgumentException("The filter's field is not in the schedule."); filters.Add(f); }
        public void InsertFilter(ScheduleFilter f, int index) => filters.Insert(index, f);
        public int GetFilterCount() => filters.Count;
        public IList<ScheduleFilter> GetFilters() => filters.ToList();
        public ScheduleFilter GetFilter(int index) => filters[index];
        public void RemoveFilter(int index) => filters.RemoveAt(index);
        public void ClearFilters() => filters.Clear();
        public void SetFilters(IList<ScheduleFilter> f) { filters.Clear(); filters.AddRange(f); }
        public void AddSortGroupField(ScheduleSortGroupField s) { if (!fields.ContainsKey(s.FieldId)) throw new Autodesk.Revit.Exceptions.ArgumentException("The sort field is not in the schedule."); sorts.Add(s); }
        public int GetSortGroupFieldCount() => sorts.Count;
        public IList<ScheduleSortGroupField> GetSortGroupFields() => sorts.ToList();
        public ScheduleSortGroupField GetSortGroupField(int index) => sorts[index];
        public void RemoveSortGroupField(int index) => sorts.RemoveAt(index);
        public void ClearSortGroupFields() => sorts.Clear();
        public void SetSortGroupFields(IList<ScheduleSortGroupField> s) { sorts.Clear(); sorts.AddRange(s); }
    }

    public abstract class TableView : View { }

    public class ViewSchedule : TableView
    {
        public override ViewType ViewType => ViewType.Schedule;
        public ScheduleDefinition Definition { get; private set; }
        public bool IsTitleblockRevisionSchedule => false;
        public bool IsInternalKeynoteSchedule => false;
        public static ViewSchedule CreateSchedule(Document document, ElementId categoryId)
        {
            var s = new ViewSchedule { Name = (Category.GetCategory(document, categoryId)?.Name ?? "Multi-Category") + " Schedule" };
            var n = 1; var baseName = s.Name; while (document.Elements.OfType<ViewSchedule>().Any(v => v.Name == s.Name)) s.Name = baseName + " " + ++n;
            s.Definition = new ScheduleDefinition(s, categoryId);
            return document.Add(s, BuiltInCategory.OST_Schedules);
        }
        /// <summary>
        /// The area scheme argument is ignored here, so the result is a plain category schedule,
        /// whereas Revit ties the area schedule to that scheme.
        /// </summary>
        public static ViewSchedule CreateSchedule(Document document, ElementId categoryId, ElementId areaSchemeId) => CreateSchedule(document, categoryId);
        /// <summary>
        /// This makes an ordinary schedule whose IsKeySchedule is false, unlike Revit, which
        /// creates a key schedule.
        /// </summary>
        public static ViewSchedule CreateKeySchedule(Document document, ElementId categoryId) => CreateSchedule(document, categoryId);
        /// <summary>
        /// This makes an ordinary schedule rather than a material takeoff as Revit does.
        /// </summary>
        public static ViewSchedule CreateMaterialTakeoff(Document document, ElementId categoryId) => CreateSchedule(document, categoryId);
        public TableData GetTableData() => tableData ?? (tableData = new TableData(this));
        TableData tableData;
        /// <summary>
        /// The segment argument is ignored, so sheet instances of every segment are returned,
        /// unlike Revit, which returns only those placed for the given segment.
        /// </summary>
        public IList<ElementId> GetScheduleInstances(int segment) => Document.Elements.OfType<ScheduleSheetInstance>().Where(i => i.ScheduleId == Id).Select(i => i.Id).ToList();
        public void RefreshData() { }
        public new ViewSchedule CreateViewTemplate() => (ViewSchedule)base.CreateViewTemplate();
    }

    public class TableData : APIObject
    {
        readonly ViewSchedule schedule;
        readonly Dictionary<SectionType, TableSectionData> sections = new Dictionary<SectionType, TableSectionData>();
        internal TableData(ViewSchedule s) { schedule = s; }
        public int NumberOfSections => 4;
        public double Width => schedule.Definition.GetFieldOrder().Sum(id => schedule.Definition.GetField(id).SheetColumnWidth);
        public TableSectionData GetSectionData(SectionType type)
        {
            if (type == SectionType.None) return null;
            if (!sections.TryGetValue(type, out var s)) sections[type] = s = new TableSectionData(schedule, type);
            return s;
        }
        public TableSectionData GetSectionData(int index) => GetSectionData((SectionType)index);
    }

    public class TableSectionData : APIObject
    {
        readonly ViewSchedule schedule; readonly SectionType type;
        TableCellStyle style = new TableCellStyle();
        internal TableSectionData(ViewSchedule s, SectionType t) { schedule = s; type = t; }
        public int NumberOfColumns => type == SectionType.Body ? schedule.Definition.GetFieldCount() : 1;
        /// <summary>
        /// The body here has a single row holding the column headings and never any element rows,
        /// unlike Revit, where the body also has one row per scheduled element or group.
        /// </summary>
        public int NumberOfRows => type == SectionType.Header ? 1 : type == SectionType.Body ? 1 : 0;
        public int FirstColumnNumber => 0;
        public int FirstRowNumber => 0;
        public int LastColumnNumber => NumberOfColumns - 1;
        public int LastRowNumber => NumberOfRows - 1;
        public double GetColumnWidth(int col) => type == SectionType.Body ? schedule.Definition.GetField(col).SheetColumnWidth : 0;
        public void SetColumnWidth(int col, double w) { if (type == SectionType.Body) schedule.Definition.GetField(col).SheetColumnWidth = w; }
        public string GetCellText(int row, int col) => type == SectionType.Header ? schedule.Name : type == SectionType.Body && row == 0 ? schedule.Definition.GetField(col).ColumnHeading : "";
        /// <summary>
        /// This stub's body is empty, so the text is discarded and GetCellText never returns it,
        /// unlike Revit, which stores the text in the cell.
        /// </summary>
        public void SetCellText(int row, int col, string text) { }
        /// <summary>
        /// The same style object is returned for every row and column, unlike Revit, which keeps a
        /// style for each cell.
        /// </summary>
        public TableCellStyle GetTableCellStyle(int row, int col) => style;
        public void SetCellStyle(TableCellStyle s) => style = s;
        /// <summary>
        /// The row and column are ignored, so the style replaces the one shared by the whole
        /// section, unlike Revit, which styles only that cell.
        /// </summary>
        public void SetCellStyle(int row, int col, TableCellStyle s) => style = s;
        public bool AllowOverrideCellStyle(int row, int col) => true;
    }

    public class TableCellStyle : APIObject
    {
        TableCellStyleOverrideOptions overrides = new TableCellStyleOverrideOptions();
        public double TextSize { get; set; } = 3.0 / 32 / 12;
        public string FontName { get; set; } = "Arial";
        public bool IsFontBold { get; set; }
        public Color TextColor { get; set; } = new Color(0, 0, 0);
        public Color BackgroundColor { get; set; } = new Color(255, 255, 255);
        public TableCellStyleOverrideOptions GetCellStyleOverrideOptions() => overrides;
        public void SetCellStyleOverrideOptions(TableCellStyleOverrideOptions o) => overrides = o;
    }

    public class TableCellStyleOverrideOptions : APIObject
    {
        public bool FontSize { get; set; }
        public bool Font { get; set; }
        public bool Bold { get; set; }
        public bool FontColor { get; set; }
        public bool BackgroundColor { get; set; }
        public bool HorizontalAlignment { get; set; }
    }
}
