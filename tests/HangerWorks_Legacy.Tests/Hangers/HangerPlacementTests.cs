using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Maths.Units;
using BradeLia.Revit.Application;
using BradeLia.Revit.ElementData;
using BradeLia.Revit.Ribbon;
using CydeVio.UserControls.Settings;
using HangerWorksPro.HangerServices;
using HangerWorksPro.Settings;
using HangerWorksPro_Revit;
using HangerWorksPro_Revit.HangerPlacement;
using ObroLix.Hangers.Commands;
using ObroLix.HELPERS;
using Xunit;

namespace HangerWorks_Legacy.Tests.Hangers
{
    /// <summary>
    /// Hanger Placement after its dialog: the runs of the active view, the rule's hanger and the
    /// document's settings handed to HangerPlacementOperator, as HangerPlacement.RunMethod does.
    /// The command reads its document through RevitRunTime.UiApp, so these run apart from tests
    /// that start the app.
    /// </summary>
    [Collection(MelleVik.EngineeringCalculationsTests.StartedApp)]
    public class HangerPlacementTests
    {
        /// <summary>
        /// A 40 ft run of two pipes joined by a coupling, an elbow, a 20 ft pipe on from it, a
        /// parallel pipe 1.5 ft aside with 3 in of insulation, and a slab whose underside is 5.03 ft above the pipes.
        /// </summary>
        private const string model = @"{
  'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'systemTypes': [ { 'name': 'Domestic Cold Water', 'kind': 'pipe', 'classification': 'DomesticColdWater', 'abbreviation': 'DCW' } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' } ],
  'curves': [
    { 'key': 'p1', 'kind': 'pipe', 'type': 'Standard', 'system': 'Domestic Cold Water', 'start': [0, 0, 10], 'end': [20, 0, 10], 'diameter': 0.5 },
    { 'key': 'p2', 'kind': 'pipe', 'type': 'Standard', 'system': 'Domestic Cold Water', 'start': [20.5, 0, 10], 'end': [40, 0, 10], 'diameter': 0.5 },
    { 'key': 'p3', 'kind': 'pipe', 'type': 'Standard', 'system': 'Domestic Cold Water', 'start': [40.5, 0.5, 10], 'end': [40.5, 20.5, 10], 'diameter': 0.5 },
    { 'key': 'p4', 'kind': 'pipe', 'type': 'Standard', 'system': 'Domestic Cold Water', 'start': [0, 1.5, 10], 'end': [20, 1.5, 10], 'diameter': 0.25,
      'parameters': { 'Insulation Thickness': 0.25 } } ],
  'families': [
    { 'name': 'Coupling', 'category': 'OST_PipeFitting', 'symbols': [ { 'name': 'Standard', 'partType': 'Union', 'connectors': [
        { 'origin': [-0.25, 0, 0], 'direction': [-1, 0, 0], 'radius': 0.25 }, { 'origin': [0.25, 0, 0], 'direction': [1, 0, 0], 'radius': 0.25 } ] } ] },
    { 'name': 'Elbow', 'category': 'OST_PipeFitting', 'symbols': [ { 'name': 'Standard', 'partType': 'Elbow', 'connectors': [
        { 'origin': [-0.5, 0, 0], 'direction': [-1, 0, 0], 'radius': 0.25 }, { 'origin': [0, 0.5, 0], 'direction': [0, 1, 0], 'radius': 0.25 } ] } ] },
    { 'name': 'Clevis Hanger', 'category': 'OST_PipeAccessory', 'symbols': [ { 'name': '1in',
        'instanceParameters': { 'Rod Length': 0, 'HWP Hanger Name': { 'value': '', 'guid': '#NAME#' } } } ] },
    { 'name': 'Trapeze Hanger', 'category': 'OST_PipeAccessory', 'symbols': [ { 'name': 'Strut',
        'instanceParameters': { 'Rod Length': 0, 'Attachment Length': 0, 'HWP Hanger Name': { 'value': '', 'guid': '#NAME#' } } } ] },
    { 'name': 'Slab', 'category': 'OST_Floors', 'symbols': [ { 'name': 'Concrete', 'parameters': { 'Width': 100 } } ] } ],
  'instances': [
    { 'family': 'Coupling', 'symbol': 'Standard', 'location': [20.25, 0, 10] },
    { 'family': 'Elbow', 'symbol': 'Standard', 'location': [40.5, 0, 10] },
    { 'family': 'Slab', 'symbol': 'Concrete', 'location': [20, 10, 65.03] } ],
  'selection': [ #SELECTION# ]
}";

        private class Placing : IHangerWorksCommand
        {
            internal override BradeLiaButton Button => null;
            internal override string SettingsFolderPathOverride { get; } = Path.Combine(Path.GetTempPath(), "hangers-" + Guid.NewGuid().ToString("N"));
            private protected override Result RunMethod() => Result.Succeeded;
        }

        private static UIDocument open(string selection = "")
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, model.Replace("#SELECTION#", selection).Replace("#NAME#", global::BradeLia.Data.KeyDefs.HangerWorksPro.HangerName.GUID.ToString()).Replace('\'', '"'));
            var uiApp = new UIApplication(new Autodesk.Revit.ApplicationServices.Application());
            RevitRunTime.UiApp = uiApp;
            return uiApp.OpenAndActivateDocument(path);
        }

        private static HangerRule_Settings rule(string hanger, bool multiRun = false)
        {
            var rule = new HangerRule_Settings
            {
                HangerSelection = { Hanger = new Hanger_Settings { Name = hanger, HangerType = new HangerType { IsFamilyHanger = true, CanSupportMultiRun = multiRun } } },
                Spacing = new Length(8, LengthUnits.DecimalFeet),
                NameGenerator = new NameGenerator_Settings(),
            };
            rule.RackHanger.PlaceAcrossMultipleRuns = multiRun;
            rule.Offsets.StartEndOfRun_Settings.StartOffset = rule.Offsets.StartEndOfRun_Settings.EndOffset = new Length(1, LengthUnits.DecimalFeet);
            rule.NameGenerator.NamingParts.AddRange(new[]
            {
                new NamingPart_Settings { Order = 1, IsTextEntry = true, TextEntryValue = "H", Delimiter = "-" },
                new NamingPart_Settings { Order = 2, Property = "Service", Delimiter = "-" },
            });
            return rule;
        }

        private static HangerPlacementResult place(UIDocument uiDoc, HangerRule_Settings rule, bool withSettings = true)
        {
            var command = new Placing();
            if (withSettings)
                HangerPlacement.EnsureHangerSettings(uiDoc.Document, command.SettingsFolderPath);
            return new HangerPlacementOperator(command, new MEPElementPool(uiDoc.Document))
                .ExecutePlacement(HangerPlacement.GetRunElements(uiDoc), HangerPlacement.FindHanger(uiDoc.Document, rule.HangerSelection.Hanger), rule);
        }

        private static List<FamilyInstance> hangers(Document doc, string family) => new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance))
            .Cast<FamilyInstance>().Where(x => x.Symbol.FamilyName == family).OrderBy(x => x.Id.IntegerValue).ToList();

        private static XYZ at(Element e) => ((LocationPoint)e.Location).Point;

        [Fact]
        public void HangersAreSpacedAlongEachRunSizedToTheSlabAndNumbered()
        {
            var uiDoc = open();
            var quickRule = rule("Clevis Hanger: 1in");
            quickRule.NameGenerator.StartingNumber = 7;
            var result = place(uiDoc, quickRule);
            try
            {
                Assert.True(result.IsSuccess, result.Message);
                var placed = hangers(uiDoc.Document, "Clevis Hanger");
                Assert.Equal(placed.Count, result.Hangers.Count);
                double[] on(Func<XYZ, bool> run, Func<XYZ, double> along) => placed.Select(at).Where(run).Select(x => Math.Round(along(x), 6)).OrderBy(x => x).ToArray();
                // The coupling joins p1 and p2 into one 40 ft run: 1 ft in from each end, 8 ft apart,
                // the last two gaps equal. The elbow ends it; p3 and p4 are runs of their own.
                Assert.Equal(new[] { 1, 9, 17, 25, 32, 39.0 }, on(p => Math.Abs(p.Y) < 1e-6, p => p.X));
                Assert.Equal(new[] { 1.5, 9.5, 14.5, 19.5 }, on(p => Math.Abs(p.X - 40.5) < 1e-6, p => p.Y));
                Assert.Equal(new[] { 1, 9, 14, 19.0 }, on(p => Math.Abs(p.Y - 1.5) < 1e-6 && p.X < 40, p => p.X));
                // Rods reach the slab 5.03 ft up, rounded up to the whole inch (61 in).
                Assert.All(placed, h => Assert.Equal(61 / 12.0, h.LookupParameter("Rod Length").AsDouble(), 6));
                var names = placed.Select(h => h.get_Parameter(global::BradeLia.Data.KeyDefs.HangerWorksPro.HangerName.GUID).AsString()).ToList();
                Assert.Equal(Enumerable.Range(7, placed.Count).Select(i => $"H-DCW-{i:D3}"), names);
                Assert.Equal(7 + placed.Count, quickRule.NameGenerator.StartingNumber);
            }
            finally
            {
                HWPSettingsPool.Instances.Remove(uiDoc.Document);
            }
        }
    
        /// <summary>
        /// A trapeze rule on two parallel pipes 1.5 ft apart: one hanger carries both, moved to the
        /// middle of their outer edges (insulation included), its attachment cut past them and
        /// rounded up to 2 in.
        /// </summary>
        [Fact]
        public void ARackHangerSpansParallelRunsAndIsCentredOnThem()
        {
            var uiDoc = open("'p1', 'p4'");
            var result = place(uiDoc, rule("Trapeze Hanger: Strut", multiRun: true));
            try
            {
                Assert.True(result.IsSuccess, result.Message);
                var placed = hangers(uiDoc.Document, "Trapeze Hanger");
                Assert.Equal(new[] { 1, 9, 14, 19.0 }, placed.Select(h => Math.Round(at(h).X, 6)).OrderBy(x => x));
                // Edges at -0.25 (p1, 6 in) and 1.875 ft (p4, 3 in and 3 in of insulation): 25.5 in,
                // plus 1 in rod offset and 1 in extension a side.
                Assert.All(placed, h => Assert.Equal(0.8125, at(h).Y, 6));
                Assert.All(placed, h => Assert.Equal(30 / 12.0, h.LookupParameter("Attachment Length").AsDouble(), 6));
                Assert.All(result.Hangers, r => Assert.Equal(2, r.SupportedStraights.Count));
                Assert.All(result.Hangers.SelectMany(r => r.HangerSizable.RodSizables), rod => Assert.Equal(61 / 12.0, rod.RodLength, 6));
            }
            finally
            {
                HWPSettingsPool.Instances.Remove(uiDoc.Document);
            }
        }

        [Fact]
        public void AFailedPlacementLeavesTheModelAsItWas()
        {
            var uiDoc = open();
            // Without the document's hanger settings, sizing fails after placing: the transaction
            // rolls every placed hanger back.
            var unsized = place(uiDoc, rule("Clevis Hanger: 1in"), withSettings: false);
            Assert.False(unsized.IsSuccess);
            Assert.Empty(hangers(uiDoc.Document, "Clevis Hanger"));

            var missing = place(uiDoc, rule("Clevis Hanger: 4in"));
            Assert.False(missing.IsSuccess);
            Assert.Equal("The selected Hanger (Clevis Hanger: 4in) could not be found.", missing.Message);

            // Even spacing is not offered yet: nothing is placed, and that is no failure.
            var even = rule("Clevis Hanger: 1in");
            even.DistributionType = global::BradeLia.Maths.Sequences.SequenceType.Even;
            Assert.True(place(uiDoc, even).IsSuccess);
            Assert.Empty(hangers(uiDoc.Document, "Clevis Hanger"));
            HWPSettingsPool.Instances.Remove(uiDoc.Document);
        }

        /// <summary>
        /// Single Hanger Placement: the picked point is brought onto the pipe's axis and one hanger
        /// goes there; a pipe that is in no run of the elements handed over gets none.
        /// </summary>
        [Fact]
        public void ASingleHangerGoesAtThePickedPointOnItsRun()
        {
            var uiDoc = open();
            Document doc = uiDoc.Document;
            var p2 = new FilteredElementCollector(doc).OfClass(typeof(Autodesk.Revit.DB.Plumbing.Pipe)).First(x => ((LocationCurve)x.Location).Curve.GetEndPoint(0).X == 20.5);
            var singleRule = rule("Clevis Hanger: 1in");
            var command = new Placing();
            HangerPlacement.EnsureHangerSettings(doc, command.SettingsFolderPath);
            var placement = new HangerPlacementOperator(command, new MEPElementPool(doc));
            object hanger = HangerPlacement.FindHanger(doc, singleRule.HangerSelection.Hanger);
            try
            {
                XYZ point = SingleHangerPlacement.GetPointOnRun(p2, new XYZ(30, 0.7, 11));
                var result = placement.ExecuteSinglePlacement(new List<Element> { p2 }, hanger, singleRule, p2.Id, point);
                Assert.True(result.IsSuccess, result.Message);
                Assert.True(new XYZ(30, 0, 10).IsAlmostEqualTo(at(Assert.Single(hangers(doc, "Clevis Hanger")))));
                Assert.Equal("H-DCW-001", Assert.Single(result.Hangers).HangerSizable.Hanger.get_Parameter(global::BradeLia.Data.KeyDefs.HangerWorksPro.HangerName.GUID).AsString());

                Assert.Empty(placement.ExecuteSinglePlacement(new List<Element> { p2 }, hanger, singleRule, new ElementId(1), point).Hangers);
                Assert.Single(hangers(doc, "Clevis Hanger"));
            }
            finally
            {
                HWPSettingsPool.Instances.Remove(doc);
            }
        }
    
        /// <summary>
        /// Rule branches: without offsets the run ends get hangers; joint offsets keep hangers 1 ft
        /// off the coupling's middle and the elbow's end; without auto-increment every hanger keeps
        /// the starting number; sizing to insulation widens a rack's attachment.
        /// </summary>
        [Fact]
        public void OffsetsNumberingAndInsulationFollowTheRule()
        {
            var uiDoc = open("'p4'");
            var plain = rule("Clevis Hanger: 1in");
            plain.Offsets.OffsetSelectionType = OffsetSelectionType.None;
            plain.NameGenerator.AutoIncrement = false;
            var result = place(uiDoc, plain);
            try
            {
                Assert.True(result.IsSuccess, result.Message);
                var placed = hangers(uiDoc.Document, "Clevis Hanger");
                Assert.Equal(new[] { 0, 8, 14, 20.0 }, placed.Select(h => Math.Round(at(h).X, 6)).OrderBy(x => x));
                Assert.All(placed, h => Assert.Equal("H-DCW-001", h.get_Parameter(global::BradeLia.Data.KeyDefs.HangerWorksPro.HangerName.GUID).AsString()));
                Assert.Equal(1, plain.NameGenerator.StartingNumber);
            }
            finally
            {
                HWPSettingsPool.Instances.Remove(uiDoc.Document);
            }

            uiDoc = open();
            var joints = rule("Clevis Hanger: 1in");
            joints.Offsets.OffsetSelectionType = OffsetSelectionType.Joints;
            joints.Offsets.Joints_Settings.Offset = new Length(1, LengthUnits.DecimalFeet);
            try
            {
                Assert.True(place(uiDoc, joints).IsSuccess);
                var alongX = hangers(uiDoc.Document, "Clevis Hanger").Select(at).Where(p => p.Y == 0).Select(p => Math.Round(p.X, 6)).ToList();
                Assert.Subset(alongX.ToHashSet(), new HashSet<double> { 19.25, 21.25, 39 });
                Assert.DoesNotContain(alongX, x => x > 39 || (x > 19.25 && x < 21.25));
            }
            finally
            {
                HWPSettingsPool.Instances.Remove(uiDoc.Document);
            }

            uiDoc = open("'p1', 'p4'");
            var bare = rule("Trapeze Hanger: Strut", multiRun: true);
            bare.SizeToInsulation = false;
            try
            {
                Assert.True(place(uiDoc, bare).IsSuccess);
                var rack = hangers(uiDoc.Document, "Trapeze Hanger");
                Assert.All(rack, h => Assert.Equal(0.6875, at(h).Y, 6));
                Assert.All(rack, h => Assert.Equal(28 / 12.0, h.LookupParameter("Attachment Length").AsDouble(), 6));
            }
            finally
            {
                HWPSettingsPool.Instances.Remove(uiDoc.Document);
            }
        }
    
        /// <summary>
        /// The rule is saved after placing, so the next placement goes on numbering where this
        /// one stopped.
        /// </summary>
        [Fact]
        public void TheSavedRuleComesBackWithItsNextNumber()
        {
            string folder = new Placing().SettingsFolderPath;
            var saved = new global::BradeLia.XMLSettings.SettingsXML<QuickHangerSettings>(folder);
            saved.XMLSettings.QuickHangerRule = rule("Clevis Hanger: 1in");
            saved.XMLSettings.QuickHangerRule.NameGenerator.StartingNumber = 12;
            saved.XMLSettings.QuickHangerRule.Offsets.OffsetSelectionType = OffsetSelectionType.Custom;
            saved.SerializeToXML();

            var read = new global::BradeLia.XMLSettings.SettingsXML<QuickHangerSettings>(folder).XMLSettings.QuickHangerRule;
            Assert.Equal(saved.XMLSettings.QuickHangerRule.HangerSelection.Hanger, read.HangerSelection.Hanger);
            Assert.Equal(12, read.NameGenerator.StartingNumber);
            Assert.Equal(OffsetSelectionType.Custom, read.Offsets.OffsetSelectionType);
            Assert.Equal(8, read.Spacing[LengthUnits.DecimalFeet], 6);
            Assert.Equal(1, read.Offsets.StartEndOfRun_Settings.EndOffset[LengthUnits.DecimalFeet], 6);
            Assert.Equal(2, read.NameGenerator.NamingParts.Count);
            Directory.Delete(folder, true);
        }
    
        /// <summary>
        /// Hanger Setup offers the model's hanger family types; the one picked in the dialog's view
        /// model is the family type placement finds.
        /// </summary>
        [Fact]
        public void TheSetupOffersTheModelsHangerTypesAndPlacementFindsThePickedOne()
        {
            Document doc = open().Document;
            var formData = HangerPlacement.GetFormData(doc);
            Assert.Equal(new[] { "Clevis Hanger: 1in", "Trapeze Hanger: Strut" }, formData.Hangers.Select(x => x.Name));

            var settings = new QuickHangerSettings();
            var dialog = new HangerWorksPro.ViewModels.QuickHangerSingle_ViewModel(settings, formData);
            dialog.HangerRule.HangerSelection_ViewModel.Hanger = formData.Hangers[1];
            Assert.True(settings.QuickHangerRule.IsSingleHanger);
            var symbol = Assert.IsType<FamilySymbol>(HangerPlacement.FindHanger(doc, settings.QuickHangerRule.HangerSelection.Hanger));
            Assert.Equal(("Trapeze Hanger", "Strut"), (symbol.FamilyName, symbol.Name));
        }
    }
}
