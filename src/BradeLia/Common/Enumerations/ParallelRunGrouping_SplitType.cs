/*
 * Lists split modes (none, even group sizes, max group sizes), each with display text in
 * Description.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum ParallelRunGrouping_SplitType
    {
        [Description("None")]
        None = 0,
        [Description("Even Group Sizes")]
        EvenGroupSize = 1,
        [Description("Max Group Sizes")]
        MaxGroupSize = 2
    }
}
