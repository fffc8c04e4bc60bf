/*
 * Checks that a steel 12 by 4 cable tray rule validates, then fails with a message naming
 * Horizontal Bend once that bend is set to 0.5.
 */
using MelleVik.HELPERS.Reports.Models;
using Xunit;

namespace HangerWorks_Legacy.Tests
{
    public class SpacingRulesTests
    {
        [Fact]
        public void CableTrayRuleHoldsBendsToTheStraightMinimum()
        {
            var rule = new HangerSpacingRulesCableTray { Material = "Steel", Width = 12, Height = 4 };
            Assert.True(rule.IsValid(out _));

            rule.HorizontalBend = 0.5;
            Assert.False(rule.IsValid(out string message));
            Assert.Contains("Horizontal Bend", message);
        }
    }
}
