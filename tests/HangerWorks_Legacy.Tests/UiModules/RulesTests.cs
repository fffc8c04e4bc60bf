/*
 * Tests several UI modules through their view models and helpers. These cover Select All Like
 * search criteria, spool name parsing and name clashes, column map filtering, and spool colouring
 * in a live model. They also cover name previews, spool sheet settings saved to XML, and the
 * project manager's jobs and packages. Form data and the project controller are replaced by small
 * local classes with fixed lists. The spool sheet test borrows FieldPointTests.OpenModel for a
 * document.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using BradeLia.Data;
using CydeVio.UserControls.Settings;
using CydeVio.UserControls.ViewModels;
using Dimensions.Common.Enumerations;
using Dimensions_Revit;
using EvteRex.DataModels.Colors;
using EvteRex.DataModels.ColumnMapper;
using EvteRex.DataModels.Project;
using PriraFen.Controllers_2_5;
using SelectAllLike;
using SelectAllLike.Model;
using SelectAllLike.ViewModel;
using Spooling;
using ViewFrames_Revit.Sheets;
using Xunit;

namespace HangerWorks_Legacy.Tests.UiModules
{
    public class RulesTests
    {
        /// <summary>
        /// Stands in for the search form's data source. It offers one category, one level and one
        /// parameter, "Comments", and makes up that parameter's value from its name.
        /// </summary>
        class FormData : ISelectAllLike_FormData
        {
            public bool IsEmbeddedSearch => false;
            public bool HideFilterType { get; set; }
            public SelectionFilterType DefaultFilterType => SelectionFilterType.ByCategory;
            public List<SearchCriteria> SettingsData_Category { get; set; }
            public List<SearchCriteria> SettingsData_Levels { get; set; }
            public List<SearchCriteria> SettingsData_ScopeBoxs { get; set; }
            public List<SearchCriteria> SettingsData_Trades { get; set; }
            public List<SearchCriteria> SettingsData_ITMDimensions { get; set; }
            public List<SearchCriteria> SettingsData_Parameters { get; set; }
            public List<SearchCriteria> SettingsData_FabProperties { get; set; }
            public List<SearchCriteria> SettingsData_CustomData { get; set; }
            public List<SearchCriteria> SettingsData_HangerData { get; set; }
            public IEnumerable<string> CategoryNames => new[] { "Pipes" };
            public IEnumerable<string> LevelNames => new[] { "Level 1" };
            public IEnumerable<string> ScopeBoxNames => new string[0];
            public IEnumerable<string> TradeCategoryNames => new string[0];
            public IEnumerable<ItemProperty_Settings> ParameterNames => new[] { new ItemProperty_Settings { Key = "Parameter:Comments", PropertyName = "Comments" } };
            public IEnumerable<ItemProperty_Settings> FabricationPropertyNames => new ItemProperty_Settings[0];
            public IEnumerable<ItemProperty_Settings> CustomDataNames => new ItemProperty_Settings[0];
            public IEnumerable<ItemProperty_Settings> HangerPropertyNames => new ItemProperty_Settings[0];
            /// <summary>
            /// The single value offered is the property name plus " value", which lets the test see
            /// which property the options came from.
            /// </summary>
            public List<SearchCriteriaValue> GetParameterValueOptions(ItemProperty_Settings p) => new List<SearchCriteriaValue> { new SearchCriteriaValue(p.PropertyName + " value") };
            public List<SearchCriteriaValue> GetCustomDataValueOptions(ItemProperty_Settings p) => null;
            public List<SearchCriteriaValue> GetFabricationPartPropertiesValueOptions(ItemProperty_Settings p) => null;
            public List<SearchCriteriaValue> GetHangerDataValueOptions(ItemProperty_Settings p) => null;
            /// <summary>
            /// ByLevel gets the level names, and every other generic type gets the category names.
            /// </summary>
            public List<SearchCriteriaValue> GetGenericValueOptions(SelectionFilterType t) => (t == SelectionFilterType.ByLevel ? LevelNames : CategoryNames).Select(n => new SearchCriteriaValue(n)).ToList();
        }

        [Fact]
        public void SearchCriteriaOfferTheValuesOfTheirTypeAndPropertyAndForgetThemOnChange()
        {
            var search = new Search();
            var editor = new Search_ViewModel(new FormData(), search);
            editor.SearchCriteria.Add(new SearchCriteria_ViewModel(editor.FormViewModel, new SearchCriteria()));
            var criteria = editor.SearchCriteria.Single();

            // Adding the view model to the editor's collection also adds its SearchCriteria to the
            // Search, as the very same instance.
            Assert.Same(search.SearchCriteria.Single(), criteria.Model);
            Assert.Equal(SelectionFilterType.ByCategory, criteria.FilterType);
            // The filter type starts at the form's default ByCategory, so the options are the one
            // category, "Pipes".
            Assert.Equal(new[] { "Pipes" }, criteria.ValueOptions.Select(v => v.Value));
            // Every offered value is chosen, so the clearing on the next change can be seen.
            criteria.SetValues(criteria.ValueOptions);

            // Changing the filter type empties both the chosen values and the offered values. No
            // new values appear until a property is chosen.
            criteria.FilterType = SelectionFilterType.ByParameter;
            Assert.Empty(criteria.Values);
            Assert.Empty(criteria.ValueOptions);
            // ByParameter offers the form's parameter names; there is only "Comments".
            criteria.Property = criteria.PropertyOptions.Single();
            Assert.Equal(new[] { "Comments value" }, criteria.ValueOptions.Select(v => v.Value));

            // Clone copies the criteria deeply enough that renaming a property in the copy leaves
            // the original as "Comments".
            var copy = search.Clone();
            copy.SearchCriteria[0].Property.PropertyName = "changed";
            Assert.Equal("Comments", search.SearchCriteria[0].Property.PropertyName);
            Assert.Equal(new[] { search }, new SAL_Query(search).Searches);
        }

        [Fact]
        public void SpoolNamesSplitIntoPrefixAndNumberAndClashIgnoringCase()
        {
            // Trailing digits become the suffix as text, so leading zeros are kept: "SP-012"
            // splits into "SP-" and "012".
            SpoolHelpers.GetPrefixSuffixAsString("SP-012", out string prefix, out string suffix);
            Assert.Equal(("SP-", "012"), (prefix, suffix));
            // A name with no trailing digits is all prefix, and the number falls back to 0.
            SpoolHelpers.GetPrefixSuffix("SP-A", out prefix, out int number);
            Assert.Equal(("SP-A", 0), (prefix, number));
            // "SP-1" clashes with "sp-1" in the first list even though the case differs.
            Assert.True(SpoolHelpers.IsSpoolNameInUse(new[] { "sp-1", "SP-2" }, new[] { "SP-2" }, "SP-1"));
            // "sp-2" matches "SP-2" ignoring case, but that name also appears in the second list,
            // and the call returns false.
            Assert.False(SpoolHelpers.IsSpoolNameInUse(new[] { "sp-1", "SP-2" }, new[] { "SP-2" }, "sp-2"));
        }

        [Fact]
        public void ColumnRulesNarrowTheBimParametersBySourceAndSearchKeepingNone()
        {
            // Three BIM parameters from two sources, Parameter and Custom Data, and one Fab
            // column.
            var rule = new CustomColumnMapRule_ViewModel(
                new[] { new BIMColumnParameter { BIMParamName = "Comments", Source = "Parameter" }, new BIMColumnParameter { BIMParamName = "Cid", Source = "Custom Data" }, new BIMColumnParameter { BIMParamName = "Mark", Source = "Parameter" } },
                new[] { new FabColumnParameter { FabColumnName = "Notes" } });
            // A new rule starts with no BIM parameter assigned.
            Assert.False(rule.SelectedBIMParameter.isAssigned());
            rule.SelectSourceAndFilter("Parameter");
            // Filtering by source keeps only the Parameter entries in their given order, with
            // "<None>" always first.
            Assert.Equal(new[] { "<None>", "Comments", "Mark" }, rule.FilteredBIMParameters.Select(p => p.BIMParamName));
            rule.BIMParamSearchText = "MAR";
            // The search text applies only when FilterParams runs. "MAR" matches "Mark" ignoring
            // case, and "<None>" stays.
            rule.FilterParams();
            Assert.Equal(new[] { "<None>", "Mark" }, rule.FilteredBIMParameters.Select(p => p.BIMParamName));
        }

        /// <summary> New spools take the default colours in turn, members and all, unless a colour is named for the spool. </summary>
        [Fact]
        public void SpoolsTakeTheDefaultColoursInTurnUnlessOneIsNamedForThem()
        {
            var settings = new ColorSpoolsSettings();
            settings.GetDefaultSettings();
            var selections = new List<ColorSelection>();
            selections.convertSettingToSelection(settings.Settings);
            // The default colour settings give eight distinct colours.
            Assert.Equal(8, selections.Select(s => s.ColorValue.ToArgb()).Distinct().Count());
            // The defaults are all selected and fully opaque.
            Assert.All(selections, s => Assert.True(s.IsSelected && s.Transparency == 0));

            Autodesk.Revit.DB.Document doc = Commands.Models.Open(@"{ 'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' } ],
  'curves': [ { 'key': 'p1', 'kind': 'pipe', 'type': 'Standard', 'level': 'Level 1', 'start': [0, 0, 10], 'end': [20, 0, 10], 'diameter': 0.2 },
    { 'key': 'p2', 'kind': 'pipe', 'type': 'Standard', 'level': 'Level 1', 'start': [20, 0, 10], 'end': [40, 0, 10], 'diameter': 0.2 },
    { 'key': 'p3', 'kind': 'pipe', 'type': 'Standard', 'level': 'Level 1', 'start': [40, 0, 10], 'end': [60, 0, 10], 'diameter': 0.2 } ] }");
            var uiDoc = new Autodesk.Revit.UI.UIDocument(doc);
            var view = doc.ActiveView;
            var pipes = new Autodesk.Revit.DB.FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.MEPCurve)).ToElementIds().ToList();
            // Each call makes one pipe into an assembly and colours it in its own committed
            // transaction, so every spool sees the colours given to the ones before it.
            Autodesk.Revit.DB.AssemblyInstance spool(int i)
            {
                using (var t = new Autodesk.Revit.DB.Transaction(doc, "spool"))
                {
                    t.Start();
                    var assembly = Autodesk.Revit.DB.AssemblyInstance.Create(doc, new[] { pipes[i] }, Autodesk.Revit.DB.ElementId.InvalidElementId);
                    new Color_Controller_Revit(uiDoc, Revit_Core.Controllers.ColorCommand.SpoolCreator, selections, new List<Autodesk.Revit.DB.ElementId> { assembly.Id }).ApplyColor();
                    t.Commit();
                    return assembly;
                }
            }
            // Both helpers read the view's projection line colour override for an element.
            byte red(Autodesk.Revit.DB.ElementId id) => view.GetElementOverrides(id).ProjectionLineColor.Red;
            byte green(Autodesk.Revit.DB.ElementId id) => view.GetElementOverrides(id).ProjectionLineColor.Green;

            var first = spool(0);
            // The first spool gets the first default colour, red, on its member pipe and on the
            // assembly itself.
            Assert.Equal((Color.Red.R, Color.Red.G), (red(pipes[0]), green(first.Id)));
            spool(1);
            // The second spool takes the next default in turn, orange.
            Assert.Equal((Color.Orange.R, Color.Orange.G), (red(pipes[1]), green(pipes[1])));
            // A selection named for the third spool is added, so that spool takes lime instead of
            // the next default.
            selections.Add(new ColorSelection { Identifier = "Assembly 3", ColorValue = Color.Lime, IsSelected = true });
            spool(2);
            Assert.Equal((Color.Lime.R, Color.Lime.G), (red(pipes[2]), green(pipes[2])));
        }

        [Fact]
        public void NamesPreviewAsTheirPartsThenTheZeroPaddedNumber()
        {
            // Numbers start at 7 and are padded to 3 digits, which gives "007".
            var settings = new NameGenerator_Settings { StartingNumber = 7, NumberOfDigits = 3 };
            settings.NamingParts.Add(new NamingPart_Settings { Property = "Level", Delimiter = "-" });
            settings.NamingParts.Add(new NamingPart_Settings { IsTextEntry = true, TextEntryValue = "H", Delimiter = "" });
            var generator = new NameGenerator_ViewModel(settings, new List<string> { "Level" });
            // Preview: "Level" plus "-", then "H" plus "", then 007, giving "Level-H007".
            Assert.Equal("Level-H007", generator.NamePreview);
            // Editing a part through the view model refreshes the preview at once.
            generator.NamingParts[1].TextEntryValue = "R";
            Assert.Equal("Level-R007", generator.NamePreview);
            // The shared default setting also pads to 3 digits.
            Assert.Equal(3, NameGenerator_Settings.Default.NumberOfDigits);
        }

        [Fact]
        public void SpoolSheetSettingsKeepTheirDimensionRulesInTheFile()
        {
            var settings = new SpoolSheetSettings { BomLocation = ViewFrames.Sheets.SheetPositionType.Left };
            // Any model will do here; OpenModel just supplies a document for ConvertToDataModel.
            settings.ConvertToDataModel(FieldPointTests.OpenModel());
            // The first rule is disabled so the saved file can be shown to carry each rule's
            // IsEnabled, not only defaults.
            settings.Beta_DimensionSettings.DimensionRules[0].IsEnabled = false;
            string path = Path.Combine(Path.GetTempPath(), "spoolsheet_" + System.Guid.NewGuid().ToString("N") + ".xml");
            settings.SerializeToXml(path);

            // With no model given, settings come from the file at the path.
            var read = SpoolSheetSettings.GetFromModelOrUser(null, path);
            Assert.Equal(ViewFrames.Sheets.SheetPositionType.Left, read.BomLocation);
            Assert.Equal(settings.Beta_DimensionSettings.DimensionRules.Select(r => (r.BradeLiaDimension, r.IsEnabled)), read.Beta_DimensionSettings.DimensionRules.Select(r => (r.BradeLiaDimension, r.IsEnabled)));
            // The rules read back include GridToGrid.
            Assert.Contains(read.Beta_DimensionSettings.DimensionRules, r => r.BradeLiaDimension == BradeLiaDimensions.GridToGrid);
            // A path with no file yields null, not default settings.
            Assert.Null(SpoolSheetSettings.GetFromModelOrUser(null, path + ".missing"));
        }
        /// <summary>
        /// Stands in for the project controller: two jobs, one package each. Only package 11 names
        /// a workflow, Shop, with Id 5. The add and assign members do nothing.
        /// </summary>
        class Projects : IProjectManager_Controller
        {
            public Job AddJob() => null;
            public Package AddPackage(Job selectedJob) => null;
            public List<Job> GetJobs() => new List<Job> { new Job { Id = 1, JobNumber = "100", JobName = "Tower" }, new Job { Id = 2, JobNumber = "200", JobName = "Plant" } };
            public List<(int? jobId, Package package)> GetPackages(int? jobId) => new List<(int?, Package)>
            {
                (1, new Package { Id = 11, JobId = 1, PackageName = "Level 1", WorkFlowId = 5 }),
                (2, new Package { Id = 21, JobId = 2, PackageName = "Roof" }),
            };
            public List<Workflow> GetWorkflows() => new List<Workflow> { new Workflow { Id = 5, Name = "Shop" } };
            public void AssignJobToModel(Job selectedJob, bool UpdateProjectInfo) { }
            public void AssignPackageToModel(Package selectedPackage) { }
            public void UpdateElements() { }
        }

        [Fact]
        public void ProjectManagerListsTheChosenJobsPackagesOnly()
        {
            var manager = new ProjectManager_ViewModel(new Projects(), null);
            // Each job is shown as its number, a space and its name.
            Assert.Equal(new[] { "100 Tower", "200 Plant" }, manager.Jobs.Select(j => j.JobNameDisplay));
            // No packages are listed until a job is chosen.
            Assert.Empty(manager.Packages);
            // Only job 1's package comes back. It is shown as its ID, a space and its name, and
            // its workflow name is found from WorkFlowId 5.
            var packages = manager.GetPackages(1);
            Assert.Equal(new[] { ("11 Level 1", "Shop") }, packages.Select(p => (p.PackageNameDisplay, p.WorkflowName)));
        }
    }
}
