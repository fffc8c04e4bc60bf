/*
 * Checks the update notice model: the text of the release entry, the critical flag, the download
 * link, and how long the notice is snoozed. Settings are stored in a uniquely named temp file.
 * Setting SelectedDays writes a new suppression expiry into those settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BradeLia.Fab.Authentication;
using BradeLia.XMLSettings;
using EvteRex.DataModels.BradeLiaUpdates;
using Xunit;

namespace HangerWorks_Legacy.Tests.UiModules
{
    public class UpdatesTests
    {
        [Fact]
        public void UpdateNoticeShowsTheNewestReleaseAndSnoozesForTheChosenDays()
        {
            // A new GUID in the file name keeps each run's stored suppression date separate.
            var settings = new SettingsXML<BradeLiaUpdatesSettings>(Path.Combine(Path.GetTempPath(), "updates_" + Guid.NewGuid().ToString("N")));
            var versions = new List<ProductVersion>
            {
                new ProductVersion { Version = "5.2.1", ReleaseDate = new DateTime(2024, 3, 4), DownloadUrl = "http://127.0.0.1/d" },
                new ProductVersion { Version = "5.2.0", IsCritical = true },
            };
            // The running version, 5.1, is older than both listed releases.
            var model = new BradeLiaUpdates_Model(settings, new Version(5, 1), "2024", versions);

            // The entry shows the first listed release's version and date, separated by a tab, and
            // then a fixed line of advice on its own line.
            Assert.Equal("5.2.1\t2024-03-04" + Environment.NewLine + "Check Downloads page for new version.", model.ProductVersionEntry);
            // Only 5.2.0 is marked critical, yet the notice counts as critical.
            Assert.True(model.IsCriticalUpdate);
            Assert.Equal("http://127.0.0.1/d", model.DownloadUrl);
            // Without any choice made, the notice is snoozed for about one day from now.
            Assert.InRange(settings.XMLSettings.SuppressionExpirationDate, DateTime.Now.AddHours(23), DateTime.Now.AddDays(1));
            model.SelectedDays = 30;
            Assert.InRange(settings.XMLSettings.SuppressionExpirationDate, DateTime.Now.AddDays(29.9), DateTime.Now.AddDays(30));
        }
    }
}
