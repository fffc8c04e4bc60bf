/*
 * Tests XML settings files in a per-test temp folder that Dispose removes. A settings class is
 * saved and read back through the file named after its type and model. A class that declares a
 * previous type rebuilds itself from an older file, and an unparsable file yields default
 * settings.
 */
using System;
using System.Collections.Generic;
using System.IO;
using BradeLia.Maths.Units;
using BradeLia.XMLSettings;
using Xunit;

namespace HangerWorks_Legacy.Tests.BradeLia
{
    public class SettingsXMLTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own folder.
        /// </summary>
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "hwl-settings-" + Guid.NewGuid().ToString("N"));

        public void Dispose() { if (Directory.Exists(_folder)) Directory.Delete(_folder, true); }

        public class SpacingSettings : ISettingsXML
        {
            public BRADELIA_Version SettingsVersion { get; set; }
            /// <summary>
            /// This default reads back as Value 8, which is checked before anything is saved.
            /// </summary>
            public Length Spacing { get; set; } = new Length(8, LengthUnits.FractionalFootInches);
            public List<string> History { get; set; } = new List<string>();
        }

        public class OldNames { public BRADELIA_Version SettingsVersion { get; set; } public string Name { get; set; } }

        public class NewNames : ISettingsXML, IClassForwardsCompatible
        {
            public BRADELIA_Version SettingsVersion { get; set; }
            public List<string> Names { get; set; } = new List<string>();
            /// <summary>
            /// A minimum compatible version of 99.0 puts the file written with major version 1
            /// below it, so that file is read as OldNames and passed to BuildFromOldVersion.
            /// </summary>
            public BRADELIA_Version MiniumCompatibleVersion => new BRADELIA_Version(new Version(99, 0));
            public Type GetPreviousType(BRADELIA_Version version) => typeof(OldNames);
            /// <summary>
            /// Copies the old single Name into the Names list.
            /// </summary>
            public void BuildFromOldVersion<T>(T oldClass, string folderPath) => Names.Add(((OldNames)(object)oldClass).Name);
        }

        [Fact]
        public void SettingsRoundTripThroughTheFileOfTheirModel()
        {
            var settings = new SettingsXML<SpacingSettings>(_folder, "Model", "");
            Assert.Equal(8, settings.XMLSettings.Spacing.Value);
            settings.XMLSettings.Spacing = new Length(250, LengthUnits.Millimeters);
            settings.XMLSettings.History.Add("user");
            settings.SerializeToXML();

            // The file is named with the type name, an underscore, then the model name. Without a
            // model name, as in the NewNames test, the file is the type name alone.
            Assert.Equal(Path.Combine(_folder, "SpacingSettings_Model.xml"), settings.FilePath);
            var read = new SettingsXML<SpacingSettings>(_folder, "Model").XMLSettings;
            // The length is stored with its units, so 250 mm comes back in millimeters, within 9
            // decimals.
            Assert.Equal(250, read.Spacing.ConvertTo(LengthUnits.Millimeters), 9);
            Assert.Equal(LengthUnits.Millimeters, read.Spacing.Units);
            Assert.Equal(new[] { "user" }, read.History);
            Assert.Equal(0, read.SettingsVersion.CompareTo(SettingsXML<SpacingSettings>.CurrentVersion));
            // another model's file is another file
            Assert.Empty(new SettingsXML<SpacingSettings>(_folder, "Other").XMLSettings.History);
        }

        [Fact]
        public void AnOlderFileIsReadAsThePreviousTypeAndADamagedOneGivesDefaults()
        {
            Directory.CreateDirectory(_folder);
            string path = Path.Combine(_folder, "NewNames.xml");
            File.WriteAllText(path, "<NewNames><SettingsVersion><Major>1</Major></SettingsVersion><Name>kept</Name></NewNames>");
            Assert.Equal(new[] { "kept" }, new SettingsXML<NewNames>(_folder).XMLSettings.Names);

            // Truncated XML can't be parsed, and the result is default settings with an empty
            // Names list, not an exception.
            File.WriteAllText(path, "<NewNames><Names>");
            Assert.Empty(new SettingsXML<NewNames>(_folder).XMLSettings.Names);
        }
    }
}
