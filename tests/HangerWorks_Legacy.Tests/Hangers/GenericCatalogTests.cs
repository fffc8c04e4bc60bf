using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using Autodesk.Revit.DB;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using SydeNor.Data;
using Xunit;
using Models = HangerWorks_Legacy.Tests.Commands.Models;

namespace HangerWorks_Legacy.Tests.Hangers
{
    /// <summary>
    /// Placement's choice of parts from the Generic catalog (Catalogs.Generic.xlsx) and the family
    /// types it makes of them from Types.Generic.xlsx.
    /// </summary>
    [Collection(global::HangerWorks_Legacy.Tests.MelleVik.EngineeringCalculationsTests.StartedApp)]
    public class GenericCatalogTests
    {
        /// <summary> A 2 in pipe, a 1 in conduit and the channel strut's family with its Default type. </summary>
        private const string model = @"{
  'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' }, { 'name': 'EMT', 'kind': 'conduit', 'shape': 'round' } ],
  'curves': [
    { 'key': 'pipe', 'kind': 'pipe', 'type': 'Standard', 'start': [0, 0, 10], 'end': [10, 0, 10], 'diameter': 0.16666666666666666 },
    { 'key': 'conduit', 'kind': 'conduit', 'type': 'EMT', 'start': [0, 5, 10], 'end': [10, 5, 10], 'diameter': 0.08333333333333333 } ],
  'families': [ { 'name': 'HW Channel Strut', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'Default',
      'parameters': { 'Type Comments': '', 'Part Number': '', 'Profile Height': 0, 'Double Strut': { 'value': 1, 'type': 'integer' } } } ] } ]
}";

        public GenericCatalogTests() => global::HangerWorks_Legacy.Tests.MelleVik.EngineeringCalculationsTests.StartApp();

        class Graph : IProjectSettings
        {
            public List<string> EnabledLevelUniqueIds() => new List<string>();
            public double HangerVerticalProximity => 1;
        }

        /// <summary> The document's settings, as the catalog's choices read them (see Models.CacheSettings). </summary>
        private static ProjectSettings settingsOf(Document doc)
        {
            var settings = Models.CacheSettings(doc, (ProjectSettings)FormatterServices.GetUninitializedObject(typeof(ProjectSettings)));
            settings.CatalogSettings = new HangerComponentCatalogSettings();
            settings.SystemComponentRules = new SystemComponentRules(settings);
            settings.PipeInsulationDetails = new List<InsulationDetail>();
            settings.AllowableDeflection = "L/360";
            settings.StrutCutLengthPrecision = 0.25;
            return settings;
        }

        private static ConnectableBase connectable(Document doc, System.Type type)
        {
            var graph = new SystemGraphCollection(doc, SystemMappingManager.Instance(doc), new Graph());
            graph.AddConnectables(new FilteredElementCollector(doc).OfClass(type).ToElementIds().ToList());
            return (ConnectableBase)graph.ConnectableDict.Values.Single();
        }

        /// <summary>
        /// The rods of the catalog give the enabled rod diameters; a project that disables one
        /// leaves the catalog, and so every other project, as it was.
        /// </summary>
        [Fact]
        public void TheRodDiametersAreTheEnabledRodsOfTheProject()
        {
            Document doc = Models.Open(model);
            settingsOf(doc).CatalogSettings.Settings.Add(new ComponentSettingsData { CatalogName = "Generic", SheetName = "Rod", ComponentName = "Threaded Rod 1/2 in", Enabled = false });
            Assert.Equal(new[] { 0.375 }, Standards.GetEnabledRodDiameters(doc));

            Document other = Models.Open(model);
            settingsOf(other);
            Assert.Equal(new[] { 0.375, 0.5 }, Standards.GetEnabledRodDiameters(other));
        }

        /// <summary>
        /// A brace's anchor, and a seismic support's, takes the hanger's rod: with the project's
        /// cast-in 1/2 in anchor disabled, a 1/2 in rod under a new deck falls back to the
        /// post-installed 1/2 in one.
        /// </summary>
        [Fact]
        public void ABraceAnchorFallsBackToAnExistingAnchorOfItsRod()
        {
            Document doc = Models.Open(model);
            var settings = settingsOf(doc);
            settings.Decks = new List<Deck>();
            settings.CatalogSettings.Settings.Add(new ComponentSettingsData { CatalogName = "Generic", SheetName = "Anchor", ComponentName = "Cast-In Anchor 1/2 in", Enabled = false });
            GlobalSettings.Instance.IsCalculationEnabled = false;
            try
            {
                Standards.GetSeismicSupportSymbol(settings, doc, 10, 10, 10, 0.5 / 12, 0, 10, 12, 10, null, 45,
                    out HangerComponent anchor, out _, out _, out _, out _, out _);
                Assert.Equal("Post-Installed Anchor 1/2 in", anchor.Name);
                HangerFamilySymbolManager.GetAnchorElementId(settings, doc, 10, 10, 10, 0.5 / 12, out HangerComponent supportAnchor, out _, out _);
                Assert.Equal("Post-Installed Anchor 1/2 in", supportAnchor.Name);
            }
            finally
            {
                GlobalSettings.Instance.IsCalculationEnabled = true;
            }
        }

        /// <summary>
        /// A pipe's lower attachment is the clevis of its trade size that takes the anchor's rod and
        /// carries the load (kg); a conduit's is the clamp of its size.
        /// </summary>
        [Fact]
        public void APipeGetsTheClevisOfItsSizeAndRodAndAConduitItsClamp()
        {
            Document doc = Models.Open(model);
            var settings = settingsOf(doc);
            var rules = settings.SystemComponentRules;
            var pipe = connectable(doc, typeof(Autodesk.Revit.DB.Plumbing.Pipe));

            var clevis = rules.GetSingleHangerLowerAttachmentComponent(doc, pipe, pipe.GetApparentTradeSize(settings, false), 100, 0.375);
            Assert.Equal(("Clevis Hanger 2 in", "HW Hanger Clamp - Standard Clevis"), (clevis.Name, clevis.Family));
            // AISC 360-16 J3.6 for its 3/8 in A36 rod: 0.75 Fu Ab / 2.00, in lb, the catalog's in kg.
            Assert.Equal(System.Math.Floor(0.75 * 58000 * System.Math.PI * 0.375 * 0.375 / 4 / 2.00) * 0.45359237, clevis.Capacity, 6);
            Assert.Null(rules.GetSingleHangerLowerAttachmentComponent(doc, pipe, 2, 100, 0.5));
            Assert.Null(rules.GetSingleHangerLowerAttachmentComponent(doc, pipe, 2.5, 100, 0.375));
            Assert.Null(rules.GetSingleHangerLowerAttachmentComponent(doc, pipe, 2, 1100, 0.375));

            Assert.Equal("Conduit Clamp 1 in", rules.GetSingleHangerLowerAttachmentComponent(doc, connectable(doc, typeof(Autodesk.Revit.DB.Electrical.Conduit)), 1, 100, 0.375).Name);
        }

        /// <summary>
        /// A trapeze takes the channel strut when its rods may be any of the strut's, none when they
        /// must be another size; the strut's family type gets its values from Types (the profile
        /// height in inches, in feet in the model).
        /// </summary>
        [Fact]
        public void ATrapezeTakesTheChannelStrutWithItsProfileFromTypes()
        {
            Document doc = Models.Open(model);
            settingsOf(doc);
            var loads = new Dictionary<int, List<PointLoad>> { { 1, new List<PointLoad> { new PointLoad(false, 50, 1) } } };
            double span = 2;
            GlobalSettings.Instance.IsCalculationEnabled = false;
            try
            {
                var strategy = new MinimumCostSizingStrategy(doc);
                var strut = strategy.GetOptimalStrutCriteriaForHangerLoads(s => loads, ref loads, ref span, new Dictionary<int, bool> { { 1, false } }, new List<double> { 0.5 })[1].Strut;
                Assert.Equal("Channel Strut 1-5/8 in 12 ga", strut.Name);
                Assert.Empty(strategy.GetOptimalStrutCriteriaForHangerLoads(s => loads, ref loads, ref span, new Dictionary<int, bool> { { 1, false } }, new List<double> { 0.625 }));

                ElementId id = ElementId.InvalidElementId;
                double profileHeight = 0;
                using (var transaction = new Transaction(doc, "place"))
                {
                    transaction.Start();
                    id = Standards.GetMultipleHangerLowerAttachmentElementId(doc, strut, out profileHeight);
                    transaction.Commit();
                }
                var type = (FamilySymbol)doc.GetElement(id);
                Assert.Equal(("Strut - Generic - Channel Strut 1-5/8 in 12 ga", "HW Channel Strut"), (type.Name, type.LookupParameter("Type Comments").AsString()));
                Assert.Equal("Channel Strut 1-5/8 in 12 ga", type.LookupParameter("Part Number").AsString());
                Assert.Equal(0, type.LookupParameter("Double Strut").AsInteger());
                Assert.Equal(1.625 / 12, profileHeight, 9);
            }
            finally
            {
                GlobalSettings.Instance.IsCalculationEnabled = true;
            }
        }
    }
}
