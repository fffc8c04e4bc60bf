/*
 * Seismic bracing settings: a brace type, then for lateral and longitudinal splayed bracing each
 * an on/off flag and a spacing length.
 */
using BradeLia.Maths.Units;
using MelleVik.Commands;

namespace ObroLix.Hangers
{
    public interface ISeismicBracingPlacementSetting
    {
        BraceType SelectedBraceType { get; set; }
        bool AddLateralBracing { get; set; }
        Length LateralBracingSpacing { get; set; }
        bool AddLongitudinalSplayedBracing { get; set; }
        Length LongitudinalSplayedBracingSpacing { get; set; }
    }
}
