/*
 * Holds the update-notification state for one dialog. The constructor takes a list of product
 * versions, or fetches one when none is passed. It keeps the first entry as the newest version and
 * builds a display string from it. It then picks a default suppression period of one day. Choosing
 * a number of days writes an expiry time straight into the shared settings object, so the settings
 * must be non-null before construction. Download and release-notes links fall back to fixed pages
 * when the newest version has none.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia;
using BradeLia.Fab.Authentication;
using BradeLia.XMLSettings;
using BradeLia.ViewModels;
using ZalraVel;
using System.Windows;
using NLog;
using NLog.LayoutRenderers;

namespace EvteRex.DataModels.BradeLiaUpdates
{
    public class BradeLiaUpdates_Model : IViewModel
    {
        /// <summary>
        /// Keys are the day counts that SelectedDays accepts, and values are the labels shown for
        /// them.
        /// </summary>
        public Dictionary<int, string> SuppressionOptions { get; } = new Dictionary<int, string> { { 1, "1 day" }, { 7, "7 day" }, { 30, "30 day" } };

        private SettingsXML<BradeLiaUpdatesSettings> _notificationSettings;
        private ProductVersion _mostRecentVersion;

        private int _selectedDays;

        private List<ProductVersion> _productVersions = new List<ProductVersion>();

        public string SelectedDuration { get; set; }

        public ProductVersion MostRecentVersion => _mostRecentVersion;
        /// <summary>
        /// The fallback is used when there is no newest version or its link is null, empty or
        /// whitespace.
        /// </summary>
        public string DownloadUrl => !string.IsNullOrWhiteSpace(_mostRecentVersion?.DownloadUrl) ? _mostRecentVersion.DownloadUrl : "https://www.vendor.example/downloads/";
        public string ReleaseNotesUrl => !string.IsNullOrWhiteSpace(_mostRecentVersion?.ReleaseNotesUrl) ? _mostRecentVersion.ReleaseNotesUrl : "https://support.vendor.example/portal/en/community/bim-releases";
        /// <summary>
        /// Checks every fetched version, not only the newest, so one critical entry anywhere marks
        /// the whole update as critical.
        /// </summary>
        public bool IsCriticalUpdate => _productVersions.Any(p => p.IsCritical == true);

        public string ProductVersionEntry { get; set; }
        public string Version { get; set; }

        public BradeLiaUpdates_Model(SettingsXML<BradeLiaUpdatesSettings> settings, Version _assembly, string revitVersionNumber, List<ProductVersion> productVersions = null)
        {
            _notificationSettings = settings;

            // Versions passed in by the caller skip the fetch.
            _productVersions = productVersions == null ? ProductVersion.GetLatestProducts(_assembly, revitVersionNumber) : productVersions;

            // The first entry counts as the newest version, and an empty list leaves it null.
            _mostRecentVersion = _productVersions?.FirstOrDefault();

            string version = _mostRecentVersion == null || string.IsNullOrWhiteSpace(_mostRecentVersion.Version) ? string.Empty : _mostRecentVersion.Version;
            // DateTime.MinValue counts as no release date, so nothing is shown for it.
            string date = _mostRecentVersion == null || DateTime.MinValue == _mostRecentVersion.ReleaseDate ? string.Empty : _mostRecentVersion.ReleaseDate.ToString("yyyy-MM-dd");
            string message = _mostRecentVersion == null || string.IsNullOrWhiteSpace(_mostRecentVersion.Message) ? "Check Downloads page for new version." : _mostRecentVersion.Message;

            // The entry is the version, then a tab and the date as year-month-day if there is a
            // date, then a new line and the message. The message is never empty because of its
            // fallback text.
            ProductVersionEntry = version;
            if (!string.IsNullOrEmpty(date)) { ProductVersionEntry += "\t" + date; }
            if (!string.IsNullOrEmpty(message)) { ProductVersionEntry += Environment.NewLine + message; }

            // Goes through the setter, so a fresh model already stores an expiry of now plus one
            // day.
            SelectedDays = 1;
        }

        public int SelectedDays
        {
            get => _selectedDays;
            // Every assignment resets the expiry from the current time. Picking 7 stores now plus
            // 7 days, and picking it again later pushes the expiry further out.
            set
            {
                _selectedDays = value;
                _notificationSettings.XMLSettings.SuppressionExpirationDate = DateTime.Now.AddDays(value);
            }
        }
    }
}
