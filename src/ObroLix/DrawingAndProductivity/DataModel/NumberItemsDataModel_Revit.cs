/*
 * Builds the numbering dialog's data from a Revit document. The selected and active-view elements
 * are filtered to numberable model elements and deduplicated by id. From them it derives the
 * id-keyed item store, the parameter list, and one checkable row per category. The exposed
 * properties return those same collections, so a later dialog can pass them back into the
 * constructor. Saved settings are keyed by the document title and are written back only by
 * OnClose.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Revit.Application;
using BradeLia.XMLSettings;
using ObroLix.HELPERS.Annotations;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary>
    /// The item numbering dialog's model over a Revit document: the model elements of the
    /// selection and the active view, grouped by category, and their parameters. What the dialog
    /// had (items, fields, checked rows) is handed to the next one when it opens again.
    /// </summary>
    internal class NumberItemsDataModel_Revit : NumberItemsDataModel
    {
        /// <summary> The names under which NumberItems compares fabrication dimensions and hole layouts. </summary>
        private static readonly FilterFieldWithSource[] fabricationFields =
        {
            new FilterFieldWithSource("(All Fabrication Part Dimensions)", "Fabrication"),
            new FilterFieldWithSource("Dynamic Holes", "Fabrication"),
        };

        /// <summary>
        /// Null when the parameterless constructor is used, so OnClose then saves nothing.
        /// </summary>
        private readonly SettingsXML<ItemNumberingSettings> _settings;

        /// <summary>
        /// These return the same instances the base class holds, for passing as localStorage,
        /// activeViewFilterFields and selectionStructure when the dialog opens again.
        /// </summary>
        public Dictionary<string, ItemTagPropInfo> ActiveViewLocalStorage => LocalStorage;
        public List<FilterFieldWithSource> ActiveViewFilterFields => ParameterFields;
        public List<ItemStructure> SelectionViewStructure => SelectionStructure;

        public NumberItemsDataModel_Revit() { }

        /// <summary>
        /// A non-empty localStorage or activeViewFilterFields is reused as given; an empty or null
        /// one is rebuilt from the elements.
        /// </summary>
        public NumberItemsDataModel_Revit(Document doc, List<Element> selectedItems, List<Element> activeViewItems, Dictionary<string, ItemTagPropInfo> localStorage,
                                          List<FilterFieldWithSource> activeViewFilterFields, List<ItemStructure> selectionStructure, List<ItemStructure> activeViewStructure)
        {
            _settings = new SettingsXML<ItemNumberingSettings>(RevitRunTime.SettingsFileLocation, doc.Title);
            // Must be set before TargetParameter, whose setter writes the chosen name back into
            // Settings.
            Settings = _settings.XMLSettings;

            // Elements that are both selected and in the view appear twice after Concat; grouping
            // by Id keeps the first, so ToDictionary below meets no duplicate key.
            List<Element> items = selectedItems.Concat(activeViewItems).Where(isNumberable).GroupBy(x => x.Id).Select(x => x.First()).ToList();
            LocalStorage = localStorage?.Count > 0 ? localStorage : items.ToDictionary(x => x.Id.ToString(), x => new ItemTagPropInfo(x));
            ParameterFields = activeViewFilterFields?.Count > 0 ? activeViewFilterFields : parameterFields(doc, items);
            SelectionStructure = structure(selectedItems.Where(isNumberable), selectionStructure);
            ActiveViewStructure = structure(activeViewItems.Where(isNumberable), activeViewStructure);
            // Defaults to the selection only when it has at least one numberable category row.
            UseSelection = SelectionStructure.Count > 0;
            // If no field has the saved name this is null, and the saved name stays unchanged
            // because the setter skips null.
            TargetParameter = ParameterFields.FirstOrDefault(x => x.Name == Settings.TargetParameterName);

            View view = doc.ActiveView;
            // Tags can be placed only in plan, section and 3D views.
            AnnotateTagsFlag = view is ViewPlan || view is ViewSection || view is View3D;
            // Family names of loaded symbols whose category is a key of the tag mappings, distinct
            // and sorted.
            AnnotationTags = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>()
                .Where(x => x.Category != null && TagUtils.TagElementCategoryMappings.ContainsKey((BuiltInCategory)x.Category.Id.IntegerValue))
                .Select(x => x.FamilyName).Distinct().OrderBy(x => x).ToList();
        }

        /// <summary>
        /// The fabrication entries come first, so a parameter sharing one of their names is dropped
        /// in favour of the Fabrication one.
        /// </summary>
        public override List<FilterFieldWithSource> GetParamsObject()
            => fabricationFields.Concat(ParameterFields).GroupBy(x => x.Name).Select(x => x.First()).ToList();

        public override void OnClose() => _settings?.SerializeToXML();

        /// <summary>
        /// A null Category makes the comparison false, so every element that passes has a category,
        /// which structure relies on.
        /// </summary>
        private static bool isNumberable(Element element)
            => element != null && element.IsValidObject && !(element is ElementType) && element.Category?.CategoryType == CategoryType.Model && element.ViewSpecific == false;

        /// <summary> The parameters of the items and of their types, by name. </summary>
        private static List<FilterFieldWithSource> parameterFields(Document doc, List<Element> items)
        {
            IEnumerable<FilterFieldWithSource> of(IEnumerable<Element> elements, string source)
                => elements.SelectMany(x => x.Parameters.Cast<Parameter>()).Select(x => x.Definition?.Name).Where(x => !string.IsNullOrEmpty(x)).Distinct()
                    .Select(x => new FilterFieldWithSource(x, source));
            // Each distinct type element is read once; a type id with no element yields null and
            // is skipped.
            var types = items.Select(x => doc.GetElement(x.GetTypeId())).Where(x => x != null).GroupBy(x => x.Id).Select(x => x.First());
            // Instance names come before type names, so a name found on both is listed once with
            // source "Instance".
            return of(items, "Instance").Concat(of(types, "Type")).GroupBy(x => x.Name).Select(x => x.First()).OrderBy(x => x.Name).ToList();
        }

        /// <summary> A row for each category of the elements; rows the last dialog had keep their check. </summary>
        private static List<ItemStructure> structure(IEnumerable<Element> elements, List<ItemStructure> previous)
            => elements.GroupBy(x => x.Category.Name).OrderBy(x => x.Key)
                .Select(x => new ItemStructure
                {
                    Id = x.Key,
                    ItemIds = x.Select(e => e.Id.ToString()).Distinct().ToList(),
                    IsChecked = previous?.FirstOrDefault(p => p.Id == x.Key)?.IsChecked ?? true,
                }).ToList();
    }
}
