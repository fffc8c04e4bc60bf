/*
 * Supplies Revit document data to the quick tag form: a list of tag type names and a lazily built,
 * name-sorted list of parameters. Tag names are built in the constructor: four fixed entries come
 * first, then the sorted, de-duplicated union of the spool annotation tag types found in the
 * document and the tag names already used by rules. Parameters come from an element pool over the
 * selected elements or the active view's elements. That pool is created on first use and cached.
 * The existence checks compare against these two lists.
 */
using BradeLia.Data;
using ObroLix.HELPERS.Creation;
using SelectAllLike.Model;
using ObroLix.HELPERS;
using Tags.Model;
using Autodesk.Revit.UI;
using System.Collections.Generic;
using System.Linq;
using ObroLix.HELPERS.Views;
using ObroLix.HELPERS.Families;
using Autodesk.Revit.DB;

namespace Tags_Revit
{
    /// <summary>
    /// A view model for the QuickTag window's Settings ListBox
    /// </summary>
    internal class QuickTag_FormData_Revit : IQuickTagFormData     
    {
        /// <summary>
        /// Stays null until ElementPool is first read with a document present, then is reused.
        /// </summary>
        private BIMProElementPool _elementPool;

        internal List<QuickTagRule> QuickTagRules { get; set; }
        public List<string> ModelTags { get; set; }
        /// <summary>
        /// Lazy, so the element pool and the parameter scan run only when ModelParameters is first
        /// read.
        /// </summary>
        internal System.Lazy<List<PropertyView>> _modelParameters { get; set; }
        /// <summary>
        /// Reading forces the lazy scan; assigning replaces it with a lazy that returns the given
        /// list unchanged.
        /// </summary>
        public List<PropertyView> ModelParameters { get => _modelParameters.Value; set => _modelParameters = new System.Lazy<List<PropertyView>>(() => value); }
        internal BIMProElementPool ElementPool
        {
            get
            {
                // With no UIDocument, nothing is built and null is returned.
                if(_elementPool == null && _uiDoc != null)
                {
                    var selections = ObroLix.HELPERS.Selections.GetSelectedOrActiveViewElements(_uiDoc, false, false);
                    // The pool is built with parameters included, over the collected elements, so
                    // their unique properties can be listed.
                    _elementPool = new BIMProElementPool(_uiDoc.Document, ElementDataPool.Include.Parameters, selections);
                }
                return _elementPool;
            }
        }

        private UIDocument _uiDoc { get; set; }

        public QuickTag_FormData_Revit(UIDocument uiDocument, List<QuickTagRule> rules)
        {
            _uiDoc = uiDocument;
            QuickTagRules = rules;
            // _uiDoc and QuickTagRules are assigned first because building the tag list reads
            // both.
            ModelTags = initializeTagCollection();
            // Each unique property is wrapped in a PropertyView and sorted by PropertyName.
            _modelParameters = new System.Lazy<List<PropertyView>>(()=> ElementPool.ElementDataPool.UniqueProperties.Select(x=> new PropertyView(x)).OrderBy(x=> x.PropertyName).ToList());
        }

        /// <summary>
        /// A case-sensitive exact match against the full "family: type" names in ModelTags.
        /// </summary>
        public bool TagExists(string tagName) => ModelTags.Contains(tagName);

        /// <summary>
        /// Only PropertyName is compared, and the first call triggers the lazy parameter scan.
        /// </summary>
        public bool ParameterExists(PropertyView view) => ModelParameters.Any(x=> x.PropertyName == view.PropertyName);

        private List<string> initializeTagCollection()
        {
            // These four entries always lead the list, in this order, whether or not the document
            // contains them.
            var result = new List<string>()
            {
                "FabPro_MepTag_FittingMark: FabPro_MepTag_FittingMark",
                "FabPro_MepTag_JointMark: FabPro_MepTag_JointMark",
                "FabPro_MepTag_Size: FabPro_MepTag_Size",
                "FabPro_MepTag_StraightMark: FabPro_MepTag_StraightMark"
            };

            // Only family types whose category is in the spool annotation tag categories are kept,
            // named as full "family: type" strings with duplicates removed.
            var newMethod = new FilteredElementCollector(_uiDoc.Document)
                .OfClass(typeof(FamilySymbol))
                .Cast<FamilySymbol>()
                .Where(x=> BradeLia.Revit.ElementDistillation.CategoryHelpers.SpoolAnnotationTagsCategories.Contains(x.Category.BuiltInCategory))
                .Select(x => BIMProFamilyName.GetFullName(x.FamilyName, x.Name)).Distinct().ToList();
            if (newMethod is null)
                newMethod = new List<string>();


            // probaby only really needed for the residual from revit replace
            // Shouldn't actually be a need for this once all the updates are finished.
            var ruleNames = QuickTagRules.Select(x => x.TagName).Where(x=> !string.IsNullOrEmpty(x)).Distinct().ToList() ?? new List<string>();

            // Gets the distinct and orders by family type name only orders to maintain consistency in menu order.
            var combinedCollection = newMethod.Concat(ruleNames).Distinct().Where(x => !string.IsNullOrEmpty(x))
                .OrderBy(x => x).ToList();
            // Fixed entries are dropped from the merged list so each appears once, at the top; for
            // example, with document types "A: B" and "FabPro_MepTag_Size: FabPro_MepTag_Size",
            // the result is the four fixed entries followed by "A: B".
            combinedCollection.RemoveAll(item => result.Contains(item));

            // The sorted document and rule names follow the fixed entries, which keeps the menu
            // order stable.
            result.AddRange(combinedCollection);

            return result;
        }
    }
}
