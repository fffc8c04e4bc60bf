/*
 * Checks that an index built from a model's view groups the view's elements by category name and
 * by level band, and can return those elements again. A small model is opened and the ids of the
 * active view's non-type elements are collected. Those ids are the only input to the index. Each
 * lookup is then compared against the elements' categories and start heights.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using SelectAllLike_Revit;
using Xunit;

namespace HangerWorks_Legacy.Tests.UiModules
{
    public class SelectAllLikeTests
    {
        /// <summary> The view's elements index by the categories and level bands they hold, and each finds its own elements. </summary>
        [Fact]
        public void SearchDataFindsTheViewsElementsByCategoryAndLevelBand()
        {
            // There are two levels, at elevations 0 and 10. Pipe p1 and duct d1 run at height 5,
            // between the levels, and pipe p2 runs at height 15, above Level 2.
            Document doc = Commands.Models.Open(@"{ 'levels': [ { 'name': 'Level 1', 'elevation': 0 }, { 'name': 'Level 2', 'elevation': 10 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' }, { 'name': 'Round', 'kind': 'duct', 'shape': 'round' } ],
  'curves': [ { 'key': 'p1', 'kind': 'pipe', 'type': 'Standard', 'level': 'Level 1', 'start': [0, 0, 5], 'end': [20, 0, 5], 'diameter': 0.2 },
    { 'key': 'p2', 'kind': 'pipe', 'type': 'Standard', 'level': 'Level 2', 'start': [0, 0, 15], 'end': [20, 0, 15], 'diameter': 0.2 },
    { 'key': 'd1', 'kind': 'duct', 'type': 'Round', 'level': 'Level 1', 'start': [0, 5, 5], 'end': [20, 5, 5], 'diameter': 1 } ] }");
            var ids = new FilteredElementCollector(doc, doc.ActiveView.Id).WhereElementIsNotElementType().ToElementIds().ToList();
            var data = new ModelSearchData(doc, ids);
            // Labels each element as category name, "@", and the Z of its curve's start point,
            // then sorts the labels as strings. Because of the string sort, "Pipes@15" comes
            // before "Pipes@5".
            string[] names(IEnumerable<Element> elements) => elements.Select(e => e.Category.Name + "@" + ((LocationCurve)e.Location).Curve.GetEndPoint(0).Z).OrderBy(n => n).ToArray();

            Assert.Equal(new[] { "Ducts", "Pipes" }, data.CategoryNameIds.Keys.OrderBy(k => k));
            // The first tuple item stored under a category name is the key that GetElements takes.
            // Both pipes come back, whatever their level.
            Assert.Equal(new[] { "Pipes@15", "Pipes@5" }, names(data.GetElements(new object[] { data.CategoryNameIds["Pipes"].Item1 }, SelectionType.Model)));
            // Nothing lies below Level 1, so it gets no "Below | " band.
            Assert.Equal(new[] { "Level 1", "Level 2" }, data.LevelMappings.Keys.OrderBy(k => k));
            Level level1 = data.LevelMappings["Level 1"].Item1, level2 = data.LevelMappings["Level 2"].Item1;
            // Only the elements at height 5, which lies between the elevations 0 and 10, fall in
            // this band. Both categories are in it.
            Assert.Equal(new[] { "Ducts@5", "Pipes@5" }, names(data.GetElementsBetween(level1, level2, SelectionType.Model)));
            Assert.Equal(new[] { "Pipes@15" }, names(data.GetElementsAbove(level2, SelectionType.Model)));
        }
    }
}
