/*
 * Reads from and writes to SpreadsheetGear workbooks that ContentManager loads from embedded
 * resources. Calculate writes input values into addressed cells and then reads named output cells
 * back. ExportSheet and ExportSheetByName turn a sheet region into one dictionary per row through
 * GetDataTable, keyed either by header text or by names mapped through JSON-loaded
 * ExportDefinitions. Every public entry point traces its result as comma-separated lines, and
 * sanitize keeps values from breaking that layout. Row, sst, SharedString and worksheet are
 * XmlSerializer shapes for SpreadsheetML parts, and ExpandRows and ExpandCells turn sparse cell
 * lists into dense arrays.
 */
using BradeLia.Logging;
using BradeLia.UI.Extensions;
using SpreadsheetGear;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;


namespace SydeNor.Excel
{
    public static class ExcelHelper
    {
        /// <summary>
        /// Logs one line per input as "Inputs,Sheet Name: S,name,value" and one per output as
        /// "Outputs,,key,value", so both kinds line up in four CSV columns. A null value is written
        /// as an empty field.
        /// </summary>
        private static void logCalculate(EmbeddedResource xlsResource, CalcPropertyDefinitions inputPropertyDefinitions,
            CalcPropertyDefinitions calcPropertyDefinitions, Dictionary<string, object> output, string sourceMethod)
        {
            // Any exception while building or writing the trace is caught and logged as an error,
            // so logging never fails the calculation that called it.
            try
            {
                List<string> logitems = new List<string>();

                logitems.AddRange(inputPropertyDefinitions.PropertyDefinitionList.Select(p => "Inputs,Sheet Name: " + sanitize(p.SheetName) + "," + sanitize(p.Name) + "," + sanitize(p.Value == null ? string.Empty : p.Value.ToString())));

                logitems.AddRange(output.Select(p => "Outputs,," + sanitize(p.Key) + "," + sanitize(p.Value == null ? string.Empty : p.Value.ToString())));

                Log.Instance.Trace("ExcelHelper.Calculate" + sourceMethod + Environment.NewLine + string.Join(Environment.NewLine, logitems));
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private static void logExportSheet(EmbeddedResource xlsResource, ExportDefinitions exportDefinitions, List<Dictionary<string, object>> output, string sourceMethod)
        {
            try
            {
                List<string> logitems = new List<string>();

                // The first line lists every mapping as "ExcelName: Name". Each later line holds
                // one exported row's values in dictionary order, without keys.
                string exportDefs = "Export Definitions," + string.Join(",", exportDefinitions.ExportDefinitionList.Select(p => sanitize(p.ExcelName + ": " + p.Name)));
                logitems.Add(exportDefs);

                foreach (var item in output)
                {
                    string sheetName = "Outputs," + string.Join(",", item.Select(p => sanitize(p.Value == null ? string.Empty : p.Value.ToString())));
                    logitems.Add(sheetName);
                }

                Log.Instance.Trace("ExcelHelper.ExportSheet" + sourceMethod + Environment.NewLine + string.Join(Environment.NewLine, logitems));
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private static void logExportSheetByName(EmbeddedResource xlsResource, string sheetName, List<Dictionary<string, object>> output, string sourceMethod)
        {
            try
            {
                List<string> logitems = new List<string>();

                foreach (var item in output)
                {
                    string sheetitem = "Sheet Name: " + sheetName + ",Outputs," + string.Join(",", item.Select(p => sanitize(p.Value == null ? string.Empty : p.Value.ToString())));
                    logitems.Add(sheetitem);
                }

                Log.Instance.Trace("ExcelHelper.ExportSheetByName" + sourceMethod + Environment.NewLine + string.Join(Environment.NewLine, logitems));
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Order matters here: a double quote becomes " in" before the apostrophe becomes " ft".
        /// For example, 1,2'3" becomes 1,2'3 in, then 1,2 ft3 in, then 1|2 ft3 in.
        /// </summary>
        private static string sanitize(string input)
        {
            // Replace any commas with pipes to not break CSV, also for inches and feet replace with "in" and "ft", otherwise the quotes will get replaced by double quotes in the CSV when opening in Excel
            return input.Replace("\"", " in").Replace("'", " ft").Replace(",", "|");
        }

        /// <summary>
        /// Loads the workbook and the output definitions, runs the calculation, then traces the
        /// inputs and outputs under "ExcelHelper.Calculate" followed by sourceMethod, and returns
        /// the name-to-value map.
        /// </summary>
        public static Dictionary<string, object> Calculate(EmbeddedResource xlsResource, CalcPropertyDefinitions inputPropertyDefinitions, EmbeddedResource jsonOutputsResource, string sourceMethod)
        {
            IWorkbook workbook = ContentManager.GetWorkbook(xlsResource);
            CalcPropertyDefinitions outputPropertyDefinitions = ContentManager.GetOutputPropertyDefinitions(jsonOutputsResource);

            Dictionary<string, object> output = Calculate(workbook, inputPropertyDefinitions, outputPropertyDefinitions);

            //Log this calculation for troubleshooting purpose
            logCalculate(xlsResource, inputPropertyDefinitions, outputPropertyDefinitions, output, sourceMethod);

            return output;
        }

        /// <summary>
        /// All inputs are written before any output is read, so output cells that hold formulas are
        /// read after every input is in place.
        /// </summary>
        private static Dictionary<string, object> Calculate(IWorkbook workbook, CalcPropertyDefinitions inputPropertyDefinitions, CalcPropertyDefinitions outputPropertyDefinitions)
        {
            Dictionary<string, object> output = new Dictionary<string, object>();

            foreach (CalcPropertyDefinition item in inputPropertyDefinitions.PropertyDefinitionList)
            {
                // SheetRow and SheetColumn are 1-based, and SpreadsheetGear's Cells indexer is
                // 0-based. For example, SheetRow 3 and SheetColumn 2 address Cells[2, 1], which is
                // cell B3.
                workbook.Worksheets[item.SheetName].Cells[item.SheetRow - 1, item.SheetColumn - 1].Value = item.Value;
            }

            foreach (CalcPropertyDefinition item in outputPropertyDefinitions.PropertyDefinitionList)
            {
                IRange cells = workbook.Worksheets[item.SheetName].Cells;
                // Dictionary.Add throws if two output definitions share a Name. The value is the
                // raw cell value, not its formatted text.
                output.Add(item.Name, cells[item.SheetRow - 1, item.SheetColumn - 1].Value);
            }

            return output;
        }

        /// <summary>
        /// The trace passes an empty sourceMethod, so the log header is just
        /// "ExcelHelper.ExportSheet".
        /// </summary>
        public static List<Dictionary<string, object>> ExportSheet(EmbeddedResource xlsResource, EmbeddedResource exportJsonResource)
        {
            IWorkbook workbook = ContentManager.GetWorkbook(xlsResource);
            ExportDefinitions exportDefinitions = ContentManager.GetExportDefinitions(exportJsonResource);

            List<Dictionary<string, object>> output = ExportSheet(workbook, exportDefinitions);

            //Log this calculation for troubleshooting purpose
            logExportSheet(xlsResource, exportDefinitions, output, string.Empty);

            return output;
        }

        /// <summary>
        /// Exports the whole used range of the named sheet and treats its first row as headers.
        /// </summary>
        public static List<Dictionary<string, object>> ExportSheetByName(EmbeddedResource xlsResource, string sheetName)
        {
            IWorkbook workbook = ContentManager.GetWorkbook(xlsResource);

            List<Dictionary<string, object>> output = ExportSheet(workbook, sheetName);

            //Log this calculation for troubleshooting purpose
            logExportSheetByName(xlsResource, sheetName, output, string.Empty);

            return output;
        }

        /// <summary>
        /// Each data row becomes a dictionary keyed by column header. Cells whose text is blank or
        /// whitespace stay DBNull.Value, and the rest are their display text as strings.
        /// </summary>
        private static List<Dictionary<string, object>> ExportSheet(IWorkbook workbook, string sheetName)
        {
            List<Dictionary<string, object>> returnValue = new List<Dictionary<string, object>>();

            IWorksheet worksheet = workbook.Worksheets[sheetName];
            // If GetDataTable fails partway, it logs the error and returns what it has built so
            // far, so this method may return fewer rows, or none, without throwing.
            DataTable dataTable = worksheet.UsedRange.GetDataTable(worksheet, true);

            foreach (DataRow dataRow in dataTable.Rows)
            {
                Dictionary<string, object> rowOutput = new Dictionary<string, object>();

                foreach (DataColumn dataColumn in dataTable.Columns)
                {
                    if (!rowOutput.ContainsKey(dataColumn.ColumnName))
                    {
                        rowOutput.Add(dataColumn.ColumnName, dataRow[dataColumn]);
                    }
                    else
                    {
                        rowOutput[dataColumn.ColumnName] = dataRow[dataColumn];
                    }
                }

                returnValue.Add(rowOutput);
            }

            return returnValue;
        }

        /// <summary>
        /// Builds a string-typed DataTable from the range. Columns are the distinct column numbers
        /// found in it, and rows are the distinct row numbers found in it. When hasHeader is true,
        /// the first row number in the set supplies the column names and is not added as a data
        /// row.
        /// </summary>
        private static DataTable GetDataTable(this IRange range, IWorksheet worksheet, bool hasHeader)
        {
            DataTable table = new DataTable();
            try
            {
                HashSet<int> rows = new HashSet<int>();
                // cell.Row and cell.Column are absolute 0-based sheet indexes, not offsets within
                // the range.
                foreach (IRange cell in range.OfType<IRange>())
                {
                    if (!rows.Contains(cell.Row))
                    {
                        rows.Add(cell.Row);
                    }
                }

                HashSet<int> columns = new HashSet<int>();
                foreach (IRange cell in range.OfType<IRange>())
                {
                    if (!columns.Contains(cell.Column))
                    {
                        columns.Add(cell.Column);
                    }
                }

                Dictionary<string, int> columnMapping = new Dictionary<string, int>();

                // add the columns
                foreach (int column in columns)
                {
                    // The header lookup is relative to the range, so the absolute column is
                    // shifted back by range.Column. For example, a range starting at column C
                    // (index 2) finds the header for column 4 (E) at range[0, 2]. Without a
                    // header, the column is named by its absolute index number.
                    string columnName = hasHeader ? range[0, column - range.Column].Text : column.ToString();

                    if (string.IsNullOrWhiteSpace(columnName))
                    {
                        // A blank header gets a fresh GUID name. Its column is still exported, but
                        // no ExportDefinition can match it by name.
                        columnName = Guid.NewGuid().ToString();
                    }
                    // Two identical header texts make this Add throw. The catch below then logs the
                    // error and returns the table built so far, with columns up to the duplicate and
                    // no rows.
                    table.Columns.Add(new DataColumn(columnName));

                    columnMapping.Add(columnName, column);
                }

                // add the rows
                foreach (int row in rows)
                {
                    if (hasHeader && row == rows.First())
                    {
                        continue;
                    }

                    DataRow dataRow = table.Rows.Add();

                    foreach (KeyValuePair<string, int> item in columnMapping)
                    {
                        // Reads through the worksheet with absolute indexes, using the cell's
                        // formatted Text rather than its underlying value, so numbers arrive as
                        // they are shown in Excel.
                        string cellValue = worksheet.Cells[row, item.Value].Text;

                        // Blank or whitespace-only text is skipped, so those fields stay
                        // DBNull.Value and later print as empty strings.
                        if (!string.IsNullOrWhiteSpace(cellValue))
                        {
                            dataRow[item.Key] = cellValue;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

            return table;
        }

        /// <summary>
        /// Exports the rectangle between the 1-based start and end indexes. The rectangle's top row
        /// holds the headers, and each data row is keyed by the mapped Name instead of the header
        /// text.
        /// </summary>
        private static List<Dictionary<string, object>> ExportSheet(IWorkbook workbook, ExportDefinitions exportDefinitions)
        {
            List<Dictionary<string, object>> returnValue = new List<Dictionary<string, object>>();

            IWorksheet worksheet = workbook.Worksheets[exportDefinitions.SheetName];
            // The four 1-based indexes become 0-based corners of an inclusive range. For example,
            // start row 1, column 1 to end row 10, column 4 reads A1:D10.
            DataTable dataTable = worksheet.Cells[exportDefinitions.StartRowIndex - 1, exportDefinitions.StartColumnIndex - 1, exportDefinitions.EndRowIndex - 1, exportDefinitions.EndColumnIndex - 1].GetDataTable(worksheet, true);

            foreach (DataRow dataRow in dataTable.Rows)
            {
                // containsData stays true only while every field is empty, and
                // DBNull.Value.ToString() counts as empty. The first non-empty field sets it to
                // false.
                var containsData = true;
                foreach (var item in dataRow.ItemArray)
                {
                    if (!string.IsNullOrEmpty(item.ToString()))
                    {
                        containsData = false;
                        break;
                    }
                }
                if (containsData) // break, not continue because all rows beyond an empty row are guranteed to be empty
                 {
                    // The first data row with no text ends the export, and any rows below it are
                    // never returned.
                    break;
                }

                Dictionary<string, object> rowOutput = new Dictionary<string, object>();

                foreach (DataColumn dataColumn in dataTable.Columns)
                {
                    // The match against the header text is exact and case-sensitive, and the first
                    // definition with that ExcelName wins. Columns with no matching definition are
                    // left out of the row.
                    ExportDefinition exportDefinition = exportDefinitions.ExportDefinitionList.FirstOrDefault(d => d.ExcelName == dataColumn.ColumnName);

                    if (exportDefinition != null)
                    {
                        if (!rowOutput.ContainsKey(exportDefinition.Name))
                        {
                            rowOutput.Add(exportDefinition.Name, dataRow[dataColumn]);
                        }
                        else
                        {
                            // This branch runs when two header columns map to the same Name. The
                            // column further right then overwrites the earlier value.
                            rowOutput[exportDefinition.Name] = dataRow[dataColumn];
                        }
                    }
                }

                returnValue.Add(rowOutput);
            }

            return returnValue;
        }

        /// <summary>
        /// Returns the sheet names in the workbook's own order, or an empty list when
        /// ContentManager returns no workbook.
        /// </summary>
        public static List<string> GetWorksheetNames(EmbeddedResource xlsResource)
        {
            List<string> retVal = new List<string>();
            IWorkbook workbook = ContentManager.GetWorkbook(xlsResource);

            if (workbook != null)
            {
                foreach (IWorksheet worksheet in workbook.Worksheets)
                {
                    retVal.Add(worksheet.Name);
                }
            }

            return retVal;
        }
    }
    /// <summary>
    /// Maps a header text in the exported range (ExcelName) to the key used in each output row
    /// (Name).
    /// </summary>
    public class ExportDefinition
    {
        public ExportDefinition()
        { }

        public ExportDefinition(string excelName, string name)
        {
            ExcelName = excelName;
            Name = name;
        }

        public string ExcelName { get; set; }
        public string Name { get; set; }
    }

    /// <summary>
    /// With OptIn, only members marked JsonProperty are read or written. StartingCellRange and
    /// EndingCellRange are therefore never serialized; they are views over the index pairs.
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    public class ExportDefinitions
    {
        public ExportDefinitions()
        {
            ExportDefinitionList = new List<ExportDefinition>();
        }

        /// <summary>
        /// Disposing the reader also closes jsonDocStream. On any read or parse error, the error is
        /// logged and a fresh instance is returned, with an empty list, a null SheetName and every
        /// index at zero.
        /// </summary>
        public static ExportDefinitions GetExportDefinitions(System.IO.Stream jsonDocStream)
        {
            ExportDefinitions exportDefinitions = new ExportDefinitions();

            try
            {
                using (System.IO.StreamReader reader = new System.IO.StreamReader(jsonDocStream))
                {
                    var jsonString = reader.ReadToEnd();
                    var settings = new Newtonsoft.Json.JsonSerializerSettings { TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto };
                    exportDefinitions = Newtonsoft.Json.JsonConvert.DeserializeObject<ExportDefinitions>(jsonString, settings);
                }
            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
            }

            return exportDefinitions;
        }

        [Newtonsoft.Json.JsonProperty]
        public int EndColumnIndex { get; set; }

        /// <summary>
        /// Reading this property rebuilds the cell reference from EndRowIndex and EndColumnIndex.
        /// Setting it parses a reference through CellHelper and overwrites both indexes.
        /// </summary>
        public string EndingCellRange
        {
            get
            {
                return CellHelper.FromRowAndColumnIndexToCell(EndRowIndex, EndColumnIndex);
            }
            set
            {
                int columnIndex;
                int rowIndex;
                CellHelper.FromCellToRowAndColumnIndex(value, out rowIndex, out columnIndex);

                EndColumnIndex = columnIndex;
                EndRowIndex = rowIndex;
            }
        }

        [Newtonsoft.Json.JsonProperty]
        public int EndRowIndex { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public List<ExportDefinition> ExportDefinitionList { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public string SheetName { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public int StartColumnIndex { get; set; }

        [Newtonsoft.Json.JsonProperty]
        public int StartRowIndex { get; set; }

        /// <summary>
        /// File.Create replaces any existing file at that path. Errors are logged rather than
        /// thrown, so a failed save is silent to the caller.
        /// </summary>
        public void SaveToFile(string jsonDocPath)
        {
            try
            {
                var settings = new Newtonsoft.Json.JsonSerializerSettings
                {
                    ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
                    TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto
                };

                var stringJson = Newtonsoft.Json.JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented, settings);
                using (System.IO.FileStream fs = System.IO.File.Create(jsonDocPath))
                {
                    using (System.IO.StreamWriter sw = new System.IO.StreamWriter(fs))
                    {
                        sw.Write(stringJson);
                    }
                }
            }
            catch (Exception ex)
            {
                BradeLia.Logging.Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Works like EndingCellRange, but for the top-left corner that also holds the header row.
        /// </summary>
        public string StartingCellRange
        {
            get
            {
                return CellHelper.FromRowAndColumnIndexToCell(StartRowIndex, StartColumnIndex);
            }
            set
            {
                int columnIndex;
                int rowIndex;
                CellHelper.FromCellToRowAndColumnIndex(value, out rowIndex, out columnIndex);

                StartColumnIndex = columnIndex;
                StartRowIndex = rowIndex;
            }
        }
    }

    /// <summary>
    /// One SpreadsheetML row as XmlSerializer reads it, with both a sparse cell list and a dense
    /// cell array.
    /// </summary>
    public class Row
    {
        /// <summary>
        /// Receives the "c" elements in document order. Only cells present in the XML appear here.
        /// </summary>
        [System.Xml.Serialization.XmlElement("c")]
        public Cell[] FilledCells;

        /// <summary>
        /// Not part of the XML; ExpandCells fills it.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public Cell[] Cells;

        /// <summary>
        /// This turns the sparse cell list into a dense array indexed by ColumnIndex, leaving gaps
        /// null. With 4 columns and cells at 0 and 3 the result is [c0, null, null, c3]. Every
        /// ColumnIndex must lie in 0..NumberOfColumns-1. A row with no cells, whose list the
        /// serializer leaves null, gives all nulls. FilledCells is cleared, so a second call does
        /// the same.
        /// </summary>
        public void ExpandCells(int NumberOfColumns)
        {
            Cells = new Cell[NumberOfColumns];
            foreach (Cell cell in FilledCells ?? new Cell[0])
            {
                Cells[cell.ColumnIndex] = cell;
            }
            FilledCells = null;
        }
    }

    /// <summary>
    /// The shared-string table part of a SpreadsheetML package, where cells that hold text can
    /// point to an entry by its position in si.
    /// </summary>
    [System.Serializable]
    [System.Xml.Serialization.XmlType(Namespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main")]
    [System.Xml.Serialization.XmlRoot("sst", Namespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main")]
    public class sst
    {
        /// <summary>
        /// The count attributes are kept as strings, so their text is not checked or parsed into
        /// numbers.
        /// </summary>
        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string uniqueCount;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string count;

        [System.Xml.Serialization.XmlElementAttribute("si")]
        public SharedString[] si;
    }

    /// <summary>
    /// One shared-string entry, with the text of its t element.
    /// </summary>
    public class SharedString
    {
        public string t;
    }

    /// <summary>
    /// A SpreadsheetML worksheet part, read as the rows under its sheetData element.
    /// </summary>
    [System.Serializable]
    [System.Xml.Serialization.XmlType(Namespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main")]
    [System.Xml.Serialization.XmlRoot("worksheet", Namespace = "http://schemas.openxmlformats.org/spreadsheetml/2006/main")]
    public class worksheet
    {
        [System.Xml.Serialization.XmlArray("sheetData")]
        [System.Xml.Serialization.XmlArrayItem("row")]
        public Row[] Rows;

        /// <summary>
        /// This value is not read from the XML. It must be set before ExpandRows, because it sizes
        /// each row's dense Cells array.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public int NumberOfColumns;

        public static int MaxColumnIndex = 0;

        /// <summary>
        /// Expands every row to the same width, NumberOfColumns, so cells can be looked up as
        /// Rows[r].Cells[c]. Rows must be non-null here.
        /// </summary>
        public void ExpandRows()
        {
            foreach (Row row in Rows)
            {
                row.ExpandCells(NumberOfColumns);
            }
        }
    }
}
