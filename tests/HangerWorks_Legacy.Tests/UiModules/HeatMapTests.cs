using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Analysis;
using Autodesk.Revit.UI;
using JalvoLix.AddIn.Braterio.Commands;
using JalvoLix.ConsultingWork.DAHTAPI;
using MelleVik.Commands;
using Xunit;

namespace HangerWorks_Legacy.Tests.UiModules
{
    public class HeatMapTests
    {
        [Fact]
        public void HeatMapTakesTheLoadsOfTheBraterioHangersOnly()
        {
            string path = Path.Combine(Path.GetTempPath(), "heatmap_" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, @"{ ""levels"": [ { ""name"": ""Level 1"", ""elevation"": 0 } ],
  ""families"": [
    { ""name"": ""BRATERIO Clevis"", ""category"": ""OST_GenericModel"", ""symbols"": [ { ""name"": ""2in"" } ] },
    { ""name"": ""HW Clevis Hanger"", ""category"": ""OST_GenericModel"", ""symbols"": [ { ""name"": ""2in"" } ] } ],
  ""instances"": [
    { ""key"": ""h1"", ""family"": ""BRATERIO Clevis"", ""symbol"": ""2in"", ""location"": [5, 0, 10],
      ""parameters"": { ""Gravity Load"": { ""value"": 145.9397, ""type"": ""number"" } } },
    { ""key"": ""h2"", ""family"": ""BRATERIO Clevis"", ""symbol"": ""2in"", ""location"": [10, 0, 10],
      ""parameters"": { ""Gravity Load"": { ""value"": 100, ""type"": ""number"" }, ""Anchor 2 Elevation"": 12,
        ""Anchor 1 Tension"": { ""value"": 29.1879, ""type"": ""number"" }, ""Anchor 2 Tension"": { ""value"": 43.7819, ""type"": ""number"" },
        ""Support Span"": 4, ""Support 1 Offset from End of Attachment"": 0.5, ""Support 2 Offset from End of Attachment"": 1 } },
    { ""key"": ""h3"", ""family"": ""HW Clevis Hanger"", ""symbol"": ""2in"", ""location"": [15, 0, 10],
      ""parameters"": { ""Gravity Load"": { ""value"": 100, ""type"": ""number"" } } } ] }");
            Document doc = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
            Level level = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().First();

            var hangers = new DAHTAPI().GetHangers(doc, level).OrderBy(h => h.Location.X).ToList();

            // The single-anchor hanger carries its gravity load (internal force, kg·ft/s², to pounds); the two-anchor
            // one is split into its anchors, each at half the span less its end offset.
            Assert.Equal(new[] { 5.0, 9.0, 11.5 }, hangers.Select(h => Math.Round(h.Location.X, 6)));
            Assert.Equal(new[] { 10.0, 3.0, 2.0 }, hangers.Select(h => Math.Round(h.Load, 3)));
            Assert.DoesNotContain(hangers, h => h.RevitInstance.Symbol.FamilyName == "HW Clevis Hanger");
        }

        /// <summary> Heat Map over a floor with two hangers colours each grid cell by its load per square foot; Clear Heat Map removes the cells. </summary>
        [Fact]
        public void HeatMapColoursTheFloorsGridCellsAndClearHeatMapRemovesThem()
        {
            // 14.5939 internal force units (kg·ft/s²) are one pound-force.
            Document doc = Commands.Models.Open(@"{ 'levels': [ { 'name': 'Level 1', 'elevation': 0 }, { 'name': 'Level 2', 'elevation': 10 } ],
  'floors': [ { 'name': 'Slab', 'level': 'Level 2', 'outline': [[0, 0], [4, 0], [4, 4], [0, 4]], 'thickness': 0.5 } ],
  'families': [ { 'name': 'BRATERIO Clevis', 'category': 'OST_GenericModel', 'symbols': [ { 'name': '2in' } ] } ],
  'instances': [
    { 'family': 'BRATERIO Clevis', 'symbol': '2in', 'location': [1, 1, 9.5], 'parameters': { 'Gravity Load': { 'value': 350.2553, 'type': 'number' } } },
    { 'family': 'BRATERIO Clevis', 'symbol': '2in', 'location': [3, 1, 9.5], 'parameters': { 'Gravity Load': { 'value': 262.6915, 'type': 'number' } } } ] }");
            var uiDoc = new UIDocument(doc);
            Level level2 = new FilteredElementCollector(doc).OfClass(typeof(Level)).Cast<Level>().Single(l => l.Name == "Level 2");

            Assert.True(new DAHTAPI().Execute(uiDoc, level2, 2.0, 5.0, new List<double> { 0, 75, 100 }));

            // 2 ft cells: 24 lb on 4 ft² is 6 lb/ft², 1.2 of the 5 lb/ft² design load (red, 1.0); 18 lb is 4.5 lb/ft², 0.9 (yellow
            // from 75 %, 0.5); the cells without hangers are green (0.0). Each value sits on the cell's top face, at the slab's top.
            var cells = Primitives(uiDoc.ActiveView).ToDictionary(p => Centre(p.Item1), p => Assert.Single(p.Item3));
            Assert.Equal(new Dictionary<string, double> { ["1,1,10"] = 1.0, ["3,1,10"] = 0.5, ["1,3,10"] = 0.0, ["3,3,10"] = 0.0 }, cells);

            Assert.Equal(Result.Succeeded, new ClearHeatMap().Run(doc, uiDoc));
            Assert.Empty(Primitives(uiDoc.ActiveView));
        }

        /// <summary> A linked model's hangers, its link turned a quarter and moved, are placed and bounded in host coordinates, as its floors are. </summary>
        [Fact]
        public void HeatMapTakesALinkedModelsHangersIntoHostCoordinates()
        {
            Document doc = Commands.Models.Open(@"{ 'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'families': [ { 'name': 'BRATERIO Clevis', 'category': 'OST_GenericModel', 'symbols': [ { 'name': '2in' } ] } ],
  'instances': [ { 'family': 'BRATERIO Clevis', 'symbol': '2in', 'location': [10, 0, 10], 'parameters': { 'Gravity Load': { 'value': 100, 'type': 'number' },
    'Anchor 2 Elevation': 12, 'Support Span': 4, 'Support 1 Offset from End of Attachment': 0.5, 'Support 2 Offset from End of Attachment': 1 } } ] }");
            Transform link = Transform.CreateRotation(XYZ.BasisZ, Math.PI / 2);
            link.Origin = new XYZ(100, 0, 2);
            var api = new DAHTAPI();
            var hangers = new List<DAHTAPI.DAHTHanger>();
            api.GetHangersInner(doc, link, null, ref hangers);

            // The anchors at link X 11.5 and 9 land at host Y 11.5 and 9, 100 ft along X and 2 ft up.
            Assert.Equal(new[] { "100,11.5", "100,9" }, hangers.Select(h => Math.Round(h.Location.X, 6) + "," + Math.Round(h.Location.Y, 6)));
            Assert.All(hangers, h => Assert.Equal(h.RevitInstance.get_BoundingBox(null).Min.Z + 2, h.Elevation, 6));
            var extents = api.ComputeHangerExtents(hangers, doc.ActiveView);
            Assert.InRange(100.0, extents.minima.X, extents.maxima.X);
            Assert.InRange(10.0, extents.minima.Y, extents.maxima.Y);
        }

        static List<(Face, IList<UV>, IList<double>, int)> Primitives(View view)
        {
            var manager = SpatialFieldManager.GetSpatialFieldManager(view);
            var field = typeof(SpatialFieldManager).GetField("primitives", BindingFlags.Instance | BindingFlags.NonPublic);
            return ((IDictionary)field.GetValue(manager)).Values.Cast<(Face, IList<UV>, IList<double>, int)>().ToList();
        }

        static string Centre(Face face)
        {
            var points = face.Triangulate().Vertices;
            return string.Join(",", new[] { points.Average(p => p.X), points.Average(p => p.Y), points.Average(p => p.Z) }.Select(v => Math.Round(v, 6)));
        }

        /// <summary> The Heat Map dialog, set up as Heat Map sets it for an imperial project, shows the design load in lb/ft² and reads a typed one back. </summary>
        [Fact]
        public void HeatMapDialogShowsAndReadsTheDesignLoadInPoundsPerSquareFoot()
        {
            FormatValueOptions Options(string name)
            {
                var options = new FormatValueOptions { AppendUnitSymbol = true };
                options.SetFormatOptions((FormatOptions)typeof(HeatMap).GetMethod(name, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(new HeatMap(), new object[] { DisplayUnit.IMPERIAL }));
                return options;
            }
            // The dialog is a WinForms form, reached through dynamic (the tests don't reference WinForms).
            dynamic form = Activator.CreateInstance(typeof(BraterioCommandForm), Options("getFormatOptions_Pressure"), Options("getFormatOptions_Length"), new Units(UnitSystem.Imperial));
            using (form)
            {
                form.MaximumLoad = 50.0;
                dynamic load = form.Controls["MaximumLoadTB"];
                Assert.Equal("50 lb/ft²", (string)load.Text);

                load.Text = "62.5";
                form.ValidateChildren(0);   // ValidationConstraints.None
                Assert.Equal(62.5, (double)form.MaximumLoad, 9);
                Assert.Equal("62.5 lb/ft²", (string)load.Text);
            }
        }
    }
}
