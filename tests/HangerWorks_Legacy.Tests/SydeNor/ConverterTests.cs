using SydeNor.Extensions;
using Xunit;

namespace HangerWorks_Legacy.Tests.SydeNor
{
    // FeetAndInchesConverter itself implements WPF's IValueConverter and cannot load under Mono;
    // its rounding rule is tested here.
    public class ConverterTests
    {
        [Theory]
        [InlineData(2.51, 1 / 12.0, 31 / 12.0)]
        [InlineData(7.2, 0.5, 7.5)]
        [InlineData(7.5, 0.5, 7.5)]
        [InlineData(7.2, 0, 7.2)]
        public void RoundUpToNearestRoundsUpToAMultipleOfTheStep(double value, double step, double expected)
        {
            Assert.Equal(expected, value.RoundUpToNearest(step), 9);
        }
    }
}
