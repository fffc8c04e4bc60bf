/*
 * Loads, looks up and saves named input and output definitions that tie a value to a sheet and
 * cell of a spreadsheet. It also caches these definitions and SpreadsheetGear workbooks built from
 * embedded resources. A definition stores its cell as 1-based row and column numbers, and
 * CellHelper converts those to and from A1-style text. CalcPropertyDefinitions reads and writes a
 * list of definitions as JSON with type names, and lets callers find or set values by name.
 * ContentManager parses each resource once per name and hands that same instance to every later
 * caller.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BradeLia.Logging;
using Newtonsoft.Json;
using SpreadsheetGear;
using BradeLia.UI.Extensions;

namespace SydeNor.Excel
{
    /// <summary>
    /// Defines an input, or output
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CalcPropertyDefinition
    {
        public CalcPropertyDefinition() { }

        /// <summary>
        /// name of the property
        /// </summary>
        [JsonProperty]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the source cell of the output, or the target of the input.
        /// </summary>
        /// <value>
        /// The sheet cell.
        /// </value>
        public string SheetCell
        {
            get
            {
                // Builds the address from the two stored indexes, which is why SheetCell has no
                // JSON attribute and is never stored itself; a row of 12 and a column of 28 give
                // "AB12".
                return CellHelper.FromRowAndColumnIndexToCell(SheetRow, SheetColumn);
            }
            set
            {
                int columnIndex;
                int rowIndex;
                // Setting the address overwrites both indexes. The text must hold letters followed
                // by digits, so "ab12" becomes row 12, column 28.
                CellHelper.FromCellToRowAndColumnIndex(value, out rowIndex, out columnIndex);
                SheetColumn = columnIndex;
                SheetRow = rowIndex;
            }
        }

        /// <summary>
        /// Gets or sets the index of the sheet column.
        /// </summary>
        /// <value>
        /// The index of the sheet column.
        /// </value>
        [JsonProperty]
        public int SheetColumn { get; set; }

        /// <summary>
        /// Gets or sets the name of the sheet.
        /// </summary>
        /// <value>
        /// The name of the sheet.
        /// </value>
        [JsonProperty]
        public string SheetName { get; set; }

        /// <summary>
        /// Gets or sets the index of the sheet row.
        /// </summary>
        /// <value>
        /// The index of the sheet row.
        /// </value>
        [JsonProperty]
        public int SheetRow { get; set; }

        /// <summary>
        /// Gets or sets the value of the input or the output.
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        [JsonProperty]
        public object Value { get; set; }


    }

    /// <summary>
    /// Wraps the list of definitions; lookups by name walk the list each time.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class CalcPropertyDefinitions
    {
        public CalcPropertyDefinitions()
        {
            PropertyDefinitionList = new List<CalcPropertyDefinition>();
        }

        /// <summary>
        /// Expects the JSON to be a bare array of definitions, the shape SaveToFile writes, with
        /// type names enabled so an object Value keeps its recorded type. Any read or parse failure
        /// is logged and an empty set is returned instead of throwing. Disposing the reader also
        /// closes the caller's stream.
        /// </summary>
        public static CalcPropertyDefinitions GetCalcPropertyDefinitions(Stream jsonDocStream)
        {
            try
            {
                using (var streamReader = new StreamReader(jsonDocStream))
                {
                    var s = streamReader.ReadToEnd();
                    var settings = new Newtonsoft.Json.JsonSerializerSettings
                    {
                        TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All
                    };

                    return new CalcPropertyDefinitions() { PropertyDefinitionList = JsonConvert.DeserializeObject<List<CalcPropertyDefinition>>(s, settings) };
                }
            }
            catch (Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e);
            }

            return new CalcPropertyDefinitions();
        }

        /// <summary>
        /// Returns false and changes nothing when no definition has the name; otherwise it replaces
        /// the Value of the first match, which every holder of this same set will see.
        /// </summary>
        public bool SetDefinitionValueByName(string name, object value)
        {
            CalcPropertyDefinition definition = GetDefinitionByName(name);
      
            if (definition == null)
            {
                return false;
            }

            definition.Value = value;
            return true;
        }

        public CalcPropertyDefinition GetDefinitionByName(string name)
        {
            // Compares ordinally and case-sensitively and returns the first match when names
            // repeat; a definition whose Name is null makes this throw.
            return PropertyDefinitionList.FirstOrDefault(d => d.Name.Equals(name));
        }

        [JsonProperty]
        public List<CalcPropertyDefinition> PropertyDefinitionList { get; set; }

        public void SaveToFile(string jsonDocPath)
        {
            var settings = new Newtonsoft.Json.JsonSerializerSettings
            {
                ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
                TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All
            };

            // Serializes only the list, not this wrapper, so GetCalcPropertyDefinitions can read
            // the file back.
            string jsonString = JsonConvert.SerializeObject(PropertyDefinitionList, Newtonsoft.Json.Formatting.Indented, settings);

            // File.Create truncates an existing file, so the previous contents are replaced.
            using (FileStream fs = File.Create(jsonDocPath))
            {
                using (StreamWriter sw = new StreamWriter(fs))
                {
                    sw.Write(jsonString);
                }
            }
        }


    }

    /// <summary>
    /// Converts between A1-style addresses and 1-based row and column indexes.
    /// </summary>
    static class CellHelper
    {
        public static void FromCellToRowAndColumnIndex(string cell, out int rowIndex, out int columnIndex)
        {
            // Splits the address into alternating runs of non-digits and digits, so "AB12" gives
            // ["AB", "12"]. An address with no digit run has no second element, and the indexing
            // below then throws.
            string[] splitted = (from match in System.Text.RegularExpressions.Regex.Matches(cell, "[0-9]+|[^0-9]+").Cast<System.Text.RegularExpressions.Match>()
                                 select match.Value).ToArray();
            // A row that does not parse leaves rowIndex at 0.
            int.TryParse(splitted[1], out rowIndex);
            // Reads the letters as base 26 with A as 1: for "AB", 0*26+1 = 1, then 1*26+2 = 28.
            columnIndex = splitted[0].ToUpper().Aggregate(0, (column, letter) => 26 * column + letter - 'A' + 1);
        }

        public static string FromRowAndColumnIndexToCell(int rowIndex, int columnIndex)
        {
            // Shifts to 0-based so each letter maps to 0–25. For column 28: 27 % 26 gives B and 27
            // / 26 = 1; that is decremented to 0, which gives A and ends the loop, producing "AB".
            columnIndex--;
            String cell = "";
            while (true)
            {
                int mod = columnIndex % 26 + 65;
                columnIndex = columnIndex / 26;
                cell = ((Char)mod).ToString() + cell;
                if (columnIndex > 0)
                    columnIndex--;
                else if (columnIndex == 0)
                    break;
            }
            return cell + rowIndex;
        }
    }

    /// <summary>
    /// Caches parsed definitions and opened workbooks per resource name for the life of the
    /// process. Once a name is cached, later calls return that object and ignore the bytes passed
    /// in, so changes made through one caller reach all of them.
    /// </summary>
    public static class ContentManager
    {
        private static Dictionary<string, ExportDefinitions> exportDefinitionsDictionary = new Dictionary<string, ExportDefinitions>();
        private static Dictionary<string, CalcPropertyDefinitions> inputPropertyDefinitionsDictionary = new Dictionary<string, CalcPropertyDefinitions>();
        private static Dictionary<string, CalcPropertyDefinitions> outputPropertyDefinitionsDictionary = new Dictionary<string, CalcPropertyDefinitions>();
        private static Dictionary<string, IWorkbook> spreadsheetgearWorkbookDictionary = new Dictionary<string, IWorkbook>();

        public static ExportDefinitions GetExportDefinitions(EmbeddedResource jsonExportsResource)
        {
            if (!exportDefinitionsDictionary.ContainsKey(jsonExportsResource.Name))
            {
                using (MemoryStream ms = new MemoryStream(jsonExportsResource.ByteArray))
                {
                    exportDefinitionsDictionary.Add(jsonExportsResource.Name, ExportDefinitions.GetExportDefinitions(ms));
                }
            }

            return exportDefinitionsDictionary[jsonExportsResource.Name];
        }


        public static CalcPropertyDefinitions GetInputPropertyDefinitions(EmbeddedResource jsonInputsResource)
        {
            if (!inputPropertyDefinitionsDictionary.ContainsKey(jsonInputsResource.Name))
            {
                using (MemoryStream ms = new MemoryStream(jsonInputsResource.ByteArray))
                {
                    inputPropertyDefinitionsDictionary.Add(jsonInputsResource.Name, CalcPropertyDefinitions.GetCalcPropertyDefinitions(ms));
                }
            }

            return inputPropertyDefinitionsDictionary[jsonInputsResource.Name];
        }

        public static CalcPropertyDefinitions GetOutputPropertyDefinitions(EmbeddedResource jsonOutputsResource)
        {
            if (!outputPropertyDefinitionsDictionary.ContainsKey(jsonOutputsResource.Name))
            {
                using (MemoryStream ms = new MemoryStream(jsonOutputsResource.ByteArray))
                {
                    outputPropertyDefinitionsDictionary.Add(jsonOutputsResource.Name, CalcPropertyDefinitions.GetCalcPropertyDefinitions(ms));
                }
            }

            return outputPropertyDefinitionsDictionary[jsonOutputsResource.Name];
        }

        public static IWorkbook GetWorkbook(EmbeddedResource xlsResource)
        {
            if (!spreadsheetgearWorkbookDictionary.ContainsKey(xlsResource.Name))
            {
                using (MemoryStream ms = new MemoryStream(xlsResource.ByteArray))
                {
                    // Each newly cached workbook is opened from the resource bytes in a workbook
                    // set of its own.
                    var workbook = Factory.GetWorkbookSet().Workbooks.OpenFromStream(ms);
                    spreadsheetgearWorkbookDictionary.Add(xlsResource.Name, workbook);
                }
            }

            return spreadsheetgearWorkbookDictionary[xlsResource.Name];
        }

      
    }
}
