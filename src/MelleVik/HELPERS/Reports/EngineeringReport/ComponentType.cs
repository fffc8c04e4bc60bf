/*
 * Supported component kinds by pipe, duct shape, conduit or cable tray; Unspecified is the zero
 * default.
 */
namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    internal enum ComponentType
    {
        Unspecified,
        CircularPipe,
        SprinklerPipe,
        RoundDuct,
        RectangularDuct,
        OvalDuct,
        Conduit,
        CableTray
    }
}
