/*
 * Checks clash detection for one family hanger in a model with a pipe and a duct. The hanger sits
 * on the pipe at height 10, and the duct crosses the hanger's location one foot higher.
 * HangerClashes_DataModel receives the document and a settings object. It must return exactly one
 * clash record, naming the hanger and only the duct.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.XMLSettings;
using ObroLix.Hangers;
using ObroLix.Hangers.DataModel;
using Xunit;
using Models = HangerWorks_Legacy.Tests.ObroLix.Models;

namespace HangerWorks_Legacy.Tests.Hangers
{
    /// <summary> Hanger Clashes: what each hanger of the 3D view runs into, as the clash dialog lists it. </summary>
    public class HangerClashesTests
    {
        /// <summary> A family hanger placed at its pipe (unconnected) carries it on its tier: only the duct through its rod clashes. </summary>
        [Fact]
        public void AHangerClashesWithADuctThroughItsRodNotWithThePipeItCarries()
        {
            Document doc = Models.Open(@"{
  'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' }, { 'name': 'Rect', 'kind': 'duct', 'shape': 'rectangular' } ],
  'curves': [
    { 'kind': 'pipe', 'type': 'Standard', 'start': [0, 0, 10], 'end': [20, 0, 10], 'diameter': 0.5 },
    { 'kind': 'duct', 'type': 'Rect', 'start': [5, -5, 11], 'end': [5, 5, 11], 'width': 1, 'height': 0.5 } ],
  'families': [ { 'name': 'BRATERIO RT-01', 'category': 'OST_GenericModel', 'symbols': [ { 'name': '1in', 'instanceParameters': { 'Attachment 1 Elevation': 9.75 } } ] } ],
  'instances': [ { 'family': 'BRATERIO RT-01', 'symbol': '1in', 'level': 'Level 1', 'location': [5, 0, 10], 'facing': [1, 0, 0], 'parameters': { 'Width': 2 } } ]
}");
            // The vertical proximity of one inch is set on the settings object that CacheSettings
            // returns for this document.
            Commands.Models.CacheSettings(doc).HangerVerticalProximity = 1.0 / 12;
            var duct = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Mechanical.Duct)).Single();
            var hanger = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Single();
            // The settings file lives in the temp folder under a view name no model has.
            var settings = new SettingsXML<HangerClashesSettings>(Path.GetTempPath(), "no such view", "Clashes");

            // Assert.Single fails if the carried pipe is reported as a second clash.
            var clash = Assert.Single(new HangerClashes_DataModel(new UIDocument(doc), settings).GetHangerClashes());
            Assert.Equal(hanger.Id.IntegerValue, clash.HangerId);
            Assert.Equal(new[] { duct.Id.IntegerValue }, clash.ClashingElementIds);
            Assert.Equal("BRATERIO RT-01: 1in", clash.HangerName);
            // The details text gives the count and the duct's description, here 1 and the Rect
            // type.
            Assert.Equal("1 Rectangular Duct: Rect", clash.ClashingElementDetails);
        }
    }
}
