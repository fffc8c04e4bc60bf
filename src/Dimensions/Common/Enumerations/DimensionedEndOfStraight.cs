/*
 * Which end or ends of a straight get dimensioned, each value labelled by its Description.
 */
using System.ComponentModel;

namespace Dimensions.Common.Enumerations
{
    public enum DimensionedEndOfStraight
    {
        [Description("<None>")]
        None = 0,
        [Description("Same End")]
        SameEnd = 1,
        [Description("Nearest End")]
        NearestEnd = 2,
        [Description("Both Ends")]
        BothEnds = 3,
    }
}
