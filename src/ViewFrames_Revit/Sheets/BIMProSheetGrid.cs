using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using ViewFrames.Sheets;

namespace ViewFrames_Revit.Sheets
{
    /// <summary>
    /// The area of a sheet inside its title block (sheet feet), split into a three-by-three grid of
    /// positions; the sheet elements placed in each position, top to bottom.
    /// </summary>
    public class BIMProSheetGrid
    {
        public BIMProSheetGrid(ViewSheet sheet, double minX, double minY, double maxX, double maxY)
        {
            Sheet = sheet;
            Min = new XYZ(minX, minY, 0);
            Max = new XYZ(maxX, maxY, 0);
        }

        public ViewSheet Sheet { get; }
        public XYZ Min { get; }
        public XYZ Max { get; }
        public List<SheetElementDefinition> Contents { get; } = new List<SheetElementDefinition>();

        /// <summary> Places the element in its position (again, if it was there), below those already in it. </summary>
        public void AssignContents(SheetElementDefinition definition)
        {
            Contents.Remove(definition);
            Contents.Add(definition);
        }

        /// <summary> The top-left corner of a position's cell. </summary>
        public XYZ GetCellTopLeft(SheetPositionType position)
        {
            int index = (int)position - 1;
            int column = index < 0 ? 0 : index % 3, row = index < 0 ? 0 : index / 3;
            double width = (Max.X - Min.X) / 3, height = (Max.Y - Min.Y) / 3;
            return new XYZ(Min.X + column * width, Max.Y - row * height, 0);
        }

        /// <summary> The elements already in the position, in the order they were placed. </summary>
        public List<SheetElementDefinition> GetContents(SheetPositionType position) => Contents.Where(c => c.Position == position).ToList();
    }

    /// <summary>
    /// A view or schedule placed on a sheet at a grid position: its size, its bottom-left corner and
    /// where it is inserted (its top-left corner, below what the position already holds).
    /// </summary>
    public class SheetElementDefinition
    {
        public SheetElementDefinition(ViewSheet sheet, BIMProSheetGrid grid, SheetPositionType position, Element instance)
        {
            Sheet = sheet;
            Grid = grid;
            Position = position;
            Instance = instance;
            BoundingBoxXYZ box = instance?.get_BoundingBox(sheet);
            Width = box == null ? 0 : box.Max.X - box.Min.X;
            Height = box == null ? 0 : box.Max.Y - box.Min.Y;
            BottomLeft = box?.Min ?? XYZ.Zero;
        }

        public ViewSheet Sheet { get; }
        public BIMProSheetGrid Grid { get; }
        public SheetPositionType Position { get; }
        public Element Instance { get; }
        public double Width { get; }
        public double Height { get; }
        public XYZ BottomLeft { get; set; }

        /// <summary> The top-left corner: the cell's top-left, or just below the lowest element above it in the cell. </summary>
        public XYZ GetInsertionPoint()
        {
            XYZ top = Grid.GetCellTopLeft(Position);
            var above = Grid.GetContents(Position).TakeWhile(c => c != this).ToList();
            return above.Count == 0 ? top : new XYZ(top.X, above.Min(c => c.BottomLeft.Y), 0);
        }

        /// <summary> The point moved to line up, left edge and just below, with the element above it in the cell. </summary>
        public XYZ AlignToSheetElementAbove(XYZ point)
        {
            var above = Grid.GetContents(Position).TakeWhile(c => c != this).LastOrDefault();
            return above == null ? point : new XYZ(above.BottomLeft.X, above.BottomLeft.Y, point.Z);
        }
    }
}
