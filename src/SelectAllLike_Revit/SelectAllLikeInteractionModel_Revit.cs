/*
 * Runs saved searches against ModelSearchData and applies the result to the Revit selection,
 * recording each change so it can be undone and redone. A query is resolved from the top down:
 * each search from its criteria, and each criterion from the data's lookup tables, with the sets
 * joined by union or intersection. change combines the current selection with the found ids, adds
 * a history entry holding both sets, and clears the redo list. Undo and redo move entries between
 * the two lists and reselect the stored set. The view actions work on the current selection
 * through ViewController and keep their state in bound flags.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Common.Enumerations;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Revit.Controllers;
using BradeLia.ViewModels;
using ObroLix.HELPERS;
using SelectAllLike;
using SelectAllLike.Model;
using SelectAllLike.ViewModel;
using Visibility = System.Windows.Visibility;

namespace SelectAllLike_Revit
{
    /// <summary> A selection change as the undo and redo lists show it. </summary>
    internal class SelectAllLike_History : ISelectAllLike_History
    {
        public string Action { get; set; }
        public string Name { get; set; }
        public int Count { get; set; }
        /// <summary>
        /// Before and After hold the whole selection, so undo and redo restore it exactly instead
        /// of running the search again.
        /// </summary>
        internal ICollection<ElementId> Before { get; set; }
        internal ICollection<ElementId> After { get; set; }
    }

    /// <summary>
    /// Select All Like on the model: runs searches over the searched elements (ModelSearchData) and
    /// adds their results to the selection, takes them from it, or narrows it to them (with nothing
    /// selected, the results become the selection); each change can be undone and redone. The view
    /// actions go through a ViewController on the selection.
    /// </summary>
    public class SelectAllLikeInteractionModel_Revit : IViewModel, ISelectAllLikeInteractionModel
    {
        private readonly UIDocument _uiDoc;
        private readonly ModelSearchData _data;
        private readonly ViewController _viewController;

        internal SelectAllLikeInteractionModel_Revit(UIDocument uiDoc, ModelSearchData data)
        {
            _uiDoc = uiDoc;
            _data = data;
            _viewController = new ViewController(uiDoc);
        }

        public ObservableCollection<ISelectAllLike_History> UndoHistory { get; } = new ObservableCollection<ISelectAllLike_History>();
        public ObservableCollection<ISelectAllLike_History> RedoHistory { get; } = new ObservableCollection<ISelectAllLike_History>();

        /// <summary>
        /// The count is read from Revit each time; select raises its change so bound displays
        /// refresh.
        /// </summary>
        public int CurrentSelectionCount => _uiDoc.Selection.GetElementIds().Count;

        public void AddToSelection(ISAL_SearcherQuery query) => change("Add", query, (current, found) => current.Union(found));
        public void RemoveFromSelection(ISAL_SearcherQuery query) => change("Remove", query, (current, found) => current.Except(found));
        /// <summary>
        /// With nothing selected, Filter selects everything found: no selection and 5 found gives
        /// 5. With 3 selected, of which 2 were found, the selection becomes those 2.
        /// </summary>
        public void FilterSelectionTo(ISAL_SearcherQuery query) => change("Filter", query, (current, found) => current.Count == 0 ? found : current.Intersect(found));

        public void UndoSelection() => UndoSelection(1);
        public void RedoSelection() => RedoSelection(1);

        public void UndoSelection(int undoCount)
        {
            // The loop stops when the history runs out, so asking for 5 undos with only 2 entries
            // undoes 2.
            for (int i = 0; i < undoCount && UndoHistory.Count > 0; i++)
            {
                var last = (SelectAllLike_History)UndoHistory[UndoHistory.Count - 1];
                UndoHistory.RemoveAt(UndoHistory.Count - 1);
                RedoHistory.Add(last);
                // An undone entry moves to the redo list and the selection goes back to its Before
                // set; redo does the reverse with After.
                select(last.Before);
            }
        }

        public void RedoSelection(int undoCount)
        {
            for (int i = 0; i < undoCount && RedoHistory.Count > 0; i++)
            {
                var last = (SelectAllLike_History)RedoHistory[RedoHistory.Count - 1];
                RedoHistory.RemoveAt(RedoHistory.Count - 1);
                UndoHistory.Add(last);
                select(last.After);
            }
        }

        /// <summary> The elements a query finds: each search's results, joined or intersected as the query says. </summary>
        internal HashSet<ElementId> Find(ISAL_SearcherQuery query)
        {
            // null means no search has been seen yet, so the first search's set is taken as it is
            // rather than intersected with an empty set. A query with no searches finds nothing.
            HashSet<ElementId> result = null;
            foreach (var search in query.Searches)
            {
                var found = Find(search);
                if (result == null) result = found;
                else if (query.UnionResults) result.UnionWith(found);
                else result.IntersectWith(found);
            }
            return result ?? new HashSet<ElementId>();
        }

        /// <summary> The elements a search finds: those matching all its criteria, or any one, as it says. </summary>
        internal HashSet<ElementId> Find(Search search)
        {
            HashSet<ElementId> result = null;
            // Criteria still of type None are skipped. For example, match-all with criteria
            // finding {1,2,3} and {2,3,4} gives {2,3}, while match-any gives {1,2,3,4}.
            foreach (var criteria in search.SearchCriteria.Where(c => c.FilterType != SelectionFilterType.None))
            {
                var found = Find(criteria);
                if (result == null) result = found;
                else if (search.MatchesAllCriteria) result.IntersectWith(found);
                else result.UnionWith(found);
            }
            return result ?? new HashSet<ElementId>();
        }

        /// <summary> The searched elements matching a criterion: any of its values (all of them when it lists none). </summary>
        internal HashSet<ElementId> Find(SearchCriteria criteria)
        {
            // An empty value list matches every candidate of the filter type. For example,
            // ByCategory with no values finds the elements of every listed category.
            var values = criteria.Values.Select(v => v.Value).ToList();
            IEnumerable<Element> elements;
            switch (criteria.FilterType)
            {
                case SelectionFilterType.ByCategory:
                    elements = _data.GetElements(_data.CategoryNameIds.Where(c => values.Count == 0 || values.Contains(c.Key)).Select(c => (object)c.Value.Item1), SelectionType.Model);
                    break;
                case SelectionFilterType.ByTrade:
                    // Trades are matched by their description text, and Distinct drops categories
                    // that more than one chosen trade lists.
                    elements = _data.GetElements(_data.TradeCategoryMappings.Where(t => values.Count == 0 || values.Contains(t.Key.GetDescription())).SelectMany(t => t.Value).Distinct().Select(c => (object)c), SelectionType.Model);
                    break;
                case SelectionFilterType.ByLevel:
                    elements = _data.LevelMappings.Where(l => values.Count == 0 || values.Contains(l.Key)).SelectMany(l => levelBand(l.Key, l.Value.Item1));
                    break;
                case SelectionFilterType.ByScopeBox:
                    // Each chosen scope box's bounding box, taken without a view, selects the
                    // model elements that GetElements finds inside it.
                    elements = _data.ScopeBoxMappings.Where(s => values.Count == 0 || values.Contains(s.Key)).SelectMany(s => _data.GetElements(s.Value.Item1.get_BoundingBox(null), SelectionType.Model));
                    break;
                case SelectionFilterType.ByITMDimensions:
                    // A fabrication part matches when any one of its dimension strings is among
                    // the chosen values.
                    elements = _data.FabricationElements.OfType<FabricationPart>().Where(p => ModelSearchData.GetDimensions(p).Any(d => values.Count == 0 || values.Contains(d)));
                    break;
                default:
                    // The four property filters are resolved by propertyMatches.
                    return propertyMatches(criteria, values);
            }
            return new HashSet<ElementId>(elements.Select(e => e.Id));
        }

        private HashSet<ElementId> propertyMatches(SearchCriteria criteria, List<string> values)
        {
            Dictionary<BradeLia.Data.ItemProperty_Settings, HashSet<ElementId>> mappings;
            switch (criteria.FilterType)
            {
                case SelectionFilterType.ByParameter: mappings = _data.ParamItemPropertyToElementIdsMappings; break;
                case SelectionFilterType.ByCustomData: mappings = _data.CustomDataMappings; break;
                case SelectionFilterType.ByFabPartProperties: mappings = _data.FabPartPropertyMappings; break;
                default: mappings = _data.HangerDataMappings; break;
            }
            // With no property chosen, or a property that none of the searched elements carries,
            // nothing is found, even when no values are listed.
            if (criteria.Property == null || !mappings.TryGetValue(criteria.Property, out var ids))
                return new HashSet<ElementId>();
            // Each candidate's value is read as text through
            // SelectAllLike_FormData_Revit.SearchValue and compared with the chosen values.
            return new HashSet<ElementId>(ids.Where(id => values.Count == 0 || values.Contains(SelectAllLike_FormData_Revit.SearchValue(_data, id, criteria.Property))));
        }

        /// <summary> The elements of a level band: below the lowest level ("Below | "), or from the level up to the next. </summary>
        private IEnumerable<Element> levelBand(string key, Level level)
        {
            // Keys starting with "Below | " stand for everything under the level.
            if (key.StartsWith("Below | "))
                return _data.GetElementsBelow(level, SelectionType.Model);
            // The next level is the lowest one above this level in the whole document. For
            // example, with levels at 0, 10 and 20, level 0's band runs from 0 to 10, and level 20
            // takes everything above it.
            Level next = new FilteredElementCollector(_data.Doc).OfClass(typeof(Level)).Cast<Level>().Where(l => l.Elevation > level.Elevation).OrderBy(l => l.Elevation).FirstOrDefault();
            return next == null ? _data.GetElementsAbove(level, SelectionType.Model) : _data.GetElementsBetween(level, next, SelectionType.Model);
        }

        private void change(string action, ISAL_SearcherQuery query, System.Func<ICollection<ElementId>, HashSet<ElementId>, IEnumerable<ElementId>> combine)
        {
            // The current selection is captured before select changes it, so undo can restore it.
            var before = _uiDoc.Selection.GetElementIds();
            var after = combine(before, Find(query)).ToList();
            UndoHistory.Add(new SelectAllLike_History { Action = action, Name = string.Join(", ", query.Searches.Select(s => s.Name)), Count = after.Count, Before = before, After = after });
            // A new change empties the redo list, because the entries in it would no longer start
            // from the current selection.
            RedoHistory.Clear();
            select(after);
        }

        private void select(ICollection<ElementId> ids)
        {
            _uiDoc.Selection.SetElementIds(ids);
            NotifyPropertyChanged(nameof(CurrentSelectionCount));
        }

        /// <summary>
        /// Ids whose element cannot be found in the document are dropped.
        /// </summary>
        private List<Element> selection() => _uiDoc.Selection.GetElementIds().Select(_uiDoc.Document.GetElement).Where(e => e != null).ToList();

        public Visibility SelectButtonVisibility => Visibility.Collapsed;
        public bool IsIsolated { get => Get<bool>(); set => SetNotify(value); }
        public bool IsGhosted { get => Get<bool>(); set => SetNotify(value); }
        public bool RetainVisibilityGraphics { get => Get<bool>(); set => SetNotify(value); }
        public bool IsZoomTo { get => Get<bool>(); set => SetNotify(value); }

        public void IsolateSelection() => IsolateSelection(false);
        /// <summary>
        /// Isolates the current selection, keeping the view's graphics when
        /// RetainVisibilityGraphics is set.
        /// </summary>
        public void IsolateSelection(bool runningHeadless = false) { _viewController.VisibilityIsolate(selection(), RetainVisibilityGraphics); IsIsolated = true; }
        public void IsolateReset() { _viewController.ResetIsolate(); IsIsolated = false; }
        public void GhostSelection() { _viewController.VisibilityGhost(selection()); IsGhosted = true; }
        public void GhostReset() { _viewController.ResetGhost(); IsGhosted = false; }
        public void ZoomSelection() { _uiDoc.ShowElements(_uiDoc.Selection.GetElementIds()); IsZoomTo = true; }
        /// <summary>
        /// Zooms to the elements the searches run over, not to the whole model.
        /// </summary>
        public void ZoomExtents() { _uiDoc.ShowElements(_data.ElementIdsToFilter); IsZoomTo = false; }
        public void SelectInView() { }
        public void ClearSelection() => select(new List<ElementId>());
        /// <summary>
        /// Clears isolate and ghost through one call and resets all three view flags.
        /// </summary>
        public void Reset() { _viewController.ResetAll(); IsIsolated = IsGhosted = IsZoomTo = false; }
    }
}
