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

        /// <summary>
        /// A placed hanger takes the mark after the largest in use, and a Prefab ID of its own prefix: an ID of the
        /// same type and cut length that carries a service part is not reused.
        /// </summary>
        [Fact]
        public void APlacedHangerTakesTheNextMarkAndAnIdOfItsOwnPrefix()
        {
            string parts = string.Join(", ", new[] { ParameterName.Anchor1, ParameterName.Anchor2, ParameterName.Support1, ParameterName.Support2, ParameterName.Attachment1 }.Select(p => $"'{p}': '{p}'"));
            string instance(string prefabId, string mark) => "{ 'family': 'BRATERIO DVS', 'symbol': 'DVS 1', 'location': [0, 0, 9], 'parameters': { "
                + $"'{ParameterName.PrefabID}': '{prefabId}', '{ParameterName.Mark}': '{mark}', '{ParameterName.Support1CutLength}': '2.5'" + " } }";
            Document doc = Models.Open("{ 'title': 'Marks', 'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],"
                + " 'families': [ { 'name': 'BRATERIO DVS', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'DVS 1', 'parameters': { " + parts + " } } ] } ],"
                + " 'instances': [ " + instance("DVS 1-SAN-03", "7") + ", " + instance("", "") + " ] }");
            var settings = Models.CacheSettings(doc);
            (settings.SeparatorPrefabID, settings.NumberingPrefabID, settings.NumberingMark) = ("-", "001", "0001");
            var placed = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Last();

            FamilyTypesUpdater.GetPrefabIDAndMark(doc, placed, out string prefabId, out string mark);

            Assert.Equal(("DVS 1-001", "0008"), (prefabId, mark));
            Assert.Equal("0009", FamilyTypesUpdater.GetMark(doc));
        }
    }
}
