/*
 * Two settings contracts holding dimension rules: one as a plain List, the _4_4_2_2 variant as an
 * ObservableCollection that raises change notifications.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Dimensions.Common.Enumerations;

namespace Dimensions
{
    public interface IDimesnionSettings
    {
        List<IDimensionRule> DimensionRules { get; set; }

    }

    public interface IDimesnionSettings_4_4_2_2
    {
        ObservableCollection<IDimensionRule_4_4_2_2> DimensionRules { get; set; }
    }
}
