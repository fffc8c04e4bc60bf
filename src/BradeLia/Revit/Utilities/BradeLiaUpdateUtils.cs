using System;
using System.Collections.Generic;
using BradeLia.Fab.Authentication;
using BradeLia.Revit.Application;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using EvteRex.DataModels.BradeLiaUpdates;
using EvteRex.UI;

namespace BradeLia.Revit.Utilities
{
    /// <summary>
    /// The BRADELIA Updates dialog: the releases newer than the installed add-in, and how long to
    /// snooze the notice. The snooze is kept in the settings folder.
    /// </summary>
    public static class BradeLiaUpdateUtils
    {
        /// <summary>
        /// At startup: shows the dialog when a newer release exists and the snooze has run out, or
        /// the release is critical. Without versions handed in they are fetched.
        /// </summary>
        public static void CheckNotifications(List<ProductVersion> productVersions)
        {
            var settings = new SettingsXML<BradeLiaUpdatesSettings>(RevitRunTime.SettingsFileLocation);
            bool snoozed = DateTime.Now < settings.XMLSettings.SuppressionExpirationDate;
            var model = new BradeLiaUpdates_Model(settings, typeof(BradeLiaUpdateUtils).Assembly.GetName().Version, RevitRunTime.BradeLiaApp?.RevitVersionNumber, productVersions);
            if (model.MostRecentVersion != null && (!snoozed || model.IsCriticalUpdate))
                showDialog(settings, model);
        }

        /// <summary>
        /// From the button: shows the dialog whether or not there is a newer release.
        /// </summary>
        public static void CheckUpdates(string settingsFolder)
        {
            var settings = new SettingsXML<BradeLiaUpdatesSettings>(settingsFolder);
            showDialog(settings, new BradeLiaUpdates_Model(settings, typeof(BradeLiaUpdateUtils).Assembly.GetName().Version, RevitRunTime.BradeLiaApp?.RevitVersionNumber));
        }

        /// <summary>
        /// The snooze chosen is saved when the dialog is confirmed.
        /// </summary>
        private static void showDialog(SettingsXML<BradeLiaUpdatesSettings> settings, BradeLiaUpdates_Model model)
        {
            if (new RunBradeLiaUpdatesDlg(model).ShowDialog() == true)
                settings.SerializeToXML();
        }

        public static IntPtr GetIconLight(bool large, List<ProductVersion> productVersions) => EmbeddedResource.Update_32.IntPtr;

        public static IntPtr GetIconDark(bool large, List<ProductVersion> productVersions) => EmbeddedResource.Update_32.IntPtr;
    }
}
