/*
 * Holds what the spool sheet dimension settings window edits: a copy of the settings' rules and
 * the names of the model's linear and angular dimension types, sorted by name.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Dimensions;
using ViewFrames_Revit.Sheets;

namespace Dimensions_Revit
{
    /// <summary>
    /// The spool sheet settings' dimension rules being edited, with the model's dimension type names.
    /// </summary>
    public class DimensionDataModel_Revit_4_4_2_2 : IDimensionDataModel_4_4_2_2
    {
        public DimensionDataModel_Revit_4_4_2_2(Document doc, SpoolSheetSettings settings)
        {
            // A new collection, so adding or removing rules here leaves the settings' own list as
            // it was; the rule objects themselves are shared. No settings gives no rules.
            Rules = new ObservableCollection<IDimensionRule_4_4_2_2>(settings?.Beta_DimensionSettings?.DimensionRules ?? new ObservableCollection<IDimensionRule_4_4_2_2>());
            DimensionTypeNames = DimensionExtensions_4_4_2_2.GetFilteredDimensionTypes(doc).Select(t => t.Name).ToList();
        }

        public ObservableCollection<IDimensionRule_4_4_2_2> Rules { get; set; }

        public System.Collections.Generic.List<string> DimensionTypeNames { get; }
    }
}
