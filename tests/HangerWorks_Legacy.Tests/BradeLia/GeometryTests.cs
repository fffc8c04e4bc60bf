using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Geometry;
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

        private static Document open()
        {
            string path = Path.Combine(Path.GetTempPath(), "hwl-geometry-" + System.Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, model);
            try { return new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path); }
            finally { File.Delete(path); }
        }

        [Fact]
        public void FittingCentreIsWhereItsConnectorAxesMeet()
        {
            Document doc = open();
            var elbow = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single();
            var pipe = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_PipeCurves).WhereElementIsNotElementType().First();

            FormType formType = ElementIdentification.GetFormType(elbow, ElementIdentification.GetRevitElementType(elbow), false);
            Assert.Equal(FormType.Elbow, formType);
            Assert.Equal(FormType.Straight, ElementIdentification.GetFormType(pipe, RevitElementType.None, false));
            Assert.True(elbow.GetCenter(formType).IsAlmostEqualTo(new XYZ(10, 0, 10)));

            var (width, height, diameter) = elbow.GetConnectorManager().Connectors.Cast<Connector>().First().GetConnectorSizes();
            Assert.Equal(0.5, diameter.Value, 9);
            Assert.Equal(new XYZ(10, 0.5, 10).ToString(), elbow.GetClosestConnector(new XYZ(10, 3, 10)).Origin.ToString());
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

            var ends = ((global::ObroLix.HELPERS.BIMProElement_Revit)pool.Get(elbow.Id)).ConnectorDatas.OrderBy(x => x.X).ToList();
            Assert.Equal(2, ends.Count);
            Assert.Equal(new[] { 9.5, 10.0 }, ends.Select(x => x.X.Value));
            Assert.Equal("0.5", ends[0].SizesDisplay);
            Assert.Equal(EndTypeIds.End, ends[0].EndTypeId);
            // the neighbour is read from the pool when asked for, and names the pipe that ends there
            Assert.Null(ends[0].ConnectedConnectorOwnerId);
            Assert.Equal(9.5, ends[0].ConnectedConnector.X.Value, 9);
            Assert.Equal(pipes.Single(p => ((LocationCurve)p.Location).Curve.GetEndPoint(1).X == 9.5).UniqueId, ends[0].ConnectedConnectorOwnerId);
            Assert.Equal(pipes.Single(p => ((LocationCurve)p.Location).Curve.GetEndPoint(0).Y == 0.5).UniqueId, ends[1].ConnectedConnector.OwnerUniqueId);
        }

        [Fact]
        public void PlanePointsParseBackWithTheirSigns()
        {
            var point = new GeometryUtils.Point(-1.5, 2, -0.25);
            Assert.True(GeometryUtils.Point.TryParse(point.ToString(), out GeometryUtils.Point read));
            Assert.Equal(-1.5, read.X, 9);
            Assert.Equal(-0.25, read.Z, 9);
        }
    }
}
