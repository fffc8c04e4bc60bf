namespace BradeLia.Geometry
{
    /// <summary> The extents of what a hanger holds, in the plane square to its run, with the tolerances by which it may overlap another. </summary>
    public class OverlapGroupingRectangle
    {
        public OverlapGroupingRectangle(float top, float bottom, float right, float left, float verticalTolerance, float horizontalTolerance)
        {
            Top = top;
            Bottom = bottom;
            Right = right;
            Left = left;
            VerticalTolerance = verticalTolerance;
            HorizontalTolerance = horizontalTolerance;
        }

        public float Top { get; }
        public float Bottom { get; }
        public float Right { get; }
        public float Left { get; }
        public float VerticalTolerance { get; }
        public float HorizontalTolerance { get; }
    }
}
