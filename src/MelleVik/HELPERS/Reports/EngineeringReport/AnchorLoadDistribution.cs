using MelleVik.HELPERS.Reports;
using MelleVik.HELPERS.Reports.EngineeringReport;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    /// <summary>
    /// A class to represent Anchor Load Distribution properties that will be converted
    /// to tokens to insert in Engineering Report.
    /// </summary>
    internal class AnchorLoadDistribution
    {
        /// <summary>
        /// The prying factor
        /// </summary>
        [ReportToken("[anchor.prying.factor]")]
        public double AnchorPryingFactor { get; set; }

        /// <summary>
        /// The anchor tension left
        /// </summary>
        [ReportToken("[anchor.tension.left]")]
        public double AnchorTensionLeft { get; set; }

        /// <summary>
        /// The anchor shear left
        /// </summary>
        [ReportToken("[anchor.shear.left]")]
        public double AnchorShearLeft { get; set; }

        /// <summary>
        /// The anchor tension right
        /// </summary>
        [ReportToken("[anchor.tension.right]")]
        public double AnchorTensionRight { get; set; }

        /// <summary>
        /// The anchor shear right
        /// </summary>
        [ReportToken("[anchor.shear.right]")]
        public double AnchorShearRight { get; set; }

        /// <summary>
        /// The anchor tension front
        /// </summary>
        [ReportToken("[anchor.tension.front]")]
        public double AnchorTensionFront { get; set; }

        /// <summary>
        /// The anchor shear front
        /// </summary>
        [ReportToken("[anchor.shear.front]")]
        public double AnchorShearFront { get; set; }

        /// <summary>
        /// The anchor tension back
        /// </summary>
        [ReportToken("[anchor.tension.back]")]
        public double AnchorTensionBack { get; set; }

        /// <summary>
        /// The anchor shear back
        /// </summary>
        [ReportToken("[anchor.shear.back]")]
        public double AnchorShearBack { get; set; }

        /// <summary>
        /// The anchor tension left front
        /// </summary>
        [ReportToken("[anchor.tension.left.front]")]
        public double AnchorTensionLeftFront { get; set; }

        /// <summary>
        /// The anchor shear left front
        /// </summary>
        [ReportToken("[anchor.shear.left.front]")]
        public double AnchorShearLeftFront { get; set; }

        /// <summary>
        /// The anchor tension right front
        /// </summary>
        [ReportToken("[anchor.tension.right.front]")]
        public double AnchorTensionRightFront { get; set; }

        /// <summary>
        /// The anchor shear right front
        /// </summary>
        [ReportToken("[anchor.shear.right.front]")]
        public double AnchorShearRightFront { get; set; }

        /// <summary>
        /// The anchor tension left back
        /// </summary>
        [ReportToken("[anchor.tension.left.back]")]
        public double AnchorTensionLeftBack { get; set; }

        /// <summary>
        /// The anchor shear left back
        /// </summary>
        [ReportToken("[anchor.shear.left.back]")]
        public double AnchorShearLeftBack { get; set; }

        /// <summary>
        /// The anchor tension right back
        /// </summary>
        [ReportToken("[anchor.tension.right.back]")]
        public double AnchorTensionRightBack { get; set; }

        /// <summary>
        /// The anchor shear right back
        /// </summary>
        [ReportToken("[anchor.shear.right.back]")]
        public double AnchorShearRightBack { get; set; }

        /// <summary>
        /// The hanger anchor tension
        /// </summary>
        [ReportToken("[hanger.anchor.tension]")]
        public double HangerAnchorTension { get; set; }

        /// <summary>
        /// The hanger anchor shear
        /// </summary>
        [ReportToken("[hanger.anchor.shear]")]
        public double HangerAnchorShear { get; set; }

        /// <summary>
        /// The left hanger anchor tension
        /// </summary>
        [ReportToken("[hanger.anchor.tension.left]")]
        public double LeftHangerAnchorTension { get; set; }

        /// <summary>
        /// The left hanger anchor shear
        /// </summary>
        [ReportToken("[hanger.anchor.shear.left]")]
        public double LeftHangerAnchorShear { get; set; }

        /// <summary>
        /// The right hanger anchor tension
        /// </summary>
        [ReportToken("[hanger.anchor.tension.right]")]
        public double RightHangerAnchorTension { get; set; }

        /// <summary>
        /// The right hanger anchor shear
        /// </summary>
        [ReportToken("[hanger.anchor.shear.right]")]
        public double RightHangerAnchorShear { get; set; }

        /// <summary>
        /// The maximum tension
        /// </summary>
        [ReportToken("[maximum.tension]")]
        public double MaximumTension { get; set; }

        /// <summary>
        /// The maximum shear
        /// </summary>
        [ReportToken("[maximum.shear]")]
        public double MaximumShear { get; set; }

        /// <summary>
        /// The calculation tension demand
        /// </summary>
        [ReportToken("[anchor.tension.demand]")]
        public double CalculationTensionDemand { get; set; }

        /// <summary>
        /// The calculation tension capacity
        /// </summary>
        [ReportToken("[anchor.tension.capacity]")]
        public double CalculationTensionCapacity { get; set; }

        /// <summary>
        /// The calculation tension status
        /// </summary>
        [ReportToken("[anchor.tension.status]")]
        public double CalculationTensionStatus { get; set; }

        /// <summary>
        /// The calculation tension allowable load
        /// </summary>
        [ReportToken("[anchor.tension.allowable.load]")]
        public double CalculationTensionAllowableLoad { get; set; }

        /// <summary>
        /// The calculation shear demand
        /// </summary>
        [ReportToken("[anchor.shear.demand]")]
        public double CalculationShearDemand { get; set; }

        /// <summary>
        /// The calculation shear capacity
        /// </summary>
        [ReportToken("[anchor.shear.capacity]")]
        public double CalculationShearCapacity { get; set; }

        /// <summary>
        /// The calculation shear status
        /// </summary>
        [ReportToken("[anchor.shear.status]")]
        public double CalculationShearStatus { get; set; }

        /// <summary>
        /// The calculation shear allowable load
        /// </summary>
        [ReportToken("[anchor.shear.allowable.load]")]
        public double CalculationShearAllowableLoad { get; set; }

        /// <summary>
        /// The calculation interaction demand
        /// </summary>
        [ReportToken("[anchor.interaction.demand]")]
        public double CalculationInteractionDemand { get; set; }

        /// <summary>
        /// The calculation interaction capacity
        /// </summary>
        [ReportToken("[anchor.interaction.capacity]")]
        public double CalculationInteractionCapacity { get; set; }

        /// <summary>
        /// The calculation interaction status
        /// </summary>
        [ReportToken("[anchor.interaction.status]")]
        public double CalculationInteractionStatus { get; set; }

        /// <summary>
        /// The calculation interaction allowable load
        /// </summary>
        [ReportToken("[anchor.interaction.allowable.load]")]
        public double CalculationInteractionAllowableLoad { get; set; }
    }
}
