/*
 * Tests the classification and rule helpers: form types chosen from a user pick, connector count,
 * description and part type; form-type groups and the MEP type derived from a form type and a
 * category; next free names; hanger positions along a run set by offset and spacing rules; and
 * grouping lines that compare by their parallel or colinear check and intersect.
 */
using System.Numerics;
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Geometry;
using BradeLia.Maths.Sequences;
using BradeLia.Maths.Units;
using BradeLia.Net.Utilities;
using BradeLia.Net.Utilities.StringValidators;
using Elements;
using Xunit;

namespace HangerWorks_Legacy.Tests.BradeLia
{
    public class RulesTests
    {
        /// <summary>
        /// The rows show the order of precedence. A non-empty user choice wins even over an Elbow
        /// part type. A TapAdjustable part type gives AngledTap for a Generic description.
        /// Otherwise the description names the form, and with an unknown description three
        /// connectors give Tee while two give None.
        /// </summary>
        [Theory]
        [InlineData("", 2, "90 Elbow - Long Radius", "Undefined", FormType.Elbow)]
        [InlineData("", 2, "Concentric Reducer", "Undefined", FormType.ReducerConcentric)]
        [InlineData("", 2, "Weld Neck Flange", "Undefined", FormType.Flange)]
        [InlineData("", 2, "Pipe", "Undefined", FormType.Straight)]
        [InlineData("", 3, "Capacity Box", "Undefined", FormType.Tee)]
        [InlineData("", 2, "Generic", "TapAdjustable", FormType.AngledTap)]
        [InlineData("Tee Or Wye", 2, "Elbow", "Elbow", FormType.UserSpecified_TeeOrWye)]
        [InlineData("", 2, "Widget", "Undefined", FormType.None)]
        public void FormTypeComesFromTheUserThePartTypeTheNameThenTheConnectors(string chosen, int connectors, string description, string partType, FormType expected)
        {
            // Only the user choice, connector count, description and part type vary between rows;
            // the other arguments are fixed.
            Assert.Equal(expected, FormTypes.GetFormType(chosen, connectors, 1, 2041, description, "FabricationPart", partType, "Default"));
        }

        [Fact]
        public void FormTypeGroupsDecideHowPartsAreTreated()
        {
            Assert.True(FormType.Nipple.IsStraight());
            Assert.True(FormType.ButtWeld.IsJoint());
            Assert.True(FormType.Groove.IsJoint());
            Assert.True(FormType.UserSpecified_TeeOrWye.IsTeeOrWye());
            Assert.True(FormType.Elbow.IsMultiDirection());
            Assert.False(FormType.ReducerConcentric.IsMultiDirection());
            Assert.True(FormType.Weldolet.IsOLet());
            // A seismic support on a generic model maps to Hanger, while the same Elbow form maps
            // to Pipe or Duct depending on its category.
            Assert.Equal(MepType.Hanger, BIMProElement.GetMepType(FormType.SeismicSupport, "OST_GenericModel"));
            Assert.Equal(MepType.Pipe, BIMProElement.GetMepType(FormType.Elbow, "OST_FabricationPipework"));
            Assert.Equal(MepType.Duct, BIMProElement.GetMepType(FormType.Elbow, "OST_DuctFitting"));
        }

        [Fact]
        public void NamesNumberOnFromTheHighestTaken()
        {
            // Only names with base H and delimiter "-" count, ignoring case. H-001 and h-004 make
            // 4 the highest and X-009 is ignored, so the next name is H-005, padded to three
            // digits. Each call takes the number it returns, so the following call gives H-006.
            var prefabIds = new NextNameBuilder(new[] { "H-001", "h-004", "X-009" }) { BaseName = "H", Delimiter = "-", TrailingDigitLength = 3, AlwaysAppendTrailingNumber = true };
            Assert.Equal("H-005", prefabIds.GetNextAvailableName());
            Assert.Equal("H-006", prefabIds.GetNextAvailableName());
            // With no base given, the prefix comes from the names themselves: AB-12 is highest,
            // giving AB-13. With no names taken, the base stands alone; once the base is taken, 2
            // is appended.
            Assert.Equal("AB-13", new[] { "AB-12", "AB-07" }.GetNextAvailableName());
            Assert.Equal("New Rule", new string[0].GetNextAvailableName("New Rule", " "));
            Assert.Equal("New Rule 2", new[] { "New Rule" }.GetNextAvailableName("New Rule", " "));
            Assert.True(BradeLiaFabClient_NameValidator.IsInvalid("Spool:1"));
            // Each invalid character is listed once, in the order first seen: "a:b?c:" gives ':'
            // then '?'.
            Assert.Equal(new[] { ':', '?' }, BradeLiaFabClient_NameValidator.GetInvalidChars("a:b?c:"));
        }

        [Fact]
        public void HangersAreSpacedAlongARunByTheRule()
        {
            Length feet(double x) => new Length(x, LengthUnits.DecimalFeet);
            var run = feet(10);
            // With 1 ft offsets at both ends and 3 ft spacing over 10 ft, hangers span 1 to 9.
            // LastEqual keeps 3 ft gaps at 1 and 4, then splits the remaining 5 ft into two gaps
            // of 2.5. MaxedSpacing keeps 3 ft gaps until a last gap of 2. Even takes three gaps of
            // 8/3 ft.
            Assert.Equal(new[] { 1, 4, 6.5, 9 }, new OffsetAndSpacingRule<Length>(feet(1), feet(1), feet(3), SequenceType.LastEqual).GetLinearSeries(10));
            Assert.Equal(new[] { 1, 4, 7, 9.0 }, new OffsetAndSpacingRule<Length>(feet(1), feet(1), feet(3), SequenceType.MaxedSpacing).GetLinearSeries(10));
            Assert.Equal(new[] { 1, 11 / 3.0, 19 / 3.0, 9 }, new OffsetAndSpacingRule<Length>(feet(1), feet(1), feet(3), SequenceType.Even).GetLinearSeries(10));
            Assert.Equal(new[] { 0, 4, 8, 10.0 }, new OffsetAndSpacingRule<Length>(feet(0), feet(0), feet(4), SequenceType.MaxedSpacing).GetLinearSeries(10));
            // With zero spacing, only the two ends are placed. The second point is the start moved
            // the run length of 10 along the unit direction of (0,2,0), giving (1,12,3).
            var points = new OffsetAndSpacingRule<Length>(feet(0), feet(0), feet(0), SequenceType.LastEqual).GetSequence(run, new Vector3(1, 2, 3), new Vector3(0, 2, 0)).Distribution;
            Assert.Equal(new[] { new Vector3(1, 2, 3), new Vector3(1, 12, 3) }, points);
        }

        [Fact]
        public void GroupingLinesCompareByTheirCheck()
        {
            var a = new GroupingLine(Vector3.Zero, Vector3.UnitX, false);
            var parallel = new GroupingLine(new Vector3(0, 1, 0), new Vector3(5, 1, 0), true);
            var crossing = new GroupingLine(new Vector3(2, -1, 0), Vector3.UnitY, false);
            // A line derived from a with the Parallel check equals the parallel line at y=1. With
            // the Colinear check it does not, since y=1 is off the line y=0.
            Assert.True(parallel == new GroupingLine(a, GroupingLine.Check.Parallel));
            Assert.False(parallel == new GroupingLine(a, GroupingLine.Check.Colinear));
            // Parallel lines give null. The line from (2,-1,0) along Y meets the X axis at
            // (2,0,0).
            Assert.Null(a.Intersect(parallel));
            Assert.Equal(new Vector3(2, 0, 0), a.Intersect(crossing));
        }
    }
}
