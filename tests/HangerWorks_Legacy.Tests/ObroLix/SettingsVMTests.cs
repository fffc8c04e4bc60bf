using System.Linq;
using System.Reflection;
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
        /// check names WPF); Store runs in the command's transaction.
        /// </summary>
        [Fact]
        public void SaveStoresWhatTheControlsSet()
        {
            var doc = Models.Open("{ 'levels': [ { 'name': 'L1', 'elevation': 0 } ] }");
            var settings = (ProjectSettings)typeof(ProjectSettings).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance,
                null, new[] { typeof(Document) }, null).Invoke(new object[] { doc });
            Commands.Models.CacheSettings(doc, settings);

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
    }
}
