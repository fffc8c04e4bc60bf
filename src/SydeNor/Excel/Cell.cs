using System.Xml.Serialization;

namespace SydeNor.Excel
{
    /// <summary>
    /// One &lt;c&gt; element of a worksheet row; its reference ("B3") gives the zero-based column.
    /// </summary>
    public class Cell
    {
        [XmlAttribute("r")]
        public string CellReference;

        [XmlIgnore]
        public int ColumnIndex
        {
            get
            {
                CellHelper.FromCellToRowAndColumnIndex(CellReference, out int rowIndex, out int columnIndex);
                return columnIndex - 1;
            }
        }
    }
}
