// Stand-in for SpreadsheetGear (SpreadsheetGear2017.Core.dll), the formula engine that SydeNor.Excel
// drives: only the members src/ calls. A workbook is opened from a stream with ClosedXML, which holds
// it in memory and evaluates its formulas when a calculated cell is read.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using ClosedXML.Excel;

namespace SpreadsheetGear
{
    public static class Factory
    {
        /// <summary>A new, empty set of workbooks.</summary>
        public static IWorkbookSet GetWorkbookSet() => new WorkbookSet();
    }

    public interface IWorkbookSet
    {
        IWorkbooks Workbooks { get; }
    }

    public interface IWorkbooks
    {
        /// <summary>Reads a whole .xlsx workbook from the stream; the stream may be closed afterwards.</summary>
        IWorkbook OpenFromStream(Stream stream);
    }

    public interface IWorkbook
    {
        IWorksheets Worksheets { get; }
    }

    public interface IWorksheets : IEnumerable
    {
        /// <summary>The worksheet of that name (case-insensitive), or null.</summary>
        IWorksheet this[string name] { get; }
    }

    public interface IWorksheet
    {
        string Name { get; }
        /// <summary>All cells of the sheet; indexes are 0-based (row 0, column 0 is A1).</summary>
        IRange Cells { get; }
        /// <summary>The rectangle from the first to the last cell that holds a value or formula.</summary>
        IRange UsedRange { get; }
    }

    internal class WorkbookSet : IWorkbookSet, IWorkbooks
    {
        private readonly List<IWorkbook> _workbooks = new List<IWorkbook>();

        public IWorkbooks Workbooks => this;

        public IWorkbook OpenFromStream(Stream stream)
        {
            // ClosedXML reads the package into memory, so the workbook outlives the stream.
            var workbook = new Workbook(new XLWorkbook(stream));
            _workbooks.Add(workbook);
            return workbook;
        }
    }

    internal class Workbook : IWorkbook, IWorksheets
    {
        private readonly List<Worksheet> _sheets;

        public Workbook(XLWorkbook workbook)
        {
            _sheets = workbook.Worksheets.Select(ws => new Worksheet(ws)).ToList();
        }

        public IWorksheets Worksheets => this;

        public IWorksheet this[string name] =>
            _sheets.FirstOrDefault(s => string.Equals(s.Name, name, System.StringComparison.OrdinalIgnoreCase));

        public IEnumerator GetEnumerator() => _sheets.GetEnumerator();
    }

    internal class Worksheet : IWorksheet
    {
        internal readonly IXLWorksheet Sheet;

        public Worksheet(IXLWorksheet sheet)
        {
            Sheet = sheet;
        }

        public string Name => Sheet.Name;

        public IRange Cells => new Range(this, 0, 0, XLHelper.MaxRowNumber - 1, XLHelper.MaxColumnNumber - 1);

        public IRange UsedRange
        {
            get
            {
                var used = Sheet.RangeUsed();
                if (used == null)
                {
                    // An empty sheet's used range is its first cell.
                    return new Range(this, 0, 0, 0, 0);
                }
                return new Range(this,
                    used.RangeAddress.FirstAddress.RowNumber - 1, used.RangeAddress.FirstAddress.ColumnNumber - 1,
                    used.RangeAddress.LastAddress.RowNumber - 1, used.RangeAddress.LastAddress.ColumnNumber - 1);
            }
        }
    }
}
