/*
 * Tests the length, weight and angle value types: parsing text in a default unit, converting
 * between units, formatting DisplayValue at a chosen precision, and clamping or ignoring text
 * written to DisplayValue.
 */
using BradeLia.Maths.Units;
using Xunit;

namespace HangerWorks_Legacy.Tests.BradeLia
{
    public class UnitsTests
    {
        /// <summary>
        /// A bare number takes the given units: "2" in foot-inches is 24 in, and "254" in
        /// millimeters is 10 in. A unit mark in the text wins, so "25.4 mm" is 1 in even under
        /// foot-inches and "4''" is 4 in. "4' - 3 1/2\"" is 48 + 3.5 = 51.5 in.
        /// </summary>
        [Theory]
        [InlineData("4' - 3 1/2\"", LengthUnits.FractionalFootInches, 51.5)]
        [InlineData("4''", LengthUnits.FractionalFootInches, 4)]
        [InlineData("40'", LengthUnits.FractionalFootInches, 480)]
        [InlineData("-1'6\"", LengthUnits.FractionalFootInches, -18)]
        [InlineData("2", LengthUnits.FractionalFootInches, 24)]
        [InlineData("3 1/2", LengthUnits.FractionalInches, 3.5)]
        [InlineData("254", LengthUnits.Millimeters, 10)]
        [InlineData("25.4 mm", LengthUnits.FractionalFootInches, 1)]
        public void LengthReadsTextInItsUnits(string text, LengthUnits units, double inches)
        {
            Assert.Equal(inches, new Length(text, units).ConvertTo(LengthUnits.DecimalInches), 9);
        }

        [Fact]
        public void LengthKeepsFeetAndShowsItInTheChosenUnits()
        {
            // as the point report does: a value in feet, shown in the units and precision chosen
            var x = new Length(1.5, LengthUnits.DecimalFeet, false, 2);
            Assert.Equal(1.5, x.Value);
            x.Units = LengthUnits.Millimeters;
            Assert.Equal("457.20 mm", x.DisplayValue);
            x.Units = LengthUnits.FractionalFootInches;
            Assert.Equal("1' - 6\"", x.DisplayValue);
            // The sign stays in front of the whole text: -0.26 in shows as -1/4", and -12.49 in
            // shows as -1' - 0 1/2".
            Assert.Equal("-1/4\"", new Length(-0.26, LengthUnits.FractionalInches, true, 2).DisplayValue);
            Assert.Equal("-1' - 0 1/2\"", new Length(-12.49, LengthUnits.DecimalInches) { Units = LengthUnits.FractionalFootInches, Precision = 1 }.DisplayValue);
            // The constructor without units takes feet, so 1.5 read in fractional inches is 18.
            Assert.Equal(18, new Length(1.5, false)[LengthUnits.FractionalInches], 9);
            Assert.Equal(0.3048, new Length(1, LengthUnits.DecimalFeet).ConvertTo(LengthUnits.Meters), 9);
        }

        [Fact]
        public void DisplayValueIgnoresBadTextAndKeepsToTheLimits()
        {
            // MinValue and MaxValue are compared with Value in feet. "30'" clamps to 20, "-1'"
            // clamps to 0, and unparsable text leaves 8.
            var spacing = new Length(8, LengthUnits.FractionalFootInches) { MinValue = 0, MaxValue = 20 };
            spacing.DisplayValue = "abc";
            Assert.Equal(8, spacing.Value);
            spacing.DisplayValue = "30'";
            Assert.Equal(20, spacing.Value);
            spacing.DisplayValue = "-1'";
            Assert.Equal(0, spacing.Value);
            // MinExpectedValue only flags the value: Value stays 0, but IsInExpectedRange becomes
            // false.
            spacing.MinExpectedValue = 1;
            Assert.False(spacing.IsInExpectedRange);
            // A value too large to format gives null.
            Assert.Null(spacing.ApplyFormattingTo(double.MaxValue / 2));
        }

        [Fact]
        public void WeightAndAngleConvert()
        {
            Assert.Equal(4.5359237, new Weight(10, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms), 9);
            // AsWeight reads 2 as kilograms, so in pounds it is 2/0.45359237. Weight(2) with no
            // units is likewise 2 kg, shown as 4.41 lb.
            Weight load = 2.0.AsWeight(BRADELIA_WeightUnits.Kilograms, BRADELIA_WeightUnits.PoundsMass);
            Assert.Equal(2.0 / 0.45359237, load[BRADELIA_WeightUnits.PoundsMass], 9);
            Assert.Equal("4.41 lb", new Weight(2) { Units = BRADELIA_WeightUnits.PoundsMass, Precision = 2 }.DisplayValue);
            // 2 deg is pi/90 rad, and 0.5 in PiRadians is 90 degrees.
            Assert.Equal(System.Math.PI / 90, new Angle("2 deg")[AngleUnits.Radians], 12);
            Assert.Equal(90, new Angle(0.5, AngleUnits.PiRadians).ConvertTo(AngleUnits.Degrees), 9);
        }
    }
}
