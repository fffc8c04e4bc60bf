using System;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Reports.ParameterDefinitions;
using MelleVik.MepSystems;
using Xunit;
using ConnectableInfo = MelleVik.HELPERS.Reports.Models.EngineeringInfo.ConnectableInfo;
using Models = HangerWorks_Legacy.Tests.Commands.Models;

namespace HangerWorks_Legacy.Tests.MelleVik
{
    /// <summary> A steel pipe's weights and section, computed in the pipe system workbook (Steel Schedule STD). </summary>
    [Collection(EngineeringCalculationsTests.StartedApp)]
    public class PipeConduitSystemsTests
    {
        // NPS 2 STD, ASME B36.10M: OD 2.375 in, wall 0.154 in, plain-end weight 10.69 (D - t) t = 3.66 lb/ft.
        const double OD = 2.375, Wall = 0.154, ID = OD - 2 * Wall;

        public PipeConduitSystemsTests() => EngineeringCalculationsTests.StartApp();

        /// <summary>
        /// A 10 ft, 2 in pipe with the shared parameters bound, in an open transaction. ProjectSettings.Instance
        /// can't finish under Mono (its version check names WPF), so the document's settings are put in its cache
        /// as new settings with seismic off.
        /// </summary>
        static PipeConnectable TwoInchPipe()
        {
            var doc = Models.Open(@"{ 'levels': [ { 'name': 'L1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' } ],
  'curves': [ { 'key': 'p', 'kind': 'pipe', 'type': 'Standard', 'level': 'L1', 'start': [0, 0, 10], 'end': [10, 0, 10],
    'diameter': 0.16666666666666666, 'parameters': { 'Diameter': 0.16666666666666666 } } ] }");
            var settings = Models.CacheSettings(doc);

            new Transaction(doc).Start("Update Weight");
            SystemParameterDefinition.CreateSharedParameters(doc);
            var pipe = new FilteredElementCollector(doc).OfClass(typeof(Pipe)).First();
            return new PipeConnectable(pipe, null, SystemMappingManager.Instance(doc), settings);
        }

        [Fact]
        public void PipeWeightIsTheStandardWeightPerFootTimesTheLengthAndWaterFillsTheBore()
        {
            var pipe = TwoInchPipe();
            SystemParameterDefinition.SetAllSharedParameters(pipe);

            Assert.Equal("Steel Schedule STD", pipe.Element.LookupParameter("Material Specification").AsString());
            Assert.Equal(10.69 * (OD - Wall) * Wall * 10 * 0.45359237, pipe.Element.LookupParameter("Part Weight").AsDouble(), 6);
            // 1000 kg/m³ over π ID² / 4 × 10 ft, 0.3048³ m³ a cubic foot.
            Assert.Equal(1000 * Math.PI * Math.Pow(ID / 12, 2) / 4 * 10 * Math.Pow(0.3048, 3), pipe.Element.LookupParameter("Fill Weight").AsDouble(), 6);
        }

        [Fact]
        public void PipeSectionIsTheTubeOfTheStandardSize()
        {
            var info = new ConnectableInfo(TwoInchPipe());

            Assert.Equal(Wall, info.Thickness, 6);
            Assert.Equal(Math.PI * (OD * OD - ID * ID) / 4, info.GrossArea, 6);
            Assert.Equal(Math.PI * (Math.Pow(OD, 4) - Math.Pow(ID, 4)) / 64, info.MomentOfInertiaX, 6);
        }
    }
}
