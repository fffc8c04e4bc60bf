/*
 * Tests the selection scope controller on a model of two parallel pipes. Items are built by a
 * counting callback from the elements the controller's collector filter picks: first from the
 * whole model, then from the current selection once Scope is set to a Selection scope. Asking for
 * particular ids returns only those in scope, and the whole-model list ignores scope. The counter
 * shows each pipe was built once across all calls, and clearing the selection then setting Scope
 * again leaves no scope ids.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Revit.Controllers;
using CydeVio.UserControls.ViewModels;
using Xunit;

namespace HangerWorks_Legacy.Tests.BradeLia
{
    public class ScopeTests
    {
        private const string model = @"{ ""levels"": [ { ""name"": ""Level 1"", ""elevation"": 0 } ],
  ""curveTypes"": [ { ""name"": ""Standard"", ""kind"": ""pipe"", ""shape"": ""round"" } ],
  ""curves"": [ { ""key"": ""p"", ""kind"": ""pipe"", ""type"": ""Standard"", ""start"": [0, 0, 10], ""end"": [10, 0, 10], ""diameter"": 0.25 },
               { ""key"": ""q"", ""kind"": ""pipe"", ""type"": ""Standard"", ""start"": [0, 5, 10], ""end"": [10, 5, 10], ""diameter"": 0.25 } ] }";

        /// <summary> The spool manager's items come from its scope: the selection or the whole model, each item made once. </summary>
        [Fact]
        public void ItemsComeFromTheScopeAndAreMadeOnce()
        {
            string path = Path.Combine(Path.GetTempPath(), "hwl-scope-" + System.Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, model);
            Document doc;
            // The temp file is deleted in finally once opening ends; the document is used after
            // that.
            try { doc = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path); }
            finally { File.Delete(path); }
            var uiDoc = new UIDocument(doc);
            var pipes = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_PipeCurves).WhereElementIsNotElementType().ToElementIds().ToList();
            int built = 0;
            // The builder counts its calls and returns the element id as text. The filter narrows
            // the collector to pipe instances.
            var scope = new SelectionScopeController<string>(uiDoc, e => { built++; return e.Id.ToString(); },
                x => x.OfCategory(BuiltInCategory.OST_PipeCurves).WhereElementIsNotElementType());

            Assert.Equal(2, scope.GetItems().Count);
            // The selection is changed before Scope is assigned. After clearing, the test assigns
            // a new scope again before reading ScopeIds.
            uiDoc.Selection.SetElementIds(new[] { pipes[1] });
            scope.Scope = new SelectionScopeVM(SelectionScope.Selection, "Selection");
            Assert.Equal(new[] { pipes[1].ToString() }, scope.GetItems());
            // asked for both, only the one in scope comes back; the whole model still has both
            Assert.Equal(new[] { pipes[1].ToString() }, scope.GetItems(pipes));
            Assert.Equal(2, scope.GetAllItems().Count);
            // Only two builds occur across four item queries, so items are kept per element rather
            // than rebuilt.
            Assert.Equal(2, built);
            uiDoc.Selection.SetElementIds(new ElementId[0]);
            scope.Scope = new SelectionScopeVM(SelectionScope.Selection, "Selection");
            Assert.Empty(scope.ScopeIds);
        }
    }
}
