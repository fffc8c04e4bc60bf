using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using CydeVio.UserControls.ViewModels;

namespace BradeLia.Revit.Controllers
{
    /// <summary>
    /// The items a tool works on within a scope (the selection, the active view, or the whole
    /// model): the elements the filter takes there, each made into an item once by build.
    /// </summary>
    public class SelectionScopeController<T> where T : class
    {
        private readonly UIDocument _uiDoc;
        private readonly Func<Element, T> _build;
        private readonly Func<FilteredElementCollector, FilteredElementCollector> _filter;
        private readonly Dictionary<ElementId, T> _items = new Dictionary<ElementId, T>();
        private SelectionScopeVM _scope;

        public SelectionScopeController(UIDocument uiDoc, Func<Element, T> build, Func<FilteredElementCollector, FilteredElementCollector> filter)
        {
            _uiDoc = uiDoc;
            _build = build;
            _filter = filter;
            Scope = new SelectionScopeVM(SelectionScope.Project, "Model");
        }

        private Document doc => _uiDoc.Document;

        /// <summary> The selection, the active view and the whole model. </summary>
        public IEnumerable<SelectionScopeVM> AvailableScopes => new[]
        {
            new SelectionScopeVM(SelectionScope.Selection, "Selection"),
            new SelectionScopeVM(SelectionScope.View, _uiDoc.ActiveView?.Name ?? "Active View") { ViewId = _uiDoc.ActiveView?.Id.IntegerValue ?? -1 },
            new SelectionScopeVM(SelectionScope.Project, "Model"),
        };

        /// <summary> Setting it reads which elements are in scope. </summary>
        public SelectionScopeVM Scope
        {
            get => _scope;
            set
            {
                _scope = value;
                ScopeIds = idsIn(value);
            }
        }

        /// <summary> The elements the filter takes in the scope. </summary>
        public HashSet<ElementId> ScopeIds { get; private set; } = new HashSet<ElementId>();

        public List<T> GetItems() => itemsOf(ScopeIds);

        /// <summary> The items of those of ids that are in scope. </summary>
        public List<T> GetItems(List<ElementId> ids) => itemsOf(ids.Where(ScopeIds.Contains));

        /// <summary> The items of the whole model, whatever the scope. </summary>
        public List<T> GetAllItems() => itemsOf(_filter(new FilteredElementCollector(doc)).ToElementIds());

        /// <summary> True when the view shows every one of ids. </summary>
        public bool IsViewContatinsTargetElements(int viewId, List<ElementId> ids)
        {
            var shown = new HashSet<ElementId>(new FilteredElementCollector(doc, new ElementId(viewId)).ToElementIds());
            return ids.All(shown.Contains);
        }

        /// <summary> The first 3D view (not a template) that shows every one of ids; -1 when none does. </summary>
        public int GetViewIdThatContainsElements(List<ElementId> ids)
            => new FilteredElementCollector(doc).OfClass(typeof(View3D)).Cast<View3D>().Where(x => !x.IsTemplate)
                   .FirstOrDefault(x => IsViewContatinsTargetElements(x.Id.IntegerValue, ids))?.Id.IntegerValue ?? -1;

        private HashSet<ElementId> idsIn(SelectionScopeVM scope)
        {
            switch (scope?.Scope)
            {
                case SelectionScope.Selection:
                    var selected = _uiDoc.Selection.GetElementIds();
                    return selected.Count == 0 ? new HashSet<ElementId>() : new HashSet<ElementId>(_filter(new FilteredElementCollector(doc, selected)).ToElementIds());
                case SelectionScope.View:
                    return scope.ViewId > 0 && doc.GetElement(new ElementId(scope.ViewId)) is View
                        ? new HashSet<ElementId>(_filter(new FilteredElementCollector(doc, new ElementId(scope.ViewId))).ToElementIds())
                        : new HashSet<ElementId>();
                case SelectionScope.Project:
                    return new HashSet<ElementId>(_filter(new FilteredElementCollector(doc)).ToElementIds());
                default:
                    return new HashSet<ElementId>();
            }
        }

        private List<T> itemsOf(IEnumerable<ElementId> ids)
        {
            var items = new List<T>();
            foreach (ElementId id in ids)
            {
                if (!_items.TryGetValue(id, out T item))
                    _items[id] = item = doc.GetElement(id) is Element element ? _build(element) : null;
                if (item != null)
                    items.Add(item);
            }
            return items;
        }
    }
}
