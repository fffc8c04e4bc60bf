/*
 * Numbers four dimension line arrangements, with None as zero.
 */
namespace Dimensions.Common.Enumerations
{
    public enum BRADELIA_DimensionLineType
    {
        None = 0,
        Baseline = 1,
        Continuos = 2,
        Ordinate = 3,
    }
}
