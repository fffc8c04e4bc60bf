using System;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Application;
using PriraFen.Controllers_2_5;
using Settings = ObroLix.HELPERS.Application.BimProExtensibleStorageManager.Settings;

namespace ObroLix.HELPERS.Extensions
{
    /// <summary>
    /// The job and package the model is assigned to, as the model's extensible storage keeps them
    /// (the jobs dialog writes them); null when none is.
    /// </summary>
    public static class JobExtensions
    {
        public static Job GetAssignedJob(this Document doc)
        {
            int? id = idOf(Settings.JobID);
            return id == null ? null : new Job { Id = id, JobName = stored(Settings.JobName), JobNumber = stored(Settings.JobNumber) };
        }

        public static Package GetAssignedPackage(this Document doc, int? jobId)
        {
            int? id = idOf(Settings.PackageID);
            return id == null || jobId == null ? null : new Package { Id = id, JobId = jobId, PackageName = stored(Settings.PackageName) };
        }

        private static string stored(Settings setting) => BimProExtensibleStorageManager.Instance.GetValue(setting)?.ToString();

        private static int? idOf(Settings setting) => int.TryParse(stored(setting), out int id) && id > 0 ? id : (int?)null;
    }
}
