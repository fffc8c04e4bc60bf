/*
 * Builds one hanger and two anchors, points both anchors at the hanger through FP Owner ID, and
 * checks what CalculateAnchors_DataModel lists for them and what its CalculateAnchors and
 * DeleteAnchors then do. Rows are found by anchor id, and the Selected flag on each row decides
 * which rows either action touches.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Hangers_Revit;
using Xunit;
using Models = HangerWorks_Legacy.Tests.ObroLix.Models;

namespace HangerWorks_Legacy.Tests.Hangers
{
    /// <summary>
    /// Calculate Anchors: the anchors of the active view listed against their hangers, the stale
    /// links recalculated and anchors deleted.
    /// </summary>
    public class CalculateAnchorsTests
    {
        /// <summary>
        /// The near anchor sits 0.2 ft above the hanger and the far one 10 ft away along X; the
        /// hanger's FP Guid starts empty.
        /// </summary>
        private const string model = @"{
  'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'families': [
    { 'name': 'Clevis Hanger', 'category': 'OST_GenericModel', 'symbols': [ { 'name': '1in', 'instanceParameters': { 'FP Guid': '' } } ] },
    { 'name': 'FabPro_Attachment', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'Default', 'instanceParameters': {
        'FP Owner ID': { 'value': '', 'guid': '#FP Owner ID#' }, 'FP Attachment ID': { 'value': 'old-2', 'guid': '#FP Attachment ID#' },
        'FP Attachment Description': { 'value': 'Beam clamp', 'guid': '#FP Attachment Description#' } } } ] } ],
  'instances': [
    { 'key': 'hanger', 'family': 'Clevis Hanger', 'symbol': '1in', 'location': [5, 0, 11] },
    { 'key': 'near', 'family': 'FabPro_Attachment', 'symbol': 'Default', 'location': [5, 0, 11.2] },
    { 'key': 'far', 'family': 'FabPro_Attachment', 'symbol': 'Default', 'location': [15, 0, 11] } ]
}";

        [Fact]
        public void StaleLinksNextToTheirHangerAreRecalculatedAndAnchorsDeleted()
        {
            Document doc = Models.Open(model);
            var hanger = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single(x => x.Symbol.FamilyName == "Clevis Hanger");
            var anchors = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Where(x => x.Symbol.FamilyName == "FabPro_Attachment").ToList();
            // The owner IDs are set inside a transaction because Revit refuses parameter changes
            // without one; both anchors claim the same hanger.
            Models.InTransaction(doc, () => anchors.ForEach(a => a.LookupParameter("FP Owner ID").Set(hanger.Id.IntegerValue.ToString())));

            var data = new CalculateAnchors_DataModel(new UIDocument(doc));
            var near = data.HangerAnchors.Single(x => x.AnchorId == anchors[0].Id.IntegerValue);
            var far = data.HangerAnchors.Single(x => x.AnchorId == anchors[1].Id.IntegerValue);
            // The near anchor's existing attachment id old-2 gives connector 2, and the row is
            // listed for recalculation.
            Assert.Equal(("Calculate Anchor", "2", "Beam clamp"), (near.AttachmentStatus, near.ConnectorId, near.AnchorDescription));
            // The far anchor, 10 ft off, finds no hanger and so reads no connector.
            Assert.Equal(("No Hanger Found", ""), (far.AttachmentStatus, far.ConnectorId));

            foreach (var row in data.HangerAnchors)
                row.Selected = true;
            // Calculating gives the hanger a guid and rewrites the near id as that guid plus its
            // connector suffix; the far row is selected too, yet its id stays old-2.
            data.CalculateAnchors();
            string guid = hanger.LookupParameter("FP Guid").AsString();
            Assert.False(string.IsNullOrEmpty(guid));
            Assert.Equal(guid + "-2", anchors[0].LookupParameter("FP Attachment ID").AsString());
            Assert.Equal("Correct", near.AttachmentStatus);
            Assert.Equal("old-2", anchors[1].LookupParameter("FP Attachment ID").AsString());
            // A fresh data model reads the written ids back as Correct, so the result lives in the
            // document and not only in the row object.
            Assert.Equal("Correct", new CalculateAnchors_DataModel(new UIDocument(doc)).HangerAnchors.Single(x => x.AnchorId == near.AnchorId).AttachmentStatus);

            near.Selected = false;
            // Only the still selected far row is deleted, both from the document and from
            // HangerAnchors.
            data.DeleteAnchors();
            Assert.Null(doc.GetElement(anchors[1].Id));
            Assert.NotNull(doc.GetElement(anchors[0].Id));
            Assert.Same(near, Assert.Single(data.HangerAnchors));
        }

        /// <summary> An anchor next to its hanger with no attachment id yet is listed for calculation. </summary>
        [Fact]
        public void AnAnchorWithoutAnAttachmentIdIsListedForCalculation()
        {
            // Clears the attachment id that the anchors take from their symbol's defaults.
            Document doc = Models.Open(model.Replace("'old-2'", "''"));
            var hanger = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single(x => x.Symbol.FamilyName == "Clevis Hanger");
            var near = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().First(x => x.Symbol.FamilyName == "FabPro_Attachment");
            Models.InTransaction(doc, () => near.LookupParameter("FP Owner ID").Set(hanger.Id.IntegerValue.ToString()));

            var row = new CalculateAnchors_DataModel(new UIDocument(doc)).HangerAnchors.Single(x => x.AnchorId == near.Id.IntegerValue);
            // With no id there is no connector to read, yet the row still asks for calculation.
            Assert.Equal(("Calculate Anchor", ""), (row.AttachmentStatus, row.ConnectorId));
        }
    }
}
