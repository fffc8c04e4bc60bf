using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using KeyDefs = BradeLia.Data.KeyDefs;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MelleVik.Commands;
using Xunit;

namespace HangerWorks_Legacy.Tests.Commands
{
    public class ModifyCommandTests
    {
        [Fact]
        public void RenumberGivesTheSelectedHangerTheNextFreePrefabIdOfItsType()
        {
            var doc = Models.Open(@"{ 'levels': [ { 'name': 'L1', 'elevation': 0 } ],
  'families': [ { 'name': 'BRATERIO SVS', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'SVS-1', 'instanceParameters': { 'Prefab ID': 'H-01' } } ] } ],
  'instances': [
    { 'key': 'a', 'family': 'BRATERIO SVS', 'symbol': 'SVS-1', 'location': [0,0,0], 'parameters': { 'Prefab ID': 'H-01' } },
    { 'key': 'b', 'family': 'BRATERIO SVS', 'symbol': 'SVS-1', 'location': [5,0,0], 'parameters': { 'Prefab ID': 'H-02' } } ],
  'selection': [ 'a' ] }");
            var uiDocument = new UIDocument(doc);

            Assert.Equal(Result.Cancelled, new HW.Commands.Modify.RunRenumberHanger().ExecuteManually());
            Assert.Equal(Result.Succeeded, new RenumberHanger().Run(doc, uiDocument));

            var ids = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Select(e => e.LookupParameter("Prefab ID").AsString()).ToList();
            Assert.Equal(new[] { "H-03", "H-02" }, ids);

            // An element that is no family instance (here the level) is not renumbered.
            uiDocument.Selection.SetElementIds(new[] { new FilteredElementCollector(doc).OfClass(typeof(Level)).FirstElementId() });
            Assert.Equal(Result.Cancelled, new RenumberHanger().Run(doc, uiDocument));
        }

        /// <summary>
        /// Prefab IDs are shared by hangers of one type whose visible schedule columns agree; only the
        /// columns that name a hanger property take part (the ID itself and the type are left out before).
        /// </summary>
        [Fact]
        public void PrefabIdsAreRefusedWithoutLoginAndCompareTheColumnsThatNameAProperty()
        {
            Assert.Equal(Result.Cancelled, new HW.Commands.Modify.RunPrefabIds().ExecuteManually());

            var keys = new List<string> { "Family", "Support Span", "Hanger Notes", "Comments" }.GetKeyDefinitions();
            Assert.Equal(new[] { KeyDefs.BuiltInRevit.Family, KeyDefs.HangerWorks.SupportSpan, KeyDefs.BuiltInRevit.Comments }, keys);
        }

        /// <summary> Each type is numbered on its own; hangers of one type whose Family and Comments agree share an ID. </summary>
        [Fact]
        public void PrefabIdsNumberEachTypeAndShareAnIdAmongHangersWithTheSameColumns()
        {
            string hanger(string symbol, string comments, int x) => "{ 'family': 'BRATERIO SVS', 'symbol': '" + symbol + "', 'location': [" + x
                + ",0,0], 'parameters': { 'Prefab ID': '', 'ALL_MODEL_INSTANCE_COMMENTS': '" + comments + "' } }";
            var doc = Models.Open(@"{ 'levels': [ { 'name': 'L1', 'elevation': 0 } ],
  'families': [ { 'name': 'BRATERIO SVS', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'SVS-1' }, { 'name': 'SVS-2' } ] } ],
  'instances': [ " + hanger("SVS-1", "A", 0) + ", " + hanger("SVS-1", "A", 5) + ", " + hanger("SVS-1", "B", 10) + ", " + hanger("SVS-2", "A", 15) + " ] }");
            var settings = Models.CacheSettings(doc);
            settings.VisiblePrefabIdColumnNames = new List<string> { "Prefab ID", "Type", "Family", "Comments" };
            (settings.NumberingPrefabID, settings.SeparatorPrefabID) = ("01", "_");

            Assert.Equal(Result.Succeeded, new PrefabIds().Run(doc, new UIDocument(doc)));

            var ids = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Select(e => e.LookupParameter("Prefab ID").AsString()).ToList();
            Assert.Equal(new[] { "SVS-1_01", "SVS-1_01", "SVS-1_02", "SVS-2_01" }, ids);
        }

        /// <summary>
        /// Merge's last steps (Run names WPF) give each lower hanger the merged copy of its type and the next prefab ID among the
        /// hangers of its type, merged or not.
        /// </summary>
        [Fact]
        public void MergeGivesEachLowerHangerTheMergedTypeAndTheNextPrefabIdOfItsType()
        {
            string hanger(string id, int x) => "{ 'family': 'BRATERIO SVS', 'symbol': 'SVS-1', 'location': [" + x + ",0,0], 'parameters': { 'Prefab ID': '" + id + "' } }";
            var doc = Models.Open(@"{ 'levels': [ { 'name': 'L1', 'elevation': 0 } ],
  'families': [ { 'name': 'BRATERIO SVS', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'SVS-1' } ] } ],
  'instances': [ " + hanger("H-01", 0) + ", " + hanger("H-02", 5) + ", " + hanger("H-03", 10) + " ] }");
            var hangers = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
            using (var t = new Transaction(doc, "Merge Hangers"))
            {
                t.Start();
                foreach (var lower in hangers.Skip(1))
                {
                    foreach (var step in new[] { "setSymbol", "setSymbolParameters" })
                    {
                        typeof(MergeHangers).GetMethod(step, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new MergeHangers(), new object[] { lower, doc });
                    }
                }
                t.Commit();
            }
            Assert.Equal(new[] { "H-01", "H-04", "H-05" }, hangers.Select(e => e.LookupParameter("Prefab ID").AsString()));
            // The second merge reuses the merged type; the unmerged type, whose anchors the others keep, is left alone.
            Assert.Equal(new[] { "SVS-1", "SVS-1_Merged", "SVS-1_Merged" }, hangers.Select(e => e.Symbol.Name));
        }

        /// <summary>
        /// A hanger without Anchor 1 Elevation leaves its braces' anchor elevation as it is; their attachment elevation is
        /// still copied, for bracing of the upper hanger and of the lower one.
        /// </summary>
        [Fact]
        public void MergeLeavesTheBraceAnchorOfAHangerWithoutAnAnchorElevation()
        {
            var doc = Models.Open(@"{ 'levels': [ { 'name': 'L1', 'elevation': 0 } ],
  'families': [ { 'name': 'BRATERIO SVS', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'SVS-1' } ] } ],
  'instances': [
    { 'family': 'BRATERIO SVS', 'symbol': 'SVS-1', 'location': [0,0,10], 'parameters': { 'Attachment 1 Elevation': 10 } },
    { 'family': 'BRATERIO SVS', 'symbol': 'SVS-1', 'location': [0,0,20], 'parameters': { 'Attachment 1 Elevation': 20 } },
    { 'family': 'BRATERIO SVS', 'symbol': 'SVS-1', 'location': [0,0,0], 'parameters': { 'Anchor 1 Elevation': 30, 'Attachment 1 Elevation': 5 } } ] }");
            var elements = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
            var brace = new List<FamilyInstance> { elements[2] };
            var none = new List<FamilyInstance>();
            double[] braceElevations(List<FamilyInstance> lowerBraces, List<FamilyInstance> upperBraces)
            {
                using (var t = new Transaction(doc, "Merge Hangers"))
                {
                    t.Start();
                    typeof(MergeHangers).GetMethod("setInstanceParameters", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(new MergeHangers(), new object[] { elements[0], elements[1], lowerBraces, upperBraces });
                    t.Commit();
                }
                return new[] { "Anchor 1 Elevation", "Attachment 1 Elevation" }.Select(n => elements[2].LookupParameter(n).AsDouble()).ToArray();
            }

            Assert.Equal(new[] { 30.0, 20.0 }, braceElevations(none, brace));
            Assert.Equal(new[] { 30.0, 10.0 }, braceElevations(brace, none));
        }
    }
}
