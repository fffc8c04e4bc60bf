/*
 * Checks two hanger-rule pieces that need no Revit document: custom-offset spacing along a run,
 * and the base name built from naming parts. The spacing test splits straights and fittings into
 * one run. It then asks CustomOffsetAndSpacingSequencer for insertion points and checks only their
 * X values. The naming test calls GetHangerBaseName with a material and a service value.
 */
using System.Linq;
using System.Numerics;
using BradeLia.Maths.Sequences;
using BradeLia.Maths.Units;
using HangerWorksPro.RunSplitting;
using HangerWorksPro.Settings;
using HangerWorksPro.Spacing;
using Xunit;
using static HangerWorks_Legacy.Tests.Commands.MepParts;

namespace HangerWorks_Legacy.Tests.Commands
{
    public class SpacingTests
    {
        /// <summary>
        /// Hanger points of a 30 ft run with a coupling at 10 ft and an elbow at its end, as the
        /// placement operator asks for custom offsets: 1 ft either side of the coupling, 2 ft back
        /// from the elbow, then no gap wider than the 8 ft spacing.
        /// </summary>
        [Fact]
        public void CustomOffsetsSitAtTheFittingsAndSpacingFillsTheGaps()
        {
            var rule = new HangerRule_Settings { Spacing = new Length(8, LengthUnits.DecimalFeet) };
            rule.Offsets.OffsetSelectionType = OffsetSelectionType.Custom;
            rule.Offsets.Custom_Settings.OffsetLength_ElbowCap = new Length(2, LengthUnits.DecimalFeet);
            rule.Offsets.Custom_Settings.OffsetLength_TransitionUnion = new Length(1, LengthUnits.DecimalFeet);
            // Single() throws unless the splitter returns exactly one run, so the coupling (10 to
            // 10.5) must not break the run. The elbow starts at 30.
            var run = new HangerRunSplitter(null).GetRuns(new IHangerSpaceable[]
            {
                Part.Straight("a", 0, 0, 10, 0),
                new Part("coupling", OffsetFormType.TransitionUnion, new Vector3(10, 0, 10), new Vector3(10.5f, 0, 10)),
                Part.Straight("b", 10.5f, 0, 30, 0),
                new Part("elbow", OffsetFormType.ElbowCap, new Vector3(30, 0, 10), new Vector3(30.5f, 0.5f, 10)),
            }).Single();
            // Zero start and end offsets leave only the fitting offsets and the spacing to place
            // points.
            var noEndOffsets = new Length(0, LengthUnits.DecimalFeet);

            var points = new CustomOffsetAndSpacingSequencer(rule)
                .GetInsertionPointsWithCustomOffsets(new OffsetAndSpacingRule<Length>(noEndOffsets, noEndOffsets, rule.Spacing, rule.DistributionType), run)
                .Item2.Select(p => p.X).ToList();

            // 9 and 11 lie 1 ft either side of the coupling at 10. 28 is the elbow at 30 less its
            // 2 ft offset.
            foreach (var offset in new[] { 9f, 11f, 28f })
                Assert.Contains(points, x => System.Math.Abs(x - offset) < 1e-4);
            Assert.Equal(points.OrderBy(x => x), points);
            // Zipping the list with itself shifted by one yields every gap between neighbours. The
            // 1e-4 allows for float rounding.
            Assert.All(points.Zip(points.Skip(1), (a, b) => b - a), gap => Assert.True(gap <= 8 + 1e-4));
            Assert.True(points.First() >= 0 && points.Last() <= 30);
        }

        [Fact]
        public void HangerBaseNameJoinsTheNamingPartsInOrder()
        {
            var rule = new HangerRule_Settings { NameGenerator = new CydeVio.UserControls.Settings.NameGenerator_Settings() };
            rule.NameGenerator.NamingParts.AddRange(new[]
            {
                new CydeVio.UserControls.Settings.NamingPart_Settings { Order = 2, Property = "Service", Delimiter = "-" },
                new CydeVio.UserControls.Settings.NamingPart_Settings { Order = 1, IsTextEntry = true, TextEntryValue = "HGR", Delimiter = "_" },
                new CydeVio.UserControls.Settings.NamingPart_Settings { Order = 3, Property = "Material", Delimiter = "" },
                new CydeVio.UserControls.Settings.NamingPart_Settings { Order = 4, Property = "Size", Delimiter = "." },
            });

            // The parts are added out of order and joined by Order: HGR and "_", then the service
            // DCW and "-", then the material CS with no delimiter. No size is given, so only its
            // "." remains.
            Assert.Equal("HGR_DCW-CS.", rule.GetHangerBaseName("CS", "DCW"));
        }
    }
}
