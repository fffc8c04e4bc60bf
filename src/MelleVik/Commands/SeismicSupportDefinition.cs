using System.Numerics;
using Autodesk.Revit.DB;
using MelleVik.MepSystems;

namespace MelleVik.Commands
{
    /// <summary>
    /// A seismic brace to place, or one found in the model: where it attaches (a hanger tier), the
    /// direction of the hanger's run, its type and configuration and the hanger it braces.
    /// </summary>
    public class SeismicSupportDefinition
    {
        /// <summary>
        /// Locations closer than this (in feet) count as the same place.
        /// </summary>
        const float LocationTolerance = 0.01f;

        public SeismicSupportDefinition(Vector3 location, Vector3 direction, BraceType braceType, BraceConfiguration braceConfiguration, Element parentHanger)
        {
            Location = location;
            Direction = direction;
            BraceType = braceType;
            BraceConfiguration = braceConfiguration;
            ParentHanger = parentHanger;
        }

        public Vector3 Location { get; }

        public Vector3 Direction { get; }

        public BraceType BraceType { get; }

        public BraceConfiguration BraceConfiguration { get; set; }

        public Element ParentHanger { get; }

        /// <summary>
        /// The distance between the hanger's supports, in feet.
        /// </summary>
        public float SupportSpan { get; set; }

        /// <summary>
        /// The anchor elevation above the hanger's level, when the hanger gives one.
        /// </summary>
        public double? AnchorElevation { get; set; }

        /// <summary>
        /// A hanger family instance placed by the add-in (a fabrication hanger is not).
        /// </summary>
        public bool IsBrateRioHanger
        {
            get { return HangerAttachment.IsAHanger(ParentHanger); }
        }

        /// <summary>
        /// The same brace: same hanger, type and configuration at the same place.
        /// </summary>
        public bool IsEquivalentTo(SeismicSupportDefinition other)
        {
            return other != null
                && BraceType == other.BraceType
                && BraceConfiguration == other.BraceConfiguration
                && ParentHanger?.Id.IntegerValue == other.ParentHanger?.Id.IntegerValue
                && Vector3.Distance(Location, other.Location) <= LocationTolerance;
        }
    }
}
