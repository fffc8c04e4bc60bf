using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using Autodesk.Revit.DB;
using HangerWorks_Legacy.Tests.Commands;
using HangerWorks_Legacy.Tests.MelleVik;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.ViewModels;
using Xunit;

namespace HangerWorks_Legacy.Tests.ObroLix
{
    /// <summary> Setup > Settings: what the dialog's controls set, as Save stores it (the dialog itself is WPF). </summary>
    [Collection(EngineeringCalculationsTests.StartedApp)]
    public class SettingsVMTests
    {
        public SettingsVMTests() => EngineeringCalculationsTests.StartApp();

        /// <summary>
        /// The settings are built as Load builds them and handed to Instance through its cache (its version
        /// check names WPF).
        /// </summary>
        static ProjectSettings cachedSettings(out Document doc)
        {
            doc = Models.Open("{ 'levels': [ { 'name': 'L1', 'elevation': 0 } ] }");
            var settings = (ProjectSettings)typeof(ProjectSettings).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance,
                null, new[] { typeof(Document) }, null).Invoke(new object[] { doc });
            Commands.Models.CacheSettings(doc, settings);
            return settings;
        }

        /// <summary> Store runs in the command's transaction. </summary>
        [Fact]
        public void SaveStoresWhatTheControlsSet()
        {
            var settings = cachedSettings(out var doc);

            var vm = new SettingsVM(doc);
            vm.IsEnableSeismicCalculations = true;
            vm.RodCutLengthPrecisionString = "1/16\"";
            vm.StrutCutLengthPrecisionString = "6\"";
            vm.NumberingMark = "001";
            vm.Decks.Single().DeckThickness = 0.5;
            var hidden = vm.PrefabIdColumnNames.First();
            hidden.IsVisible = false;
            using (var t = new Transaction(doc))
            {
                t.Start("Settings");
                vm.Store();
                t.Commit();
            }

            Assert.True(settings.IsEnableSeismicCalculations);
            Assert.Equal(new[] { 0.0625, 6.0 }, new[] { settings.CutLengthPrecision, settings.StrutCutLengthPrecision });
            Assert.Equal("001", settings.NumberingMark);
            Assert.Equal(0.5, settings.Decks.Single().DeckThickness);
            Assert.DoesNotContain(hidden.Header, settings.VisiblePrefabIdColumnNames);
            Assert.Contains(vm.PrefabIdColumnNames.Last().Header, settings.VisiblePrefabIdColumnNames);
        }

        /// <summary>
        /// Under a comma-decimal culture the stored precisions still show as their fractions, and a
        /// system family the model no longer holds is dropped before the dialog copies the list.
        /// </summary>
        [Fact]
        public void OpenShowsStoredPrecisionsUnderACommaCultureAndSaveKeepsTheValidatedFamilies()
        {
            var settings = cachedSettings(out var doc);
            (settings.CutLengthPrecision, settings.StrutCutLengthPrecision) = (0.0625, 0.5);
            settings.MechanicalSystemFamilies.Add(new MechanicalSystemFamily { Name = "Gone", MechanicalSystemFamilyType = MechanicalSystemFamilyType.Duct, LabelColor = "#BD3503" });

            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                var vm = new SettingsVM(doc);
                Assert.Equal(new[] { "1/16\"", "1/2\"" }, new[] { vm.RodCutLengthPrecisionString, vm.StrutCutLengthPrecisionString });
                vm.RodCutLengthPrecisionString = "1/4\"";
                using (var t = new Transaction(doc))
                {
                    t.Start("Settings");
                    vm.Store();
                    t.Commit();
                }
            }
            finally { Thread.CurrentThread.CurrentCulture = culture; }

            Assert.Equal(0.25, settings.CutLengthPrecision);
            Assert.DoesNotContain(settings.MechanicalSystemFamilies, f => f.Name == "Gone");
        }

        /// <summary>
        /// A catalog the project disabled offers none of its rods to the system rules (the dialog's
        /// catalogs are copies with the project's overrides applied).
        /// </summary>
        [Fact]
        public void ACatalogTheProjectDisabledOffersNoRodsToTheRules()
        {
            var settings = cachedSettings(out var doc);
            settings.CatalogSettings.Settings.Add(new ComponentSettingsData { CatalogName = "Generic", SheetName = "DisabledCatalogPlaceHolder", Enabled = false });

            Assert.Equal(new double?[] { null }, new SettingsVM(doc).SystemComponentRulesVM.RodDiameterItems.Select(x => x.Value));
        }
    }
}
