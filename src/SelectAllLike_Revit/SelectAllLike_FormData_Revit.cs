/*
 * Turns the model's search data into the option lists the Select All Like editor shows. Category,
 * level, scope box, trade and ITM dimension names become plain values, and parameter, custom data,
 * fabrication part and hanger properties are given as property keys. A property's value options
 * come from the ids of the elements that carry it: each element's display value is read through
 * the element pool, then the values are reduced to distinct, sorted entries. The search data is
 * fixed at construction and read again on each call. The SettingsData lists start empty and are
 * only held here; no option list reads them.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Data;
using BradeLia.Net.Extensions.Primitives;
using SelectAllLike;
using SelectAllLike.Model;

namespace SelectAllLike_Revit
{
    /// <summary>
    /// What the Select All Like editor offers, from the model's search data: the categories,
    /// levels, scope boxes and trades of the searched elements, their parameters, custom data,
    /// fabrication part and hanger properties, and each property's values among them.
    /// </summary>
    public class SelectAllLike_FormData_Revit : ISelectAllLike_FormData
    {
        internal SelectAllLike_FormData_Revit(ModelSearchData searchData)
        {
            SearchData = searchData;
        }

        internal ModelSearchData SearchData { get; }

        /// <summary>
        /// Always false here, and new searches start on the category filter.
        /// </summary>
        public bool IsEmbeddedSearch => false;
        public bool HideFilterType { get; set; }
        public SelectionFilterType DefaultFilterType => SelectionFilterType.ByCategory;

        public List<SearchCriteria> SettingsData_Category { get; set; } = new List<SearchCriteria>();
        public List<SearchCriteria> SettingsData_Levels { get; set; } = new List<SearchCriteria>();
        public List<SearchCriteria> SettingsData_ScopeBoxs { get; set; } = new List<SearchCriteria>();
        public List<SearchCriteria> SettingsData_Trades { get; set; } = new List<SearchCriteria>();
        public List<SearchCriteria> SettingsData_ITMDimensions { get; set; } = new List<SearchCriteria>();
        public List<SearchCriteria> SettingsData_Parameters { get; set; } = new List<SearchCriteria>();
        public List<SearchCriteria> SettingsData_FabProperties { get; set; } = new List<SearchCriteria>();
        public List<SearchCriteria> SettingsData_CustomData { get; set; } = new List<SearchCriteria>();
        public List<SearchCriteria> SettingsData_HangerData { get; set; } = new List<SearchCriteria>();

        public IEnumerable<string> CategoryNames => SearchData.CategoryNameIds.Keys;
        public IEnumerable<string> LevelNames => SearchData.LevelMappings.Keys;
        public IEnumerable<string> ScopeBoxNames => SearchData.ScopeBoxMappings.Keys;
        /// <summary>
        /// Trade keys pass through GetDescription, so the names offered are that text, not the keys
        /// themselves.
        /// </summary>
        public IEnumerable<string> TradeCategoryNames => SearchData.TradeCategoryMappings.Keys.Select(t => t.GetDescription());

        public IEnumerable<ItemProperty_Settings> ParameterNames => SearchData.ParamItemPropertyToElementIdsMappings.Keys.OrderBy(p => p.PropertyName);
        /// <summary>
        /// Unlike the other property lists, this one is not sorted by name and keeps the mapping's
        /// own key order.
        /// </summary>
        public IEnumerable<ItemProperty_Settings> FabricationPropertyNames => SearchData.FabPartPropertyMappings.Keys;
        public IEnumerable<ItemProperty_Settings> CustomDataNames => SearchData.CustomDataMappings.Keys.OrderBy(p => p.PropertyName);
        public IEnumerable<ItemProperty_Settings> HangerPropertyNames => SearchData.HangerDataMappings.Keys.OrderBy(p => p.PropertyName);

        /// <summary>
        /// All four lookups share valueOptions. A null property, or one missing from its mapping,
        /// gives an empty list, and elements that yield no display value are dropped.
        /// </summary>
        public List<SearchCriteriaValue> GetParameterValueOptions(ItemProperty_Settings parameter) => valueOptions(SearchData.ParamItemPropertyToElementIdsMappings, parameter);
        public List<SearchCriteriaValue> GetCustomDataValueOptions(ItemProperty_Settings fabricationClassProperty) => valueOptions(SearchData.CustomDataMappings, fabricationClassProperty);
        public List<SearchCriteriaValue> GetFabricationPartPropertiesValueOptions(ItemProperty_Settings fabProperty) => valueOptions(SearchData.FabPartPropertyMappings, fabProperty);
        public List<SearchCriteriaValue> GetHangerDataValueOptions(ItemProperty_Settings hangerProperty) => valueOptions(SearchData.HangerDataMappings, hangerProperty);

        public List<SearchCriteriaValue> GetGenericValueOptions(SelectionFilterType filterType)
        {
            // Only these five filter types have fixed value lists; property-based filters get
            // their values from the Get...ValueOptions methods above.
            switch (filterType)
            {
                case SelectionFilterType.ByCategory: return values(CategoryNames);
                case SelectionFilterType.ByLevel: return values(LevelNames);
                case SelectionFilterType.ByScopeBox: return values(ScopeBoxNames);
                case SelectionFilterType.ByTrade: return values(TradeCategoryNames);
                // ITM dimension names are taken straight from the search data's list rather than
                // from a mapping's keys.
                case SelectionFilterType.ByITMDimensions: return values(SearchData.ITMDimensionsNameIds);
                // Any other filter type gets an empty list rather than an exception.
                default: return new List<SearchCriteriaValue>();
            }
        }

        /// <summary>
        /// Distinct runs before the sort and uses default case-sensitive string equality. For
        /// example, "L2", "L1", "L2" becomes "L1", "L2", while "l1" and "L1" would both stay.
        /// </summary>
        private static List<SearchCriteriaValue> values(IEnumerable<string> names) => names.Distinct().OrderBy(n => n).Select(n => new SearchCriteriaValue(n)).ToList();

        /// <summary> The distinct values the property has on the elements that carry it. </summary>
        private List<SearchCriteriaValue> valueOptions(Dictionary<ItemProperty_Settings, HashSet<Autodesk.Revit.DB.ElementId>> mappings, ItemProperty_Settings property)
            => property == null || !mappings.TryGetValue(property, out var ids) ? new List<SearchCriteriaValue>()
                : values(ids.Select(id => SearchValue(SearchData, id, property)).Where(v => v != null));

        /// <summary> The property's display value on the element, null when it lacks it. </summary>
        internal static string SearchValue(ModelSearchData data, Autodesk.Revit.DB.ElementId id, ItemProperty_Settings property)
            => data.ElementPool.GetElementDataSet(data.Doc.GetElement(id))?.ItemProperties.FirstOrDefault(p => p.Key == property.Key)?.DisplayValue;
    }
}
