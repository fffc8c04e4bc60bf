// Stand-in for the host's API (Revit): element filters and the collector, filtering the document's elements for real.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    /// <summary>
    /// Filters and the collector run against the document's element list in memory. Each collector
    /// call wraps the current sequence in one more condition, so nothing is evaluated until a call
    /// such as ToElements or GetElementCount. A filter built inverted has its test result flipped.
    /// Quick, slow and logical filters differ only in type here. A parameter rule finds a parameter
    /// by id, compares its value with the rule's value, and turns the comparison into pass or fail.
    /// </summary>
    public abstract class ElementFilter : APIObject
    {
        protected ElementFilter(bool inverted = false) { Inverted = inverted; }
        public bool Inverted { get; }
        internal abstract bool Test(Element e);
        public bool PassesFilter(Element e) => Test(e) != Inverted;
        public bool PassesFilter(Document document, ElementId id) => document.GetElement(id) is Element e && PassesFilter(e);
    }
    public abstract class ElementQuickFilter : ElementFilter { protected ElementQuickFilter(bool inverted) : base(inverted) { } }
    public abstract class ElementSlowFilter : ElementFilter { protected ElementSlowFilter(bool inverted) : base(inverted) { } }
    public abstract class ElementLogicalFilter : ElementFilter
    {
        protected readonly List<ElementFilter> filters;
        protected ElementLogicalFilter(IEnumerable<ElementFilter> f) { filters = f.ToList(); }
        public IList<ElementFilter> GetFilters() => filters.ToList();
    }

    public class ElementClassFilter : ElementQuickFilter
    {
        readonly Type type;
        public ElementClassFilter(Type type) : this(type, false) { }
        public ElementClassFilter(Type type, bool inverted) : base(inverted) { this.type = type; }
        internal override bool Test(Element e) => type.IsInstanceOfType(e);
    }

    public class ElementCategoryFilter : ElementQuickFilter
    {
        readonly ElementId id;
        public ElementCategoryFilter(BuiltInCategory c) : this(new ElementId(c), false) { }
        public ElementCategoryFilter(BuiltInCategory c, bool inverted) : this(new ElementId(c), inverted) { }
        public ElementCategoryFilter(ElementId categoryId) : this(categoryId, false) { }
        public ElementCategoryFilter(ElementId categoryId, bool inverted) : base(inverted) { id = categoryId; }
        public ElementId CategoryId => id;
        internal override bool Test(Element e) => e.Category?.Id == id;
    }

    public class ElementMulticategoryFilter : ElementQuickFilter
    {
        readonly HashSet<ElementId> ids;
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> c) : this(c, false) { }
        public ElementMulticategoryFilter(ICollection<BuiltInCategory> c, bool inverted) : base(inverted) { ids = new HashSet<ElementId>(c.Select(x => new ElementId(x))); }
        public ElementMulticategoryFilter(ICollection<ElementId> c) : this(c, false) { }
        public ElementMulticategoryFilter(ICollection<ElementId> c, bool inverted) : base(inverted) { ids = new HashSet<ElementId>(c); }
        public ICollection<ElementId> GetCategoryIds() => ids.ToList();
        internal override bool Test(Element e) => e.Category != null && ids.Contains(e.Category.Id);
    }

    public class ElementIsElementTypeFilter : ElementQuickFilter
    {
        public ElementIsElementTypeFilter() : base(false) { }
        public ElementIsElementTypeFilter(bool inverted) : base(inverted) { }
        internal override bool Test(Element e) => e is ElementType;
    }

    public class BoundingBoxIntersectsFilter : ElementQuickFilter
    {
        readonly Outline outline; readonly double tol;
        public BoundingBoxIntersectsFilter(Outline outline) : this(outline, 0, false) { }
        public BoundingBoxIntersectsFilter(Outline outline, bool inverted) : this(outline, 0, inverted) { }
        public BoundingBoxIntersectsFilter(Outline outline, double tolerance) : this(outline, tolerance, false) { }
        public BoundingBoxIntersectsFilter(Outline outline, double tolerance, bool inverted) : base(inverted) { this.outline = outline; tol = tolerance; }
        internal override bool Test(Element e) => e.get_BoundingBox(null) is BoundingBoxXYZ b && outline.Intersects(new Outline(b.Min, b.Max), tol);
    }

    public class ElementIntersectsSolidFilter : ElementSlowFilter
    {
        readonly Solid solid;
        public ElementIntersectsSolidFilter(Solid solid) : this(solid, false) { }
        public ElementIntersectsSolidFilter(Solid solid, bool inverted) : base(inverted) { this.solid = solid; }
        /// <summary>
        /// Only the element's bounding box is checked against the solid's bounds, so an element
        /// whose box overlaps them passes even when its geometry misses the solid, unlike Revit,
        /// which tests the actual geometry.
        /// </summary>
        internal override bool Test(Element e) => e.get_BoundingBox(null) is BoundingBoxXYZ b && solid.Bounds.Intersects(new Outline(b.Min, b.Max), 0);
    }

    public class LogicalAndFilter : ElementLogicalFilter
    {
        public LogicalAndFilter(IList<ElementFilter> filters) : base(filters) { }
        public LogicalAndFilter(ElementFilter a, ElementFilter b) : base(new[] { a, b }) { }
        internal override bool Test(Element e) => filters.All(f => f.PassesFilter(e));
    }

    public class LogicalOrFilter : ElementLogicalFilter
    {
        public LogicalOrFilter(IList<ElementFilter> filters) : base(filters) { }
        public LogicalOrFilter(ElementFilter a, ElementFilter b) : base(new[] { a, b }) { }
        internal override bool Test(Element e) => filters.Any(f => f.PassesFilter(e));
    }

    public class ElementParameterFilter : ElementSlowFilter
    {
        readonly List<FilterRule> rules;
        public ElementParameterFilter(FilterRule rule) : this(new List<FilterRule> { rule }, false) { }
        public ElementParameterFilter(FilterRule rule, bool inverted) : this(new List<FilterRule> { rule }, inverted) { }
        public ElementParameterFilter(IList<FilterRule> rules) : this(rules, false) { }
        public ElementParameterFilter(IList<FilterRule> rules, bool inverted) : base(inverted) { this.rules = rules.ToList(); }
        internal override bool Test(Element e) => rules.All(r => r.ElementPasses(e));
    }

    public abstract class FilterRule : APIObject
    {
        internal abstract bool ElementPasses(Element e);
    }

    /// <summary>A rule that compares one parameter value of the element (found by parameter id) with a given value.</summary>
    public class FilterValueRule : FilterRule
    {
        internal ElementId parameterId; internal object value; internal Func<int, bool> test; internal double epsilon;
        internal static Parameter Find(Element e, ElementId id) => id.IntegerValue < -1 ? e.get_Parameter((BuiltInParameter)id.IntegerValue) : e.AllParameters().FirstOrDefault(p => p.Id == id);
        internal override bool ElementPasses(Element e)
        {
            var p = Find(e, parameterId);
            if (p == null) return false;
            int cmp;
            switch (value)
            {
                case string s: cmp = string.Compare(p.AsString() ?? p.AsValueString() ?? "", s, StringComparison.OrdinalIgnoreCase); break;
                case double d: cmp = Math.Abs(p.AsDouble() - d) <= epsilon ? 0 : p.AsDouble().CompareTo(d); break;
                case int i: cmp = p.AsInteger().CompareTo(i); break;
                case ElementId id: cmp = p.AsElementId().Value.CompareTo(id.Value); break;
                default: return false;
            }
            return test(cmp);
        }
    }
    public class FilterStringRule : FilterValueRule { }
    public class FilterDoubleRule : FilterValueRule { }
    public class FilterIntegerRule : FilterValueRule { }
    public class FilterElementIdRule : FilterValueRule { }
    public static class ParameterFilterRuleFactory
    {
        static FilterRule R<T>(ElementId id, object v, Func<int, bool> t, double eps = 0) where T : FilterValueRule, new() => new T { parameterId = id, value = v, test = t, epsilon = eps };
        public static FilterRule CreateEqualsRule(ElementId id, string v) => R<FilterStringRule>(id, v, c => c == 0);
        /// <summary>
        /// The caseSensitive argument is ignored in this stub's string rules, here and in the
        /// overloads below, so every string rule compares without regard to case, unlike Revit,
        /// which honours a true caseSensitive.
        /// </summary>
        public static FilterRule CreateEqualsRule(ElementId id, string v, bool caseSensitive) => R<FilterStringRule>(id, v, c => c == 0);
        public static FilterRule CreateEqualsRule(ElementId id, double v, double eps) => R<FilterDoubleRule>(id, v, c => c == 0, eps);
        public static FilterRule CreateEqualsRule(ElementId id, int v) => R<FilterIntegerRule>(id, v, c => c == 0);
        public static FilterRule CreateEqualsRule(ElementId id, ElementId v) => R<FilterElementIdRule>(id, v, c => c == 0);
        public static FilterRule CreateNotEqualsRule(ElementId id, string v) => R<FilterStringRule>(id, v, c => c != 0);
        public static FilterRule CreateNotEqualsRule(ElementId id, string v, bool caseSensitive) => R<FilterStringRule>(id, v, c => c != 0);
        public static FilterRule CreateNotEqualsRule(ElementId id, double v, double eps) => R<FilterDoubleRule>(id, v, c => c != 0, eps);
        public static FilterRule CreateNotEqualsRule(ElementId id, int v) => R<FilterIntegerRule>(id, v, c => c != 0);
        public static FilterRule CreateNotEqualsRule(ElementId id, ElementId v) => R<FilterElementIdRule>(id, v, c => c != 0);
        public static FilterRule CreateGreaterRule(ElementId id, string v) => R<FilterStringRule>(id, v, c => c > 0);
        public static FilterRule CreateGreaterRule(ElementId id, string v, bool caseSensitive) => R<FilterStringRule>(id, v, c => c > 0);
        public static FilterRule CreateGreaterRule(ElementId id, double v, double eps) => R<FilterDoubleRule>(id, v, c => c > 0, eps);
        public static FilterRule CreateGreaterRule(ElementId id, int v) => R<FilterIntegerRule>(id, v, c => c > 0);
        public static FilterRule CreateGreaterRule(ElementId id, ElementId v) => R<FilterElementIdRule>(id, v, c => c > 0);
    }

    public class FilteredElementCollector : IEnumerable<Element>, IDisposable
    {
        readonly Document doc;
        IEnumerable<Element> source;

        public FilteredElementCollector(Document document) { doc = document; source = document.Elements; }
        public FilteredElementCollector(Document document, ElementId viewId)
        {
            doc = document;
            var view = document.GetElement(viewId) as View ?? throw new Autodesk.Revit.Exceptions.ArgumentException("viewId is not a view.");
            source = document.Elements.Where(e => !(e is ElementType) && !(e is View) && (e.OwnerViewId == ElementId.InvalidElementId || e.OwnerViewId == viewId) && view.Shows(e));
        }
        public FilteredElementCollector(Document document, ICollection<ElementId> elementIds)
        {
            doc = document;
            if (elementIds == null || elementIds.Count == 0) throw new Autodesk.Revit.Exceptions.ArgumentException("The input element set must not be empty.");
            var ids = elementIds.ToList();
            source = document.Elements.Where(e => ids.Contains(e.Id));
        }
        FilteredElementCollector Where(Func<Element, bool> f) { var s = source; source = s.Where(f); return this; }

        public FilteredElementCollector OfClass(Type type) => Where(e => type.IsInstanceOfType(e));
        public FilteredElementCollector OfCategory(BuiltInCategory c) { var id = new ElementId(c); return Where(e => e.Category?.Id == id); }
        public FilteredElementCollector OfCategoryId(ElementId id) => Where(e => e.Category?.Id == id);
        public FilteredElementCollector WhereElementIsElementType() => Where(e => e is ElementType);
        public FilteredElementCollector WhereElementIsNotElementType() => Where(e => !(e is ElementType));
        public FilteredElementCollector WhereElementIsViewIndependent() => Where(e => !e.ViewSpecific);
        public FilteredElementCollector WherePasses(ElementFilter f) => Where(f.PassesFilter);
        public FilteredElementCollector Excluding(ICollection<ElementId> ids) { var x = new HashSet<ElementId>(ids); return Where(e => !x.Contains(e.Id)); }
        public FilteredElementCollector OwnedByView(ElementId viewId) => Where(e => e.OwnerViewId == viewId);
        public FilteredElementCollector IntersectWith(FilteredElementCollector other) { var x = new HashSet<ElementId>(other.ToElementIds()); return Where(e => x.Contains(e.Id)); }
        public FilteredElementCollector UnionWith(FilteredElementCollector other)
        {
            var mine = source.ToList(); var ids = new HashSet<ElementId>(mine.Select(e => e.Id));
            var all = mine.Concat(other.Where(e => !ids.Contains(e.Id))).ToList();
            source = doc.Elements.Where(all.Contains);
            return this;
        }
        /// <summary>
        /// With no filter applied, this stub simply returns every element in the source, whereas
        /// Revit throws InvalidOperationException when a collector that has no filter is read.
        /// </summary>
        public IList<Element> ToElements() => source.ToList();
        public ICollection<ElementId> ToElementIds() => source.Select(e => e.Id).ToList();
        public Element FirstElement() => source.FirstOrDefault();
        public ElementId FirstElementId() => source.FirstOrDefault()?.Id ?? ElementId.InvalidElementId;
        public int GetElementCount() => source.Count();
        public IEnumerator<Element> GetEnumerator() => source.ToList().GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Dispose() { }
        public static bool IsViewValidForElementIteration(Document document, ElementId viewId) => document.GetElement(viewId) is View v && !v.IsTemplate;
    }

}
