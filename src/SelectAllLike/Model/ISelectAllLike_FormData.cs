using System.Collections.Generic;
using BradeLia.Data;

namespace SelectAllLike.Model
{
    /// <summary>
    /// A form data contract for Select All Like.
    /// </summary>
    public interface ISelectAllLike_FormData
    {
        /// <summary>
        /// Get whether the search is extensible or embedded.
        /// </summary>
        bool IsEmbeddedSearch { get; }

        /// <summary>
        /// This flag is settable, while IsEmbeddedSearch and DefaultFilterType are get-only. Most
        /// members below come in sets keyed to a SelectionFilterType: a SettingsData list, a names
        /// source and, for Parameters, Fabrication Part Properties, Custom Data and Hanger
        /// Properties, a dedicated value-options method taking an ItemProperty_Settings.
        /// Categories, Levels, Scope Boxes and Trades have string name sources and no dedicated
        /// value method. ITM Dimensions has a SettingsData list but no names source.
        /// GetGenericValueOptions is selected by filter type instead. A new filter type therefore
        /// needs a matching entry in each set it uses.
        /// </summary>
        bool HideFilterType { get; set; }

        /// <summary>
        /// Get the default filter type for convenience.
        /// 
        /// Only the default filter type will be shown for SAL when the form is displayed & not embedded.
        /// </summary>
        SelectionFilterType DefaultFilterType { get; }

        /// <summary>
        /// Get or set the Setting Data for the Category filter type.
        /// </summary>
        List<SearchCriteria> SettingsData_Category { get; set; }

        /// <summary>
        /// Get or set the Setting Data for the Level filter type.
        /// </summary>
        List<SearchCriteria> SettingsData_Levels { get; set; }

        /// <summary>
        /// Get or set the Setting Data for the Scope Box filter type.
        /// </summary>
        List<SearchCriteria> SettingsData_ScopeBoxs { get; set; }

        /// <summary>
        /// Get or set the Setting Data for the Trade filter type.
        /// </summary>
        List<SearchCriteria> SettingsData_Trades { get; set; }

        /// <summary>
        /// Get or set the Setting Data for the ITM Dimension filter type.
        /// </summary>
        List<SearchCriteria> SettingsData_ITMDimensions { get; set; }

        /// <summary>
        /// Get or set the Setting Data for the Parameter filter type.
        /// </summary>
        List<SearchCriteria> SettingsData_Parameters { get; set; }

        /// <summary>
        /// Get or set the Setting Data for the Fabrication Part Properties filter type.
        /// </summary>
        List<SearchCriteria> SettingsData_FabProperties { get; set; }

        /// <summary>
        /// Get or set the Setting Data for the Custom Data filter type.
        /// </summary>
        List<SearchCriteria> SettingsData_CustomData { get; set; }

        /// <summary>
        /// Get or set the setting data for the Hanger Parameter filter type.
        /// </summary>
        List<SearchCriteria> SettingsData_HangerData { get; set; }

        /// <summary>
        /// Get the Category names available to be views. 
        /// </summary>
        IEnumerable<string> CategoryNames { get; }

        /// <summary>
        /// Get the Level names available to be views. 
        /// </summary>
        IEnumerable<string> LevelNames { get; }

        /// <summary>
        /// Get the Scope Box names available to be views. 
        /// </summary>
        IEnumerable<string> ScopeBoxNames { get; }

        /// <summary>
        /// Get the Trade names available to be views. 
        /// </summary>
        IEnumerable<string> TradeCategoryNames { get; }

        /// <summary>
        /// Get the Parameter names available to be views. 
        /// </summary>
        IEnumerable<ItemProperty_Settings> ParameterNames { get; }

        /// <summary>
        /// Get the Fabrcation Part Properties available to be viewed. 
        /// </summary>
        IEnumerable<ItemProperty_Settings> FabricationPropertyNames { get; }

        /// <summary>
        /// Get the Custom Data names available to be views. 
        /// </summary>
        IEnumerable<ItemProperty_Settings> CustomDataNames { get; }

        /// <summary>
        /// Get the Hanger property names available to be views. 
        /// </summary>
        IEnumerable<ItemProperty_Settings> HangerPropertyNames { get; }

        /// <summary>
        /// Gets a list of Search Criteria Values associated with the provided parameter.
        /// </summary>
        /// <param name="parameter">A parameter to provide with a list of search criteria values for the Parameter filter.</param>
        /// <returns></returns>
        List<SearchCriteriaValue> GetParameterValueOptions(ItemProperty_Settings parameter);

        /// <summary>
        /// Gets a list of Search Criteria Values associated with the provided  property.
        /// </summary>
        /// <param name="fabricationClassProperty">A property to provide with a list of search criteria values for the Custom Data filter.</param>
        /// <returns></returns>
        List<SearchCriteriaValue> GetCustomDataValueOptions(ItemProperty_Settings fabricationClassProperty);

        /// <summary>
        /// Gets a list of Search Criteria Values associated with the provided  property.
        /// </summary>
        /// <param name="fabProperty">A property to provide with a list of search criteria values for the Fabrication Part Properties filter.</param>
        /// <returns></returns>
        List<SearchCriteriaValue> GetFabricationPartPropertiesValueOptions(ItemProperty_Settings fabProperty);

        /// <summary>
        /// Gets a list of Search Criteria Values associated with the provided  property.
        /// </summary>
        /// <param name="hangerProperty">A property to provide with a list of search criteria values for the Hanger Properties filter.</param>
        /// <returns></returns>
        List<SearchCriteriaValue> GetHangerDataValueOptions(ItemProperty_Settings hangerProperty);
        
        /// <summary>
        /// Gets a list of Search Criteria Values associated with the provided filter type.
        /// </summary>
        /// <param name="filterType">The type of filter for which to get a list of search criteria values.</param>
        /// <returns></returns>
        List<SearchCriteriaValue> GetGenericValueOptions(SelectionFilterType filterType);
    }
}
