/*
 * Tests how HangerRunSplitter groups parts into runs. Straights joined end to end, including
 * through a coupling, form one run that ends at an elbow, and the piece past the elbow forms a
 * second run. Under a rack rule, parallel straights within the horizontal offset share one rack
 * run while a far one stays alone. An even split breaks a rack wider than the overall width into
 * equal groups.
 */
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Units;
using HangerWorksPro.RunSplitting;
using HangerWorksPro.Settings;
using HangerWorksPro.Spacing;
using Xunit;
using static HangerWorks_Legacy.Tests.Commands.MepParts;

namespace HangerWorks_Legacy.Tests.Commands
{
    public class RunSplittingTests
    {
        [Fact]
        public void StraightsJoinedInLineFormOneRunAndAnElbowStartsAnother()
        {
            var a = Part.Straight("a", 0, 0, 10, 0);
            var b = Part.Straight("b", 10, 0, 20, 0);
            // The coupling's ends meet b's end at x=20 and c's start at x=20.5, so it bridges the
            // two straights.
            var coupling = new Part("coupling", OffsetFormType.TransitionUnion, new Vector3(20, 0, 10), new Vector3(20.5f, 0, 10));
            var c = Part.Straight("c", 20.5f, 0, 30, 0);
            var elbow = new Part("elbow", OffsetFormType.ElbowCap, new Vector3(30, 0, 10), new Vector3(30.5f, 0.5f, 10));
            var d = Part.Straight("d", 30.5f, 0.5f, 30.5f, 20);

            // Parts are passed in reverse order and with no rule, yet the main run still starts at
            // a's (0,0,10) and ends at the elbow's (30,0,10).
            var runs = new HangerRunSplitter(null).GetRuns(new IHangerSpaceable[] { d, elbow, c, coupling, b, a });

            Assert.Equal(2, runs.Count);
            var main = runs.Single(r => r.Straights.Count == 3);
            Assert.Equal(new Vector3(0, 0, 10), main.StartCoord);
            Assert.Equal(new Vector3(30, 0, 10), main.EndCoord);
            // Straights are listed first and fittings after, so the coupling follows c even though
            // it lies between b and c.
            Assert.Equal(new[] { "a", "b", "c", "coupling", "elbow" }, main.RunElements.Select(x => x.Element_MEP.Id));
            Assert.Equal("elbow", Assert.Single(main.GetEndFittings(new[] { OffsetFormType.ElbowCap })).Element_MEP.Id);
            // d runs along Y past the elbow and forms a run of its own.
            Assert.Equal(new[] { "d" }, runs.Single(r => r != main).Straights.Select(x => x.Id));
        }

        [Fact]
        public void ParallelRunsWithinTheOffsetsShareOneRackRun()
        {
            var rule = new RackHanger_Settings
            {
                PlaceAcrossMultipleRuns = true,
                MaxHorizontalOffset = new Length(2, LengthUnits.DecimalFeet),
                MaxOverallWidth = new Length(10, LengthUnits.DecimalFeet),
                ParallelRunsSplitType = ParallelRunGrouping_SplitType.None,
            };
            // near1 and near2 are 1.5 ft apart, within the 2 ft offset. far is 4.5 ft from near2,
            // beyond it, so far becomes the second run.
            var runs = new HangerRunSplitter(rule).GetRuns(new IHangerSpaceable[]
            {
                Part.Straight("near1", 0, 0, 20, 0), Part.Straight("near2", 0, 1.5f, 20, 1.5f), Part.Straight("far", 0, 6, 20, 6),
            });

            Assert.Equal(2, runs.Count);
            var rack = (HangerRackRun)runs.Single(r => r.Straights.Count == 2);
            Assert.Equal(2, rack.ParallelRuns.Count);
            // The rack's line runs midway between its outer runs.
            Assert.Equal(0.75f, rack.StartCoord.Y, 3);
        }

        [Fact]
        public void EvenSplitBreaksAWideRackIntoEqualGroups()
        {
            var rule = new RackHanger_Settings
            {
                MaxHorizontalOffset = new Length(2, LengthUnits.DecimalFeet),
                MaxOverallWidth = new Length(3.5, LengthUnits.DecimalFeet),
                ParallelRunsSplitType = ParallelRunGrouping_SplitType.EvenGroupSize,
            };
            // Four straights 1.5 ft apart span 4.5 ft, more than the 3.5 ft overall width, so
            // EvenGroupSize makes two groups of two.
            var runs = new HangerRunSplitter(rule).GetRuns(Enumerable.Range(0, 4).Select(i => (IHangerSpaceable)Part.Straight("p" + i, 0, i * 1.5f, 20, i * 1.5f)));

            Assert.Equal(new[] { 2, 2 }, runs.Select(r => r.Straights.Count));
        }
    }
}
