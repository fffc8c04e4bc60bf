/*
 * Holds one spreadsheet cell's position (worksheet, row, and a column kept both as letters and as
 * a 1-based number) together with its typed value. CreateFromCell builds an instance from an Open
 * XML Cell. It splits the cell reference with TryParseCellReference, then uses the cell's DataType
 * to store a bool, DateTime, int, double or trimmed string in Data. Shared-string cells are
 * resolved through the supplied SharedStringManager. The static helpers convert between column
 * letters and column numbers in both directions, so the two column properties always describe the
 * same column.
 */
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

namespace SydeNor.MepSystems.Excel
{
    public class ExcelCellData
    {
        /// <summary>
        /// Backing field for the letter form of the column. Each column setter writes the other
        /// property's backing field directly, so the pair stays in step without the setters calling
        /// each other.
        /// </summary>
        private string _columnAlpha;
        public string ColumnAlpha 
        { 
            get 
            { 
                return _columnAlpha; 
            } 
            set 
            { 
                // The equality check skips reconversion when the same value is assigned again.
                // Because the field starts as null, assigning null first does nothing. The letters
                // are stored in the case given, while the number is computed case-insensitively:
                // "ab" stays "ab" but yields 28.
                if (_columnAlpha != value)
                {
                    _columnAlpha = value;
                    _columnNumber = ConvertColumnAlphaToColumnNumber(value);
                }
            }
        }

        private int _columnNumber;
        public int ColumnNumber
        {
            get
            {
                return _columnNumber;
            }
            set
            {
                // Zero or a negative number converts to an empty letter string. Because the field
                // starts at 0, assigning 0 first leaves ColumnAlpha null.
                if (_columnNumber != value)
                {
                    _columnNumber = value;
                    _columnAlpha = ConvertColumnNumberToColumnAlpha(value);
                }
            }
        }
        
        /// <summary>
        /// Row number parsed from the cell reference; 0 when the instance was not built from a
        /// cell.
        /// </summary>
        public uint RowIndex { get; set; }

        public string WorksheetName { get; set; }

        /// <summary>
        /// Typed cell value chosen by CreateFromCell; stays null when the cell has no value or the
        /// value could not be parsed.
        /// </summary>
        public object Data { get; set; }

        /// <summary>
        /// Yields null rather than an empty string when Data is null, so callers can tell a missing
        /// value from an empty text value.
        /// </summary>
        public string DataAsString
        {
            get
            {
                if (Data != null)
                {
                    return Data.ToString();
                }
                return null;
            }
        }

        /// <summary>
        /// Rebuilds an A1-style reference from the stored parts, e.g. ColumnAlpha "AB" and RowIndex
        /// 12 give "AB12".
        /// </summary>
        public string CellReference
        {
            get
            {
                return $"{ColumnAlpha}{RowIndex}";
            }
        }

        /// <summary>
        /// Reads the letters as a base-26 number with no zero digit: each letter's code minus 0x40
        /// gives 'A'=1 … 'Z'=26. For "AB": 0*26+1 = 1, then 1*26+2 = 28. Input is not validated, so
        /// characters other than letters produce values outside 1–26, and an empty string returns
        /// 0.
        /// </summary>
        public static int ConvertColumnAlphaToColumnNumber(string columnAlpha)
        {
            char[] charArr = columnAlpha.ToUpperInvariant().ToCharArray();
            int num = 0;
            for (int i = 0; i < charArr.Length; i++)
            {
                num *= 26;
                num += ((int)charArr[i] - 0x40);
            }
            return num;
        }

        /// <summary>
        /// Inverse of the above. Each pass takes (num-1)%26 as the last letter, prepends it, and
        /// drops that digit. For 28: remainder 1 gives 'B' and num becomes (28-1)/26 = 1; then
        /// remainder 0 gives 'A' and num becomes 0, so the result is "AB". For 26: remainder 25
        /// gives 'Z' and num becomes 0, so the result is "Z".
        /// </summary>
        public static string ConvertColumnNumberToColumnAlpha(int columnNumber)
        {
            int num = columnNumber;
            string str = string.Empty;
            while (num > 0)
            {
                int remainder = (num - 1) % 26;
                str = Convert.ToChar(65 + remainder).ToString() + str;
                num = (num - remainder) / 26;
            }
            return str;
        }

        /// <summary>
        /// Returns null when the cell is null or its reference lacks a letter part or a digit part.
        /// A cell without a CellValue still yields an instance, with Data left null. Data types not
        /// handled by the switch also leave Data null.
        /// </summary>
        internal static ExcelCellData CreateFromCell(string worksheetName, Cell cell, SharedStringManager sharedStringManager)
        {
            uint rowIndex;
            string columnAlpha;
            // The object initializer sets ColumnAlpha, whose setter also fills ColumnNumber.
            if (cell != null && TryParseCellReference(cell, out rowIndex, out columnAlpha))
            {
                var excelCellData = new ExcelCellData
                {
                    RowIndex = rowIndex,
                    ColumnAlpha = columnAlpha,
                    WorksheetName = worksheetName
                };
                if (cell.CellValue != null)
                {
                    // With no DataType the raw text is kept as a string and is not converted to a
                    // number.
                    if (cell.DataType == null)
                    {
                        excelCellData.Data = cell.CellValue.InnerText;
                    }
                    else
                    {
                        switch (cell.DataType.Value)
                        {
                            // Boolean
                            case CellValues.Boolean:
                                {
                                    // Only the exact text "0" is false; "1" and any other text
                                    // become true.
                                    if (cell.CellValue.InnerText == "0")
                                    {
                                        excelCellData.Data = false;
                                    }
                                    else
                                    {
                                        excelCellData.Data = true;
                                    }
                                    break;
                                }
                            // Date
                            case CellValues.Date:
                                {
                                    double oaDate;
                                    DateTime isoDate;
                                    // First tries the text as an OLE Automation serial number,
                                    // where the fractional part is the time of day. Failing that,
                                    // it parses the text as date text; RoundtripKind keeps a
                                    // trailing Z or offset reflected in the result's Kind. If both
                                    // attempts fail, Data stays null.
                                    if (double.TryParse(cell.CellValue.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out oaDate))
                                    {
                                        excelCellData.Data = DateTime.FromOADate(oaDate);
                                    }
                                    else if (DateTime.TryParse(cell.CellValue.InnerText, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out isoDate))
                                    {
                                        excelCellData.Data = isoDate;
                                    }
                                    break;
                                }
                            // InlineString, String
                            case CellValues.InlineString:
                            case CellValues.String:
                                {
                                    // String values are trimmed, so leading and trailing spaces in
                                    // the sheet are lost.
                                    excelCellData.Data = cell.CellValue.InnerText.Trim();
                                    break;
                                }
                            // Number (integer or double)
                            case CellValues.Number:
                                {
                                    int intResult;
                                    // int.TryParse here uses the current culture, while the double
                                    // fallback uses the invariant culture. "42" becomes int 42,
                                    // while "3.5" and values beyond the int range become double.
                                    // Text neither can parse leaves Data null.
                                    if (int.TryParse(cell.CellValue.InnerText, out intResult))
                                    {
                                        excelCellData.Data = intResult;
                                    }
                                    else
                                    {
                                        double doubleResult;
                                        if (double.TryParse(cell.CellValue.InnerText, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out doubleResult))
                                        {
                                            excelCellData.Data = doubleResult;
                                        }
                                    }
                                    break;
                                }
                            // SharedString
                            case CellValues.SharedString:
                                {
                                    // The CellValue holds an index into the shared string table;
                                    // the manager turns it into the text, which is then trimmed.
                                    excelCellData.Data = sharedStringManager.GetSharedStringValue(cell.CellValue).Trim();
                                    break;
                                }
                        }
                    }
                }
                return excelCellData;
            }
            return null;
        }

        /// <summary>
        /// Splits the reference by character class rather than by position: digits go to the row
        /// and every other character goes to the column. "AB12" gives "AB" and 12. Both parts must
        /// be non-empty for true to be returned. uint.Parse throws OverflowException for a digit
        /// run beyond the uint range. On a false result the outputs are 0 and an empty string.
        /// </summary>
        internal static bool TryParseCellReference(Cell cell, out uint rowIndex, out string columnAlpha)
        {
            rowIndex = 0;
            columnAlpha = string.Empty;
            if (cell != null && cell.CellReference != null && !string.IsNullOrEmpty(cell.CellReference.Value))
            {
                string stringPart = string.Empty;
                string numberPart = string.Empty;
                string cellReference = cell.CellReference.Value;
                for (int i = 0; i < cellReference.Length; ++i)
                {
                    char c = cellReference[i];
                    if (char.IsDigit(c))
                    {
                        numberPart = numberPart + c;
                        continue;
                    }
                    stringPart = stringPart + c;
                }
                if (!string.IsNullOrEmpty(numberPart) && !string.IsNullOrEmpty(stringPart))
                {
                    columnAlpha = stringPart;
                    rowIndex = uint.Parse(numberPart);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// The regex splits the reference into alternating runs of digits and non-digits. It
        /// expects the letters first, so "AB12" gives ["AB", "12"]. The row is the second run, or 0
        /// if that run does not parse as an int. The column uses the same base-26 fold as
        /// ConvertColumnAlphaToColumnNumber ("AB" gives 28). Input with fewer than two runs makes
        /// the indexing throw.
        /// </summary>
        public static void FromCellToRowAndColumnIndex(string cell, out int rowIndex, out int columnIndex)
        {
            var matches = Regex.Matches(cell, @"[0-9]+|[^0-9]+").Cast<Match>().Select(match => match.Value).ToArray();
            int.TryParse(matches[1], out rowIndex);
            columnIndex = matches[0].ToUpper().Aggregate(0, (column, letter) => (26 * column) + letter - 'A' + 1);
        }
    }
}
