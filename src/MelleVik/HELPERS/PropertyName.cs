/*
 * Gathers the exact text of named parameters as string constants in one static class, so that
 * other code can share one spelling for each name instead of repeating literals. Nothing here
 * runs: each member is a compile-time constant whose text is copied into every place that uses it.
 * The identifiers group related names by prefix, while the string values follow their own word
 * order, which in places differs from the identifier.
 */
namespace MelleVik.HELPERS
{
    /// <summary>
    /// Static, so it cannot be instantiated, and internal, so only this assembly sees it. The @
    /// prefix on every literal changes nothing here, since no value contains a backslash or a
    /// double quote; each value is stored exactly as written, with its spaces, parentheses and
    /// slashes.
    /// </summary>
    internal static class PropertyName
    {
        #region Constant list of parameter names
        /// <summary>
        /// Entries run roughly in alphabetical order of identifier, but not strictly:
        /// BaseMaterialType comes before the Back entries, the Left and Right hanger names sit
        /// between GrossArea and Height, and InteractionUtilization precedes HoleSawDiameter, so
        /// search for a name rather than scanning for its slot.
        /// </summary>
        public const string AcceptableKitCodes = @"Acceptable Kit Codes";

        public const string AcceptableMember =@"Acceptable Member";

        /// <summary>
        /// ActualLongitudinalBraceSpacing and ActualTransverseBraceSpacing differ only in the axis
        /// word; the Prescriptive Max names further down use Offset Length and Transverse Spacing
        /// instead.
        /// </summary>
        public const string ActualLongitudinalBraceSpacing = @"Actual Longitudinal Brace Spacing";

        public const string ActualTransverseBraceSpacing = @"Actual Transverse Brace Spacing";

        public const string AllowableMomentCapacity = @"Allowable Moment Capacity";

        /// <summary>
        /// Numbered names put the digit after a space in the value, so AllowableSafetyFactor1 is
        /// stored as Allowable Safety Factor 1; text written without that space is a different
        /// string.
        /// </summary>
        public const string AllowableSafetyFactor1 = @"Allowable Safety Factor 1";

        public const string AllowableSafetyFactor2 = @"Allowable Safety Factor 2";

        public const string AllowableStressSafetyFactor = @"Allowable Stress Safety Factor";

        public const string AllowableStress = @"Allowable Stress";

        public const string Anchor = @"Anchor";

        public const string AnchorHorizontalAcceleration = @"Anchor Horizontal Acceleration";

        public const string AnchorPryingFactor = @"Anchor Prying Factor";

        public const string Area = @"Area";

        public const string BaseMaterialType = @"Base Material Type";

        /// <summary>
        /// Each numbered diagonal support has two angle names built by appending to its own value:
        /// Back Diagonal Seismic Support 1 plus a space and Horizontal Angle gives the value of
        /// BackDiagonalSeismicSupport1HorizontalAngle, and the Vertical Angle form follows the same
        /// rule.
        /// </summary>
        public const string BackDiagonalSeismicSupport1 = @"Back Diagonal Seismic Support 1";

        public const string BackDiagonalSeismicSupport1HorizontalAngle = @"Back Diagonal Seismic Support 1 Horizontal Angle";

        public const string BackDiagonalSeismicSupport1VerticalAngle = @"Back Diagonal Seismic Support 1 Vertical Angle";

        public const string BackDiagonalSeismicSupport2 = @"Back Diagonal Seismic Support 2";

        public const string BackDiagonalSeismicSupport2HorizontalAngle = @"Back Diagonal Seismic Support 2 Horizontal Angle";

        public const string BackDiagonalSeismicSupport2VerticalAngle = @"Back Diagonal Seismic Support 2 Vertical Angle";

        /// <summary>
        /// Longitudinal supports come both unnumbered and numbered 1 and 2, and each takes a single
        /// angle name formed by appending a space and Angle, so Back Longitudinal Seismic Support 2
        /// becomes Back Longitudinal Seismic Support 2 Angle.
        /// </summary>
        public const string BackLongitudinalSeismicSupport = @"Back Longitudinal Seismic Support";

        public const string BackLongitudinalSeismicSupportAngle = @"Back Longitudinal Seismic Support Angle";

        public const string BackLongitudinalSeismicSupport1 = @"Back Longitudinal Seismic Support 1";

        public const string BackLongitudinalSeismicSupport1Angle = @"Back Longitudinal Seismic Support 1 Angle";

        public const string BackLongitudinalSeismicSupport2 = @"Back Longitudinal Seismic Support 2";

        public const string BackLongitudinalSeismicSupport2Angle = @"Back Longitudinal Seismic Support 2 Angle";

        public const string BoundaryCondition = @"Boundary Condition";

        public const string ComponentAmplificationFactor = @"Component Amplification Factor";

        public const string ComponentImportanceFactor = @"Component Importance Factor";

        public const string ConcreteShearCapacity = @"Concrete Shear Capacity";

        public const string ConcreteTensionCapacity = @"Concrete Tension Capacity";

        public const string ConcreteState = @"Concrete State";

        public const string ConcreteStrength = @"Concrete Strength";

        /// <summary>
        /// The Consider names and the Deflection Limit for names pair up by suffix: Brace Spacing
        /// and Maximum Offset each appear once after Consider Deflection Limit for and once after
        /// Deflection Limit for, alongside the unqualified Deflection Limit.
        /// </summary>
        public const string ConsiderDeflectionLimitForBraceSpacing = @"Consider Deflection Limit for Brace Spacing";

        public const string ConsiderDeflectionLimitForMaximumOffset = @"Consider Deflection Limit for Maximum Offset";

        public const string ConsiderSeismicShear = @"Consider Seismic Shear";

        public const string ConsiderSeismicTension = @"Consider Seismic Tension";

        public const string CriticalEdgeThickness = @"Critical Edge Thickness";

        public const string CriticalStress = @"Critical Stress";

        public const string DeckProfile = @"Deck Profile";

        public const string DeckThickness = @"Deck Thickness";

        public const string DeflectionLimit = @"Deflection Limit";

        public const string DeflectionLimitForBraceSpacing = @"Deflection Limit for Brace Spacing";

        public const string DeflectionLimitForMaximumOffset = @"Deflection Limit for Maximum Offset";

        public const string Description = @"Description";

        public const string DesignCompressiveStrength = @"Design Compressive Strength";

        public const string DesignTensileStrength = @"Design Tensile Strength";

        public const string DistanceToFirstStiffener = @"Distance to First Stiffener";

        public const string Ductility = @"Ductility";

        public const string EdgeDistance = @"Edge Distance";

        public const string EdgeReinforcement = @"Edge Reinforcement";

        public const string EffectiveEmbedment = @"Effective Embedment";

        public const string EffectiveLengthFactor = @"Effective Length Factor";

        public const string ElasticBucklingStress = @"Elastic Buckling Stress";

        /// <summary>
        /// The three ESR names share that prefix and differ only in the trailing Number, Issue Date
        /// or Revision Date.
        /// </summary>
        public const string ESRIssueDate = @"ESR Issue Date";

        public const string ESRNumber = @"ESR Number";

        public const string ESRRevisionDate = @"ESR Revision Date";

        public const string Family = @"Family";

        /// <summary>
        /// The Front entries mirror the Back entries above one for one, with Front in place of Back
        /// in both identifier and value, so the same appending rules give the angle names on this
        /// side too.
        /// </summary>
        public const string FrontDiagonalSeismicSupport1 = @"Front Diagonal Seismic Support 1";

        public const string FrontDiagonalSeismicSupport1HorizontalAngle = @"Front Diagonal Seismic Support 1 Horizontal Angle";

        public const string FrontDiagonalSeismicSupport1VerticalAngle = @"Front Diagonal Seismic Support 1 Vertical Angle";

        public const string FrontDiagonalSeismicSupport2 = @"Front Diagonal Seismic Support 2";

        public const string FrontDiagonalSeismicSupport2HorizontalAngle = @"Front Diagonal Seismic Support 2 Horizontal Angle";

        public const string FrontDiagonalSeismicSupport2VerticalAngle = @"Front Diagonal Seismic Support 2 Vertical Angle";

        public const string FrontLongitudinalSeismicSupport = @"Front Longitudinal Seismic Support";

        public const string FrontLongitudinalSeismicSupportAngle = @"Front Longitudinal Seismic Support Angle";

        public const string FrontLongitudinalSeismicSupport1 = @"Front Longitudinal Seismic Support 1";

        public const string FrontLongitudinalSeismicSupport1Angle = @"Front Longitudinal Seismic Support 1 Angle";

        public const string FrontLongitudinalSeismicSupport2 = @"Front Longitudinal Seismic Support 2";

        public const string FrontLongitudinalSeismicSupport2Angle = @"Front Longitudinal Seismic Support 2 Angle";

        public const string Gauge = @"Gauge";

        /// <summary>
        /// GravityLoad has no number, while GravityLoad1 and GravityLoad2 add a space and a digit;
        /// the three are distinct strings, so the unnumbered one equals neither numbered one.
        /// </summary>
        public const string GravityLoad = @"Gravity Load";

        public const string GravityLoad1 = @"Gravity Load 1";

        public const string GravityLoad2 = @"Gravity Load 2";

        public const string GrossArea = @"Gross Area";

        /// <summary>
        /// These Left and Right hanger names omit Seismic and sit here, out of alphabetical order;
        /// their values start with the side word, as in Left Hanger Anchor Tension.
        /// </summary>
        public const string LeftHangerAnchorTension = @"Left Hanger Anchor Tension";

        public const string RightHangerAnchorTension = @"Right Hanger Anchor Tension";

        public const string LeftHangerSupportCompression = @"Left Hanger Support Compression";

        public const string LeftHangerSupportTension = @"Left Hanger Support Tension";

        public const string RightHangerSupportCompression = @"Right Hanger Support Compression";

        public const string RightHangerSupportTension = @"Right Hanger Support Tension";

        public const string Height = @"Height";

        public const string HPH = @"HPH";

        public const string InteractionUtilization = @"Interaction Utilization";

        public const string HoleSawDiameter = @"Hole Saw Diameter";

        public const string HoleSawDrillingSpeedRpm = @"Hole Saw Drilling Speed RPM";

        public const string HorizontalAcceleration = @"Horizontal Acceleration";

        public const string HorizontalAccelerationMinMaxLimit = @"Horizontal Acceleration Min/Max Limit";

        public const string InsideDiameter = @"Inside Diameter";

        /// <summary>
        /// InsideDiameterOrHeight and InsideWidthOrPressure each join two other names with or; they
        /// are separate strings from InsideDiameter, InsideHeight, InsideWidth and Pressure, not
        /// combinations built at run time.
        /// </summary>
        public const string InsideDiameterOrHeight = @"Inside Diameter or Height";

        public const string InsideHeight = @"Inside Height";

        public const string InsideWidth = @"Inside Width";

        public const string InsideWidthOrPressure = @"Inside Width or Pressure";

        public const string Load1 = @"Load 1";

        public const string Load2 = @"Load 2";

        /// <summary>
        /// The trailing space is part of the value, so LoadWithTrailingBlank has five characters,
        /// and appending 1 gives Load 1, the same text as Load1; trimming or reformatting this
        /// literal would drop the space and break that equality.
        /// </summary>
        public const string LoadWithTrailingBlank = @"Load ";

        public const string LongitudinalBraceAllowAxial =@"Longitudinal Brace Allow Axial";

        public const string LongitudinalSeismicLoad = @"Longitudinal Seismic Load";

        public const string LongitudinalSeismicLoad1 = @"Longitudinal Seismic Load 1";

        public const string LongitudinalSeismicLoad2 = @"Longitudinal Seismic Load 2";

        public const string Manufacturer = @"Manufacturer";

        public const string Material = @"Material";

        public const string MaxBendingMoment = @"Max Bending Moment";

        public const string MaxAllowableDeflection = @"Max Allowable Deflection";

        public const string MaxDeflection = @"Max Deflection";

        public const string MaximumHorizontalAcceleration = @"Maximum Horizontal Acceleration";

        public const string MaxSpanBetweenHangers = @"Max Span Between Hangers";

        /// <summary>
        /// The Member names pair Compression with Tension and give three areas, Gross, Net and
        /// Effective Net, each a separate string from the unprefixed Area and Gross Area.
        /// </summary>
        public const string MemberCompression = @"Member Compression";

        public const string MemberEffectiveNetArea = @"Member Effective Net Area";

        public const string MemberGrossArea = @"Member Gross Area";

        public const string MemberLength = @"Member Length";

        public const string MemberNetArea = @"Member Net Area";

        public const string MemberTension = @"Member Tension";

        public const string MinimumAnchorSpacing = @"Minimum Anchor Spacing";

        public const string MinimumConcreteMemberThickness = @"Minimum Concrete Member Thickness";

        public const string MinimumEdgeDistance = @"Minimum Edge Distance";

        public const string MinimumHorizontalAcceleration = @"Minimum Horizontal Acceleration";

        public const string MinimumMemberMomentOfInertia = @"Minimum Member Moment of Inertia";

        public const string ModulusOfElasticity = @"Modulus of Elasticity";

        /// <summary>
        /// MomentOfInertia has an unsuffixed form alongside the X and Y forms, whereas
        /// SectionModulus comes only with X and Y.
        /// </summary>
        public const string MomentOfInertia = @"Moment of Inertia";

        public const string MomentOfInertiaX = @"Moment of Inertia X";

        public const string MomentOfInertiaY = @"Moment of Inertia Y";

        public const string NominalDiameter = @"Nominal Diameter";

        public const string NominalEmbedment = @"Nominal Embedment";

        public const string NormalizedComponentHeight = @"Normalized Component Height";

        public const string NominalCompressiveStrength = @"Nominal Compressive Strength";

        public const string NumberOfStiffeners = @"Number of Stiffeners";

        public const string OffsetAllowBending = @"Offset Allow Bending";

        public const string OffsetAllowDeflection = @"Offset Allow Deflection";

        /// <summary>
        /// The trailing space belongs to the value here as well: Offset followed by one blank,
        /// seven characters in all.
        /// </summary>
        public const string OffsetWithTrailingBlank = @"Offset ";

        public const string OutsideDiameter = @"Outside Diameter";

        public const string OverstrengthFactor = @"Overstrength Factor";

        public const string PartNumber = @"Part Number";

        public const string PartWeightPerLength = @"Part Weight per Length";

        /// <summary>
        /// PartWeightPounds and PartWeightPoundsPerFoot keep their units in parentheses inside the
        /// value, Part Weight (lbs) and Part Weight (lbs/ft), whereas PartWeightPerLength carries
        /// no unit text.
        /// </summary>
        public const string PartWeightPounds = @"Part Weight (lbs)";

        public const string PartWeightPoundsPerFoot = @"Part Weight (lbs/ft)";

        public const string PrescriptiveMaxOffsetLength = @"Prescriptive Max Offset Length";

        public const string PrescriptiveMaxTransverseSpacing = @"Prescriptive Max Transverse Spacing";

        public const string Pressure = @"Pressure";

        public const string ProductCode = @"Product Code";

        public const string PryoutShearCapacity = @"Pryout Shear Capacity";

        public const string PryoutTensionCapacity = @"Pryout Tension Capacity";

        public const string RadiusOfGyration = @"Radius of Gyration";

        public const string ResponseModificationFactor = @"Response Modification Factor";

        public const string RevitFamily = @"Revit Family";

        public const string RodDiameter = @"Rod Diameter";

        public const string RodSpan = @"Rod Span";

        public const string SectionModulusX = @"Section Modulus X";

        public const string SectionModulusY = @"Section Modulus Y";

        public const string SectionType = @"Section Type";

        /// <summary>
        /// In the Seismic anchor and support identifiers below, Seismic comes first, but in the
        /// value it sits after the position words: SeismicBackLeftDiagonalAnchorShear is stored as
        /// Back Left Diagonal Seismic Anchor Shear. Anchor names come in Shear and Tension pairs,
        /// and Support names in Compression and Tension pairs.
        /// </summary>
        public const string SeismicBackLeftDiagonalAnchorShear = @"Back Left Diagonal Seismic Anchor Shear";

        public const string SeismicBackLeftDiagonalAnchorTension = @"Back Left Diagonal Seismic Anchor Tension";

        public const string SeismicBackRightDiagonalAnchorShear = @"Back Right Diagonal Seismic Anchor Shear";

        public const string SeismicBackRightDiagonalAnchorTension = @"Back Right Diagonal Seismic Anchor Tension";

        public const string SeismicBackLeftDiagonalSupportCompression = @"Back Left Diagonal Seismic Support Compression";

        public const string SeismicBackLeftDiagonalSupportTension = @"Back Left Diagonal Seismic Support Tension";

        public const string SeismicBackRightDiagonalSupportCompression = @"Back Right Diagonal Seismic Support Compression";

        public const string SeismicBackRightDiagonalSupportTension = @"Back Right Diagonal Seismic Support Tension";

        public const string SeismicBackLeftLongitudinalAnchorShear = @"Back Left Longitudinal Seismic Anchor Shear";

        public const string SeismicBackLeftLongitudinalAnchorTension = @"Back Left Longitudinal Seismic Anchor Tension";

        public const string SeismicBackRightLongitudinalAnchorShear = @"Back Right Longitudinal Seismic Anchor Shear";

        public const string SeismicBackRightLongitudinalAnchorTension = @"Back Right Longitudinal Seismic Anchor Tension";

        public const string SeismicBackLeftLongitudinalSupportCompression = @"Back Left Longitudinal Seismic Support Compression";

        public const string SeismicBackLeftLongitudinalSupportTension = @"Back Left Longitudinal Seismic Support Tension";

        public const string SeismicBackRightLongitudinalSupportCompression = @"Back Right Longitudinal Seismic Support Compression";

        public const string SeismicBackRightLongitudinalSupportTension = @"Back Right Longitudinal Seismic Support Tension";

        public const string SeismicFrontLeftDiagonalAnchorShear = @"Front Left Diagonal Seismic Anchor Shear";

        public const string SeismicFrontLeftDiagonalAnchorTension = @"Front Left Diagonal Seismic Anchor Tension";

        public const string SeismicFrontRightDiagonalAnchorShear = @"Front Right Diagonal Seismic Anchor Shear";

        public const string SeismicFrontRightDiagonalAnchorTension = @"Front Right Diagonal Seismic Anchor Tension";

        public const string SeismicFrontLeftDiagonalSupportCompression = @"Front Left Diagonal Seismic Support Compression";

        public const string SeismicFrontLeftDiagonalSupportTension = @"Front Left Diagonal Seismic Support Tension";

        public const string SeismicFrontRightDiagonalSupportCompression = @"Front Right Diagonal Seismic Support Compression";

        public const string SeismicFrontRightDiagonalSupportTension = @"Front Right Diagonal Seismic Support Tension";

        /// <summary>
        /// These Back and Front longitudinal names carry no Left or Right, unlike the sided
        /// longitudinal names around them, so Back Longitudinal Seismic Anchor Shear and Back Left
        /// Longitudinal Seismic Anchor Shear are different strings.
        /// </summary>
        public const string SeismicBackLongitudinalAnchorShear = @"Back Longitudinal Seismic Anchor Shear";

        public const string SeismicBackLongitudinalAnchorTension = @"Back Longitudinal Seismic Anchor Tension";

        public const string SeismicBackLongitudinalSupportCompression = @"Back Longitudinal Seismic Support Compression";

        public const string SeismicBackLongitudinalSupportTension = @"Back Longitudinal Seismic Support Tension";

        public const string SeismicFrontLongitudinalAnchorShear = @"Front Longitudinal Seismic Anchor Shear";

        public const string SeismicFrontLongitudinalAnchorTension = @"Front Longitudinal Seismic Anchor Tension";

        public const string SeismicFrontLongitudinalSupportCompression = @"Front Longitudinal Seismic Support Compression";

        public const string SeismicFrontLongitudinalSupportTension = @"Front Longitudinal Seismic Support Tension";

        /// <summary>
        /// The Hanger names sit among the seismic ones but carry no Seismic, Front, Back, Left or
        /// Right in identifier or value; the sided forms are the Left and Right hanger names near
        /// the top.
        /// </summary>
        public const string HangerAnchorTension = @"Hanger Anchor Tension";

        public const string HangerSupportCompression = @"Hanger Support Compression";

        public const string HangerSupportTension = @"Hanger Support Tension";

        /// <summary>
        /// The Front sided longitudinal names follow the hanger entries rather than sitting beside
        /// the Back sided ones, which appear earlier; they use the same word order, as in Front
        /// Right Longitudinal Seismic Support Tension.
        /// </summary>
        public const string SeismicFrontLeftLongitudinalAnchorShear = @"Front Left Longitudinal Seismic Anchor Shear";

        public const string SeismicFrontLeftLongitudinalAnchorTension = @"Front Left Longitudinal Seismic Anchor Tension";

        public const string SeismicFrontRightLongitudinalAnchorShear = @"Front Right Longitudinal Seismic Anchor Shear";

        public const string SeismicFrontRightLongitudinalAnchorTension = @"Front Right Longitudinal Seismic Anchor Tension";

        public const string SeismicFrontLeftLongitudinalSupportCompression = @"Front Left Longitudinal Seismic Support Compression";

        public const string SeismicFrontLeftLongitudinalSupportTension = @"Front Left Longitudinal Seismic Support Tension";

        public const string SeismicFrontRightLongitudinalSupportCompression = @"Front Right Longitudinal Seismic Support Compression";

        public const string SeismicFrontRightLongitudinalSupportTension = @"Front Right Longitudinal Seismic Support Tension";

        /// <summary>
        /// SeismicLoad1, SeismicLoad2 and SeismicMaxBendingMoment keep Seismic first in the value
        /// too, unlike the anchor and support names.
        /// </summary>
        public const string SeismicLoad1 = @"Seismic Load 1";

        public const string SeismicLoad2 = @"Seismic Load 2";

        public const string SeismicMaxBendingMoment = @"Seismic Max Bending Moment";

        /// <summary>
        /// Transverse anchor and support names are sided only by Left and Right, with no Front or
        /// Back form.
        /// </summary>
        public const string SeismicLeftTransverseAnchorShear = @"Left Transverse Seismic Anchor Shear";

        public const string SeismicLeftTransverseAnchorTension = @"Left Transverse Seismic Anchor Tension";

        public const string SeismicRightTransverseAnchorShear = @"Right Transverse Seismic Anchor Shear";

        public const string SeismicRightTransverseAnchorTension = @"Right Transverse Seismic Anchor Tension";

        public const string SeismicLeftTransverseSupportCompression = @"Left Transverse Seismic Support Compression";

        public const string SeismicLeftTransverseSupportTension = @"Left Transverse Seismic Support Tension";

        public const string SeismicRightTransverseSupportCompression = @"Right Transverse Seismic Support Compression";

        public const string SeismicRightTransverseSupportTension = @"Right Transverse Seismic Support Tension";

        /// <summary>
        /// ShearCapacity, TensionCapacity and their Demand and Utilization names have no prefix,
        /// while the Concrete, Pryout and Steel capacity names carry one; InteractionUtilization
        /// stands apart from both groups.
        /// </summary>
        public const string ShearCapacity = @"Shear Capacity";

        public const string ShearDemand = @"Shear Demand";

        public const string ShearLagFactor = @"Shear Lag Factor";

        public const string ShearReinforcement = @"Shear Reinforcement";

        public const string ShearUtilization = @"Shear Utilization";

        public const string SKU = @"SKU";

        public const string SpectralAcceleration = @"Spectral Acceleration";

        public const string SteelShearCapacity = @"Steel Shear Capacity";

        public const string SteelTensionCapacity = @"Steel Tension Capacity";

        public const string SteelType = @"Steel Type";

        public const string SupplementalReinforcement = @"Supplemental Reinforcement";

        public const string SupportLength = @"Support Length";

        public const string TensionCapacity = @"Tension Capacity";

        public const string TensionDemand = @"Tension Demand";

        public const string TensionReinforcement = @"Tension Reinforcement";

        public const string TensionUtilization = @"Tension Utilization";

        public const string Thickness = @"Thickness";

        /// <summary>
        /// The transverse allowance names come in Cantilever and Simple variants of both Bending
        /// and Deflection, while the Offset and Longitudinal allowance names above have no such
        /// variant.
        /// </summary>
        public const string TransverseAllowBendingCantilever = @"Transverse Allow Bending Cantilever";

        public const string TransverseAllowBendingSimple = @"Transverse Allow Bending Simple";

        public const string TransverseAllowDeflectionCantilever = @"Transverse Allow Deflection Cantilever";

        public const string TransverseAllowDeflectionSimple = @"Transverse Allow Deflection Simple";

        /// <summary>
        /// Transverse loads follow the same unnumbered, 1 and 2 pattern as the longitudinal loads,
        /// and each numbered transverse support takes a single Angle name, as the longitudinal
        /// supports do.
        /// </summary>
        public const string TransverseSeismicLoad = @"Transverse Seismic Load";

        public const string TransverseSeismicLoad1 = @"Transverse Seismic Load 1";

        public const string TransverseSeismicLoad2 = @"Transverse Seismic Load 2";

        public const string TransverseSeismicSupport1 = @"Transverse Seismic Support 1";

        public const string TransverseSeismicSupport1Angle = @"Transverse Seismic Support 1 Angle";

        public const string TransverseSeismicSupport2 = @"Transverse Seismic Support 2";

        public const string TransverseSeismicSupport2Angle = @"Transverse Seismic Support 2 Angle";

        public const string UltimateStrength = @"Ultimate Strength";

        public const string UnbracedMemberLength = @"Unbraced Member Length";

        public const string UPC = @"UPC";

        /// <summary>
        /// The identifier is Url but the value is the upper-case URL; case-sensitive string
        /// comparisons treat url and URL as different.
        /// </summary>
        public const string Url = @"URL";

        public const string ValidBracePattern = @"Valid Brace Pattern";

        public const string VerticalAcceleration = @"Vertical Acceleration";

        public const string Weight = @"Weight";

        public const string Width = @"Width";

        public const string YieldStrength = @"Yield Strength";
		#endregion
	}
}
