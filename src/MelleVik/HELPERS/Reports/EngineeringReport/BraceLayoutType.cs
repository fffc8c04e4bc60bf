/*
 * Brace layouts: single or trapeze, each perpendicular or splayed; SinglePerpendicular is the zero
 * default.
 */
namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    internal enum BraceLayoutType
    {
        SinglePerpendicular,
        TrapezePerpendicular,
        SingleSplayed,
        TrapezeSplayed,
    }
}
