using System.Linq;
using Autodesk.Revit.DB;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Reports.ParameterDefinitions;
using MelleVik.MepSystems;
using SydeNor.Data;
using static MelleVik.HELPERS.EngineeringCalculations;
using Xunit;
using ConnectableInfo = MelleVik.HELPERS.Reports.Models.EngineeringInfo.ConnectableInfo;
using Models = HangerWorks_Legacy.Tests.Commands.Models;

namespace HangerWorks_Legacy.Tests.MelleVik
{
    /// <summary>
    /// A duct's part weight, computed in its Systems workbook. A cable tray's takes the same path through
    /// another workbook.
    /// </summary>
    [Collection(EngineeringCalculationsTests.StartedApp)]
    public class DuctTraySystemsTests
    {
        public DuctTraySystemsTests() => EngineeringCalculationsTests.StartApp();

        static Element Duct(out Document doc)
        {
            doc = Models.Open(@"{
  'title': 'Duct', 'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Rectangular Duct', 'kind': 'duct', 'shape': 'rectangular' } ],
  'curves': [ { 'key': 'duct', 'kind': 'duct', 'type': 'Rectangular Duct', 'start': [0, 0, 10], 'end': [20, 0, 10],
    'width': 2, 'height': 1, 'parameters': { 'Width': 2, 'Height': 1 } } ]
}");
            Models.CacheSettings(doc);
            new Transaction(doc).Start("Weights");
            SystemParameterDefinition.CreateSharedParameters(doc);
            return new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Mechanical.Duct)).Single();
        }

        [Fact]
        public void ADuctWeighsItsSheetAreaTimesTheGaugesWeightPerArea()
        {
            var duct = Duct(out var doc);
            SystemParameterDefinition.SetAllSharedParameters(new DuctConnectable(duct, null, SystemMappingManager.Instance(doc), null));

            // 24 x 12 in, 20 ft long, the default Galvanized 22 (0.0336 in): perimeter 6 ft x 20 ft plus the
            // 10 % seam and connector allowance, times 0.0336 / 12 ft x 490 lb/ft^3, in kg.
            Assert.Equal("Galvanized 22", duct.LookupParameter(ParameterName.MaterialSpecification).AsString());
            Assert.Equal(6 * 20 * 1.1 * 0.0336 / 12 * 490 * 0.45359237, duct.LookupParameter(ParameterName.PartWeight).AsDouble(), 6);
        }

        [Fact]
        public void ADuctWhoseSpecificationNamesNoGaugeTakesTheMappingsMaterialAndGauge()
        {
            // Weighed once, then the specification is edited to a plain material name.
            var duct = Duct(out var doc);
            SystemParameterDefinition.SetAllSharedParameters(new DuctConnectable(duct, null, SystemMappingManager.Instance(doc), null));
            duct.LookupParameter(ParameterName.MaterialSpecification).Set("Galvanized");

            var info = new ConnectableInfo(new DuctConnectable(duct, null, SystemMappingManager.Instance(doc), null));

            // The default Galvanized 22, 0.0336 in; the seismic spacing reads the same material (its ASD factor 1.67).
            Assert.Equal(0.0336, info.Thickness, 6);
            GlobalSettings.Instance.IsCalculationEnabled = true;
            var spacing = GetSeismicSupportSpacing(BoundaryConditionType.SimpleSimple, new DuctConnectable(duct, null, SystemMappingManager.Instance(doc), null),
                0.5 / 12, 0.5 / 12, true, true, 0.5, 10, 40, 1.0);
            Assert.Equal(1.67, spacing.AllowableStressSafetyFactor, 9);
        }
    }
}
