/*
 * Checks that GlobalSettings saved with Store reads back from its JSON file with the stored values
 * kept. Paths that are not stored are rebuilt from SupportPath when the file is read: the
 * versioned resource folder, the system mappings file, the engineering report pages and the clamp
 * detail file.
 */
using System.IO;
using Newtonsoft.Json;
using SydeNor.Data;
using Xunit;

namespace HangerWorks_Legacy.Tests.SydeNor
{
    public class SettingsTests
    {
        [Fact]
        public void StoredSettingsLoadBackWithPathsUnderTheSupportFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            // SettingsFilePath is static, so Store writes here and not to the user's own file; the
            // random temp folder keeps each run apart.
            GlobalSettings.SettingsFilePath = Path.Combine(dir, "Default.setup");
            var settings = new GlobalSettings { SupportPath = Path.Combine(dir, "Support"), IsCalculationEnabled = false };

            settings.Store(createBackup: false);

            // The file is read with plain Json.NET rather than a GlobalSettings loader, so the
            // assertions check what the file itself holds.
            var loaded = JsonConvert.DeserializeObject<GlobalSettings>(File.ReadAllText(GlobalSettings.SettingsFilePath), new JsonSerializerSettings { TypeNameHandling = TypeNameHandling.Auto });
            Assert.False(loaded.IsCalculationEnabled);
            Assert.Equal(settings.SupportPath, loaded.SupportPath);
            // The version folder is SupportPath plus "v" and the assembly's four-part version, so
            // the derived paths change whenever the assembly version does.
            var version = Path.Combine(dir, "Support", "v" + typeof(GlobalSettings).Assembly.GetName().Version);
            Assert.Equal(version, loaded.ResourceFolderPath);
            Assert.Equal(Path.Combine(dir, "Support", "SystemMappings.json"), loaded.SystemMappingsFilePath);
            Assert.StartsWith(version, loaded.EngineeringReportPath.SectionTitlePage);
            Assert.StartsWith(version, loaded.HangerDetailClampFilePath);
            // The report paths are absent from the file, yet they were filled in above, so they
            // are rebuilt on load and never come from stored text.
            Assert.DoesNotContain("EngineeringReportPath", File.ReadAllText(GlobalSettings.SettingsFilePath));
            Directory.Delete(dir, true);
        }
    }
}
