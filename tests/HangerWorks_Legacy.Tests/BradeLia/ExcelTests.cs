/*
 * The test writes a three-row sheet to memory with ClosedXML and opens it through the Open XML SDK
 * as an ExcelDocument. It reads the sheet with GetDataTableFromExcel twice, first with the first
 * row taken as the header and then without it.
 */
using System.Data;
using System.IO;
using System.Linq;
using BradeLia.OpenXML.Spreadsheets;
using ClosedXML.Excel;
using DocumentFormat.OpenXml.Packaging;
using Xunit;

namespace HangerWorks_Legacy.Tests.BradeLia
{
    public class ExcelTests
    {
        [Fact]
        public void SheetReadsAsATableOfTextUnderItsHeader()
        {
            var stream = new MemoryStream();
            using (var wb = new XLWorkbook())
            {
                var ws = wb.AddWorksheet("Sheet1");
                ws.Cell("A1").Value = "State"; ws.Cell("B1").Value = "Email"; ws.Cell("C1").Value = "Zip";
                ws.Cell("A2").Value = "OH"; ws.Cell("C2").Value = 43004;
                ws.Cell("A3").Value = "TX"; ws.Cell("B3").Value = "pe@example.com";
                wb.SaveAs(stream);
            }
            // SaveAs leaves the stream at its end, so it is rewound before the package is opened.
            stream.Position = 0;

            var document = new ExcelDocument(SpreadsheetDocument.Open(stream, true));
            DataTable table = ExcelHelpers.GetDataTableFromExcel(document.Workbook["Sheet1"], true);
            Assert.Equal(new[] { "State", "Email", "Zip" }, table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(2, table.Rows.Count);
            Assert.Equal("OH", table.Rows[0]["State"]);
            // The number 43004 comes back as the string "43004": every cell is read as text.
            Assert.Equal("43004", table.Rows[0]["Zip"]);
            // B2 was never written, so its field holds DBNull rather than an empty string.
            Assert.True(table.Rows[0].IsNull("Email"));
            Assert.Equal("pe@example.com", table.Rows[1]["Email"]);

            DataTable raw = ExcelHelpers.GetDataTableFromExcel(document.Workbook["Sheet1"], false);
            // Without a header, the first row is data, giving 3 rows under DataTable's default
            // column names, Column1 onward.
            Assert.Equal(3, raw.Rows.Count);
            Assert.Equal("State", raw.Rows[0]["Column1"]);
        }
    }
}
