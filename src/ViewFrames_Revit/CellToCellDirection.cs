/*
 * Eight directions clockwise from Up, after None (0).
 */
namespace ViewFrames_Revit
{
    public enum CellToCellDirection
    {
        None,
        Up,
        UpRight,
        Right,
        DownRight,
        Down,
        DownLeft,
        Left,
        UpLeft
    }
}
