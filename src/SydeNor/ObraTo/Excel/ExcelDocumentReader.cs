/*
 * Reads an Open XML spreadsheet file: it lists sheet names, returns a named sheet's rows as lists
 * of ExcelCellData, and turns those rows into a DataTable whose column names come from one or two
 * header rows. Each read from a file path opens the file afresh, read-only, and disposes it before
 * returning, so no document state is kept between calls. ReadWorksheetAsDataTable and
 * GetLastNonEmptyRowIndex both go through ReadWorksheetData and then BuildColumnHeaderNames. The
 * header step reports the spreadsheet row number of the last header row, so that later rows can be
 * told apart as data. Cells are matched to columns by ColumnNumber, counting from 1.
 */
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using SydeNor.MepSystems.Excel;

namespace SydeNor.ObraTo.Excel
{
	public class ExcelDocumentReader
	{
		/// <summary>
		/// Name of the DataTable's first column, which holds each data row's spreadsheet row number
		/// rather than a cell value.
		/// </summary>
		public const string COLUMN_NAME_HIDDEN_ROW_INDEX = "^^^ROWINDEX^^^";

		public ExcelDocumentReader()
		{
		}

		public List<string> ReadWorksheetNames(string filePath)
		{
			List<string> retVal = new();

			if (!File.Exists(filePath))
			{
				throw new ArgumentException($"The file {filePath} does not exist.");
			}

			// FileShare.ReadWrite lets the file be read even while another process has it open for
			// writing.
			using (FileStream fileStream = new(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				using (SpreadsheetDocument document = SpreadsheetDocument.Open(fileStream, false))
				{
					WorkbookPart workbookPart = document.WorkbookPart;
					// The private overload is a lazy iterator, so AddRange must enumerate it here,
					// before the document is disposed.
					retVal.AddRange(ReadWorksheetNames(workbookPart));
					document.Close();
				}
			}

			return retVal;
		}

		/// <summary>
		/// A maxRowCount of 0 means no limit. A sheet name that matches no sheet gives an empty
		/// list, not an exception.
		/// </summary>
		public List<List<ExcelCellData>> ReadWorksheetData(string filePath, string worksheetName, int maxRowCount = 0)
		{
			List<List<ExcelCellData>> retVal = new();

			if (!File.Exists(filePath))
			{
				throw new ArgumentException($"The file {filePath} does not exist.");
			}

			using (FileStream fileStream = new(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				using (SpreadsheetDocument document = SpreadsheetDocument.Open(fileStream, false))
				{
					WorkbookPart workbookPart = document.WorkbookPart;
					SharedStringManager sharedStringManager = new(workbookPart.SharedStringTablePart);

					// The value is the sheet's relationship id, which GetPartById needs, not its
					// position in the workbook.
					string worksheetId = GetSheetIdFromName(workbookPart, worksheetName);

					if (!String.IsNullOrEmpty(worksheetId))
					{
						WorksheetPart worksheetPart = workbookPart.GetPartById(worksheetId) as WorksheetPart;
						if (worksheetPart != null)
						{
							SheetData sheetData = worksheetPart.Worksheet.GetFirstChild<SheetData>();
							if (sheetData != null)
							{
								int rowCount = 0;
								Row row = sheetData.GetFirstChild<Row>();
								// rowCount counts Row elements as they appear in the XML, not
								// spreadsheet row numbers, which can skip values when rows are
								// absent.
								while (row != null)
								{
									// If a max row count has been provided, stop once the row count exceeds it.
									if (maxRowCount != 0 && rowCount > maxRowCount)
									{
										break;
									}

									// A row with no usable cells still comes back as an empty list
									// and is added, so callers must handle empty inner lists.
									List<ExcelCellData> rowData = ExtractExcelData(worksheetName, row, sharedStringManager);
									if (rowData != null)
									{
										retVal.Add(rowData);
									}

									row = row.NextSibling<Row>();
									rowCount++;
								}
							}
						}
					}

					document.Close();
				}
			}
			return retVal;
		}

		private List<ExcelCellData> ExtractExcelData(string worksheetName, Row row, SharedStringManager sharedStringManager)
		{
			List<ExcelCellData> retVal = new();

			Cell cell = row.GetFirstChild<Cell>();
			while (cell != null)
			{
				ExcelCellData cellData = ExcelCellData.CreateFromCell(worksheetName, cell, sharedStringManager);
				if (cellData != null)
				{
					retVal.Add(cellData);
				}

				cell = cell.NextSibling<Cell>();
			}

			return retVal;
		}

		/// <summary>
		/// Returns the relationship id of the first sheet whose name matches, or null when there is
		/// no match.
		/// </summary>
		public string GetSheetIdFromName(WorkbookPart workbookPart, string name)
		{
			foreach (Sheet s in workbookPart.Workbook.Sheets)
			{
				if (s.Name == name)
				{
					return s.Id.Value;
				}
			}

			return null;
		}

		private IEnumerable<string> ReadWorksheetNames(WorkbookPart workbookPart)
		{
			Sheet sheet = workbookPart.Workbook.Sheets.GetFirstChild<Sheet>();
			while (sheet != null)
			{
				StringValue value = sheet.Name;
				// The cursor moves on before the yield, so the loop does not depend on what the
				// caller does between items.
				sheet = sheet.NextSibling<Sheet>();
				yield return value;
			}
		}

		public System.Data.DataTable ReadWorksheetAsDataTable(string filePath, string worksheetName, int headerRowCount, int headerRowStartNumber, int maxRowCount = 0)
		{
			DataTable retVal = new DataTable();

			List<List<ExcelCellData>> rowData = ReadWorksheetData(filePath, worksheetName, maxRowCount);
			if (rowData.Any())
			{
				// Build the column headers:
				int lastHeaderRowIndex;
				// lastHeaderRowIndex is a spreadsheet row number. It is -1 when no row starts at
				// headerRowStartNumber, and then every non-empty row is treated as data.
				List<string> columnHeaders = BuildColumnHeaderNames(rowData, headerRowCount, headerRowStartNumber, out lastHeaderRowIndex);

				// Add the columns to the data table.
				int columnNumber = 1;
				foreach (string columnHeader in columnHeaders)
				{
					bool didThrow = false;
					bool didWork = false;
					try
					{
						// DataTable column names are compared without regard to case by default,
						// so headers that differ only in case also take the rename path.
						retVal.Columns.Add(columnHeader);
						didWork = true;
					}
					catch (DuplicateNameException)
					{
						didThrow = true;
					}
					if (!didWork && didThrow)
					{
						// We must rename the column to prevent the duplicate names issue.
						string renamedColumnHeader = $"{columnHeader} ({ExcelCellData.ConvertColumnNumberToColumnAlpha(columnNumber)})";
						retVal.Columns.Add(renamedColumnHeader);
					}

					columnNumber++;
				}

				// Add the rows to the data table:
				foreach (List<ExcelCellData> dataRow in rowData)
				{
					ExcelCellData cellDataItem = dataRow.FirstOrDefault();
					// Only the first cell's RowIndex is checked, so a row's position relative to
					// the header depends on its leftmost stored cell.
					if (cellDataItem != null && cellDataItem.RowIndex > lastHeaderRowIndex)
					{
						List<object> row = new List<object>();
						row.Insert(0, cellDataItem.RowIndex);
						// Table column i holds sheet column i because index 0 is the hidden
						// column. Cells beyond the header width are dropped, and missing cells
						// become null.
						for (int columnIndex = 1; columnIndex < columnHeaders.Count; columnIndex++)
						{
							cellDataItem = dataRow.FirstOrDefault(x => x.ColumnNumber == columnIndex);
							if (cellDataItem != null)
							{
								row.Add(cellDataItem.Data);
							}
							else
							{
								row.Add(null);
							}
						}

						retVal.Rows.Add(row.ToArray());
					}
				}
			}

			return retVal;
		}

		/// <summary>
		/// Gives the hidden column name followed by one name per sheet column, up to the widest
		/// header cell. headerStartRow is matched against spreadsheet row numbers, not list
		/// positions.
		/// </summary>
		private List<string> BuildColumnHeaderNames(List<List<ExcelCellData>> rowData, int headerRowCount, int headerStartRow, out int lastHeaderRowIndex)
		{
			if (headerRowCount < 1 || headerRowCount > 2)
			{
				throw new ArgumentOutOfRangeException("The only valid values for columnHeaderRowCount are 1 and 2.");
			}

			if (headerStartRow < 1)
			{
				throw new ArgumentOutOfRangeException("headerStartRow must be greater than zero. It is a 1-based index to the first column header row.");
			}

			// The check requires at least twice headerRowCount rows, for example 2 rows for one
			// header row and 4 rows for two.
			if (rowData.Count < headerRowCount + headerRowCount)
			{
				throw new ArgumentOutOfRangeException("There are not enough rows in data.  Verify headerRowCount and headerStartRow");
			}

			// Add the first column so that the row number can be stored in it.
			lastHeaderRowIndex = -1;
			List<string> retVal = new()
			{
				COLUMN_NAME_HIDDEN_ROW_INDEX
			};

			for (int rowIndex = 0; rowIndex < rowData.Count; rowIndex++)
			{
				if (rowData[rowIndex].Count == 0)
				{
					continue;
				}
				int currentRowNumber = (int)rowData[rowIndex][0].RowIndex;
				if (currentRowNumber == headerStartRow)
				{
					if (headerRowCount == 1)
					{
						// Build the column header using a single row:
						lastHeaderRowIndex = currentRowNumber;

						// This relies on cells being stored in ascending column order, so the last
						// cell has the highest ColumnNumber.
						int numColumns = rowData[rowIndex].Last().ColumnNumber;
						{
							for (int columnIndex = 1; columnIndex <= numColumns; columnIndex++)
							{
								ExcelCellData cellItem = rowData[rowIndex].FirstOrDefault(x => x.ColumnNumber == columnIndex);
								if (cellItem != null)
								{
									retVal.Add(CleanString(cellItem.DataAsString));
								}
								else
								{
									retVal.Add(string.Empty);
								}
							}
						}
						return retVal;
					}
					else if (headerRowCount == 2)
					{
						// Build the column header using two rows:
						List<ExcelCellData> groupingRow = rowData[rowIndex]; // The first column header row is the grouping row
						// The second header row is the next entry in the list, which is not always
						// the next spreadsheet row number if rows are absent.
						List<ExcelCellData> columnHeaderRow = rowData[rowIndex + 1];

						// Store off the last index of the header
						lastHeaderRowIndex = columnHeaderRow.Count > 0 ? (int)columnHeaderRow[0].RowIndex : currentRowNumber;

						retVal.AddRange(BuildTwoRowColumnHeader(groupingRow, columnHeaderRow));
						return retVal;
					}
				}
			}

			// This point is reached only when no row begins at headerStartRow, and it returns just
			// the hidden column name.
			return retVal;
		}

		/// <summary>
		/// Example: grouping cells A="Pipe" and none in B, with header cells A="Size" and
		/// B="Length", give "Pipe^^^Size" and "Pipe^^^Length".
		/// </summary>
		private List<string> BuildTwoRowColumnHeader(List<ExcelCellData> groupingRow, List<ExcelCellData> columnHeaderRow)
		{
			List<string> retVal = new();

			// Each row's width comes from its last cell, and the wider of the two rows sets the
			// column count.
			int largestColumnCount = groupingRow.Last().ColumnNumber;
			if (columnHeaderRow.Count > 0 && columnHeaderRow.Last().ColumnNumber > largestColumnCount)
			{
				largestColumnCount = columnHeaderRow.Last().ColumnNumber;
			}

			string previousGroup = null;
			for (int columnIndex = 1; columnIndex <= largestColumnCount; columnIndex++)
			{
				string group = null;
				foreach (ExcelCellData cellData in groupingRow)
				{
					if (cellData.ColumnNumber == columnIndex)
					{
						group = cellData.DataAsString;
						break;
					}
				}
				if (group == null)
				{
					// If the group is empty, then it is the second column in a merged cell that spans 2 or more columns.
					// Take the group from the previous column to get the proper group spanned by the merged cell.
					group = previousGroup;
				}

				string columnHeader = null;
				foreach (ExcelCellData cellData in columnHeaderRow)
				{
					if (cellData.ColumnNumber == columnIndex)
					{
						columnHeader = cellData.DataAsString;
						break;
					}
				}
				if (columnHeader == null)
				{
					columnHeader = string.Empty;
				}

				// A grouping cell holding an empty string is not null, so it ends the merged span
				// instead of inheriting the previous group.
				if (!string.IsNullOrEmpty(group) && !string.IsNullOrEmpty(columnHeader))
				{
					retVal.Add(CleanString($"{group}^^^{columnHeader}"));
				}
				else if (string.IsNullOrEmpty(group) && !string.IsNullOrEmpty(columnHeader))
				{
					retVal.Add(CleanString(columnHeader));
				}
				else
				{
					// This branch also covers columns where both group and header are empty, and
					// CleanString turns a null group into an empty name.
					retVal.Add(CleanString(group));
				}

				previousGroup = group;
			}

			return retVal;
		}

		public string CleanString(string value)
		{
			if (value == null)
			{
				return string.Empty;
			}
			// Only '\n' is replaced, so a "\r\n" break leaves its '\r' in the name.
			return value.Replace('\n', ' ');
		}

		/// <summary>
		/// Returns the spreadsheet row number of the bottom-most row with a non-empty cell in any
		/// of the given column numbers.
		/// </summary>
		internal int GetLastNonEmptyRowIndex(string excelFilePath, string worksheetName, int headerRowCount, int headerRowStartNumber, int[] columnIndices)
		{
			List<List<ExcelCellData>> retVal = ReadWorksheetData(excelFilePath, worksheetName);

			if (retVal.Count > 0)
			{
				int lastHeaderIndex = 0;
				// The header names are not used. The call still throws on an invalid header count
				// or start row, or when there are too few rows.
				List<string> columnHeaders = BuildColumnHeaderNames(retVal, headerRowCount, headerRowStartNumber, out lastHeaderIndex);

				// Header rows are scanned too, so a non-empty header cell in a listed column can
				// be the result.
				for (int rowIndex = retVal.Count - 1; rowIndex >= 0; rowIndex--)
				{
					foreach (var cell in retVal[rowIndex].Where(x => columnIndices.Contains(x.ColumnNumber)))
					{
						if (!String.IsNullOrEmpty(cell.DataAsString))
						{
							return (int)cell.RowIndex;
						}
					}
				}
			}

			// No non-empty cells in the given columns.
			return headerRowCount;
		}
	}
}
