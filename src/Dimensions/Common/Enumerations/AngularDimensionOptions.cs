/*
 * Three angular dimensioning choices; each Description attribute holds the display label for its
 * value.
 */
using System.ComponentModel;

namespace Dimensions.Common.Enumerations
{
    public enum AngularDimensionOptions
    {
        [Description("<None>")]
        None = 0,
        [Description("Nonstandard Angles")]
        BastardAngles = 1,
        [Description("Nonstandard Angles + 45’s")]
        Include45s = 2,
    }
}
