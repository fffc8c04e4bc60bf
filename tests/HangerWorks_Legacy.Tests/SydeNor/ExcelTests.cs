/*
 * Tests the Excel helpers in three ways. An embedded anchor interaction workbook is recalculated
 * from named inputs, and its outputs are read back. An in-memory workbook is exported either
 * through a JSON export definition or whole by sheet name, and a failed table read must reach the
 * log. Sparse worksheet rows deserialized from XML are expanded into fixed-width cell arrays. Each
 * test builds its own data, and the logging test removes its NLog rule in finally.
 */
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Serialization;
using BradeLia.UI.Extensions;
using ClosedXML.Excel;
using NLog;
using NLog.Config;
using NLog.Targets;
using SydeNor.Excel;
using Xunit;

namespace HangerWorks_Legacy.Tests.SydeNor
{
    public class ExcelTests
    {
        /// <summary>
        /// Resource names are this prefix plus a file name, so the workbook and its input and
        /// output JSON definitions are found side by side.
        /// </summary>
        const string Calculations = "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.";

        [Fact]
        public void CalculateRecalculatesTheWorkbookFromNewInputs()
        {
            var workbook = EmbeddedResource.GetResourceByName(Calculations + "Anchor_Interaction_V1.xlsx");
            var outputs = EmbeddedResource.GetResourceByName(Calculations + "Outputs.AnchorInteraction.json");
            var inputs = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName(Calculations + "Inputs.AnchorInteraction.json"));
            // With capacities of 1000 and 2000 against demands of 500 and 1000, shear and tension
            // utilization both come to 0.5.
            inputs.SetDefinitionValueByName("Shear Capacity", 1000.0);
            inputs.SetDefinitionValueByName("Shear Demand", 500.0);
            inputs.SetDefinitionValueByName("Tension Capacity", 2000.0);
            inputs.SetDefinitionValueByName("Tension Demand", 1000.0);

            var first = ExcelHelper.Calculate(workbook, inputs, outputs, ".test");
            Assert.Equal(0.5, (double)first["Shear Utilization"], 9);
            // The expected interaction value here and in the second run equals the sum of the two
            // utilizations over 1.2: 0.5 + 0.5 here, and 1.0 + 0.5 below.
            Assert.Equal(1.0 / 1.2, (double)first["Interaction Utilization"], 9);

            // An input name the definitions lack returns false instead of throwing.
            Assert.False(inputs.SetDefinitionValueByName("No Such Input", 1.0));
            inputs.SetDefinitionValueByName("Shear Demand", 1000.0);
            // The same workbook resource is calculated again, and the result must follow the
            // changed demand: 1000 / 1000 gives a shear utilization of 1.0.
            var second = ExcelHelper.Calculate(workbook, inputs, outputs, ".test");
            Assert.Equal(1.0, (double)second["Shear Utilization"], 9);
            Assert.Equal(0.5, (double)second["Tension Utilization"], 9);
            Assert.Equal(1.5 / 1.2, (double)second["Interaction Utilization"], 9);
            Assert.Equal(new[] { "Anchor Interaction" }, ExcelHelper.GetWorksheetNames(workbook));
        }

        /// <summary>
        /// Wraps bytes built in the test as a named embedded resource, so ExcelHelper reads them
        /// like packaged workbooks and definitions.
        /// </summary>
        static EmbeddedResource Resource(string name, byte[] bytes) => new EmbeddedResource(name, new MemoryStream(bytes));

        [Fact]
        public void ExportsReadRowsUnderTheHeaderByDefinitionOrWhole()
        {
            byte[] xlsx;
            using (var wb = new XLWorkbook())
            {
                var ws = wb.AddWorksheet("Decks");
                // Row 1 holds a title above the header in row 2, and row 5 is left empty so that
                // row 6 lies after a gap.
                ws.Cell("A1").Value = "Deck list";
                ws.Cell("A2").Value = "Deck"; ws.Cell("B2").Value = "Thickness"; ws.Cell("C2").Value = "Note";
                ws.Cell("A3").Value = "3VLI"; ws.Cell("B3").Value = 3.5; ws.Cell("C3").Value = "x";
                ws.Cell("A4").Value = "2VLI"; ws.Cell("B4").Value = 2;
                ws.Cell("A6").Value = "after the gap";
                var twice = wb.AddWorksheet("Twice");
                // This sheet's header repeats "Deck" in both columns.
                twice.Cell("A1").Value = "Deck"; twice.Cell("B1").Value = "Deck"; twice.Cell("A2").Value = "3VLI";
                var ms = new MemoryStream();
                wb.SaveAs(ms);
                xlsx = ms.ToArray();
            }
            var workbook = Resource("Test.Decks.xlsx", xlsx);
            // The definition starts at the header row 2 and covers columns 1 to 3. It maps only
            // Deck and Thickness, renaming Deck to DeckName, so the Note column is dropped.
            var json = "{\"SheetName\":\"Decks\",\"StartRowIndex\":2,\"StartColumnIndex\":1,\"EndRowIndex\":10,\"EndColumnIndex\":3," +
                       "\"ExportDefinitionList\":[{\"ExcelName\":\"Deck\",\"Name\":\"DeckName\"},{\"ExcelName\":\"Thickness\",\"Name\":\"Thickness\"}]}";

            var rows = ExcelHelper.ExportSheet(workbook, Resource("Test.Decks.json", Encoding.UTF8.GetBytes(json)));

            // Only rows 3 and 4 come back; row 6, below the empty row 5, is not returned though it
            // lies inside EndRowIndex 10.
            Assert.Equal(2, rows.Count);
            Assert.Equal(new[] { "DeckName", "Thickness" }, rows[0].Keys);
            Assert.Equal("3VLI", rows[0]["DeckName"]);
            // Cell numbers are returned as strings: 3.5 as "3.5" and 2 as "2".
            Assert.Equal("3.5", rows[0]["Thickness"]);
            Assert.Equal("2", rows[1]["Thickness"]);

            // Read whole, the sheet gives rows 2 to 6 with the empty row 5 kept, so index 0 is the
            // header row and index 4 the row after the gap.
            var whole = ExcelHelper.ExportSheetByName(workbook, "Decks");
            Assert.Equal(5, whole.Count);
            Assert.Equal("Deck", whole[0].Values.First());
            Assert.Equal("after the gap", whole[4].Values.First());

            // Two identical headers fail the table; the failure must reach the log.
            var memory = new MemoryTarget { Layout = "${exception:format=type}" };
            // The rule sends Error and above from the BradeLia logger to memory, keeping only the
            // exception type; reassigning the configuration makes NLog apply it.
            var config = LogManager.Configuration ?? new LoggingConfiguration();
            var rule = new LoggingRule("BradeLia", LogLevel.Error, memory);
            config.LoggingRules.Add(rule);
            LogManager.Configuration = config;
            try
            {
                // The failed read yields an empty list rather than an exception.
                Assert.Empty(ExcelHelper.ExportSheetByName(workbook, "Twice"));
                Assert.Contains(memory.Logs, l => l.Contains("DuplicateNameException"));
            }
            finally
            {
                // Removing the rule and reassigning leaves the logging of later tests as it was.
                config.LoggingRules.Remove(rule);
                LogManager.Configuration = config;
            }
        }

        [Fact]
        public void ExpandRowsTakesARowWithNoCells()
        {
            // Row 1 has cells only at A1 and C1, with B missing; row 2 has no cells at all.
            const string xml = "<worksheet xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"><sheetData>" +
                               "<row><c r=\"A1\"/><c r=\"C1\"/></row><row/></sheetData></worksheet>";
            var sheet = (worksheet)new XmlSerializer(typeof(worksheet)).Deserialize(new StringReader(xml));
            // Each row is expanded to this width.
            sheet.NumberOfColumns = 3;

            sheet.ExpandRows();

            // Cells land at the column of their reference, and the missing B becomes null.
            Assert.Equal(new[] { "A1", null, "C1" }, sheet.Rows[0].Cells.Select(c => c?.CellReference));
            // A row with no cells becomes three null cells instead of failing.
            Assert.Equal(new Cell[3], sheet.Rows[1].Cells);
        }
    }
}
