using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using MelleVik.HELPERS.Updaters;
using MelleVik.MepSystems;
using Xunit;
using Models = HangerWorks_Legacy.Tests.Commands.Models;

namespace HangerWorks_Legacy.Tests.MelleVik
{
    /// <summary> The hanger family-types caches built when a document opens, and the prefab IDs they accept. </summary>
    public class FamilyTypesCacheTests
    {
        [Fact]
        public void TypesAreKeyedByTheirPartsAndClashingPrefabIdsAreFlagged()
        {
            string parts = $"'{ParameterName.Anchor1}': 'Anchor', '{ParameterName.Support1}': 'Rod'";
            string all = parts + $", '{ParameterName.Attachment1}': 'Clevis'";
            string instance(string prefabId, string cutLength) =>
                "{ 'family': 'BRATERIO SVS', 'symbol': 'SVS 1', 'location': [0, 0, 9], 'parameters': { " + $"'{ParameterName.PrefabID}': '{prefabId}', '{ParameterName.Support1CutLength}': '{cutLength}'" + " } }";
            Document doc = Models.Open("{ 'title': 'Types', 'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],"
                + " 'families': [ { 'name': 'BRATERIO SVS', 'category': 'OST_GenericModel', 'symbols': ["
                + " { 'name': 'Default', 'parameters': { " + all + " } }, { 'name': 'SVS 1', 'parameters': { " + all + " } }, { 'name': 'SVS 2', 'parameters': { " + parts + " } } ] } ],"
                + " 'instances': [ " + instance("SVS 1-01", "2.5") + ", " + instance("SVS 1-01", "3.5") + ", " + instance("RT1-07", "2.5") + " ] }");
            var instances = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();

            FamilyTypesUpdater.InitializeFamilyTypesCache(doc, out HashSet<FamilyInstance> needingNewId);

            // The second instance under the same ID is cut to another length; the third's ID is not of its type.
            Assert.Equal(new[] { instances[1].Id, instances[2].Id }, needingNewId.Select(i => i.Id).OrderBy(i => i.IntegerValue));
            // Default, and a type lacking one of its parts, get no key.
            var cache = FamilyTypesUpdater.GetSingleHangerFamilyTypesCache(doc);
            var type = Assert.Single(cache);
            Assert.Equal("Anchor-Rod-Clevis", type.Key);
            Assert.Equal("SVS 1", type.Value.Name);
            Assert.Equal(new[] { instances[0].Id }, type.Value.PrefabIDs["SVS 1-01"].HangerInstanceElementIds);
        }
    }
}
