/*
 * Serves the quick tag dialog in Revit. It keeps form data built from the rules and, on first use,
 * a search data set over the active view's non-type elements. Select All Like searches, parameter
 * listing and tag placement all share that data set. PlaceTags finds each rule's tag type by its
 * "Family: Type" full name and takes the search results or the current selection. It then creates
 * at most one tag per element and tag type, including tags already in the view, all inside a
 * single transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Views;
using SelectAllLike.Model;
using SelectAllLike_Revit;
using Tags.Model;
using Tags.UI;
using ViewFrames;

namespace Tags_Revit
{
    /// <summary>
    /// Quick tags on the model: the tag types and parameters to choose from (QuickTag_FormData),
    /// Select All Like over the active view's elements for the rules' searches, and placing each
    /// rule's tag type on the elements its search finds (or, for a rule without a search, on the
    /// selection) in the active view, once per element.
    /// </summary>
    public class QuickTag_RevitController : IQuickTagInteractionController
    {
        private readonly UIDocument _uiDoc;
        private readonly List<Search> _searches;
        /// <summary>
        /// Filled by searchData on first access and then reused. It reflects the active view's
        /// elements at that moment, so elements added to or removed from the view later are not
        /// seen by this controller.
        /// </summary>
        private ModelSearchData _searchData;
        private SelectAllLike_FormData_Revit _salFormData;

        public QuickTag_RevitController(UIDocument uiDoc, List<QuickTagRule> rules, List<Search> searches)
        {
            _uiDoc = uiDoc;
            _searches = searches ?? new List<Search>();
            QuickTag_FormData = new QuickTag_FormData_Revit(uiDoc, rules ?? new List<QuickTagRule>());
        }

        internal QuickTag_FormData_Revit QuickTag_FormData { get; }

        public IQuickTagFormData QuickTagFormData => QuickTag_FormData;

        private ModelSearchData searchData
        {
            get
            {
                Document doc = _uiDoc.Document;
                // The collector is bound to the active view's id, so only elements in that view
                // are searched; WhereElementIsNotElementType drops type elements.
                return _searchData ?? (_searchData = new ModelSearchData(doc, new FilteredElementCollector(doc, doc.ActiveView.Id).WhereElementIsNotElementType().ToElementIds()));
            }
        }

        public SelectAllLike.Model.ISelectAllLike_FormData SALFormData => _salFormData ?? (_salFormData = new SelectAllLike_FormData_Revit(searchData));

        /// <summary>
        /// Runs the search over the cached data and turns the ids back into elements. Ids whose
        /// element no longer resolves give null and are dropped.
        /// </summary>
        private List<Element> find(Search search)
            => new SelectAllLikeInteractionModel_Revit(_uiDoc, searchData).Find(search).Select(_uiDoc.Document.GetElement).Where(e => e != null).ToList();

        public void PlaceTags(List<QuickTagRule> rules)
        {
            Document doc = _uiDoc.Document;
            View view = doc.ActiveView;
            // Every family symbol in the document, collected once and then searched per rule by
            // full name.
            var symbols = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().ToList();
            // Pairs of (tag type id, tagged element id) for the tags already in this view. They
            // are used to skip elements that already carry a tag of the same type.
            var existing = new FilteredElementCollector(doc, view.Id).OfClass(typeof(IndependentTag)).Cast<IndependentTag>()
                .SelectMany(t => t.GetTaggedLocalElementIds().Select(id => (t.GetTypeId(), id))).ToList();
            using (var transaction = new Transaction(doc, "Place Quick Tags"))
            {
                transaction.Start();
                foreach (var rule in rules)
                {
                    // A rule whose tag name matches no family symbol is skipped silently, and none
                    // of its elements are tagged.
                    FamilySymbol symbol = symbols.FirstOrDefault(s => BIMProFamilyName.GetFullName(s.FamilyName, s.Name) == rule.TagName);
                    if (symbol == null)
                        continue;
                    // The rule's search is used only when the rule is by search and actually has
                    // one. Otherwise the user's current selection is tagged, with stale ids
                    // dropped.
                    var elements = rule.IsBySearch && rule.SALRule != null ? find(rule.SALRule)
                        : _uiDoc.Selection.GetElementIds().Select(doc.GetElement).Where(e => e != null).ToList();
                    foreach (var element in elements.Where(e => !existing.Contains((symbol.Id, e.Id))))
                    {
                        BoundingBoxXYZ box = element.get_BoundingBox(view);
                        // An element without a bounding box in this view has no place for a tag
                        // and is skipped.
                        if (box == null)
                            continue;
                        IndependentTag.Create(doc, symbol.Id, view.Id, new Reference(element), rule.AddLeader, TagOrientation.Horizontal, tagPoint(box, rule.AnnotationPositionType));
                        // Recording the new pair stops a later rule with the same tag type from
                        // tagging this element a second time in the same run.
                        existing.Add((symbol.Id, element.Id));
                    }
                }
                transaction.Commit();
            }
        }

        /// <summary> Where a tag goes on the element's box: the side or corner the position names, its centre for none. </summary>
        internal static XYZ tagPoint(BoundingBoxXYZ box, AnnotationPositionType position)
        {
            // The position is read from the enum's name. A name ending in "Left" or "Right" picks
            // the box's min or max X, and a name starting with "Top" or "Bottom" picks max or min
            // Y; anything else falls to the centre. For a box from (0,0,0) to (4,2,6), a name
            // starting "Top" and ending "Left" gives (0,2,3). A name matching neither test gives
            // (2,1,3).
            XYZ min = box.Min, max = box.Max, centre = (min + max) / 2;
            string name = position.ToString();
            double x = name.EndsWith("Left") ? min.X : name.EndsWith("Right") ? max.X : centre.X;
            double y = name.StartsWith("Top") ? max.Y : name.StartsWith("Bottom") ? min.Y : centre.Y;
            return new XYZ(x, y, centre.Z);
        }

        public Search ImportSearch()
        {
            var dlg = new ImportSearchDlg(_searches);
            // Returns null when the dialog is cancelled or no search was chosen; otherwise it
            // returns Clone() of the chosen search.
            return dlg.ShowDialog() == true ? dlg.SelectedSearch?.Clone() : null;
        }

        /// <summary>
        /// Finds the elements of the search, pools their parameters, and lists each unique property
        /// once, sorted by property name.
        /// </summary>
        public List<PropertyView> GetParametersBySearch(Search search)
            => new BIMProElementPool(_uiDoc.Document, ElementDataPool.Include.Parameters, find(search)).ElementDataPool.UniqueProperties
                .Select(p => new PropertyView(p)).OrderBy(p => p.PropertyName).ToList();
    }
}
