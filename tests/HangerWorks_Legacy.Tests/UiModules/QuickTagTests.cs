/*
 * Checks that a quick tag rule tags only the selected pipe and places the tag head at the rule's
 * position. PlaceTags is called twice, the second time adding a rule whose tag name matches no
 * family. After both calls a single tag must exist, on the selection, with its head level with the
 * top of the pipe's view bounding box.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Tags.Model;
using Tags_Revit;
using Xunit;

namespace HangerWorks_Legacy.Tests.UiModules
{
    public class QuickTagTests
    {
        [Fact]
        public void QuickTagsTagTheSelectionOnceAtTheRulesPosition()
        {
            // Two pipes of 20 ft each and a pipe tag family with type "Size"; only p1 is selected.
            Document doc = Commands.Models.Open(@"{ 'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' } ],
  'curves': [ { 'key': 'p1', 'kind': 'pipe', 'type': 'Standard', 'level': 'Level 1', 'start': [0, 0, 10], 'end': [20, 0, 10], 'diameter': 0.2 },
    { 'key': 'p2', 'kind': 'pipe', 'type': 'Standard', 'level': 'Level 1', 'start': [20, 0, 10], 'end': [40, 0, 10], 'diameter': 0.2 } ],
  'families': [ { 'name': 'Pipe Tag', 'category': 'OST_PipeTags', 'symbols': [ { 'name': 'Size' } ] } ],
  'selection': [ 'p1' ] }");
            var uiDoc = new UIDocument(doc);
            // TagName takes the "Family: Type" form, which matches the family and symbol declared
            // in the model.
            var rule = new QuickTagRule { RuleName = "sizes", TagName = "Pipe Tag: Size", AnnotationPositionType = ViewFrames.AnnotationPositionType.Top };
            var controller = new QuickTag_RevitController(uiDoc, new List<QuickTagRule> { rule }, null);
            // The local function collects again on each call, so it always reflects the current
            // tags.
            List<IndependentTag> tags() => new FilteredElementCollector(doc).OfClass(typeof(IndependentTag)).Cast<IndependentTag>().ToList();

            controller.PlaceTags(new List<QuickTagRule> { rule });
            // Repeating the rule must not add a second tag to the same pipe, and the rule with "No
            // Such: Tag" must add none and must not stop the call.
            controller.PlaceTags(new List<QuickTagRule> { rule, new QuickTagRule { TagName = "No Such: Tag" } });

            var tag = tags().Single();
            ElementId pipe = uiDoc.Selection.GetElementIds().Single();
            // The tag refers only to the selected pipe; p2, which was not selected, is left
            // untagged.
            Assert.Equal(new[] { pipe }, tag.GetTaggedLocalElementIds());
            BoundingBoxXYZ box = doc.GetElement(pipe).get_BoundingBox(doc.ActiveView);
            // For the Top position, the tag head's Y matches the top of the pipe's bounding box in
            // the active view, to 6 decimals.
            Assert.Equal(box.Max.Y, tag.TagHeadPosition.Y, 6);
        }
    }
}
