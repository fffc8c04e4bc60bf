/*
 * Shows the settings window modally while a transaction is open, so anything it writes to the
 * document is committed as one step after it closes.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.BRATERIO.Revit.Views;
using BradeLia.Logging;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Extensions;
using System.Windows;

namespace MelleVik.Commands
{
    public class Settings
    {
        /// <summary>
        /// Opens a settings page to choose units.  Continue to execute the command if not failed.
        /// </summary>
        internal Result Run(Document Doc)
        {
            using (Transaction trans = new Transaction(Doc))
            {
                trans.Start("BRATERIO HangerWorks - Settings");

                SettingsView settingsView = new SettingsView(Doc);
                // The owner is set so that CenterOwner centers the window over the application
                // window.
                WindowOwnerHelper.SetOwnerToApplicationWindow(settingsView);
                settingsView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                settingsView.ShowDialog();

                // The commit runs however the dialog was closed, because the ShowDialog result is
                // not checked.
                trans.CommitAndLog();
            }
            return Result.Succeeded;
        }
    }
}
