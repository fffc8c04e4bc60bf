/*
 * Adds left and right transverse brace compression, tension and angle values to the seismic
 * support model. All are nullable with protected setters, so subclasses fill them, and null means
 * that side was never read.
 */
namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    internal abstract class PerpendicularSeismicSupportInfoBase : SeismicSupportInfoBase
    {
        public PerpendicularSeismicSupportInfoBase()
        {
        }

        public double? BraceTransCompressionLeft
        {
            get;
            protected set;
        }

        public double? BraceTransCompressionRight
        {
            get;
            protected set;
        }

        public double? BraceTransTensionLeft
        {
            get;
            protected set;
        }

        public double? BraceTransTensionRight
        {
            get;
            protected set;
        }

        public double? ThetaTransLeft
        {
            get;
            protected set;
        }

        public double? ThetaTransRight
        {
            get;
            protected set;
        }
    }
}
