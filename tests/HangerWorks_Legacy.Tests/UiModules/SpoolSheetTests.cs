/*
 * Checks how spool sheets are built, filled in and read back, and how tag numbers are given out.
 * Each test opens a small JSON model, runs the sheet calls inside ObroLix.Models.InTransaction,
 * and asserts on the elements and sheet that result. The first test builds a sheet from an
 * assembly of pipes and writes item parameters to the pipes. It then clears cut parameters and
 * reads the sheet back into a new SpoolSheet. The second test covers title block choice and the
 * placement of a Custom view. The third test needs no model: it numbers in-memory FabProObject
 * items against existing ones under each numbering approach.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Controllers;
using ObroLix.Creation;
using ObroLix.HELPERS.Creation;
using ObroLix.ProjectManagement;
using ObroLix.Spools.Views;
using Tags.Model;
using ViewFrames.Sheets;
using ViewFrames_Revit.Sheets;
using ViewFrames_Revit.Views;
using Xunit;
using static BradeLia.Data.KeyDefs.BIMPro;

namespace HangerWorks_Legacy.Tests.UiModules
{
    public class SpoolSheetTests
    {
        /// <summary>
        /// Parameter definitions merged into pipe p1's JSON. Each one starts with an empty value,
        /// and its guid is written as the parameter name between '#' marks.
        /// </summary>
        const string fp = "'FP Description': { 'value': '', 'guid': '#FP Description#' }, 'FP Size': { 'value': '', 'guid': '#FP Size#' }, 'FP Tag Number': { 'value': '', 'guid': '#FP Tag Number#' },"
            + " 'FP Material Name': { 'value': '', 'guid': '#FP Material Name#' }, 'FP End Prep 1': { 'value': '', 'guid': '#FP End Prep 1#' }, 'FP End Prep 2': { 'value': '', 'guid': '#FP End Prep 2#' }";

        /// <summary>
        /// A spool's sheet is numbered with the spool's name, in the title block, with its view and
        /// BOM placed; the pipes get their FP values and one grouped tag number, a pipe lacking a
        /// parameter is failed; the sheet reads back with its view, schedule and cuts.
        /// </summary>
        [Fact]
        public void SpoolSheetIsMadeWithItsViewsScheduleAndItemParameters()
        {
            // Pipe p2 defines only FP Tag Number, so it has no FP Description or other FP
            // parameters. The parameter step later lists p2 as failed because of this.
            Document doc = ObroLix.Models.Open(@"{ 'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' } ],
  'curves': [ { 'key': 'p1', 'kind': 'pipe', 'type': 'Standard', 'level': 'Level 1', 'start': [0, 0, 10], 'end': [10, 0, 10], 'diameter': 0.5, 'parameters': { " + fp + @" } },
    { 'key': 'p2', 'kind': 'pipe', 'type': 'Standard', 'level': 'Level 1', 'start': [10, 0, 10], 'end': [20, 0, 10], 'diameter': 0.5, 'parameters': { 'FP Tag Number': { 'value': '', 'guid': '#FP Tag Number#' } } } ],
  'families': [ { 'name': 'Spool Titleblock', 'category': 'OST_TitleBlocks', 'symbols': [ { 'name': 'E1' } ] } ] }");
            List<Element> pipes = new FilteredElementCollector(doc).OfClass(typeof(MEPCurve)).ToElements().ToList();
            // The settings ask for one isometric view centred on the sheet and no cut list. So the
            // sheet gets exactly one viewport, and CutListSchedule stays null.
            var settings = new SpoolSheetSettings { IsometricViewSettings = { new ViewCreationIsometricSetting { TitleSuffix = " - ISO", Placement = SheetPositionType.Center } }, ShowCutList = false };
            var factory = new FabProObjectFactory(new BIMProElementPool(doc), new FabProObjectSettings());
            AssemblyInstance spool = null;
            var sheet = new SpoolSheet(doc);
            ObroLix.Models.InTransaction(doc, () =>
            {
                // The assembly, the sheet and the parameter writes all happen in one transaction,
                // because the sheet is built from the assembly just created.
                spool = AssemblyInstance.Create(doc, pipes.Select(p => p.Id).ToList(), new ElementId(BuiltInCategory.OST_PipeCurves));
                sheet.Create(factory, spool, settings);
                // The call gets an empty list of existing items and uses SetAllAlways. The two
                // pipes are alike, so they share a tag number, and it starts at "1".
                SpoolSheet.SetElementParameters(factory, new List<FabProObject>(), pipes, settings, NumberingApproach.SetAllAlways, true);
            });

            Assert.Equal(spool.AssemblyTypeName, sheet.Sheet.SheetNumber);
            Assert.Single(new FilteredElementCollector(doc, sheet.Sheet.Id).OfCategory(BuiltInCategory.OST_TitleBlocks).ToElements());
            var viewport = (Viewport)doc.GetElement(sheet.Sheet.GetAllViewports().Single());
            Assert.Equal(spool.AssemblyTypeName + " - ISO", doc.GetElement(viewport.ViewId).Name);
            Assert.Equal(sheet.Sheet.Id, sheet.BomSchedule.ScheduleInstance.OwnerViewId);
            Assert.Null(sheet.CutListSchedule);
            Assert.False(string.IsNullOrEmpty(pipes[0].get_Parameter(FpDescription.GUID).AsString()));
            Assert.Equal(new[] { "1", "1" }, pipes.Select(p => p.get_Parameter(FpTagNumber.GUID).AsString()));

            var failed = new List<ElementId>();
            // The false argument clears values: afterwards p1's FP Description reads back as an
            // empty string. Elements that lack a parameter are added to failed, possibly more than
            // once, which is why the assert calls Distinct.
            ObroLix.Models.InTransaction(doc, () => SpoolSheet.SetCutParameters(sheet.FabProCuts, false, ref failed));
            Assert.Equal(string.Empty, pipes[0].get_Parameter(FpDescription.GUID).AsString());
            Assert.Equal(new[] { pipes[1].Id }, failed.Distinct());

            // A fresh SpoolSheet reads the existing sheet back. It matches the sheet's views to
            // the very setting objects passed in, finds the same BOM schedule, and rebuilds the
            // cuts with their stored tag numbers.
            var read = new SpoolSheet(doc);
            read.Read(factory, sheet.Sheet, spool, settings);
            Assert.Same(settings.IsometricViewSettings[0], read.IsometricViews.Single().Definition);
            Assert.Equal(sheet.BomSchedule.Schedule.Id, read.BomSchedule.Schedule.Id);
            Assert.Equal(new[] { "1", "1" }, read.FabProCuts.Select(c => c.TagNumber));
        }

        /// <summary>
        /// A sheet takes the custom title block the settings name when they load one, else the
        /// add-in's title block of the sheet size, else the model's first; a view with a Custom
        /// place and a picked area is centred in that area.
        /// </summary>
        [Fact]
        public void SheetTakesItsTitleblockAndCustomPlacedViewsTheirArea()
        {
            Document doc = ObroLix.Models.Open(@"{ 'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' } ],
  'curves': [ { 'key': 'p1', 'kind': 'pipe', 'type': 'Standard', 'level': 'Level 1', 'start': [0, 0, 10], 'end': [10, 0, 10], 'diameter': 0.5 } ],
  'families': [ { 'name': 'Other', 'category': 'OST_TitleBlocks', 'symbols': [ { 'name': 'X' } ] },
    { 'name': 'A - 8.5\"" x 11\""', 'category': 'OST_TitleBlocks', 'symbols': [ { 'name': 'A - 8.5\"" x 11\""' } ] },
    { 'name': 'Mine', 'category': 'OST_TitleBlocks', 'symbols': [ { 'name': 'Big' } ] } ] }");
            // Title block names are written as "Family: Type". LoadCustomTitleblock starts out
            // false here, so the first load takes the family of the chosen sheet size.
            var settings = new SpoolSheetSettings { UserSizeSelect = global::ObroLix.HELPERS.Sheets.TitleBlockSize.EightByEleven, TitleblockName = "Mine: Big" };
            Assert.Equal("A - 8.5\" x 11\"", settings.LoadTitleblock(doc).FamilyName);
            settings.LoadCustomTitleblock = true;
            Assert.Equal("Mine", settings.LoadTitleblock(doc).FamilyName);
            // This name matches no family in the model, so loading falls back to "Other", which is
            // the first title block family defined.
            settings.TitleblockName = "Gone: Away";
            Assert.Equal("Other", settings.LoadTitleblock(doc).FamilyName);

            var plan = new ViewCreationPlanSetting { TitleSuffix = " - Plan", Placement = SheetPositionType.Custom };
            // The expected centre is the midpoint of each pair: (1 + 2) / 2 = 1.5 and (0.5 + 1.5)
            // / 2 = 1, which gives (1.5, 1, 0).
            plan.SetBoundaries((1, 2, 0.5, 1.5));
            settings.PlanViewSettings.Add(plan);
            var sheet = new SpoolSheet(doc);
            ObroLix.Models.InTransaction(doc, () => sheet.Create(new FabProObjectFactory(new BIMProElementPool(doc), new FabProObjectSettings()),
                AssemblyInstance.Create(doc, new FilteredElementCollector(doc).OfClass(typeof(MEPCurve)).ToElementIds(), new ElementId(BuiltInCategory.OST_PipeCurves)), settings));
            Assert.True(new XYZ(1.5, 1, 0).IsAlmostEqualTo(((Viewport)doc.GetElement(sheet.Sheet.GetAllViewports().Single())).GetBoxCenter()));
        }

        /// <summary>
        /// New items are numbered after the existing items' highest number, alike items sharing
        /// one when grouped; Set Empty Values Only keeps a number that is there; unique
        /// alphabetical joint tags letter each joint after the existing letters; Do Not Set sets none.
        /// </summary>
        [Fact]
        public void NodeTagNumbersFollowTheExistingOnesByTheRules()
        {
            // Builds an item of the given kind and description. Every item has Size "1", so items
            // are alike only when their kind and description match.
            FabProObject item(ObjectType type, string description, string tag = null) => new FabProObject_Revit { ObjectType = type, Description = description, Size = "1", TagNumber = tag };
            // The existing items hold the highest number "3" and the joint letter "B". New numbers
            // must continue after these.
            var existing = new List<FabProObject> { item(ObjectType.Cut, "Pipe", "3"), item(ObjectType.Material, "Elbow", "1"), item(ObjectType.Joint, "Weld", "B") };
            var fresh = new List<FabProObject> { item(ObjectType.Cut, "Pipe"), item(ObjectType.Material, "Tee"), item(ObjectType.Material, "Tee"), item(ObjectType.Material, "Cap", "9"), item(ObjectType.Joint, "Weld"), item(ObjectType.Joint, "Weld") };
            var rule = new SpoolSheetTagRule { AlphabeticalJointTags = true, UniqueJointTags = true };

            // DoNotSet leaves every tag as it is, so the first fresh item keeps its null tag.
            SpoolSheet.SetNodeTagNumbers(existing, fresh, true, false, null, false, false, false, false, rule, NumberingApproach.DoNotSet);
            Assert.Null(fresh[0].TagNumber);

            SpoolSheet.SetNodeTagNumbers(existing, fresh, true, false, null, false, false, false, false, rule, NumberingApproach.SetEmptyValuesOnly);
            // The fresh Pipe takes "3" from the existing Pipe. Both Tees share "4", the next
            // number after the highest existing one, 3. Cap keeps its own "9". The two Welds are
            // lettered C and D, after the existing B.
            Assert.Equal(new[] { "3", "4", "4", "9", "C", "D" }, fresh.Select(o => o.TagNumber));

            // Clears every tag so the third run starts again from unnumbered items.
            fresh.ForEach(o => o.TagNumber = null);
            SpoolSheet.SetNodeTagNumbers(existing, fresh, false, true, "Description", false, false, false, false, new SpoolSheetTagRule(), NumberingApproach.SetAllAlways);
            // With "Description" passed and a default tag rule, the numbers follow description
            // order from 4: Cap 4, Pipe 5, and the two Tees 6 and 7, with no sharing this time.
            // Both joints get "1".
            Assert.Equal(new[] { "5", "6", "7", "4", "1", "1" }, fresh.Select(o => o.TagNumber));
        }
    }
}
