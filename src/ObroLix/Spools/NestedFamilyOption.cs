/*
 * How nested families are handled: none, top-level only or lowest-level only; None is zero and
 * shows in angle brackets.
 */
using System.ComponentModel;

namespace ObroLix.Spools
{
    public enum NestedFamilyOption
    {
        [Description("<None>")]
        None,
        [Description("No Nested Families")]
        NoNestedFamilies,
        [Description("Top-Level Nested Families")]
        TopLevelNestedFamilies,
        [Description("Lowest-Level Nested Families")]
        LowestLevelNestedFamilies
    }
}
