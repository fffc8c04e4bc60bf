// Stand-in for SpreadsheetGear's IRange (SpreadsheetGear2017.Core.dll): a rectangle of cells with
// 0-based indexes, read and written through ClosedXML. Reading a formula cell evaluates the formula
// against the current values of the cells it refers to.
using System;
using System.Collections;
using System.Collections.Generic;
using ClosedXML.Excel;
using ClosedXML.Excel.CalcEngine.Exceptions;

namespace SpreadsheetGear
{
    public interface IRange : IEnumerable
    {
        /// <summary>
        /// The top-left cell's value: a double for numbers and dates (OLE Automation serial),
        /// a string, a bool, or null for an empty cell. A formula cell gives its calculated result.
        /// Setting it writes a constant into every cell of the range; null clears them.
        /// </summary>
        object Value { get; set; }

        /// <summary>The top-left cell's value as displayed, with its number format applied.</summary>
        string Text { get; }

        /// <summary>0-based row of the top-left cell.</summary>
        int Row { get; }

        /// <summary>0-based column of the top-left cell.</summary>
        int Column { get; }

        /// <summary>The cell at a 0-based offset from the top-left cell.</summary>
        IRange this[int rowOffset, int columnOffset] { get; }

        /// <summary>The rectangle between two 0-based offsets from the top-left cell.</summary>
        IRange this[int row1, int column1, int row2, int column2] { get; }
    }

    internal class Range : IRange
    {
        private readonly Worksheet _sheet;
        private readonly int _row1, _col1, _row2, _col2;

        public Range(Worksheet sheet, int row1, int col1, int row2, int col2)
        {
            _sheet = sheet;
            _row1 = Math.Min(row1, row2);
            _col1 = Math.Min(col1, col2);
            _row2 = Math.Max(row1, row2);
            _col2 = Math.Max(col1, col2);
        }

        private IXLCell TopLeft => _sheet.Sheet.Cell(_row1 + 1, _col1 + 1);

        public int Row => _row1;

        public int Column => _col1;

        public IRange this[int rowOffset, int columnOffset] =>
            new Range(_sheet, _row1 + rowOffset, _col1 + columnOffset, _row1 + rowOffset, _col1 + columnOffset);

        public IRange this[int row1, int column1, int row2, int column2] =>
            new Range(_sheet, _row1 + row1, _col1 + column1, _row1 + row2, _col1 + column2);

        public object Value
        {
            get { return ReadValue(TopLeft); }
            set
            {
                for (int r = _row1; r <= _row2; r++)
                {
                    for (int c = _col1; c <= _col2; c++)
                    {
                        WriteValue(_sheet.Sheet.Cell(r + 1, c + 1), value);
                    }
                }
            }
        }

        public string Text
        {
            get
            {
                var cell = TopLeft;
                try
                {
                    return cell.GetFormattedString();
                }
                catch (Exception)
                {
                    return Convert.ToString(ReadValue(cell), System.Globalization.CultureInfo.CurrentCulture) ?? string.Empty;
                }
            }
        }

        /// <summary>Each cell of the range as a one-cell range, row by row.</summary>
        public IEnumerator GetEnumerator()
        {
            for (int r = _row1; r <= _row2; r++)
            {
                for (int c = _col1; c <= _col2; c++)
                {
                    yield return new Range(_sheet, r, c, r, c);
                }
            }
        }

        private static object ReadValue(IXLCell cell)
        {
            if (!cell.HasFormula && cell.IsEmpty())
            {
                return null;
            }

            object value;
            try
            {
                value = cell.Value;
            }
            catch (Exception ex)
            {
                // A formula that cannot be evaluated gives Excel's error value, as text.
                return ErrorText(ex);
            }

            switch (value)
            {
                case DateTime date:
                    return date.ToOADate();
                case TimeSpan time:
                    return time.TotalDays;
                case string text:
                    return text;
                case bool _:
                    return value;
                case null:
                    return null;
                default:
                    return Convert.ToDouble(value, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        private static string ErrorText(Exception ex)
        {
            switch (ex)
            {
                case DivisionByZeroException _: return "#DIV/0!";
                case NameNotRecognizedException _: return "#NAME?";
                case NoValueAvailableException _: return "#N/A";
                case CellReferenceException _: return "#REF!";
                case NumberException _: return "#NUM!";
                default: return "#VALUE!";
            }
        }

        private static void WriteValue(IXLCell cell, object value)
        {
            switch (value)
            {
                case null:
                    cell.Clear(XLClearOptions.Contents);
                    break;
                case string text:
                    // A string stays text, even when it looks like a number.
                    cell.SetValue(text);
                    break;
                case bool flag:
                    cell.SetValue(flag);
                    break;
                case DateTime date:
                    cell.SetValue(date.ToOADate());
                    break;
                case Enum e:
                    cell.SetValue(Convert.ToDouble(e, System.Globalization.CultureInfo.InvariantCulture));
                    break;
                case IConvertible number:
                    cell.SetValue(number.ToDouble(System.Globalization.CultureInfo.InvariantCulture));
                    break;
                default:
                    cell.SetValue(value.ToString());
                    break;
            }
        }
    }
}
