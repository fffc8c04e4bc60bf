using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.UI;
using BradeLia.Common.Enumerations;
using ObroLix.Hangers;
using Xunit;

namespace HangerWorks_Legacy.Tests.ObroLix
{
    /// <summary> Where a hanger meets the runs it carries: their outer points in its section, its width, the runs it can go on. </summary>
    public class HangerGeometryTests
    {
        static List<Pipe> pipes(Document doc) => new FilteredElementCollector(doc).OfClass(typeof(Pipe)).Cast<Pipe>().OrderBy(x => x.Id.IntegerValue).ToList();

        /// <summary> Heights go bottom to top over all runs (the insulated pipe's bottom is lowest); widths from one outer side to the other. </summary>
        [Fact]
        public void OuterPointsSpanTheRunsAndTheirInsulation()
        {
            Document doc = Models.Open(Models.Runs);
            List<Pipe> runs = pipes(doc);
            var elements = new List<(Element, bool)> { (runs[0], true), (runs[1], false) };
            var location = new XYZ(10, 1.5, 11);

            List<XYZ> heights = HangerHelpers.GetOuterPoints(elements, location, OuterPointsCalcOption.Height);
            List<XYZ> widths = HangerHelpers.GetOuterPoints(elements, location, OuterPointsCalcOption.Width);

            Assert.Equal(new[] { 9.625, 10.375, 11.5, 12.5 }, heights.Select(x => x.Z));
            Assert.True(heights.All(x => x.X == 10));
            Assert.Equal(new[] { 3.5, 2.5, 0.375, -0.375 }, widths.Select(x => x.Y));
        }

        [Fact]
        public void HangerWidthCountsInsulationOnlyWhenAsked()
        {
            Document doc = Models.Open(Models.Runs);
            List<Element> runs = pipes(doc).Take(2).Cast<Element>().ToList();

            Assert.Equal(3.875, HangerHelpers.CalculateHangerWidth(runs, new XYZ(4, 0, 0), true), 9);
            Assert.Equal(3.75, HangerHelpers.CalculateHangerWidth(runs, new XYZ(4, 0, 0), false), 9);
        }

        /// <summary> Sloped runs and elements that aren't runs are left out. </summary>
        [Fact]
        public void OnlyLevelStraightsTakeHangers()
        {
            Document doc = Models.Open(Models.Runs);
            List<Pipe> runs = pipes(doc);
            var level = new FilteredElementCollector(doc).OfClass(typeof(Level)).First();
            var uiDoc = new UIDocument(doc);

            List<ElementId> straights = HangerHelpers.GetHorizontalStraights(uiDoc, runs.Select(x => x.Id).Concat(new[] { level.Id }));

            Assert.Equal(new[] { runs[0].Id, runs[1].Id }, straights);
        }
    }
}
