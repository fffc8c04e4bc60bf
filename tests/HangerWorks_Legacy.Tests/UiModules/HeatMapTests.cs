using System;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using JalvoLix.ConsultingWork.DAHTAPI;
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

            // The single-anchor hanger carries its gravity load (newtons to pounds); the two-anchor
            // one is split into its anchors, each at half the span less its end offset.
            Assert.Equal(new[] { 5.0, 9.0, 11.5 }, hangers.Select(h => Math.Round(h.Location.X, 6)));
            Assert.Equal(new[] { 10.0, 3.0, 2.0 }, hangers.Select(h => Math.Round(h.Load, 3)));
            Assert.DoesNotContain(hangers, h => h.RevitInstance.Symbol.FamilyName == "HW Clevis Hanger");
        }
    }
}
