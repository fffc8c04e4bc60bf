/*
 * Builds dimensions for a spool view from a list of dimension rules and checks the result. The
 * director first turns the pipes and the enabled rules into dimension definitions for the view,
 * with no model change. The helper then draws those definitions inside a transaction. Each
 * definition is expected to keep the Dimension it produced.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Dimensions;
using Dimensions.Common.Enumerations;
using Dimensions_Revit;
using Dimensions_Revit.Engine;
using ObroLix.HELPERS.Creation;
using ViewFrames_Revit.Views;
using Xunit;

namespace HangerWorks_Legacy.Tests.UiModules
{
    public class DimensionTests
    {
        /// <summary> A spool view's enabled rules dimension each straight end to end and the run overall; a disabled rule adds nothing. </summary>
        [Fact]
        public void SpoolViewsGetStraightAndOverallDimensionsOfTheEnabledRules()
        {
            // Two collinear pipes at height 10 meet at X 10: p1 runs 10 ft and p2 runs 15 ft, so
            // the run is 25 ft overall.
            Document doc = Commands.Models.Open(@"{ 'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' } ],
  'curves': [ { 'key': 'p1', 'kind': 'pipe', 'type': 'Standard', 'level': 'Level 1', 'start': [0, 0, 10], 'end': [10, 0, 10], 'diameter': 0.2 },
    { 'key': 'p2', 'kind': 'pipe', 'type': 'Standard', 'level': 'Level 1', 'start': [10, 0, 10], 'end': [25, 0, 10], 'diameter': 0.2 } ] }");
            var pipes = new FilteredElementCollector(doc).OfClass(typeof(MEPCurve)).ToElements();
            // The Hangers rule is disabled, and the model has no hangers in any case, so it must
            // add no dimension.
            var rules = new ObservableCollection<IDimensionRule_4_4_2_2>
            {
                new DimensionRule_4_4_2_2 { BradeLiaDimension = BradeLiaDimensions.Straights },
                new DimensionRule_4_4_2_2 { BradeLiaDimension = BradeLiaDimensions.OverallRuns },
                new DimensionRule_4_4_2_2 { BradeLiaDimension = BradeLiaDimensions.Hangers, IsEnabled = false },
            };
            var director = new DimensionBuild_Director_4_4_2_2(pipes, rules, doc, new BIMProElementPool(doc));

            // Definitions are built outside the transaction; only the drawing step changes the
            // model and needs one.
            director.BuildDefinitions(new SketchableView(doc.ActiveView));
            using (var t = new Transaction(doc, "dimensions"))
            {
                t.Start();
                // Revit allows model changes only inside a started transaction, so the dimensions
                // are created between Start and Commit.
                DimensionHelpers_4_4_2_2.CreateDimensionsByView(director.DimensionDefinitions, new SketchableView_4_4_2_2(doc.ActiveView), doc);
                t.Commit();
            }

            // The collector is limited to the active view, so only dimensions owned by that view
            // count.
            var drawn = new FilteredElementCollector(doc, doc.ActiveView.Id).OfClass(typeof(Dimension)).Cast<Dimension>().ToList();
            // Straights gives 10 and 15, one per pipe. OverallRuns gives 10 + 15 = 25. Any extra
            // or missing rule changes this list of three.
            Assert.Equal(new double?[] { 10, 15, 25 }, drawn.Select(d => d.Value).OrderBy(v => v));
            // Definitions must hold the created dimensions in the same order as the view's
            // collector returns them.
            Assert.Equal(drawn.Select(d => d.Id), director.DimensionDefinitions.Select(d => d.Dimension.Id));
        }
    }
}
