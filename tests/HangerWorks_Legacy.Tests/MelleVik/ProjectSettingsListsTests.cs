using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using HangerWorks_Legacy.Tests.Commands;
using MelleVik.HELPERS.Reports.Models;
using Xunit;

namespace HangerWorks_Legacy.Tests.MelleVik
{
    /// <summary> The project settings' dropdowns, read from the list sheets of the calculation workbooks. </summary>
    [Collection(EngineeringCalculationsTests.StartedApp)]
    public class ProjectSettingsListsTests
    {
        public ProjectSettingsListsTests() => EngineeringCalculationsTests.StartApp();

        /// <summary>
        /// New settings for a document with a level, built as Load builds them (Instance's version check
        /// names WPF): the lists, and the level's new deck made from them.
        /// </summary>
        [Fact]
        public void NewSettingsTakeTheListsAndMakeADeckForEachLevel()
        {
            var doc = Models.Open("{ 'levels': [ { 'name': 'L1', 'elevation': 0 } ] }");
            var settings = (ProjectSettings)typeof(ProjectSettings).GetConstructor(BindingFlags.NonPublic | BindingFlags.Instance,
                null, new[] { typeof(Document) }, null).Invoke(new object[] { doc });

            Assert.Equal(new[] { "L/360", "L/240" }, settings.AllowableDeflections);
            Assert.Equal(360, settings.AllowableDeflectionDenominator);
            Assert.Equal(new[] { "Normalweight", "Sand-lightweight", "All-lightweight" }, settings.BaseMaterialTypes);
            Assert.Equal(new[] { "Uncracked", "Cracked" }, settings.ConcreteStates);
            Assert.Equal(new[] { 2500.0, 3000, 4000, 5000 }, settings.ConcreteStrengths);
            Assert.Equal(new[] { "Wood Formed", "Steel Deck Soffit" }, settings.DeckProfiles);
            Assert.Equal(new[] { 3.25 / 12, 4.5 / 12, 0.5 }, Deck.AllDeckThicknesses);

            var deck = Assert.Single(settings.Decks);
            Assert.Equal(new object[] { "Normalweight", "Cracked", 2500.0, "Wood Formed", 3.25 / 12 },
                new object[] { deck.BaseMaterialType, deck.ConcreteState, deck.ConcreteStrength, deck.DeckProfile, deck.DeckThickness });
        }

        /// <summary> Load on a document with a pipe and a duct system type lists both, with their kinds, beside Electrical. </summary>
        [Fact]
        public void LoadListsThePipeAndDuctSystemTypesAmongTheMechanicalSystemFamilies()
        {
            var doc = Models.Open("{ 'systemTypes': [ { 'name': 'Hot Water', 'kind': 'pipe' }, { 'name': 'Supply Air', 'kind': 'duct' } ] }");
            var settings = (ProjectSettings)typeof(ProjectSettings).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { doc });

            Assert.Equal(new[] { "Supply Air: Duct", "Hot Water: Piping", "Electrical: Electrical" },
                settings.MechanicalSystemFamilies.Select(x => x.Name + ": " + x.SystemType));
        }

        /// <summary> The Prefab ID columns the user left visible are stored with the model and read back as they were. </summary>
        [Fact]
        public void StoredVisiblePrefabIdColumnsAreReadBackAsChosen()
        {
            var doc = Models.Open("{ 'levels': [ { 'name': 'L1', 'elevation': 0 } ] }");
            var load = typeof(ProjectSettings).GetMethod("Load", BindingFlags.NonPublic | BindingFlags.Static);
            var settings = (ProjectSettings)load.Invoke(null, new object[] { doc });
            settings.VisiblePrefabIdColumnNames = new List<string> { "Family", "Comments" };
            using (var transaction = new Transaction(doc, "Settings"))
            {
                transaction.Start();
                settings.Store(doc);
                transaction.Commit();
            }

            Assert.Equal(new[] { "Family", "Comments" }, ((ProjectSettings)load.Invoke(null, new object[] { doc })).VisiblePrefabIdColumnNames);
        }
    }
}
