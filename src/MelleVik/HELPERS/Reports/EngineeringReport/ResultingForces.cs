/*
 * Holds the resulting-force values of the engineering report as double properties, each tagged
 * with the placeholder it fills. Strut and cable groups repeat for eight positions: the four sides
 * and the four corners. These are followed by three hanger groups and by a demand, capacity and
 * status set for tension and another for compression. The class declares no BuildSectionData of
 * its own, so producing its section relies on what SectionBase provides.
 */
using DocumentFormat.OpenXml.Packaging;

namespace MelleVik.HELPERS.Reports.EngineeringReport
{
    /// <summary>
    /// The values are plain settable numbers with no checks, and any property left unset stays 0.
    /// </summary>
    internal class ResultingForces : SectionBase
    {
        // Strut Load Left
        [ReportToken("[strut.tension.load.left]")]
        public double StrutTensionLoadLeft { get; set; }

        /// <summary>
        /// Each strut group has four values: load and capacity, for both tension and compression.
        /// Each cable group has only a tension load and a tension capacity.
        /// </summary>
        [ReportToken("[strut.compression.load.left]")]
        public double StrutCompressionLoadLeft { get; set; }

        [ReportToken("[strut.tension.capacity.left]")]
        public double StrutTensionCapacityLeft { get; set; }

        /// <summary>
        /// Tokens follow the property name word by word in lower case; for example,
        /// StrutCompressionCapacityLeft maps to [strut.compression.capacity.left]. Renaming a
        /// property leaves its token unchanged unless the attribute string is edited too.
        /// </summary>
        [ReportToken("[strut.compression.capacity.left]")]
        public double StrutCompressionCapacityLeft { get; set; }

        // Cable
        [ReportToken("[cable.tension.load.left]")]
        public double CableTensionLoadLeft { get; set; }

        /// <summary>
        /// This capacity pairs with the cable tension load above. No position has a cable
        /// compression value.
        /// </summary>
        [ReportToken("[cable.tension.capacity.left]")]
        public double CableTensionCapacityLeft { get; set; }

        // Strut Load Right
        [ReportToken("[strut.tension.load.right]")]
        public double StrutTensionLoadRight { get; set; }

        /// <summary>
        /// The right side mirrors the left exactly; the tokens differ only in their trailing side
        /// word.
        /// </summary>
        [ReportToken("[strut.compression.load.right]")]
        public double StrutCompressionLoadRight { get; set; }

        [ReportToken("[strut.tension.capacity.right]")]
        public double StrutTensionCapacityRight { get; set; }

        [ReportToken("[strut.compression.capacity.right]")]
        public double StrutCompressionCapacityRight { get; set; }

        // Cable
        [ReportToken("[cable.tension.load.right]")]
        public double CableTensionLoadRight { get; set; }

        [ReportToken("[cable.tension.capacity.right]")]
        public double CableTensionCapacityRight { get; set; }

        // Strut
        [ReportToken("[strut.tension.load.front]")]
        public double StrutTensionLoadFront { get; set; }

        /// <summary>
        /// The front and back groups hold the same four strut values and two cable values, with
        /// front or back as the suffix.
        /// </summary>
        [ReportToken("[strut.compression.load.front]")]
        public double StrutCompressionLoadFront { get; set; }

        [ReportToken("[strut.tension.capacity.front]")]
        public double StrutTensionCapacityFront { get; set; }

        [ReportToken("[strut.compression.capacity.front]")]
        public double StrutCompressionCapacityFront { get; set; }

        // Cable
        [ReportToken("[cable.tension.load.front]")]
        public double CableTensionLoadFront { get; set; }

        [ReportToken("[cable.tension.capacity.front]")]
        public double CableTensionCapacityFront { get; set; }

        // Strut
        [ReportToken("[strut.tension.load.back]")]
        public double StrutTensionLoadBack { get; set; }

        [ReportToken("[strut.compression.load.back]")]
        public double StrutCompressionLoadBack { get; set; }

        [ReportToken("[strut.tension.capacity.back]")]
        public double StrutTensionCapacityBack { get; set; }

        [ReportToken("[strut.compression.capacity.back]")]
        public double StrutCompressionCapacityBack { get; set; }

        // Cable
        [ReportToken("[cable.tension.load.back]")]
        public double CableTensionLoadBack { get; set; }

        [ReportToken("[cable.tension.capacity.back]")]
        public double CableTensionCapacityBack { get; set; }

        //Left Front

        // Strut
        [ReportToken("[strut.tension.load.left.front]")]
        public double StrutTensionLoadLeftFront { get; set; }

        /// <summary>
        /// Corner tokens put left or right before front or back, as in
        /// [strut.compression.load.left.front]. A placeholder written as front.left would therefore
        /// be a different token.
        /// </summary>
        [ReportToken("[strut.compression.load.left.front]")]
        public double StrutCompressionLoadLeftFront { get; set; }

        [ReportToken("[strut.tension.capacity.left.front]")]
        public double StrutTensionCapacityLeftFront { get; set; }

        [ReportToken("[strut.compression.capacity.left.front]")]
        public double StrutCompressionCapacityLeftFront { get; set; }

        // Cable
        [ReportToken("[cable.tension.load.left.front]")]
        public double CableTensionLoadLeftFront { get; set; }

        [ReportToken("[cable.tension.capacity.left.front]")]
        public double CableTensionCapacityLeftFront { get; set; }

        //Right Front

        // Strut
        [ReportToken("[strut.tension.load.right.front]")]
        public double StrutTensionLoadRightFront { get; set; }

        [ReportToken("[strut.compression.load.right.front]")]
        public double StrutCompressionLoadRightFront { get; set; }

        [ReportToken("[strut.tension.capacity.right.front]")]
        public double StrutTensionCapacityRightFront { get; set; }

        [ReportToken("[strut.compression.capacity.right.front]")]
        public double StrutCompressionCapacityRightFront { get; set; }

        // Cable
        [ReportToken("[cable.tension.load.right.front]")]
        public double CableTensionLoadRightFront { get; set; }

        [ReportToken("[cable.tension.capacity.right.front]")]
        public double CableTensionCapacityRightFront { get; set; }

        //Left Back

        // Strut
        [ReportToken("[strut.tension.load.left.back]")]
        public double StrutTensionLoadLeftBack { get; set; }

        /// <summary>
        /// Left back and right back complete the four corners, giving 48 strut and cable values
        /// across the eight positions.
        /// </summary>
        [ReportToken("[strut.compression.load.left.back]")]
        public double StrutCompressionLoadLeftBack { get; set; }

        [ReportToken("[strut.tension.capacity.left.back]")]
        public double StrutTensionCapacityLeftBack { get; set; }

        [ReportToken("[strut.compression.capacity.left.back]")]
        public double StrutCompressionCapacityLeftBack { get; set; }

        // Cable
        [ReportToken("[cable.tension.load.left.back]")]
        public double CableTensionLoadLeftBack { get; set; }

        [ReportToken("[cable.tension.capacity.left.back]")]
        public double CableTensionCapacityLeftBack { get; set; }

        //Right Back

        // Strut
        [ReportToken("[strut.tension.load.right.back]")]
        public double StrutTensionLoadRightBack { get; set; }

        [ReportToken("[strut.compression.load.right.back]")]
        public double StrutCompressionLoadRightBack { get; set; }

        [ReportToken("[strut.tension.capacity.right.back]")]
        public double StrutTensionCapacityRightBack { get; set; }

        [ReportToken("[strut.compression.capacity.right.back]")]
        public double StrutCompressionCapacityRightBack { get; set; }

        // Cable
        [ReportToken("[cable.tension.load.right.back]")]
        public double CableTensionLoadRightBack { get; set; }

        [ReportToken("[cable.tension.capacity.right.back]")]
        public double CableTensionCapacityRightBack { get; set; }

        // Hanger Standard
        [ReportToken("[hanger.tension.load]")]
        public double HangerTensionLoad { get; set; }

        /// <summary>
        /// The standard hanger group has no side suffix in its names or tokens, unlike the left and
        /// right hanger groups below. All three hanger groups carry tension and compression, each
        /// with a load and a capacity.
        /// </summary>
        [ReportToken("[hanger.compression.load]")]
        public double HangerCompressionLoad { get; set; }

        [ReportToken("[hanger.tension.capacity]")]
        public double HangerTensionCapacity { get; set; }

        [ReportToken("[hanger.compression.capacity]")]
        public double HangerCompressionCapacity { get; set; }

        // Hanger Left
        [ReportToken("[hanger.tension.load.left]")]
        public double HangerTensionLoadLeft { get; set; }

        [ReportToken("[hanger.compression.load.left]")]
        public double HangerCompressionLoadLeft { get; set; }

        [ReportToken("[hanger.tension.capacity.left]")]
        public double HangerTensionCapacityLeft { get; set; }

        [ReportToken("[hanger.compression.capacity.left]")]
        public double HangerCompressionCapacityLeft { get; set; }

        // Hanger Right
        [ReportToken("[hanger.tension.load.right]")]
        public double HangerTensionLoadRight { get; set; }

        [ReportToken("[hanger.compression.load.right]")]
        public double HangerCompressionLoadRight { get; set; }

        [ReportToken("[hanger.tension.capacity.right]")]
        public double HangerTensionCapacityRight { get; set; }

        [ReportToken("[hanger.compression.capacity.right]")]
        public double HangerCompressionCapacityRight { get; set; }

        // Calculation Tension
        [ReportToken("[tension.demand]")]
        public double CalculationTensionDemand { get; set; }

        /// <summary>
        /// Calculation tokens drop the property's "Calculation" prefix. So [tension.capacity]
        /// belongs to CalculationTensionCapacity, not to any hanger or strut value.
        /// </summary>
        [ReportToken("[tension.capacity]")]
        public double CalculationTensionCapacity { get; set; }

        /// <summary>
        /// The status is stored as a double like every other value here, not as text.
        /// </summary>
        [ReportToken("[tension.status]")]
        public double CalculationTensionStatus { get; set; }

        // Calculation Compression
        [ReportToken("[compression.demand]")]
        public double CalculationCompressionDemand { get; set; }

        /// <summary>
        /// Mirrors the tension calculation, with demand, capacity and status for compression.
        /// </summary>
        [ReportToken("[compression.capacity]")]
        public double CalculationCompressionCapacity { get; set; }

        [ReportToken("[compression.status]")]
        public double CalculationCompressionStatus { get; set; }
    }
}
