using System.Data;
using System.Linq;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using SydeNor.MepSystems.Excel;

namespace BradeLia.OpenXML.Spreadsheets
{
    public static class ExcelHelpers
    {
        /// <summary>
        /// The sheet's rows as a table of text, cells read as ExcelCellData reads them and placed
        /// by their column letter. With hasHeader the first row names the columns (an empty
        /// header cell gives "ColumnN"); without, every row is data and the columns are Column1,
        /// Column2, ...
        /// </summary>
        public static DataTable GetDataTableFromExcel(WorksheetPart sheet, bool hasHeader)
        {
            SharedStringTablePart sharedStrings = sheet.GetParentParts().OfType<WorkbookPart>().First().SharedStringTablePart;
            SharedStringManager sharedStringManager = sharedStrings == null ? null : new SharedStringManager(sharedStrings);
            var rows = sheet.Worksheet.Descendants<Row>()
                            .Select(row => row.Elements<Cell>().Select(cell => ExcelCellData.CreateFromCell(null, cell, sharedStringManager)).Where(x => x != null).ToList())
                            .ToList();

            var table = new DataTable();
            int columnCount = rows.SelectMany(x => x).Select(x => x.ColumnNumber).DefaultIfEmpty(0).Max();
            for (int column = 1; column <= columnCount; column++)
            {
                string header = hasHeader && rows.Count > 0 ? rows[0].FirstOrDefault(x => x.ColumnNumber == column)?.DataAsString : null;
                table.Columns.Add(string.IsNullOrEmpty(header) ? $"Column{column}" : header, typeof(string));
            }
            foreach (var row in rows.Skip(hasHeader ? 1 : 0))
            {
                DataRow dataRow = table.NewRow();
                foreach (ExcelCellData cell in row)
                    dataRow[cell.ColumnNumber - 1] = cell.DataAsString;
                table.Rows.Add(dataRow);
            }
            return table;
        }
    }
}
