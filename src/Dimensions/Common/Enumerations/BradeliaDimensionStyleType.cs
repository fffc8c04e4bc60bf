/*
 * Separates linear from angular dimension styles, with None as zero.
 */
namespace Dimensions.Common.Enumerations
{
    public enum BradeliaDimensionStyleType
    {
        None = 0,
        Linear = 1,
        Angular = 2,
    }
}
