/*
 * Builds pipe models from JSON and checks the MepSystems layer. SystemGraphCollection joins pipes
 * into runs and hangs them on a trapeze hanger's tiers. SystemGroupInfo reports each hanger with
 * the pipe sizes it carries, and SystemMappingManager merges stored mappings with the model's
 * families and guesses pipe materials. Each test opens its own document; the graph tests pass a
 * minimal IProjectSettings, while the report test edits the cached settings instead. The
 * constructor starts the app, and the started-app collection keeps these tests from running in
 * parallel with the others in it.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using MelleVik.HELPERS.Reports.ParameterDefinitions;
using MelleVik.MepSystems;
using Xunit;
using Models = HangerWorks_Legacy.Tests.Commands.Models;

namespace HangerWorks_Legacy.Tests.MelleVik
{
    /// <summary> The connectables of the MepSystems graph and their system mappings, built from pipes of a stand-in model. </summary>
    [Collection(EngineeringCalculationsTests.StartedApp)]
    public class MepSystemsTests
    {
        /// <summary>
        /// p2 ends at x 10 where p1 begins, so the two join end to end in Chilled Water. "pvc" is
        /// in no system and carries its own Material, Schedule/Type and an unknown Material
        /// Specification. "cpvc" is in no system, and only its type name hints at its material.
        /// </summary>
        const string Pipes = @"{
  'title': 'Pipes', 'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'systemTypes': [ { 'name': 'Chilled Water', 'abbreviation': 'CHW', 'classification': 'SupplyHydronic' } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' }, { 'name': 'CPVC Drain', 'kind': 'pipe', 'shape': 'round' } ],
  'curves': [
    { 'key': 'p1', 'kind': 'pipe', 'type': 'Standard', 'system': 'Chilled Water', 'start': [10, 0, 10], 'end': [20, 0, 10], 'diameter': 0.5 },
    { 'key': 'p2', 'kind': 'pipe', 'type': 'Standard', 'system': 'Chilled Water', 'start': [0, 0, 10], 'end': [10, 0, 10], 'diameter': 0.5 },
    { 'key': 'pvc', 'kind': 'pipe', 'type': 'Standard', 'start': [0, 5, 10], 'end': [10, 5, 10], 'diameter': 0.25,
      'parameters': { 'Material': 'Polyvinyl Chloride', 'Schedule/Type': 'Schedule 80', 'Material Specification': 'Unobtainium' } },
    { 'key': 'cpvc', 'kind': 'pipe', 'type': 'CPVC Drain', 'start': [0, 8, 10], 'end': [10, 8, 10], 'diameter': 0.25 } ]
}";

        public MepSystemsTests() => EngineeringCalculationsTests.StartApp();

        /// <summary>
        /// Project settings for the graph: no enabled level IDs and a hanger vertical proximity of
        /// 1.
        /// </summary>
        class Settings : IProjectSettings
        {
            public List<string> EnabledLevelUniqueIds() => new List<string>();
            public double HangerVerticalProximity => 1;
        }

        /// <summary>
        /// Finds the one pipe starting exactly at (x, y); Single throws if none or several do. The
        /// coordinates used (0, 0.5, 5, 8, 10) are exact in binary, so the == comparison holds.
        /// </summary>
        static Pipe PipeAt(Document doc, double y, double x = 0) => new FilteredElementCollector(doc).OfClass(typeof(Pipe)).Cast<Pipe>()
            .Single(p => ((LocationCurve)p.Location).Curve.GetEndPoint(0) is XYZ start && start.X == x && start.Y == y);

        [Fact]
        public void TwoJoinedPipesBecomeOneRunOfConnectablesEndToEnd()
        {
            Document doc = Models.Open(Pipes);
            var graph = new SystemGraphCollection(doc, SystemMappingManager.Instance(doc), new Settings());
            // The two IDs are added separately and not in the order the pipes flow along x; the
            // assertions below check that they still chain end to end.
            graph.AddConnectables(new List<ElementId> { PipeAt(doc, 0, 10).Id, PipeAt(doc, 0).Id });

            var run = Assert.Single(graph.AllConnectableLists);
            Assert.Equal(2, run.Count);
            Assert.True(run[0].ConnectionEndPoint.IsAlmostEqualTo(run[1].ConnectionStartPoint));
            Assert.All(run, c => Assert.Equal(FittingType.Straight, c.FittingType));
            // Width is the 0.5 diameter, and Length is the 10 between each pipe's start and end.
            Assert.All(run, c => Assert.Equal(0.5, c.Width, 6));
            Assert.All(run, c => Assert.Equal(10, c.Length, 6));
            // Each connectable has exactly one connection, and its Connectable2 is the other pipe
            // of the run.
            Assert.All(run, c => Assert.Same(run.Single(o => o != c), Assert.Single(c.Connections).Connectable2));
            // Two straight pipes and no tee, so no branch entry is recorded.
            Assert.Empty(graph.BranchConnectableDict);
            // The service is the system's type, or the family and type of a pipe in no system.
            Assert.All(run, c => Assert.Equal("Chilled Water", c.GetServiceName()));
            Assert.Equal("Pipe Types: CPVC Drain", ConnectableBase.GetServiceNameOfElement(PipeAt(doc, 8)));
        }

        [Fact]
        public void ATrapezeHangerCarriesThePipesOnItsTiersWithinTheVerticalProximity()
        {
            // The hanger sits at z 9. The low pipe at z 10 with radius 0.25 has its bottom at
            // 9.75, on tier 1. The high pipe's bottom is at 11.75, 0.05 below tier 2 at 11.8.
            // "aside" is 3 to the side, beyond the span of 2, and "above" at z 20 is far from both
            // tiers.
            string tiers = $"'{ParameterName.Attachment1Elevation}': 9.75, '{ParameterName.Attachment2Elevation}': 11.8, '{ParameterName.SupportSpan}': 2";
            Document doc = Models.Open(@"{
  'title': 'Hanger', 'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' } ],
  'curves': [
    { 'key': 'low', 'kind': 'pipe', 'type': 'Standard', 'start': [0, 0.5, 10], 'end': [10, 0.5, 10], 'diameter': 0.5 },
    { 'key': 'high', 'kind': 'pipe', 'type': 'Standard', 'start': [0, -0.5, 12], 'end': [10, -0.5, 12], 'diameter': 0.5 },
    { 'key': 'aside', 'kind': 'pipe', 'type': 'Standard', 'start': [0, 3, 10], 'end': [10, 3, 10], 'diameter': 0.5 },
    { 'key': 'above', 'kind': 'pipe', 'type': 'Standard', 'start': [0, 0, 20], 'end': [10, 0, 20], 'diameter': 0.5 } ],
  'families': [ { 'name': 'BRATERIO RT-02', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'Default', 'instanceParameters': { " + tiers + @" } } ] } ],
  'instances': [ { 'key': 'h', 'family': 'BRATERIO RT-02', 'symbol': 'Default', 'level': 'Level 1', 'location': [5, 0, 9], 'facing': [1, 0, 0] } ]
}");
            var hanger = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single();
            var graph = new SystemGraphCollection(doc, SystemMappingManager.Instance(doc), new Settings());

            // Building the attachment sorts pipes onto tiers and, as the last two assertions show,
            // registers both the attachment and the pipes it found in the graph.
            var attachment = new HangerAttachment(hanger, graph, 0.1, null);

            Assert.Equal(2, attachment.TierList.Count);
            Assert.Equal(new[] { 1, 2 }, attachment.ConnectablesByTierDict.Keys.OrderBy(k => k));
            Assert.Equal(PipeAt(doc, 0.5).Id, ((ConnectableBase)Assert.Single(attachment.ConnectablesByTierDict[1])).Element.Id);
            Assert.Equal(PipeAt(doc, -0.5).Id, ((ConnectableBase)Assert.Single(attachment.ConnectablesByTierDict[2])).Element.Id);
            // Only the low and high pipes became connectables; aside and above were never added.
            Assert.Equal(2, graph.ConnectableDict.Count);
            Assert.Same(attachment, graph.AttachmentDict[hanger.UniqueId]);
        }

        /// <summary>
        /// Export Calcs: each hanger is reported with the group of the runs it carries only, also one whose Prefab ID
        /// has no separator.
        /// </summary>
        [Fact]
        public void EachReportedHangerTakesTheGroupOfTheRunItCarries()
        {
            // An RT-01 hanger with a single tier at the given elevation, a span of 2 and its own
            // Prefab ID.
            string hanger(double y, double tier, string prefabId) => "{ 'family': 'BRATERIO RT-01', 'symbol': 'Default', 'level': 'Level 1', 'location': [5, " + y
                + ", 9], 'facing': [1, 0, 0], 'parameters': { " + $"'{ParameterName.Attachment1Elevation}': {tier}, '{ParameterName.SupportSpan}': 2, '{ParameterName.PrefabID}': '{prefabId}'" + " } }";
            // TPZ1-001 at y 0 sits under the 0.5 pipe, whose bottom 10 - 0.25 = 9.75 is its tier.
            // H7 at y 5 sits under the 0.25 pipe, whose bottom 10 - 0.125 = 9.875 is its tier.
            Document doc = Models.Open(@"{ 'title': 'Groups', 'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' } ],
  'curves': [
    { 'kind': 'pipe', 'type': 'Standard', 'start': [0, 0, 10], 'end': [10, 0, 10], 'diameter': 0.5 },
    { 'kind': 'pipe', 'type': 'Standard', 'start': [0, 5, 10], 'end': [10, 5, 10], 'diameter': 0.25 } ],
  'families': [ { 'name': 'BRATERIO RT-01', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'Default' } ] } ],
  'instances': [ " + hanger(0, 9.75, "TPZ1-001") + ", " + hanger(5, 9.875, "H7") + " ] }");
            var settings = Models.CacheSettings(doc);
            (settings.HangerVerticalProximity, settings.SeparatorPrefabID, settings.NumberingPrefabID) = (0.1, "-", "001");
            var elements = new FilteredElementCollector(doc).WhereElementIsNotElementType().ToList();
            // The transaction is opened and not committed, so the shared parameters can be created
            // in it.
            new Transaction(doc).Start("Export Calcs");
            SystemParameterDefinition.CreateSharedParameters(doc);

            var groups = new SystemGroupInfo(doc, elements, new Dictionary<HangerComponentType, List<HangerComponent>>(), null);

            // Sizes are in inches with two decimals: 0.5 ft gives 6.00 and 0.25 ft gives 3.00.
            // Each hanger lists only the size of the pipe it carries.
            Assert.Equal(new[] { "H7: 3.00", "TPZ1-001: 6.00" }, groups.HangerInfos.OrderBy(h => h.PrefabID).Select(h => h.PrefabID + ": " + string.Join(", ", h.SystemInfos.Select(i => i.Size))));
        }

        [Fact]
        public void TheModelsMappingsKeepTheUsersMaterialAddNewFamiliesAndDropFamiliesNoLongerThere()
        {
            Document doc = Models.Open(Pipes);
            // One stored mapping names a family in the model with a user-chosen material; the
            // other, "Gone", names a family the model lacks.
            var mappings = new ObservableCollection<SystemMapping>
            {
                new SystemMapping { System = SystemType.Pipe, Fitting = FittingType.Straight, Family = "Standard", Material = "Copper Type L" },
                new SystemMapping { System = SystemType.Pipe, Fitting = FittingType.Straight, Family = "Gone" },
            };

            // Loading keeps Standard with its stored material, adds CPVC Drain with a guessed
            // material, and drops Gone. Each remaining mapping's Element is a pipe of that type.
            SystemMappingManager.Instance(doc).LoadFromRevitModel(doc, mappings, SystemType.Pipe);

            Assert.Equal(new[] { "Standard", "CPVC Drain" }, mappings.Select(m => m.Family));
            Assert.Equal("Copper Type L", mappings[0].Material);
            Assert.Equal("CPVC Schedule 40", mappings[1].Material);
            Assert.All(mappings, m => Assert.IsAssignableFrom<Pipe>(m.Element));
        }

        [Fact]
        public void PipeMaterialIsGuessedFromTheFamilyAndParametersAndAnUnknownStoredOneIsCleared()
        {
            Document doc = Models.Open(Pipes);
            var manager = SystemMappingManager.Instance(doc);

            // A Chilled Water pipe with no material parameters falls back to Steel Schedule STD.
            SystemMapping standard = manager.GetSystemMappingForElement(PipeAt(doc, 0));
            Assert.Equal(SystemType.Pipe, standard.System);
            Assert.Equal("Standard", standard.Family);
            Assert.Equal("Steel Schedule STD", standard.Material);
            // CPVC is told apart from PVC by the family name; no schedule 80 anywhere gives 40.
            Assert.Equal("CPVC Schedule 40", manager.GetSystemMappingForElement(PipeAt(doc, 8)).Material);

            // The pvc pipe's Material "Polyvinyl Chloride" and "Schedule 80" give PVC Schedule 80.
            // The lookup runs in a transaction because it clears the unknown Material
            // Specification, which the last assertion reads back as empty.
            Pipe pvc = PipeAt(doc, 5);
            using (var transaction = new Transaction(doc, "test"))
            {
                transaction.Start();
                Assert.Equal("PVC Schedule 80", manager.GetSystemMappingForElement(pvc).Material);
                transaction.Commit();
            }
            Assert.Equal(string.Empty, pvc.LookupParameter(ParameterName.MaterialSpecification).AsString());
        }
    }
}
