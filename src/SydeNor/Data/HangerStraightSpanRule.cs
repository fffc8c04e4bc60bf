/*
 * Ways to space hangers along a straight run, with SpacedEqually as the default zero value.
 */
namespace SydeNor.Data
{
    public enum HangerStraightSpanRule
    {
        SpacedEqually,
        SpacedAtMaximumSpan,
        SpacedAtMaxSpanWithFinalHangerEquallySpaced,
    }
}
