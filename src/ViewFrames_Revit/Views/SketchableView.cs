using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Elements;

namespace ViewFrames_Revit.Views
{
    /// <summary> A Revit view that annotations are sketched in. </summary>
    public class SketchableView
    {
        public SketchableView(View view)
        {
            View = view;
        }

        public View View { get; }
    }

    /// <summary>
    /// A grid of tag-sized cells (in model units, the tags' size at the view's scale) centred in a
    /// view, each element taking the free cell nearest its centre.
    /// </summary>
    public class BIMProViewGrid
    {
        public BIMProViewGrid(View view, XYZ center, double cellWidth, double cellHeight)
        {
            View = view;
            Center = center;
            CellWidth = cellWidth;
            CellHeight = cellHeight;
        }

        public View View { get; }
        public XYZ Center { get; }
        public double CellWidth { get; }
        public double CellHeight { get; }
        public Dictionary<(int Column, int Row), BIMProElement> Contents { get; } = new Dictionary<(int, int), BIMProElement>();

        /// <summary> The centre of a cell, in the view's plane. </summary>
        public XYZ GetCellCenter((int Column, int Row) cell)
            => Center + View.RightDirection * (cell.Column * CellWidth) + View.UpDirection * (cell.Row * CellHeight);

        public void AssignContents(IEnumerable<BIMProElement> elements)
        {
            foreach (var element in elements)
            {
                var c = element.GetCenter();
                var offset = new XYZ(c.X ?? 0, c.Y ?? 0, c.Z ?? 0) - Center;
                int column = (int)System.Math.Round(offset.DotProduct(View.RightDirection) / CellWidth);
                int row = (int)System.Math.Round(offset.DotProduct(View.UpDirection) / CellHeight);
                var cell = Enumerable.Range(0, 50).SelectMany(r => ring(column, row, r)).First(k => !Contents.ContainsKey(k));
                Contents[cell] = element;
            }
        }

        private static IEnumerable<(int, int)> ring(int column, int row, int radius)
        {
            for (int dc = -radius; dc <= radius; dc++)
                for (int dr = -radius; dr <= radius; dr++)
                    if (System.Math.Max(System.Math.Abs(dc), System.Math.Abs(dr)) == radius)
                        yield return (column + dc, row + dr);
        }
    }
}
