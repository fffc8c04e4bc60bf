/*
 * Dimension layout styles with Description labels; numbers differ from BRADELIA_DimensionLineType,
 * so casting Baseline (3) across yields Ordinate.
 */
using System.ComponentModel;

namespace Dimensions.Common.Enumerations
{
    public enum DimensionStyleOptions
    {
        [Description("None")]
        None = 0,
        [Description("Single Dimensions")]
        SingleDimensions = 1,
        [Description("Continuous")]
        Continuous = 2,
        [Description("Baseline")]
        Baseline = 3,
        [Description("Ordinate")]
        Ordinate = 4
    }

}
