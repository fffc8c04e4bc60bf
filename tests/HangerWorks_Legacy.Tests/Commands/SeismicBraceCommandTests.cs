using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MelleVik.Commands;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using Xunit;

namespace HangerWorks_Legacy.Tests.Commands
{
    public class SeismicBraceCommandTests
    {
        const string Model = @"{ 'levels': [ { 'name': 'L1', 'elevation': 10 } ],
  'curveTypes': [ { 'name': 'Std', 'kind': 'pipe' } ],
  'curves': [ { 'key': 'p', 'kind': 'pipe', 'type': 'Std', 'level': 'L1', 'start': [0,0,14], 'end': [10,0,14], 'diameter': 0.2 } ],
  'families': [ { 'name': 'BRATERIO SVS', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'SVS-1', 'parameters': { 'Support Recess Into Clamp': 0.25 } } ] },
                { 'name': 'BRATERIO RT-02', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'RT-1' } ] } ],
  'instances': [ { 'key': 'svs', 'family': 'BRATERIO SVS', 'symbol': 'SVS-1', 'level': 'L1', 'host': 'L1', 'location': [2,3,0], 'facing': [0,1,0],
                   'parameters': { 'Bottom Elevation of Rod': 3.5, 'Anchor 1 Elevation': 12 } },
                 { 'key': 'rt', 'family': 'BRATERIO RT-02', 'symbol': 'RT-1', 'level': 'L1', 'host': 'L1', 'location': [5,0,0], 'facing': [0,1,0],
                   'parameters': { 'A1': { 'value': 3, 'guid': '5dca53e7-1a2f-48eb-bf6a-0415192c74f2' }, 'A2': { 'value': 4.5, 'guid': '3ae0c2be-1e7a-4a9d-b9d0-2f8919e79608' },
                                   'Span': { 'value': 2, 'guid': '1fd3fc89-70ec-472e-928d-d89f02df408d' } } } ] }";

        static Element Named(Document doc, string family) =>
            new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single(x => x.Symbol.FamilyName == family);

        /// <summary>
        /// The single-rod hanger is braced at the bottom of its rod (less the clamp's recess) above its level, facing as the hanger does.
        /// </summary>
        [Fact]
        public void BraceIsRefusedWithoutLoginAndASingleRodHangerIsBracedAtItsRodBottom()
        {
            Assert.Equal(Result.Cancelled, new HW.Commands.SeismicBraces.RunPlaceSeismicBrace_LateralRigid().ExecuteManually());

            var doc = Models.Open(Model);
            var definition = PlaceSeismicBrace.GetSeismicSupportDefinitions(Named(doc, "BRATERIO SVS"), BraceConfiguration.Lateral, BraceType.Rigid).Single();
            Assert.Equal(new[] { 2f, 3f, 13.75f }, new[] { definition.Location.X, definition.Location.Y, definition.Location.Z });
            Assert.Equal(1f, definition.Direction.Y, 5);
            Assert.Equal(12, definition.AnchorElevation);
            Assert.Equal((BraceType.Rigid, BraceConfiguration.Lateral), (definition.BraceType, definition.BraceConfiguration));
            Assert.True(PlaceSeismicBraces.CalculateSeismicSupportLocation(Named(doc, "BRATERIO SVS")).IsAlmostEqualTo(new XYZ(2, 3, 13.75)));
        }

        /// <summary>
        /// A trapeze gets a brace at each attachment elevation it has, with its span; without an anchor elevation it gets none,
        /// and the command then fails, as it does for a picked element that is no hanger.
        /// </summary>
        [Fact]
        public void TrapezeIsBracedAtEachAttachmentOnlyWithAnAnchorElevation()
        {
            var doc = Models.Open(Model);
            var trapeze = Named(doc, "BRATERIO RT-02");
            Assert.Empty(PlaceSeismicBrace.GetSeismicSupportDefinitions(trapeze, BraceConfiguration.Longitudinal, BraceType.Cable));
            var uiDoc = new UIDocument(doc);
            uiDoc.Selection.SetElementIds(new[] { trapeze.Id });
            Assert.Equal(Result.Failed, new PlaceSeismicBrace_LongitudinalCable().Run(doc, uiDoc));
            uiDoc.Selection.SetElementIds(new[] { new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Plumbing.Pipe)).FirstElementId() });
            Assert.Equal(Result.Failed, new PlaceSeismicBrace_LongitudinalCable().Run(doc, uiDoc));
            // A braceable hanger in a model without the brace families: nothing is placed, and that is a failure.
            Models.CacheSettings(doc);
            uiDoc.Selection.SetElementIds(new[] { Named(doc, "BRATERIO SVS").Id });
            Assert.Equal(Result.Failed, new PlaceSeismicBrace_LateralRigid().Run(doc, uiDoc));

            var anchored = Models.Open(Model.Replace("'A1':", "'Anchor 1 Elevation': 15, 'A1':"));
            var definitions = PlaceSeismicBrace.GetSeismicSupportDefinitions(Named(anchored, "BRATERIO RT-02"), BraceConfiguration.Longitudinal, BraceType.Cable);
            Assert.Equal(new[] { 13f, 14.5f }, definitions.Select(x => x.Location.Z));
            Assert.All(definitions, x => Assert.Equal((5f, 2f, 15.0), (x.Location.X, x.SupportSpan, x.AnchorElevation.Value)));
            // By rule, an existing trapeze is braced at its first attachment.
            Assert.True(PlaceSeismicBraces.CalculateSeismicSupportLocation(Named(anchored, "BRATERIO RT-02")).IsAlmostEqualTo(new XYZ(5, 0, 13)));
        }

        /// <summary>
        /// The single-rod hanger finds the lateral rigid brace placed on it (its one tier is at its rod bottom); Longitudinal Rigid then
        /// adds a longitudinal brace and leaves the lateral one where and as it stands. (Level at 0; the hanger stands at its rod
        /// bottom, so that its box in the stand-in reaches its braces.)
        /// </summary>
        [Fact]
        public void LongitudinalRigidAddsABraceBesideALateralOne()
        {
            var doc = Models.Open(Model.Replace("'elevation': 10", "'elevation': 0").Replace("[2,3,0]", "[2,3,3.5]").Replace("'families': [",
                "'families': [ { 'name': 'BRATERIO Seismic Support', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'Default' } ] }, " +
                "{ 'name': 'Gripple Seismic Kit', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'Default' } ] },"));
            Models.CacheSettings(doc, (ProjectSettings)typeof(ProjectSettings).GetConstructor(
                BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Document) }, null).Invoke(new object[] { doc }));
            var svs = (FamilyInstance)Named(doc, "BRATERIO SVS");
            var uiDoc = new UIDocument(doc);
            uiDoc.Selection.SetElementIds(new[] { svs.Id });
            new PlaceSeismicBrace_LateralRigid().Run(doc, uiDoc);
            var lateral = new BrateRioHangerSet(svs).Seismics.Single();
            Assert.Equal((BraceType.Rigid, BraceConfiguration.Lateral), (lateral.Definition.BraceType, lateral.Definition.BraceConfiguration));
            var (point, reach) = (lateral.Location.Point, lateral.FamilyInstance.HandOrientation);

            new PlaceSeismicBrace_LongitudinalRigid().Run(doc, uiDoc);
            var seismics = new BrateRioHangerSet(svs).Seismics;
            Assert.Equal(new[] { BraceConfiguration.Lateral, BraceConfiguration.Longitudinal }, seismics.Select(x => x.Definition.BraceConfiguration).OrderBy(x => x).ToArray());
            var after = seismics.Single(x => x.FamilyInstance.Id == lateral.FamilyInstance.Id);
            Assert.True(after.Location.Point.IsAlmostEqualTo(point) && after.FamilyInstance.HandOrientation.IsAlmostEqualTo(reach));
            // The hanger's attachment sorts the lateral brace as transverse, the other as longitudinal.
            var attachment = new HangerAttachment(svs, null, 0, null);
            Assert.Equal((lateral.FamilyInstance.Id, seismics.Single(x => x != after).FamilyInstance.Id),
                (attachment.TransverseSeismicSupports.Single().Element.Id, attachment.LongitudinalSeismicSupports.Single().Element.Id));
        }
    }
}
