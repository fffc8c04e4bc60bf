/*
 * Builds the hanger clash data model over a model of two ducts and two hangers, and checks that
 * only the hanger a duct passes through is reported, with just that duct as its clashing element.
 */
using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.XMLSettings;
using global::ObroLix.Hangers;
using global::ObroLix.Hangers.DataModel;
using Xunit;

namespace HangerWorks_Legacy.Tests.ObroLix
{
    /// <summary> Hangers that clash with model elements in the 3D view. </summary>
    public class HangerClashTests
    {
        /// <summary>
        /// Hanger h1 at (5, 0, 10) lies on the duct running from y -3 to 3 at x 5, inside its 1 by
        /// 1 section. The far duct at x 30 is 20 feet from h2 at x 50, so those two meet nothing.
        /// </summary>
        const string Model = @"{
  'title': 'Clashes',
  'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' }, { 'name': 'Rect', 'kind': 'duct', 'shape': 'rectangular' } ],
  'curves': [
    { 'key': 'duct', 'kind': 'duct', 'type': 'Rect', 'start': [5, -3, 10], 'end': [5, 3, 10], 'width': 1, 'height': 1 },
    { 'key': 'far', 'kind': 'duct', 'type': 'Rect', 'start': [30, -3, 10], 'end': [30, 3, 10], 'width': 1, 'height': 1 } ],
  'families': [ { 'name': 'Clevis', 'category': 'OST_FabricationHangers', 'symbols': [ { 'name': 'Standard' } ] } ],
  'instances': [
    { 'key': 'h1', 'family': 'Clevis', 'symbol': 'Standard', 'location': [5, 0, 10] },
    { 'key': 'h2', 'family': 'Clevis', 'symbol': 'Standard', 'location': [50, 0, 10] } ]
}";

        /// <summary> A hanger whose box a duct crosses clashes with it; a hanger clear of everything doesn't. </summary>
        [Fact]
        public void HangersClashWithTheElementsCrossingThem()
        {
            Document doc = Models.Open(Model);
            Commands.Models.CacheSettings(doc);
            // The GUID in the folder name gives each run its own settings location.
            string folder = Path.Combine(Path.GetTempPath(), "obrolix-clashes-" + Guid.NewGuid().ToString("N"));
            var model = new HangerClashes_DataModel(new UIDocument(doc), new SettingsXML<HangerClashesSettings>(folder, doc.Title));
            // Ordered by X, the hangers come as h1 (x 5) then h2 (x 50), so index 0 is the hanger
            // expected to clash.
            var hangers = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).ToElements().OrderBy(x => ((LocationPoint)x.Location).Point.X).ToList();
            var ducts = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Mechanical.Duct)).ToElements().OrderBy(x => ((LocationCurve)x.Location).Curve.GetEndPoint(0).X).ToList();

            // Assert.Single fails unless exactly one clash comes back, so a clash for h2 or for
            // the far duct fails the test.
            var clash = Assert.Single(model.GetHangerClashes());

            Assert.Equal(hangers[0].Id.IntegerValue, clash.HangerId);
            Assert.Equal(new[] { ducts[0].Id.IntegerValue }, clash.ClashingElementIds);
        }
    }
}
