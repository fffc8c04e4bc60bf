/*
 * Builds a small model of three pipes chained through an elbow, plus one pipe standing apart, and
 * hands a single picked pipe to SystemGraphCollection.AddConnectables. Minimal project settings
 * are passed in, so no workbook is read. The test then checks that the ids the graph collects are
 * exactly the four joined elements.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using Xunit;
using Models = HangerWorks_Legacy.Tests.Commands.Models;

namespace HangerWorks_Legacy.Tests.MelleVik
{
    /// <summary>
    /// Select Systems' graph as SystemGraphCollectionExtensions.Create builds it for picked pipes near no hanger:
    /// the picked ids handed to AddConnectables (Create's ProjectSettings.Instance stops here at the left-out workbooks).
    /// </summary>
    [Collection(EngineeringCalculationsTests.StartedApp)]
    public class SystemGraphTests
    {
        public SystemGraphTests() => EngineeringCalculationsTests.StartApp();

        /// <summary>
        /// Minimal IProjectSettings for the graph: no enabled levels and a hanger vertical
        /// proximity of 1.
        /// </summary>
        class Settings : IProjectSettings
        {
            public List<string> EnabledLevelUniqueIds() => new List<string>();
            public double HangerVerticalProximity => 1;
        }

        [Fact]
        public void APickedPipeBringsInEveryElementJoinedToIt()
        {
            // p1, an elbow, p2 and p3 joined end to end, p3 picked; a pipe apart.
            Document doc = Models.Open(@"{
  'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' } ],
  'curves': [
    { 'key': 'p1', 'kind': 'pipe', 'type': 'Standard', 'start': [0, 0, 10], 'end': [9.5, 0, 10], 'diameter': 0.5 },
    { 'key': 'p2', 'kind': 'pipe', 'type': 'Standard', 'start': [10, 0.5, 10], 'end': [10, 10, 10], 'diameter': 0.5 },
    { 'key': 'p3', 'kind': 'pipe', 'type': 'Standard', 'start': [10, 10, 10], 'end': [10, 20, 10], 'diameter': 0.5 },
    { 'key': 'apart', 'kind': 'pipe', 'type': 'Standard', 'start': [0, 5, 10], 'end': [5, 5, 10], 'diameter': 0.5 } ],
  'families': [ { 'name': 'Elbow', 'category': 'OST_PipeFitting', 'symbols': [ { 'name': 'Standard', 'partType': 'Elbow', 'connectors': [
    { 'origin': [-0.5, 0, 0], 'direction': [-1, 0, 0], 'radius': 0.25 }, { 'origin': [0, 0.5, 0], 'direction': [0, 1, 0], 'radius': 0.25 } ] } ] } ],
  'instances': [ { 'key': 'e', 'family': 'Elbow', 'symbol': 'Standard', 'location': [10, 0, 10] } ]
}");
            // Keeps pipes and family instances, then drops the pipe starting at Y = 5, the one
            // apart. The elbow has a point location, not a curve, so the filter keeps it, leaving
            // p1, p2, p3 and the elbow.
            var joined = new FilteredElementCollector(doc).WhereElementIsNotElementType().Where(e => e is MEPCurve || e is FamilyInstance)
                .Where(e => !(e.Location is LocationCurve c && c.Curve.GetEndPoint(0).Y == 5)).ToList();
            var systems = new SystemGraphCollection(doc, SystemMappingManager.Instance(doc), new Settings());

            // Only p3 starts at Y = 10, so it is the one picked. p1 ends at (9.5, 0), where the
            // elbow's connector sits (10 − 0.5, 0). The elbow's other connector sits at (10, 0.5),
            // p2's start, and p2 ends at (10, 10), p3's start, so the chain is reached through its
            // connectors.
            systems.AddConnectables(new List<ElementId> { joined.Single(e => e.Location is LocationCurve c && c.Curve.GetEndPoint(0).Y == 10).Id });

            Assert.Equal(4, joined.Count);
            // Ids are compared as sorted integers, so the order in which the graph visits elements
            // does not matter.
            Assert.Equal(joined.Select(e => e.Id.IntegerValue).OrderBy(i => i), systems.GetSystemElementIdList().Select(i => i.IntegerValue).OrderBy(i => i));
        }
    }
}
