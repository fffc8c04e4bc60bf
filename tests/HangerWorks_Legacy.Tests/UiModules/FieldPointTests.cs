/*
 * Tests field point reporting, coordinate systems, naming, placement, conversion and renumbering
 * against one JSON model built by OpenModel. Collect reads the field point family's instances into
 * a dictionary keyed by element ID. That dictionary feeds name lookup and NextName. Place,
 * PlacePoints, Convert and Rename change the model, and each change is read back through Collect.
 * OpenModel is also used by RulesTests.
 */
using System;
using System.IO;
using System.Linq;
using System.Numerics;
using Autodesk.Revit.DB;
using FieldPoints;
using FieldPoints_Revit;
using Xunit;

namespace HangerWorks_Legacy.Tests.UiModules
{
    public class FieldPointTests
    {
        /// <summary>
        /// These six parameter entries are spliced into both symbols, so the BIMPro and APL types
        /// carry the same empty instance parameters.
        /// </summary>
        const string pointParameters = "\"FP Point Name\": \"\", \"FP Point Description\": \"\", \"FP Point Type\": \"\", \"FP Status\": \"\", \"FP Owner ID\": \"\", \"FP Point ID\": \"\"";

        /// <summary> A model with two field points (A1 selected, A7), a plain generic model, the field point family's BIMPro and APL types and two picks. </summary>
        internal static Document OpenModel()
        {
            // A GUID in the file name gives every call its own model file, so tests do not share
            // state.
            string path = Path.Combine(Path.GetTempPath(), "fieldpoints_" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, @"{ ""title"": ""Points"", ""levels"": [ { ""name"": ""Level 1"", ""elevation"": 0 } ],
  ""families"": [ { ""name"": ""FabPro_FieldPoint"", ""category"": ""OST_GenericModel"", ""symbols"": [
      { ""name"": ""BIMPro"", ""instanceParameters"": { " + pointParameters + @" } },
      { ""name"": ""APL"", ""instanceParameters"": { " + pointParameters + @" } } ] },
    { ""name"": ""Box"", ""category"": ""OST_GenericModel"", ""symbols"": [ { ""name"": ""A"" } ] } ],
  ""instances"": [
    { ""key"": ""p1"", ""family"": ""FabPro_FieldPoint"", ""symbol"": ""BIMPro"", ""location"": [1, 2, 3],
      ""parameters"": { ""FP Point Name"": ""A1"", ""FP Status"": ""Stake Out"", ""FP Point Type"": ""Layout"", ""FP Point Description"": ""corner"" } },
    { ""key"": ""p2"", ""family"": ""FabPro_FieldPoint"", ""symbol"": ""BIMPro"", ""location"": [4, 5, 6],
      ""parameters"": { ""FP Point Name"": ""A7"", ""FP Status"": ""Verified"", ""FP Point Type"": ""Hanger"" } },
    { ""key"": ""box"", ""family"": ""Box"", ""symbol"": ""A"", ""location"": [0, 0, 0] } ],
  ""selection"": [ ""p1"" ], ""picks"": [ [7, 8, 9], [10, 0, 0] ] }");
            return new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
        }

        /// <summary>
        /// Single throws when no point or more than one point has the name, so a missing or
        /// duplicated name fails the test at once.
        /// </summary>
        static FieldPoint_Revit point(Document doc, string name) => FieldPoint_Revit.Collect(doc).Values.OfType<FieldPoint_Revit>().Single(p => p.Name == name);

        [Fact]
        public void ReportingReadsTheFieldPointsOfTheModelOrOfTheSelection()
        {
            Document doc = OpenModel();
            var all = FieldPoint_Revit.Collect(doc);
            // The Box instance is a generic model too, but it is not in the field point family, so
            // only A1 and A7 are listed.
            Assert.Equal(new[] { "A1", "A7" }, all.Values.Select(p => p.Name).OrderBy(n => n));
            var a1 = point(doc, "A1");
            // The stored texts "Stake Out" and "Layout" map to enum values, and the description is
            // read as written.
            Assert.Equal((FieldPointStatus.StakeOut, FieldPointType.Layout, "corner"), (a1.Status, a1.PointType, a1.Description));
            Assert.Equal(new Vector3(1, 2, 3), a1.Location);
            // The conversion type follows the instance's symbol; both points start on BIMPro.
            Assert.Equal(ConversionType.BIMPro, a1.ConversionType);

            // Passing the selected IDs limits Collect to those elements; only p1 is selected, so
            // only A1's ID is a key.
            var selected = FieldPoint_Revit.Collect(doc, new Autodesk.Revit.UI.UIDocument(doc).Selection.GetElementIds());
            Assert.Equal(new[] { a1.ID }, selected.Keys);
        }

        [Fact]
        public void CoordinateSystemsShowPointsFromTheBasePointsAndBack()
        {
            Document doc = OpenModel();
            // The base point parameters can only be set inside a transaction.
            using (var t = new Transaction(doc, "base points"))
            {
                t.Start();
                var basePoints = new FilteredElementCollector(doc).OfClass(typeof(BasePoint)).Cast<BasePoint>().ToList();
                var project = basePoints.Single(p => !p.IsShared);
                // The project base point is moved 10 ft east and its angle is set to a quarter
                // turn.
                project.get_Parameter(BuiltInParameter.BASEPOINT_EASTWEST_PARAM).Set(10.0);
                project.get_Parameter(BuiltInParameter.BASEPOINT_ANGLETON_PARAM).Set(Math.PI / 2);
                basePoints.Single(p => p.IsShared).get_Parameter(BuiltInParameter.BASEPOINT_NORTHSOUTH_PARAM).Set(5.0);
                t.Commit();
            }
            var systems = RevitCoordinateSystem.GetCoordinateSystems(doc).ToDictionary(s => s.Name);
            var p = new Vector3(12, 5, 1);
            Assert.Equal(p, systems[RevitCoordinateSystem.InternalOrigin].GetTransformedPoint(p));
            // The project base point system only subtracts the 10 ft east offset: (12,5,1) becomes
            // (2,5,1), with no rotation applied.
            Assert.Equal(new Vector3(2, 5, 1), systems[RevitCoordinateSystem.ProjectBasePoint].GetTransformedPoint(p));
            // Survey: 12 east and 0 north of the survey point, turned a quarter back: 0 east, -12 north.
            var survey = systems[RevitCoordinateSystem.SurveyPoint].GetTransformedPoint(p);
            // The quarter-turn rotation leaves floating-point remainders, so the values are
            // compared to 4 decimals.
            Assert.Equal(0, survey.X, 4);
            Assert.Equal(-12, survey.Y, 4);
            // The untransform reverses the survey transform: (0,-12) maps back to (12,5).
            var back = systems[RevitCoordinateSystem.SurveyPoint].GetUnTransformedPoint(survey);
            Assert.Equal(12, back.X, 4);
            Assert.Equal(5, back.Y, 4);
        }

        [Fact]
        public void PlacementNamesEachPointOnePastTheHighestOfItsForm()
        {
            // Only names that are prefix "A", digits and suffix "" count, so A1 and A7 give a
            // highest of 7, which becomes A8; B9 and A3x are skipped.
            Assert.Equal("A8", FieldPoint_Revit.NextName(new[] { "A1", "A7", "B9", "A3x" }, "A", ""));
            // With suffix "x" only A3x matches, so the next name is A4x.
            Assert.Equal("A4x", FieldPoint_Revit.NextName(new[] { "A1", "A7", "B9", "A3x" }, "A", "x"));
            // No name has the form P-<n>, the null entry is passed over and a null suffix acts as
            // empty, so numbering starts at P-1.
            Assert.Equal("P-1", FieldPoint_Revit.NextName(new[] { "A1", null }, "P-", null));

            Document doc = OpenModel();
            // The arguments are type Sleeve, prefix "A", empty suffix, description "sleeve" and
            // status "Staked".
            var setting = new PointPlacementSetting(FieldPointType.Sleeve, "A", "", "sleeve", "Staked");
            using (var t = new Transaction(doc, "place"))
            {
                t.Start();
                string name = FieldPoint_Revit.NextName(FieldPoint_Revit.Collect(doc).Values.Select(p => p.Name), setting.Prefix, setting.Suffix);
                // The text "wall 3" is put before the setting's description, which gives "wall 3
                // sleeve" below.
                FieldPoint_Revit.Place(doc, FieldPoint_Revit.FindSymbol(doc), new XYZ(7, 8, 9), setting, name, "wall 3");
                t.Commit();
            }
            var placed = point(doc, "A8");
            Assert.Equal((FieldPointType.Sleeve, FieldPointStatus.Staked, "wall 3 sleeve"), (placed.PointType, placed.Status, placed.Description));
            Assert.Equal(new Vector3(7, 8, 9), placed.Location);
        }

        [Fact]
        public void PointPlacementPlacesAPointAtEachPickUntilThePickIsCancelled()
        {
            Document doc = OpenModel();
            var setting = new PointPlacementSetting(FieldPointType.Hanger, "A", "", "", "Staked");
            // The model holds two picks, and the request after the second one ends placement. The
            // call returns 2, and each new point's name counts the one placed before it, which
            // gives A8 and then A9.
            Assert.Equal(2, PointPlacement.PlacePoints(new Autodesk.Revit.UI.UIDocument(doc), FieldPoint_Revit.FindSymbol(doc), setting));
            Assert.Equal((new Vector3(7, 8, 9), new Vector3(10, 0, 0)), (point(doc, "A8").Location, point(doc, "A9").Location));
        }

        [Fact]
        public void ConvertingAndRenumberingChangeTheChosenPointsOnly()
        {
            Document doc = OpenModel();
            var a1 = point(doc, "A1");
            // Convert returns how many points it changed: here 1, and A7 keeps BIMPro.
            Assert.Equal(1, FieldPoint_Revit.Convert(doc, new[] { a1.Instance }, ConversionType.APL));
            Assert.Equal(ConversionType.APL, point(doc, "A1").ConversionType);
            Assert.Equal(ConversionType.BIMPro, point(doc, "A7").ConversionType);
            // A1 is already APL, so converting it again changes nothing and returns 0.
            Assert.Equal(0, FieldPoint_Revit.Convert(doc, new[] { a1.Instance }, ConversionType.APL));

            // The ID is taken before the rename, since the name stops identifying the point
            // afterwards.
            int a7 = point(doc, "A7").ID;
            using (var t = new Transaction(doc, "renumber"))
            {
                t.Start();
                // Numbers follow the order of the list passed in, not the old names: A7 becomes
                // S-10 and A1 becomes S-11.
                FieldPoint_Revit.Rename(new IFieldPoint[] { point(doc, "A7"), point(doc, "A1") }, "S-", 10);
                t.Commit();
            }
            var points = FieldPoint_Revit.Collect(doc);
            Assert.Equal(("S-10", "S-11"), (points[a7].Name, points[a1.ID].Name));
        }
    }
}
