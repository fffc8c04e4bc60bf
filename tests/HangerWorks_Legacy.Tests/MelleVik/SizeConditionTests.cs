/*
 * Checks where a trade size range's bounds fall once tolerance applies, and that a condition with
 * no bounds set takes any size.
 */
using MelleVik.HELPERS.Reports.Models;
using Xunit;

namespace HangerWorks_Legacy.Tests.MelleVik
{
    public class SizeConditionTests
    {
        [Fact]
        public void SizeRangeKeepsItsBoundsAfterInchFootRounding()
        {
            var range = new ComponentSizeCondition
            {
                MinimumTradeSize = 0.5, MinimumTradeSizeOperator = ComponentSizeConditionOperator.GreaterThanOrEqualTo,
                MaximumTradeSize = 2, MaximumTradeSizeOperator = ComponentSizeConditionOperator.LessThan
            };
            // 0.5 − 1e-9 still meets the lower bound, yet 0.4999 does not.
            Assert.True(range.AppliesTo(0.5 - 1e-9));
            Assert.False(range.AppliesTo(0.4999));
            Assert.True(range.AppliesTo(1.9999));
            // 1.99999 is close enough to 2 to count as 2, so the strict upper bound refuses it,
            // while 1.9999 passes.
            Assert.False(range.AppliesTo(1.99999));
            Assert.False(range.AppliesTo(2));
            Assert.True(new ComponentSizeCondition().AppliesTo(123));
        }
    }
}
