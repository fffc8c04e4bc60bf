using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using ObroLix.HELPERS.Updaters;
using Xunit;
using static BradeLia.Data.KeyDefs.BIMPro;

namespace HangerWorks_Legacy.Tests.ObroLix
{
    public class UpdaterTests
    {
        static List<FamilyInstance> attachments(Document doc)
            => new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(x => x.Symbol.FamilyName == "FabPro_Attachment").OrderBy(x => ((LocationPoint)x.Location).Point.X).ToList();

        static HangerAttachment_UpdaterAction action(Document doc, ICollection<ElementId> deleted, ICollection<ElementId> modified)
        {
            HangerAttachment_UpdaterAction action = HangerAttachment_UpdaterAction.Create(new List<ElementId>(), deleted, modified);
            action.Doc = doc;
            return action;
        }

        /// <summary> When a hanger is deleted, the attachments that name it as their owner go with it; the others stay. </summary>
        [Fact]
        public void AttachmentsOfADeletedHangerAreDeletedWithIt()
        {
            Document doc = Models.Open(Models.Runs);
            List<FamilyInstance> all = attachments(doc);
            var hanger = new ElementId(90001);
            Models.InTransaction(doc, () =>
            {
                all[0].get_Parameter(FpOwnerId.GUID).Set(hanger.ToString());
                all[1].get_Parameter(FpOwnerId.GUID).Set("90002");
                all[2].get_Parameter(FpOwnerId.GUID).Set(hanger.ToString());
            });

            HangerAttachment_UpdaterAction update = action(doc, new List<ElementId> { hanger }, new List<ElementId>());
            Assert.True(update.isUpdateNeeded());
            Models.InTransaction(doc, () => update.performUpdate(doc));

            Assert.Equal(new[] { all[1].Id }, attachments(doc).Select(x => x.Id));
        }

        /// <summary> Attachments whose owner id is not a number (or is empty) stay, and don't keep those of a deleted hanger from going with it. </summary>
        [Fact]
        public void AttachmentsWithoutANumericOwnerDoNotStopTheDeletion()
        {
            Document doc = Models.Open(Models.Runs);
            List<FamilyInstance> all = attachments(doc);
            Models.InTransaction(doc, () =>
            {
                all[0].get_Parameter(FpOwnerId.GUID).Set("90001");
                all[1].get_Parameter(FpOwnerId.GUID).Set("H-12");
            });

            HangerAttachment_UpdaterAction update = action(doc, new List<ElementId> { new ElementId(90001) }, new List<ElementId>());
            Assert.True(update.isUpdateNeeded());
            Models.InTransaction(doc, () => update.performUpdate(doc));

            Assert.Equal(new[] { all[1].Id, all[2].Id }, attachments(doc).Select(x => x.Id));
        }

        /// <summary> Changes to elements that are not hangers, and deletions of elements no attachment belongs to, ask for no update. </summary>
        [Fact]
        public void ChangesThatTouchNoHangerNeedNoUpdate()
        {
            Document doc = Models.Open(Models.Runs);
            List<FamilyInstance> all = attachments(doc);
            Pipe pipe = new FilteredElementCollector(doc).OfClass(typeof(Pipe)).Cast<Pipe>().First();
            Models.InTransaction(doc, () => all[0].get_Parameter(FpOwnerId.GUID).Set("90001"));

            Assert.False(action(doc, new List<ElementId> { new ElementId(90005) }, new List<ElementId> { pipe.Id, all[0].Id }).isUpdateNeeded());
            Assert.False(action(doc, new List<ElementId>(), new List<ElementId> { pipe.Id }).isUpdateNeeded());
        }
    }
}
