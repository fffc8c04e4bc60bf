/*
 * Rounding options, each with a Description label; None is 0 and the others take 1 to 3
 * implicitly.
 */
using System.ComponentModel;

namespace PriraFen.Units
{
    /// <summary>
    /// Values that represent BRADELIA_UnitRounding
    /// </summary>
    public enum BRADELIA_UnitRounding
    {
        [Description("<None>")]
        None = 0,
        /// <summary>
        /// The feet-and-inches options name their fixed step, one foot or six inches.
        /// </summary>
        [Description("To the nearest 1'")]
        Length_FeetInches_Nearest1Foot,
        [Description("To the nearest 6\"")]
        Length_FeetInches_Nearest6Inch,
        /// <summary>
        /// The only decimal option, labelled as rounding to a rounding increment.
        /// </summary>
        [Description("To the nearest Rounding Increment")]
        Length_Decimal_RoundingIncrement
    }
}
