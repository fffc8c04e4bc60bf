using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Reports.ParameterDefinitions;
using MelleVik.MepSystems;
using Xunit;

namespace HangerWorks_Legacy.Tests.MelleVik
{
    /// <summary> Update Weight on the example model: each curve's sizes come from its built-in parameters. </summary>
    [Collection(EngineeringCalculationsTests.StartedApp)]
    public class ExampleModelWeightsTests
    {
        public ExampleModelWeightsTests() => EngineeringCalculationsTests.StartApp();

        const string ExampleModel = "../../../../../stubs/Revit/Example/model.json";

        /// <summary> Each curve's Part Weight after Update Weight sets its shared parameters, by the curve's kind. </summary>
        static ILookup<string, double> Weights(string path)
        {
            var doc = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(Path.GetFullPath(path));
            var settings = Commands.Models.CacheSettings(doc);
            new Transaction(doc).Start("Update Weight");
            SystemParameterDefinition.CreateSharedParameters(doc);
            var manager = SystemMappingManager.Instance(doc);

            // The connectables as UpdateWeight makes them, by the element's kind.
            return new FilteredElementCollector(doc).OfClass(typeof(MEPCurve)).ToElements().ToLookup(e => e.GetType().Name, e =>
            {
                SystemParameterDefinition.SetAllSharedParameters(e is CableTray ? new CableTrayConnectable(e, null, manager, settings)
                    : e is Conduit ? new ConduitConnectable(e, null, manager, settings) : e is Duct ? new DuctConnectable(e, null, manager, settings)
                    : (ConnectableBase)new PipeConnectable(e, null, manager, settings));
                return e.LookupParameter(ParameterName.PartWeight).AsDouble();
            });
        }

        [Fact]
        public void UpdateWeightWeighsEachCurveOfTheExampleModelBySizesFromItsBuiltInParameters()
        {
            var weights = Weights(ExampleModel);
            Assert.Equal(new[] { "CableTray", "Conduit", "Duct", "Pipe" }, weights.Select(g => g.Key).OrderBy(k => k));
            Assert.All(weights.SelectMany(g => g), w => Assert.True(w > 0));
            // 1 in EMT (ANSI C80.3: OD 1.163 in, wall 0.057 in), 10.69 (D - t) t lb/ft x 25 ft, in kg.
            Assert.Equal(10.69 * (1.163 - 0.057) * 0.057 * 25 * 0.45359237, weights["Conduit"].Single(), 6);
            // A 12 x 4 in ladder tray of 14 ga sheet (0.0785 in): two 4 in rails and a 3 in rung every 9 in, x 490 lb/ft3 x 25 ft.
            Assert.Equal((2 * 4 + 3 * 12 / 9.0) / 12 * 0.0785 / 12 * 490 * 25 * 0.45359237, weights["CableTray"].Single(), 6);
        }

        /// <summary> A straight duct's shape comes from its type's family (Revit's "Rectangular Duct"), also when the type's name lacks the shape word. </summary>
        [Fact]
        public void UpdateWeightWeighsADuctWhoseTypeNameLacksTheShapeWord()
        {
            string path = Path.Combine(Path.GetTempPath(), "rectduct_" + System.Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, File.ReadAllText(ExampleModel).Replace("\"Rectangular Duct\"", "\"Rect Duct\""));
            // 18 x 12 in of galvanized 22 (0.0336 in): perimeter x 30 ft x (1 + 0.1 seam allowance) x 490 lb/ft3, in kg.
            Assert.Equal(2 * (1.5 + 1.0) * 30 * 1.1 * 0.0336 / 12 * 490 * 0.45359237, Weights(path)["Duct"].Single(), 6);
        }
    }
}
