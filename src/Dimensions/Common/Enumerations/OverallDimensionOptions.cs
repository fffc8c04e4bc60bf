/*
 * Whether overall dimensions cover the longest direction or all directions; None is zero.
 */
using System.ComponentModel;

namespace Dimensions.Common.Enumerations
{
    public enum OverallDimensionOptions
    {
        [Description("<None>")]
        None = 0,
        [Description("Longest Direction")]
        LongestDirection = 1,
        [Description("All Directions")]
        AllDirections = 2,
    }
}
