using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Logging;
using ObroLix.HELPERS.Application;

namespace ObroLix.HELPERS.Updaters
{
    /// <summary>
    /// The add-in's updater: on every change to a model's elements it marks the document edited
    /// and runs the update actions (field points follow their hosts, hanger attachments their
    /// hangers). Held off while <see cref="IsDisabled"/> or FabPro1.IsDisableUpdaters is set.
    /// </summary>
    internal class BIMProUpdater : IUpdater
    {
        private static readonly Guid _updaterGuid = new Guid("CA4DC4CD-0B7A-4F9C-89E8-96C4C5B6F719");
        private readonly UpdaterId _updaterId;

        public static bool IsDisabled { get; set; }

        /// <summary>
        /// Off while spools are created, so field points are not moved meanwhile.
        /// </summary>
        public static bool IsFieldPointUpdaterEnabled { get; set; } = true;

        public BIMProUpdater(AddInId addInId)
        {
            _updaterId = new UpdaterId(addInId, _updaterGuid);
        }

        public void Execute(UpdaterData data)
        {
            if (IsDisabled || FabPro1.IsDisableUpdaters)
                return;

            Document doc = data.GetDocument();
            FabPro1.DocumentEdited = true;
            ICollection<ElementId> added = data.GetAddedElementIds();
            ICollection<ElementId> deleted = data.GetDeletedElementIds();
            ICollection<ElementId> modified = data.GetModifiedElementIds();

            var actions = new List<IBIMProUpdaterCommand>();
            if (IsFieldPointUpdaterEnabled)
                actions.Add(FieldPoint_UpdaterAction.Create(added, deleted, modified));
            actions.Add(HangerAttachment_UpdaterAction.Create(added, deleted, modified));

            foreach (IBIMProUpdaterCommand action in actions.Where(a => a != null))
            {
                try
                {
                    action.Doc = doc;
                    if (action.isUpdateNeeded())
                        action.performUpdate(doc);
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex, $"{action.Name} failed.");
                }
            }
        }

        public UpdaterId GetUpdaterId() => _updaterId;

        public string GetUpdaterName() => "BIMPro Updater";

        public string GetAdditionalInformation() => "Keeps field points and hanger attachments with the elements they belong to.";

        public ChangePriority GetChangePriority() => ChangePriority.MEPSystems;
    }
}
