/*
 * Reference frames for dimensioning; LongestStraight is zero, so default(CoodinateSystems) selects
 * it.
 */
using System.ComponentModel;

namespace Dimensions.Common.Enumerations
{
    public enum CoodinateSystems
    {
        [Description("Longest Straight")]
        LongestStraight = 0,
        [Description("Project Coordinates")]
        ProjectCoordinates = 1,
        [Description("View Coordinates")]
        ViewCoordinates = 2,
    }
}
