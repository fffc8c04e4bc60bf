using System;
using Autodesk.Revit.DB;

namespace ObroLix.HELPERS.Updaters
{
    /// <summary>
    /// An updater that does nothing, registered under the id of a retired one, so models saved with
    /// that id open without Revit's missing-updater warning.
    /// </summary>
    internal class EmptyUpdaterForMissingUpdaterSuppression : IUpdater
    {
        private readonly string _name;
        private readonly UpdaterId _updaterId;

        public EmptyUpdaterForMissingUpdaterSuppression(string name, AddInId addInId, Guid guid)
        {
            _name = name;
            _updaterId = new UpdaterId(addInId, guid);
        }

        public void Execute(UpdaterData data)
        {
        }

        public UpdaterId GetUpdaterId() => _updaterId;

        public string GetUpdaterName() => _name;

        public string GetAdditionalInformation() => _name + " (retired; does nothing)";

        public ChangePriority GetChangePriority() => ChangePriority.Annotations;
    }
}
