/*
 * Builds a one-pipe model with a hanger and an attachment, links the attachment to the hanger
 * through its owner ID parameter, and checks what hanger reporting finds. The view's hangers feed
 * a HangerReport, whose rows feed the rod and bearer report, so each report is built from the one
 * before.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Hangers_Revit.Commands;
using ObroLix.Hangers.Views;
using Xunit;
using Models = HangerWorks_Legacy.Tests.ObroLix.Models;

namespace HangerWorks_Legacy.Tests.Hangers
{
    /// <summary> Hanger Reporting: the hangers of the view, the rows and the rod cuts its dialog shows. </summary>
    public class HangerReportingTests
    {
        [Fact]
        public void TheViewsHangersAreReportedWithTheirRodsAndAttachments()
        {
            // The type's Rod Diameter of 0.03125 ft is 0.375 in, shown as 3/8"; the instance sets
            // the rod length, 3.5 ft, and the mark.
            Document doc = Models.Open(@"{
  'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' } ],
  'curves': [ { 'kind': 'pipe', 'type': 'Standard', 'start': [0, 0, 10], 'end': [20, 0, 10], 'diameter': 0.5 } ],
  'families': [
    { 'name': 'BRATERIO RT-01', 'category': 'OST_GenericModel', 'symbols': [ { 'name': '1in', 'parameters': { 'Rod Diameter': 0.03125 } } ] },
    { 'name': 'FabPro_Attachment', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'Default', 'instanceParameters': {
        'FP Owner ID': { 'value': '', 'guid': '#OWNER#' }, 'FP Attachment ID': { 'value': 'A-1', 'guid': '#ATTACHMENT#' } } } ] } ],
  'instances': [
    { 'key': 'h', 'family': 'BRATERIO RT-01', 'symbol': '1in', 'location': [5, 0, 10], 'parameters': { 'Rod Length': 3.5, 'ALL_MODEL_MARK': 'H-1' } },
    { 'key': 'a', 'family': 'FabPro_Attachment', 'symbol': 'Default', 'location': [5, 0, 13.5] } ]
}");
            var hanger = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single(x => x.Symbol.FamilyName == "BRATERIO RT-01");
            // The model holds only these two family instances, so whichever is not the hanger is
            // the attachment.
            var attachment = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single(x => x != hanger);
            // The owner ID starts empty because the hanger's element id is known only once the
            // model is open; Revit requires a transaction to set it.
            Models.InTransaction(doc, () => attachment.get_Parameter(global::BradeLia.Data.KeyDefs.BIMPro.FpOwnerId.GUID).Set(hanger.Id.ToString()));

            var hangers = HangerReporting.GetHangers(new UIDocument(doc));
            Assert.Equal(hanger.Id, Assert.Single(hangers).Id);
            var report = new HangerReport(doc, hangers);
            var row = Assert.Single(report.Report);
            // "A-1" is the linked attachment's ID parameter value.
            Assert.Equal(("H-1", 1, "A-1", "3/8\""), (row.Mark, row.RodCount, row.AttachmentsData, row.RodDiameter));
            var rod = Assert.Single(new HangerRodAndBearerReport(report).RodsAndBearers);
            // The rod diameter is the type's, as the instance has none.
            Assert.Equal(("Rod", "3/8\"", 3.5), (rod.Type, rod.Size, rod.Length[global::BradeLia.Maths.Units.LengthUnits.DecimalFeet]));
        }
    }
}
