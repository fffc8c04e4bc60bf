using Autodesk.Revit.DB;
using ObroLix.ProjectManagement.UI;
using PriraFen.Controllers_2_5;

namespace Revit_Core.Application
{
    /// <summary> Making packages of a job on the fabrication server. </summary>
    public static class PackageManager
    {
        /// <summary>
        /// Asks the user for a new package of the job (name, due date, workflow, site) and makes
        /// it on the server; the package as the server made it, or null when the user cancels or
        /// the server refuses.
        /// </summary>
        public static Package CreatePackage(int jobId)
        {
            var dialog = new RunPackagesEditPackageDlg(jobId);
            dialog.ShowDialog();
            return dialog.DialogResult == true ? Package.PostOne(dialog.Package) : null;
        }
    }
}
