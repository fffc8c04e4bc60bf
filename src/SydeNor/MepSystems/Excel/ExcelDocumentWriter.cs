/*
 * Writes values into an existing spreadsheet file on disk by loading it into memory, editing it
 * with the Open XML SDK and overwriting the file with the result. WriteDataToWorkbook hands the
 * opened document to UpdateDocument, which groups the data by worksheet name and resolves each
 * name to its worksheet part. UpdateWorksheet then edits existing rows in place or clones a nearby
 * row, and UpdateRow sets or inserts cells in column order. One SharedStringManager is shared by
 * every worksheet in a call, so all text goes through the workbook's single shared string table.
 * Optional merge ranges are appended, or joined with ranges already on the sheet, and the workbook
 * can be flagged for full recalculation.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using BradeLia.Logging;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SydeNor.MepSystems.Excel {
    public class ExcelDocumentWriter {
        public ExcelDocumentWriter() {
        }

        /// <summary>
        /// The same cellsToMerge list is passed to every worksheet named in data, and
        /// UpdateWorksheet reverses each set's list in place, so the caller's lists are changed.
        /// With forceRecalculation, both calculation flags are set so that a spreadsheet
        /// application recomputes formulas when the file opens, since cached formula results in the
        /// file are not updated here.
        /// </summary>
        public void WriteDataToWorkbook(string excelFilePath, List<ExcelCellData> data, bool forceRecalculation = false, List<ExcelMergeCellSet> cellsToMerge = null) {
            using (var stream = new MemoryStream())
            {
                // The whole file is read up front and the document is edited on the in-memory
                // copy, so the file on disk is untouched until the final write; File.ReadAllBytes
                // throws if the path does not exist.
                var documentBytes = File.ReadAllBytes(excelFilePath);
                stream.Write(documentBytes, 0, documentBytes.Length);

                using (var document = SpreadsheetDocument.Open(stream, true)) {
                    UpdateDocument(document, data, cellsToMerge);

                    if (forceRecalculation) {
                        if (document.WorkbookPart.Workbook.CalculationProperties == null) {
                            document.WorkbookPart.Workbook.CalculationProperties = new CalculationProperties();
                        }
                        document.WorkbookPart.Workbook.CalculationProperties.ForceFullCalculation = true;
                        document.WorkbookPart.Workbook.CalculationProperties.FullCalculationOnLoad = true;
                    }

                    // Closing saves the package parts into the memory stream; the bytes are read
                    // only after this and after disposal, so they include every edit.
                    document.Close();
                }
                
                File.WriteAllBytes(excelFilePath, stream.ToArray());
            }
        }

        private void UpdateDocument(SpreadsheetDocument document, List<ExcelCellData> data, List<ExcelMergeCellSet> cellsToMerge = null)
        {
            var workbookPart = document.WorkbookPart;
            var sharedStringTablePart = workbookPart.SharedStringTablePart;
            var sharedStringManager = new SharedStringManager(sharedStringTablePart);
            // Distinct makes each worksheet be looked up and updated once, however many cells it
            // has.
            var worksheetNames = data.Select(x => x.WorksheetName).Distinct();

            foreach (var worksheetName in worksheetNames) {
                var sheetId = GetSheetIdFromName(workbookPart, worksheetName);
                // A name that matches no sheet is logged and skipped, and all data for that name
                // is dropped without an error.
                if (sheetId == null) {
                    Log.Instance.Info($"Could not find Worksheet name '{worksheetName}' in excel file.");
                    continue;
                }

                // The value found is the sheet's relationship id, which is what GetPartById
                // expects, not the numeric sheet id.
                var worksheetPart = (WorksheetPart)workbookPart.GetPartById(sheetId);
                var worksheetData = data.Where(x => x.WorksheetName == worksheetName);
                UpdateWorksheet(worksheetPart, worksheetData, sharedStringManager, cellsToMerge);
            }
        }

        /// <summary>
        /// Rows are handled in ascending RowIndex and, within a row, in ascending column number, so
        /// new rows and cells are inserted in that order.
        /// </summary>
        private void UpdateWorksheet(WorksheetPart worksheetPart, IEnumerable<ExcelCellData> worksheetData, SharedStringManager sharedStringManager, List<ExcelMergeCellSet> cellsToMerge = null)
        {
            // Only grab worksheetData that needs to be updated, keeps formulas
            var sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>();

            // Grouping by RowIndex and iterating over the rows
            foreach (var row in worksheetData.OrderBy(x => x.RowIndex).ThenBy(x => x.ColumnNumber).ToList().GroupBy(x => x.RowIndex))
            {
                var rowNumber = row.Key;
                // Finding the Excel row that corresponds with the RowIndex grouping
                var foundRow = FindRow(sheetData, x => x.RowIndex.Value == rowNumber);

                if (foundRow != null)
                {
                    // If found, update the Excel row in place
                    UpdateRow(foundRow, row, sharedStringManager);
                }
                else
                {
                    // If not found, locate a well-known example of a row that we can duplicate. This is so the formatting will be correct.
                    var rowToClone = FindRow(sheetData, x => x.RowIndex.Value > 2)
                                        ?? FindRow(sheetData, x => x.RowIndex.Value > 1)
                                        ?? FindRow(sheetData, x => x.RowIndex.Value != 0);

                    // The first row in document order with index above 2 is preferred, then above
                    // 1, then any nonzero; for a sheet holding rows 1, 2 and 5, row 5 is cloned.
                    // If the sheet has no rows, data for a missing row is silently dropped.
                    if (rowToClone != null)
                    {
                        // Clone the Excel row
                        var newRow = CloneRow(rowToClone, rowNumber);
                        // Update the content
                        UpdateRow(newRow, row, sharedStringManager);
                        // Insert it into the correct position in the sheet
                        InsertNewRow(sheetData, newRow);
                    }
                }
            }

            if (cellsToMerge != null)
            {
                MergeCells mergeCells = null;
                // When the sheet already has a MergeCells element, new ranges are appended
                // straight into it; otherwise a detached element collects them and is inserted
                // below.
                var workSheetMergeCells = worksheetPart.Worksheet.GetFirstChild<MergeCells>();
                if (workSheetMergeCells != null)
                {
                    mergeCells = workSheetMergeCells;
                }
                else
                {
                    mergeCells = new MergeCells();
                }

                foreach (var mergeCellSet in cellsToMerge)
                {
                    // After reversal First() is the set's original last reference and Last() its
                    // original first.
                    mergeCellSet.CellsToMerge.Reverse();

                    // Existing ranges are matched when either endpoint equals the reference
                    // exactly; when the sheet had no MergeCells element these lookups are null and
                    // every set is appended as a plain range.
                    var firstMergeCell = workSheetMergeCells?.Elements<MergeCell>().FirstOrDefault(x => x.Reference.Value.Split(':').Contains(mergeCellSet.CellsToMerge.First()));
                    var secondMergeCell = workSheetMergeCells?.Elements<MergeCell>().FirstOrDefault(x => x.Reference.Value.Split(':').Contains(mergeCellSet.CellsToMerge.Last()) && !x.Equals(firstMergeCell));
                    // Only a three-cell set checks its middle reference, whose existing range is
                    // removed if the two outer ranges are joined.
                    var duplicateMergeCell = mergeCellSet.CellsToMerge.Count == 3 && workSheetMergeCells != null ? workSheetMergeCells.Elements<MergeCell>().FirstOrDefault(x => x.Reference.Value.Split(':').Contains(mergeCellSet.CellsToMerge[1])) : null;

                    // When both ends already belong to different ranges, one range is built from
                    // the start of the first to the end of the second, so C1:D1 and E1:F1 become
                    // C1:F1; the old ranges are removed so the new range does not overlap them.
                    if (firstMergeCell != null && secondMergeCell != null) {
                        var firstStart = firstMergeCell.Reference.Value.Split(':')[0];
                        var secondEnd = secondMergeCell.Reference.Value.Split(':')[1];
                        mergeCells.Append(
                            new MergeCell()
                            {
                                Reference = new StringValue($"{firstStart}:{secondEnd}")
                            }
                        );
                        firstMergeCell.Remove();
                        secondMergeCell.Remove();
                        if (duplicateMergeCell != null) {
                            duplicateMergeCell.Remove();
                        }
                        continue;
                    }

                    // Without two existing ranges to join, the set becomes one range from its
                    // reversed first reference to its reversed last.
                    mergeCells.Append(
                        new MergeCell()
                        {
                            // Cells to select
                            Reference = new StringValue($"{mergeCellSet.CellsToMerge.First()}:{mergeCellSet.CellsToMerge.Last()}")
                        }
                    );
                }

                // The spreadsheet schema fixes the order of worksheet children, so a newly created
                // element must follow the right sibling. The chain checks candidates from the one
                // latest in that order back to SheetData and inserts after the first one present.
                // An empty new element is never inserted.
                if (workSheetMergeCells == null && mergeCells.ChildElements.Count != 0) {
                    // Ensure element order is valid
                    var worksheet = worksheetPart.Worksheet;
                    if (worksheet.Elements<CustomSheetView>().Count() > 0)
                    {
                        worksheet.InsertAfter(mergeCells, worksheet.Elements<CustomSheetView>().First());
                	}
                    else if (worksheet.Elements<DataConsolidate>().Count() > 0)
		    {
                        worksheet.InsertAfter(mergeCells, worksheet.Elements<DataConsolidate>().First());
                	}
                    else if (worksheet.Elements<SortState>().Count() > 0)
		    {
                        worksheet.InsertAfter(mergeCells, worksheet.Elements<SortState>().First());
                  	}
                    else if (worksheet.Elements<AutoFilter>().Count() > 0)
		    {
                        worksheet.InsertAfter(mergeCells, worksheet.Elements<AutoFilter>().First());
                  	}
                    else if (worksheet.Elements<Scenarios>().Count() > 0)
		    {
                        worksheet.InsertAfter(mergeCells, worksheet.Elements<Scenarios>().First());
                    }
                    else if (worksheet.Elements<ProtectedRanges>().Count() > 0)
		    {
                        worksheet.InsertAfter(mergeCells, worksheet.Elements<ProtectedRanges>().First());
                    }
                    else if (worksheet.Elements<SheetProtection>().Count() > 0)
		    {
                        worksheet.InsertAfter(mergeCells, worksheet.Elements<SheetProtection>().First());
                    }
                    else if (worksheet.Elements<SheetCalculationProperties>().Count() > 0)
		    {
                        worksheet.InsertAfter(mergeCells, worksheet.Elements<SheetCalculationProperties>().First());
                    }
                    else
		    {
                        worksheet.InsertAfter(mergeCells, worksheet.Elements<SheetData>().First());
		       	    }
    	            }
        	}
    	}

        /// <summary>
        /// The clone keeps the source row's attributes and cell styles, so the new row matches its
        /// formatting. Each cell reference has the old row number replaced; cloning row 5 to row 12
        /// turns "B5" into "B12". Values and formulas are cleared so none of the source row's
        /// content carries over.
        /// </summary>
        private Row CloneRow(Row row, uint rowIndex)
        {
            // Clone the row and be sure to take care of rowIndex and formulas
            var existingRowReference = (string)row.RowIndex;
            var newRow = (Row)row.Clone();
            newRow.RowIndex = rowIndex;

            for (var cell = newRow.GetFirstChild<Cell>(); cell != null; cell = cell.NextSibling<Cell>())
            {
                if (cell.CellReference != null)
                {
                    var value = cell.CellReference.Value;
                    cell.CellReference.Value = value.Replace(existingRowReference, rowIndex.ToString());
                    cell.CellValue = new CellValue();

                    cell.CellFormula = null;
                }
            }

            return newRow;
        }

        /// <summary>
        /// Items with no column letters are skipped. Cells are matched by exact reference text; an
        /// unmatched item gets a new cell, which InsertNewCell keeps in column order.
        /// </summary>
        private void UpdateRow(Row row, IEnumerable<ExcelCellData> rowData, SharedStringManager sharedStringManager)
        {
            foreach (var item in rowData.Where(x => !string.IsNullOrEmpty(x.ColumnAlpha)))
            {
                var cell = FindCell(row, x => x.CellReference.Value == item.CellReference);
                if (cell != null)
                {
                    SetCellValue(cell, item, sharedStringManager);
                }
                else
                {
                    var newCell = new Cell() { CellReference = item.CellReference };
                    SetCellValue(newCell, item, sharedStringManager);
                    InsertNewCell(row, newCell);
                }
            }
        }

        /// <summary>
        /// Linear scan returning the first cell in document order that satisfies the predicate, or
        /// null when none does.
        /// </summary>
        private Cell FindCell(Row row, Func<Cell, bool> predicate)
        {
            for (var cell = row.GetFirstChild<Cell>(); cell != null; cell = cell.NextSibling<Cell>()) {
                if (predicate.Invoke(cell))
                {
                        return cell;
                }
            }
            return null;
        }
        /// <summary>
        /// Same scan as FindCell but over rows; returns null for a sheet with no matching row.
        /// </summary>
        private Row FindRow(SheetData sheet, Func<Row, bool> predicate)
        {
            for (var row = sheet.GetFirstChild<Row>(); row != null; row = row.NextSibling<Row>())
            {
                if (predicate.Invoke(row))
                {
                    return row;
                }
            }
            return null;
        }

        /// <summary>
        /// Inserts before the first cell whose column number is larger, else appends. For a row
        /// with cells B and D, a new C (column 3) passes B and goes in before D. Setting newCell to
        /// null marks it as placed so the append at the end is skipped.
        /// </summary>
        private void InsertNewCell(Row row, Cell newCell)
        {
            var newCellIndex = GetColumnNumber(newCell);

            Cell beforeCell = row.GetFirstChild<Cell>();
            while (beforeCell != null)
            {
                if (GetColumnNumber(beforeCell) > newCellIndex)
                {
                    row.InsertBefore(newCell, beforeCell);
                    newCell = null;
                    break;
                }
                var nextCell = beforeCell.NextSibling<Cell>();
                if (nextCell != null && GetColumnNumber(nextCell) > newCellIndex)
                {
                    row.InsertBefore(newCell, nextCell);
                    newCell = null;
                    break;
                }
                beforeCell = nextCell;
            }

            if (newCell != null)
            {
                row.AppendChild(newCell);
            }
        }

        /// <summary>
        /// Same placement rule as InsertNewCell using RowIndex; a new row 3 among rows 1, 2 and 5
        /// goes in before row 5, and a row past the last one is appended.
        /// </summary>
        private void InsertNewRow(SheetData sheetData, Row newRow)
        {
            uint newRowIndex = newRow.RowIndex;

            Row beforeRow = sheetData.GetFirstChild<Row>();
            while (beforeRow != null)
            {
                if (beforeRow.RowIndex > newRowIndex)
                {
                    sheetData.InsertBefore(newRow, beforeRow);
                    newRow = null;
                    break;
                }
                var nextRow = beforeRow.NextSibling<Row>();
                if (nextRow != null && nextRow.RowIndex > newRowIndex)
                {
                    sheetData.InsertBefore(newRow, nextRow);
                    newRow = null;
                    break;
                }
                beforeRow = nextRow;
            }

            if (newRow != null)
            {
                sheetData.AppendChild(newRow);
            }
        }

        /// <summary>
        /// Returns -1 for a null cell or an unparsable reference, so such cells never count as
        /// coming after a new cell.
        /// </summary>
        private int GetColumnNumber(Cell cell)
        {
            if (cell != null && ExcelCellData.TryParseCellReference(cell, out uint _, out string columnAlpha))
            {
                return ExcelCellData.ConvertColumnAlphaToColumnNumber(columnAlpha);
            }
            return -1;
        }

        private static void SetCellValue(Cell cell, ExcelCellData item, SharedStringManager sharedStringManager)
        {
            // Don't touch the cell if there is a formula
            if (cell.CellFormula != null)
            {
                return;
            }

            // Null data empties the value but leaves the cell's DataType unchanged.
            if (item.Data == null)
            {
                cell.CellValue = new CellValue();
                return;
            };

            if (item.Data is double)
            {
                cell.DataType = CellValues.Number;
                // Invariant culture writes a period as the decimal separator whatever the
                // machine's locale, so 1.5 is stored as "1.5", never "1,5".
                cell.CellValue = new CellValue(Convert.ToString(item.Data, CultureInfo.InvariantCulture));
            }
            else if (item.Data is int)
            {
                cell.DataType = CellValues.Number;
                cell.CellValue = new CellValue(item.DataAsString);
            }
            else
            {
                // Any type other than double or int, including other numeric types, is stored as
                // text through the shared string table, and the cell holds the string's index.
                cell.DataType = CellValues.SharedString;
                cell.CellValue = new CellValue(sharedStringManager.GetSharedStringIndex(item.DataAsString));
            }
        }

        /// <summary>
        /// Returns the relationship id of the first sheet whose name matches exactly, case
        /// included, or null when no sheet matches.
        /// </summary>
        private string GetSheetIdFromName(WorkbookPart workbookPart, string name)
        {
            for (var sheet = workbookPart.Workbook.Sheets.GetFirstChild<Sheet>(); sheet != null; sheet = sheet.NextSibling<Sheet>()) {
                if ((string)sheet.Name == name) {
                    return sheet.Id.Value;
            	}
    	    }

    	    return null;
        }

	/// <summary>
	/// Holds cell references for one merge; only the first and last are used as range endpoints,
	/// and a middle entry is consulted only when there are exactly three.
	/// </summary>
	public class ExcelMergeCellSet {
    	    public List<string> CellsToMerge = new List<string>();

    	    public ExcelMergeCellSet() {
    	    }
        }
    }
}
