/*
 * Fills an Excel template with report rows. The template bytes are copied into an expandable
 * stream; then, for each sheet name in the report set, the matching worksheet gets its header
 * overrides applied, its column list read from the first table definition or the first row, one
 * new row per ReportItem appended from row 2 on, and its table range resized. Overrides are kept
 * per sheet through SetColumnHeaderNameOverrides and only take effect if set before processing.
 * One SharedStringManager serves every sheet, so all header and cell text goes through the
 * workbook's single shared string part.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;



namespace SydeNor.Reporting
{
    public class ExcelTableProcessor : BaseTemplateProcessor
    {

        /// <summary>
        /// Maps a worksheet name to the header names written into its first row and first table, in
        /// column order.
        /// </summary>
        private Dictionary<string, IEnumerable<string>> columnHeaderNameOverrides;

        public ExcelTableProcessor()
        {
            columnHeaderNameOverrides = new Dictionary<string, IEnumerable<string>>();
        }
        public override byte[] ProcessReportTemplateBytes(byte[] reportTemplate, Dictionary<string, List<ReportItem>> reportItemSet, out string validationErrors)
        {
            if (reportTemplate is null)
            {
                throw new ArgumentNullException(nameof(reportTemplate));
            }
            // We don't really have any way to validate the Excel file
            validationErrors = null;
            // An expandable MemoryStream is used so the Open XML SDK can rewrite and grow the
            // package in place; a stream wrapping the template array directly would have a fixed
            // size.
            using (MemoryStream outputStream = new MemoryStream())
            {
                outputStream.Write(reportTemplate, 0, reportTemplate.Length);
                // open the Excel doc
                using (SpreadsheetDocument xlDoc = SpreadsheetDocument.Open(outputStream, true))
                {
                    WorkbookPart wbPart = xlDoc.WorkbookPart;
                    // Created once for the workbook and passed to every step that reads or writes
                    // shared-string cell values.
                    var sharedStringManager = new SharedStringManager(wbPart.SharedStringTablePart);
                    // go through each different worksheet requested
                    foreach (string workSheetName in reportItemSet.Keys)
                    {
                        // Sheet names in the report set that match no sheet are skipped without
                        // error.
                        string sheetId = GetSheetIdFromName(wbPart, workSheetName);
                        // if the worksheet exists
                        if (!string.IsNullOrEmpty(sheetId))
                        {
                            // The pattern check skips a sheet whose part is not a worksheet, such
                            // as a chartsheet.
                            if (wbPart.GetPartById(sheetId) is WorksheetPart wsPart)
                            {
                                // apply any overrides - i.e. column names
                                SetWorksheetOverrides(workSheetName, wsPart, sharedStringManager);
                                // get the table information
                                var tableInfoList = GetTableInfo(wsPart, sharedStringManager);
                                SheetData sheetData = wsPart.Worksheet.GetFirstChild<SheetData>();
                                // Row 1 holds the headers, and the pre-increment below makes the
                                // first data row 2; afterwards rowCount is the last row used, so 3
                                // items fill rows 2 to 4 and leave rowCount at 4.
                                uint rowCount = 1;
                                foreach (ReportItem reportItem in reportItemSet[workSheetName])
                                {
                                    Row newRow = BuildSpreadsheetRowForRecord(reportItem, tableInfoList, ++rowCount, sharedStringManager);
                                    sheetData.Append(newRow);
                                }
                                // The column count comes from the header list, so the table range
                                // covers exactly the columns that were filled.
                                SetTableExtents(wsPart, (int)rowCount, tableInfoList.Count);
                                // save the worksheet
                                wsPart.Worksheet.Save();
                            }
                        }
                    }
                    // save the workbook
                    wbPart.Workbook.Save();
                    // Close the document.
                    xlDoc.Close();
                }
                // ToArray runs after the document is disposed, so every saved part is in the
                // stream.
                return outputStream.ToArray();
            }
        }


        /// <summary>
        /// Replaces any earlier list for the same sheet; an empty sheet name is rejected with
        /// ArgumentNullException just as null is.
        /// </summary>
        public void SetColumnHeaderNameOverrides(string sheetName, IEnumerable<string> columnNames)
        {
            if (string.IsNullOrEmpty(sheetName))
            {
                throw new ArgumentNullException(nameof(sheetName));
            }
            if (columnNames == null)
            {
                throw new ArgumentNullException(nameof(columnNames));
            }
            columnHeaderNameOverrides[sheetName] = columnNames;
        }

        /// <summary>
        /// Builds one cell per header, in header order, taking each value from
        /// reportItem.Parameters by exact header text; a header with no matching key gets an empty
        /// shared-string cell, and a null value becomes empty text.
        /// </summary>
        private Row BuildSpreadsheetRowForRecord(ReportItem reportItem, List<TableInfo> tableInfoList, uint rowNumber, SharedStringManager sharedStringManager)
        {
            var excelRow = new Row()
            {
                RowIndex = rowNumber
            };
            for (int i = 1; i <= tableInfoList.Count; i++)
            {
                var curInfo = tableInfoList[i - 1];
                object strVal = string.Empty;

                if (reportItem.Parameters.ContainsKey(curInfo.ColumnHeaderText))
                {
                    strVal = reportItem.Parameters[curInfo.ColumnHeaderText];
                }
                // The style from the template's <col> element is reused, so new cells keep that
                // column's format.
                UInt32Value styleIndex = null;
                if (curInfo.ColumnStyleIndex.HasValue)
                {
                    styleIndex = new UInt32Value(curInfo.ColumnStyleIndex.Value);
                }
                Cell cell = null;

                // Only double, int and float are written as numbers, in invariant culture so the
                // decimal separator is always a dot; other numeric types such as decimal or long
                // fall through to the text branch.
                if (strVal is double || strVal is int || strVal is float)
                {
                    cell = new Cell()
                    {
                        DataType = CellValues.Number,
                        CellValue = new CellValue(Convert.ToString(strVal, CultureInfo.InvariantCulture)),
                        StyleIndex = styleIndex
                    };
                }
                else if (strVal is DateTime)
                {
                    var dt = (DateTime)strVal;
                    // A DateTime becomes an OLE Automation serial number and the cell gets no
                    // DataType, so it is stored as a number and shows as a date only if the column
                    // style formats it that way.
                    var doubleVal = dt.ToOADate();
                    var strDoubleString = doubleVal.ToString(CultureInfo.InvariantCulture);
                    cell = new Cell()
                    {
                        CellValue = new CellValue(strDoubleString),
                        StyleIndex = styleIndex
                    };
                }
                else
                {

                    // Any other value is written as its ToString text in a shared string.
                    var strRealVal = "";
                    if (strVal != null)
                    {
                        strRealVal = strVal.ToString();
                    }
                    cell = new Cell()
                    {
                        DataType = CellValues.SharedString,
                        CellValue = new CellValue(sharedStringManager.GetSharedStringIndex(strRealVal)),
                        StyleIndex = styleIndex
                    };
                }

                // i is 1-based, so the third column in row 5 gets the reference C5.
                cell.CellReference = $"{ConvertColumnNumberToColumnAlpha(i)}{rowNumber}";

                excelRow.AppendChild(cell);
            }
            return excelRow;
        }

        /// <summary>
        /// Returns the columns to fill, in order: the first table definition's column names when
        /// the sheet has a table, otherwise the text of the first row's header cells, and then
        /// attaches a style index to each by position.
        /// </summary>
        private List<TableInfo> GetTableInfo(WorksheetPart worksheetPart, SharedStringManager sharedStringManager)
        {
            var returnVal = new List<TableInfo>();
            // first we need to see if there is a table definition that we can use
            var tableDef = worksheetPart.TableDefinitionParts.FirstOrDefault();
            if (tableDef != null)
            {
                // use the table to get the column headers
                foreach (TableColumn column in tableDef.Table.TableColumns)
                {
                    returnVal.Add(new TableInfo
                    {
                        ColumnHeaderText = (String)column.Name
                    });
                }
            }
            else
            {
                // GetFirstChild<Row> takes the first row element in the sheet data, whatever its
                // RowIndex.
                var headerRow = worksheetPart.Worksheet.GetFirstChild<SheetData>().GetFirstChild<Row>();
                if (headerRow != null)
                {
                    // no table found, find the first row of data and we'll use that
                    var curCell = headerRow.GetFirstChild<Cell>();
                    while (curCell != null)
                    {
                        //we need to determine the header name
                        if (curCell.DataType != null && curCell.DataType == CellValues.SharedString)
                        {
                            returnVal.Add(new TableInfo
                            {
                                ColumnHeaderText = sharedStringManager.GetSharedStringValue(curCell.CellValue)
                            });
                        }
                        else if (curCell.InlineString != null && curCell.InlineString.Text != null && !string.IsNullOrEmpty(curCell.InlineString.Text.InnerText))
                        {

                            returnVal.Add(new TableInfo
                            {
                                ColumnHeaderText = curCell.InlineString.Text.InnerText
                            });
                        }
                        curCell = curCell.NextSibling<Cell>();
                    }
                }
            }
            // check to see if there is a style for each column
            var columns = worksheetPart.Worksheet.GetFirstChild<Columns>();
            if (columns != null)
            {
                int curItemIndex = 0;
                // Styles are matched by the position of each <col> element, not by its Min and Max
                // range, so one <col> spanning A to C styles only the first header; <col> elements
                // past the last header are ignored.
                foreach (var curCol in columns)
                {
                    Column nfColumn = (Column)curCol;
                    if (curItemIndex < returnVal.Count)
                    {
                        if (returnVal[curItemIndex] != null)
                        {
                            if (nfColumn.Style != null && nfColumn.Style.HasValue)
                            {
                                returnVal[curItemIndex].ColumnStyleIndex = nfColumn.Style.Value;
                            }
                            else
                            {
                                returnVal[curItemIndex].ColumnStyleIndex = null;
                            }
                        }
                    }
                    curItemIndex++;
                }
            }
            return returnVal;
        }

        /// <summary>
        /// Walks the workbook's Sheet entries for an exact, case-sensitive name match and returns
        /// its relationship id, which GetPartById resolves to the worksheet part; null means no
        /// such sheet.
        /// </summary>
        private string GetSheetIdFromName(WorkbookPart workbookPart, string name)
        {
            // get the sheets
            Sheet curSheet = workbookPart.Workbook.Sheets.GetFirstChild<Sheet>();
            while (curSheet != null)
            {
                // if its the sheet we are looking for
                if ((String)curSheet.Name == name)
                {
                    return curSheet.Id.Value;
                }
                curSheet = curSheet.NextSibling<Sheet>();
            }
            return null;
        }

        /// <summary>
        /// Sets the first table's range, and its AutoFilter range if there is one, to start at A1
        /// and span the given columns and rows; with 4 columns and rowCount 4 the range becomes
        /// A1:D4. A sheet with no table is left unchanged.
        /// </summary>
        private void SetTableExtents(WorksheetPart worksheetPart, int tableRowCount, int tableColumnCount)
        {
            var tableDef = worksheetPart.TableDefinitionParts.FirstOrDefault();

            if (tableDef != null)
            {
                var newExtents = $"A1:{ConvertColumnNumberToColumnAlpha(tableColumnCount)}{tableRowCount}";
                tableDef.Table.Reference = newExtents;
                // we may need to update the AutoFilter reference as well
                var autoFilter = tableDef.Table.GetFirstChild<AutoFilter>();
                if (autoFilter != null)
                {
                    autoFilter.Reference = newExtents;
                }


            }
        }
        /// <summary>
        /// Turns a 1-based column number into letters in base 26 with no zero digit: for 28,
        /// remainder 1 gives B and leaves 1, then remainder 0 gives A, yielding AB. Zero or a
        /// negative number gives an empty string.
        /// </summary>
        private string ConvertColumnNumberToColumnAlpha(int columnNumber)
        {
            int dividend = columnNumber;
            string columnName = String.Empty;

            while (dividend > 0)
            {
                int remainder = (dividend - 1) % 26;
                columnName = Convert.ToChar(65 + remainder).ToString() + columnName;
                dividend = (dividend - remainder) / 26;
            }
            return columnName;

        }


        /// <summary>
        /// Writes this sheet's override names, if any, into the first row and into the first
        /// table's column definitions, so GetTableInfo, which runs afterwards, reads the overridden
        /// names as the keys for matching report values.
        /// </summary>
        private void SetWorksheetOverrides(string worksheetName, WorksheetPart worksheetPart, SharedStringManager sharedStringManager)
        {
            if (columnHeaderNameOverrides.ContainsKey(worksheetName))
            {
                var strColumnNames = columnHeaderNameOverrides[worksheetName];

                var sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>();
                var headerRow = sheetData.GetFirstChild<Row>();
                if (headerRow == null)
                {
                    headerRow = new Row();
                    sheetData.AppendChild(headerRow);
                }
                var curCell = headerRow.GetFirstChild<Cell>();
                foreach (var strColumnName in strColumnNames)
                {
                    // Existing header cells are overwritten left to right, and new cells are
                    // appended when there are more names than cells; cells past the last name keep
                    // their previous contents.
                    if (curCell == null)
                    {
                        curCell = new Cell();
                        headerRow.AppendChild(curCell);
                    }
                    curCell.DataType = CellValues.SharedString;
                    curCell.CellValue = new CellValue(sharedStringManager.GetSharedStringIndex(strColumnName));
                    curCell = curCell.NextSibling<Cell>();
                }
                // we may need to update table headers as well
                var tableDef = worksheetPart.TableDefinitionParts.FirstOrDefault();
                if (tableDef != null)
                {
                    var curTableHeader = tableDef.Table.TableColumns.GetFirstChild<TableColumn>();
                    uint index = 1;
                    foreach (var strColumnName in strColumnNames)
                    {
                        if (curTableHeader == null)
                        {
                            curTableHeader = new TableColumn();
                            tableDef.Table.TableColumns.AppendChild(curTableHeader);
                        }
                        // Table column ids are renumbered from 1 in name order, and the count
                        // written below equals the number of names.
                        curTableHeader.Id = index;
                        curTableHeader.Name = strColumnName;
                        curTableHeader = curTableHeader.NextSibling<TableColumn>();
                        index++;
                    }
                    tableDef.Table.TableColumns.Count = index - 1;
                }
            }
        }

        /// <summary>
        /// One column to fill: ColumnHeaderText is the key looked up in ReportItem.Parameters, and
        /// ColumnStyleIndex is the template column's style, null when it has none.
        /// </summary>
        private class TableInfo
        {
            public string ColumnHeaderText { get; set; }
            public uint? ColumnStyleIndex { get; set; }
        }
    }
}
