/*
 * Tests geometry helpers against documents opened from JSON models: a fitting's form type and
 * centre, connector sizes and the closest connector, connector data read from an element pool,
 * grouping of pipe straights into runs and racks, curve sampling, and a text round trip for
 * points. open writes the JSON to a uniquely named temp file, opens it and deletes the file. Every
 * document-based test opens its own document, so the tests share no model state.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Geometry;
using BradeLia.Maths.Units;
using BradeLia.Revit.Traversal;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Utilities;
using Xunit;

namespace HangerWorks_Legacy.Tests.BradeLia
{
    public class GeometryTests
    {
        /// <summary> Two pipes meeting at a 90° elbow at (10,0,10). </summary>
        private const string model = @"{
  ""levels"": [ { ""name"": ""Level 1"", ""elevation"": 0 } ],
  ""curveTypes"": [ { ""name"": ""Standard"", ""kind"": ""pipe"", ""shape"": ""round"" } ],
  ""curves"": [
    { ""key"": ""a"", ""kind"": ""pipe"", ""type"": ""Standard"", ""start"": [0, 0, 10], ""end"": [9.5, 0, 10], ""diameter"": 0.5 },
    { ""key"": ""b"", ""kind"": ""pipe"", ""type"": ""Standard"", ""start"": [10, 0.5, 10], ""end"": [10, 8, 10], ""diameter"": 0.5 } ],
  ""families"": [ { ""name"": ""Elbow"", ""category"": ""OST_PipeFitting"", ""symbols"": [ { ""name"": ""90"", ""partType"": ""Elbow"",
      ""connectors"": [ { ""origin"": [-0.5, 0, 0], ""direction"": [-1, 0, 0], ""radius"": 0.25 },
                        { ""origin"": [0, 0.5, 0], ""direction"": [0, 1, 0], ""radius"": 0.25 } ] } ] } ],
  ""instances"": [ { ""key"": ""elbow"", ""family"": ""Elbow"", ""symbol"": ""90"", ""location"": [10, 0, 10] } ]
}";

        /// <summary> Three pipes side by side 1' apart, each drawn in two joined lengths, and one 50' away. </summary>
        private const string rack = @"{
  ""levels"": [ { ""name"": ""Level 1"", ""elevation"": 0 } ],
  ""curveTypes"": [ { ""name"": ""Standard"", ""kind"": ""pipe"", ""shape"": ""round"" } ],
  ""curves"": [
    { ""key"": ""a1"", ""kind"": ""pipe"", ""type"": ""Standard"", ""start"": [0, 0, 10], ""end"": [5, 0, 10], ""diameter"": 0.25 },
    { ""key"": ""a2"", ""kind"": ""pipe"", ""type"": ""Standard"", ""start"": [5, 0, 10], ""end"": [10, 0, 10], ""diameter"": 0.25 },
    { ""key"": ""b1"", ""kind"": ""pipe"", ""type"": ""Standard"", ""start"": [10, 1, 10], ""end"": [4, 1, 10], ""diameter"": 0.25 },
    { ""key"": ""b2"", ""kind"": ""pipe"", ""type"": ""Standard"", ""start"": [4, 1, 10], ""end"": [0, 1, 10], ""diameter"": 0.25 },
    { ""key"": ""c1"", ""kind"": ""pipe"", ""type"": ""Standard"", ""start"": [0, 2, 10.5], ""end"": [6, 2, 10.5], ""diameter"": 0.25 },
    { ""key"": ""c2"", ""kind"": ""pipe"", ""type"": ""Standard"", ""start"": [6, 2, 10.5], ""end"": [10, 2, 10.5], ""diameter"": 0.25 },
    { ""key"": ""far"", ""kind"": ""pipe"", ""type"": ""Standard"", ""start"": [0, 50, 10], ""end"": [10, 50, 10], ""diameter"": 0.25 } ]
}";

        /// <summary>
        /// Defaults to the elbow model. Only the rack test passes a different model.
        /// </summary>
        private static Document open(string json = model)
        {
            string path = Path.Combine(Path.GetTempPath(), "hwl-geometry-" + System.Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, json);
            try { return new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path); }
            finally { File.Delete(path); }
        }

        [Fact]
        public void FittingCentreIsWhereItsConnectorAxesMeet()
        {
            Document doc = open();
            var elbow = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single();
            var pipe = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_PipeCurves).WhereElementIsNotElementType().First();

            // The elbow's form type comes from its Revit element type. The pipe is passed
            // RevitElementType.None and still comes out as Straight.
            FormType formType = ElementIdentification.GetFormType(elbow, ElementIdentification.GetRevitElementType(elbow), false);
            Assert.Equal(FormType.Elbow, formType);
            Assert.Equal(FormType.Straight, ElementIdentification.GetFormType(pipe, RevitElementType.None, false));
            // The elbow's connectors sit at offsets (-0.5,0,0) and (0,0.5,0), pointing along -X
            // and +Y. Their axes cross at the instance location (10,0,10), which is the expected
            // centre.
            Assert.True(elbow.GetCenter(formType).IsAlmostEqualTo(new XYZ(10, 0, 10)));
            // a fabrication fitting with no geometry to find its centre on has none
            Assert.Null(new FabricationPart().GetCenter(formType));

            // A connector radius of 0.25 gives a diameter of 0.5. Width and height are not
            // checked.
            var (width, height, diameter) = elbow.GetConnectorManager().Connectors.Cast<Connector>().First().GetConnectorSizes();
            Assert.Equal(0.5, diameter.Value, 9);
            // The point (10,3,10) is 2.5 from the +Y connector at (10,0.5,10) and about 3.04 from
            // the -X connector at (9.5,0,10), so the +Y connector is the closest.
            Assert.Equal(new XYZ(10, 0.5, 10).ToString(), elbow.GetClosestConnector(new XYZ(10, 3, 10)).Origin.ToString());
            // The model holds the elbow and two pipes, and the elbow's box enlarged by 1 is
            // expected to catch all three.
            Assert.Equal(3, ElementSelections.GetElements(doc, elbow.get_BoundingBox(null).GetEnlargedBBox(1)).Count);
        }

        /// <summary> An item's connector data, as uploads take it from the pool: where each end is, its size, and the element joined there. </summary>
        [Fact]
        public void ConnectorDataRecordsEachEndAndWhatJoinsIt()
        {
            Document doc = open();
            var elbow = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Single();
            var pipes = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_PipeCurves).WhereElementIsNotElementType().ToList();
            var pool = new global::ObroLix.HELPERS.Creation.BIMProElementPool(doc);

            // Sorting by X puts the -X end at x 9.5 first and the +Y end at x 10 second.
            var ends = ((global::ObroLix.HELPERS.BIMProElement_Revit)pool.Get(elbow.Id)).ConnectorDatas.OrderBy(x => x.X).ToList();
            Assert.Equal(2, ends.Count);
            Assert.Equal(new[] { 9.5, 10.0 }, ends.Select(x => x.X.Value));
            Assert.Equal("0.5", ends[0].SizesDisplay);
            Assert.Equal(EndTypeIds.End, ends[0].EndTypeId);
            // the neighbour is read from the pool when asked for, and names the pipe that ends there
            Assert.Null(ends[0].ConnectedConnectorOwnerId);
            Assert.Equal(9.5, ends[0].ConnectedConnector.X.Value, 9);
            Assert.Equal(pipes.Single(p => ((LocationCurve)p.Location).Curve.GetEndPoint(1).X == 9.5).UniqueId, ends[0].ConnectedConnectorOwnerId);
            // The +Y end joins pipe b, the one that starts at y 0.5.
            Assert.Equal(pipes.Single(p => ((LocationCurve)p.Location).Curve.GetEndPoint(0).Y == 0.5).UniqueId, ends[1].ConnectedConnector.OwnerUniqueId);
        }

        /// <summary>
        /// Seismic bracing takes the selected straights as runs (joined collinear lengths) and
        /// parallel runs side by side as racks, within the rule's offsets and split to its width.
        /// </summary>
        [Fact]
        public void StraightsGroupIntoRunsAndRunsSideBySideIntoRacks()
        {
            // The rack model has runs at y 0 and y 1 at z 10, with the y 1 run drawn toward -X, a
            // run at y 2 raised to z 10.5, and a lone pipe at y 50.
            Document doc = open(rack);
            var pool = new global::ObroLix.HELPERS.Creation.BIMProElementPool(doc);
            var straights = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_PipeCurves).WhereElementIsNotElementType()
                .Select(x => pool[x.Id]).OfType<Selections.ITraversable_Revit>().ToList();
            // Builds a rule with a 1 ft vertical and horizontal offset, an overall width given in
            // decimal feet, no minimum run count and a 2 degree angle tolerance.
            Selections.ParallelRunGroupingRule rule(double width, ParallelRunGrouping_SplitType split) => new Selections.ParallelRunGroupingRule
            {
                MaxOffset_Vertical = new Length("1'"), MaxOffset_Horizontal = new Length("1'"), MaxOverall_Horizontal = new Length(width, LengthUnits.DecimalFeet),
                MinNumberOfRuns = 0, AngleTolerance = new Angle("2 deg"), SplitType = split
            };

            // With a width of 40, the three near runs fit in one rack of six straights. The pipe
            // at y 50 is far beyond the 1 ft horizontal offset, so it stays alone as a plain
            // StraightSet.
            var sets = straights.GetRackStraightSets(rule(40, ParallelRunGrouping_SplitType.EvenGroupSize));
            var rackSet = Assert.IsType<Selections.StraightRackSet>(sets.Single(x => x.Straights.Count == 6));
            Assert.Equal(new[] { 0.0, 1.0, 2.0 }, rackSet.Sets.Select(x => x.PlacementLine.GetEndPoint(0).Y).OrderBy(y => y));
            // a run's lengths come in order along it, however they were drawn
            Assert.Equal(new[] { 2.0, 7.0 }, rackSet.Sets.Single(x => x.PlacementLine.GetEndPoint(0).Y == 1).Straights.Select(x => ((LocationCurve)x.Location).Curve.Evaluate(0.5, true).X));
            // The rack line starts at x 0 on the middle run's y of 1. Its z is the mean of 10, 10
            // and 10.5, which is 10 + 0.5/3, and it spans the runs' 10 ft length.
            Assert.True(rackSet.PlacementLine.GetEndPoint(0).IsAlmostEqualTo(new XYZ(0, 1, 10 + 0.5 / 3)));
            Assert.Equal(10, rackSet.PlacementLine.Length, 9);
            Assert.IsType<Selections.StraightSet>(sets.Single(x => x.Straights.Count == 1));
            // Extracting all of run 0's straights plus one straight of run 2 still gives a rack,
            // with two sets.
            Assert.Equal(2, Assert.IsType<Selections.StraightRackSet>(rackSet.ExtractSet(rackSet.Sets[0].Straights.Concat(rackSet.Sets[2].Straights.Take(1)).ToList())).Sets.Count);

            // too wide for one rack of three, counted across from the same side: the fewest even racks
            // are one run then two, racks filled as wide as allowed are two then one
            double[] rackYs(ParallelRunGrouping_SplitType split) => straights.GetRackStraightSets(rule(1.5, split)).OfType<Selections.StraightRackSet>().Single()
                .Sets.Select(x => x.PlacementLine.GetEndPoint(0).Y).OrderBy(y => y).ToArray();
            // A width of 1.5 fits two runs 1 ft apart but not three, so one run is left over as a
            // StraightSet and Single finds the only rack. EvenGroupSize racks the runs at y 0 and
            // 1, while MaxGroupSize racks those at y 1 and 2.
            Assert.Equal(new[] { 0.0, 1.0 }, rackYs(ParallelRunGrouping_SplitType.EvenGroupSize));
            Assert.Equal(new[] { 1.0, 2.0 }, rackYs(ParallelRunGrouping_SplitType.MaxGroupSize));
        }

        /// <summary> Curves are sampled every 2" along their length, on the curve, arcs as well as lines. </summary>
        [Fact]
        public void CurveSamplesLieAlongTheCurve()
        {
            // The arc has radius 2 over a quarter turn, so its length is π ft, about 3.14. The
            // line is 0.5 ft long.
            var arc = Arc.Create(XYZ.Zero, 2, 0, System.Math.PI / 2, XYZ.BasisX, XYZ.BasisY);
            var coords = GeometryUtils.GetCoordsFromGeometry(new Curve[] { arc, Line.CreateBound(XYZ.Zero, new XYZ(0.5, 0, 0)) });

            // At a spacing of 1/6 ft, 18 whole steps fit on the arc, giving 19 points counting the
            // start. The line takes steps at 0, 1/6, 2/6 and 3/6, giving 4 points.
            Assert.Equal(19 + 4, coords.Count);
            Assert.All(coords.Take(19), c => Assert.True(arc.Distance(c) < 1e-9));
            // Evaluate with raw parameter 1/12 on a radius-2 arc lands at arc length 1/6 ft, which
            // is the first 2-inch step.
            Assert.True(coords[1].IsAlmostEqualTo(arc.Evaluate(1.0 / 12, false)));
            Assert.True(coords.Last().IsAlmostEqualTo(new XYZ(0.5, 0, 0)));
        }

        [Fact]
        public void PlanePointsParseBackWithTheirSigns()
        {
            // Negative X and Z check that signs survive ToString and TryParse.
            var point = new GeometryUtils.Point(-1.5, 2, -0.25);
            Assert.True(GeometryUtils.Point.TryParse(point.ToString(), out GeometryUtils.Point read));
            Assert.Equal(-1.5, read.X, 9);
            Assert.Equal(-0.25, read.Z, 9);
        }
    }
}
