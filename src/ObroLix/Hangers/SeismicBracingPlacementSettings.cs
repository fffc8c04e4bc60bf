using BradeLia.Maths.Units;
using BradeLia.XMLSettings;
using MelleVik.Commands;

namespace ObroLix.Hangers
{
    /// <summary>
    /// The seismic bracing placement options kept per model: which braces are placed and the most
    /// room between lateral and between longitudinal braces along a run.
    /// </summary>
    public class SeismicBracingPlacementSettings : ISeismicBracingPlacementSetting, ISettingsXML
    {
        public BRADELIA_Version SettingsVersion { get; set; }
        public BraceType SelectedBraceType { get; set; } = BraceType.Rigid;
        public bool AddLateralBracing { get; set; } = true;
        public Length LateralBracingSpacing { get; set; } = new Length(40, LengthUnits.FractionalFootInches);
        public bool AddLongitudinalSplayedBracing { get; set; } = true;
        public Length LongitudinalSplayedBracingSpacing { get; set; } = new Length(80, LengthUnits.FractionalFootInches);
    }
}
