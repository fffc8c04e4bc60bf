/*
 * Fitting kinds; Unknown sits mid-list at value 12, so the zero default is Bend.
 */
namespace MelleVik.MepSystems
{
    public enum FittingType
    {
        Bend,
        Cap,
        Cross,
        Elbow,
        Flange,
        HorizontalBend,
        Junction,
        Straight,
        Tap,
        Tee,
        Transition,
        Union,
        Unknown,
        VerticalInsideBend,
        VerticalOutsideBend,
        Device,
        Horizontal,
        Vertical
    }
}
