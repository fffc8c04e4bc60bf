/*
 * Holds the per-corner results of a splayed brace arrangement, one value for each of back-left,
 * back-right, front-left and front-right. For each corner it keeps anchor shear and tension, brace
 * compression and tension, and horizontal and vertical angles. The setters are protected, so only
 * derived classes fill them. A null slot means no value was assigned for that corner.
 */
namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    internal abstract class SplayedSeismicSupportInfoBase : SeismicSupportInfoBase
    {
        public SplayedSeismicSupportInfoBase() { }
        /// <summary>
        /// Each quantity comes as four properties that differ only by corner suffix. Code that maps
        /// a brace to a corner must pick the matching suffix for all six quantities.
        /// </summary>
        public double? AnchorDiagShearBackLeft { get; protected set; }
        public double? AnchorDiagShearBackRight { get; protected set; }
        public double? AnchorDiagShearFrontLeft { get; protected set; }
        public double? AnchorDiagShearFrontRight { get; protected set; }
        public double? AnchorDiagTensionBackLeft { get; protected set; }
        public double? AnchorDiagTensionBackRight { get; protected set; }
        public double? AnchorDiagTensionFrontLeft { get; protected set; }
        public double? AnchorDiagTensionFrontRight { get; protected set; }
        public double? BraceDiagCompressionBackLeft { get; protected set; }
        public double? BraceDiagCompressionBackRight { get; protected set; }
        public double? BraceDiagCompressionFrontLeft { get; protected set; }
        public double? BraceDiagCompressionFrontRight { get; protected set; }
        public double? BraceDiagTensionBackLeft { get; protected set; }
        public double? BraceDiagTensionBackRight { get; protected set; }
        public double? BraceDiagTensionFrontLeft { get; protected set; }
        public double? BraceDiagTensionFrontRight { get; protected set; }
        /// <summary>
        /// Derived classes assign these separately from the vertical angles; the splayed
        /// single-support factory sets only ThetaVert.
        /// </summary>
        public double? ThetaHorzBackLeft { get; protected set; }
        public double? ThetaHorzBackRight { get; protected set; }
        public double? ThetaHorzFrontLeft { get; protected set; }
        public double? ThetaHorzFrontRight { get; protected set; }
        public double? ThetaVertBackLeft { get; protected set; }
        public double? ThetaVertBackRight { get; protected set; }
        public double? ThetaVertFrontLeft { get; protected set; }
        public double? ThetaVertFrontRight { get; protected set; }
    }

}
