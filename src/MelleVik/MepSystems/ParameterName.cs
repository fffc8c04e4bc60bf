/*
 * Holds a table of parameter name strings, each copied once from the PropertyName of the
 * HangerWorks key with the same or a related name, plus two GUIDs parsed from fixed text. Three
 * lookup methods turn a tier index from 1 to 5 into the matching numbered Attachment,
 * AttachmentElevation or AttachmentFacingDown name. The fields are static and not readonly, so any
 * assignment changes the name that every later reader and lookup sees. The lookups read the fields
 * at call time rather than caching them.
 */
namespace MelleVik.MepSystems {
    public static class ParameterName {
        /// <summary>
        /// Tiers 1 through 5 map to Attachment1 through Attachment5. Any other index, including 0,
        /// 6 or a negative value, matches no case and returns string.Empty. Callers must test for
        /// an empty result before using it as a parameter name. For example, 3 gives Attachment3
        /// and 7 gives an empty string.
        /// </summary>
        public static string GetAttachmentParameterName(int tierIndex) {
            string t = string.Empty;
            switch (tierIndex) {
                case 1:
                    t = Attachment1;
                    break;
                case 2:
                    t = Attachment2;
                    break;
                case 3:
                    t = Attachment3;
                    break;
                case 4:
                    t = Attachment4;
                    break;
                case 5:
                    t = Attachment5;
                    break;
            }
            // When no case matched, t still holds its initial string.Empty.
            return t;
        }

        /// <summary>
        /// This uses the same 1-to-5 switch as GetAttachmentParameterName, but returns the
        /// AttachmentNElevation fields. Tier 2 gives Attachment2Elevation, and out-of-range tiers
        /// give string.Empty. Calling all three lookups with one tier yields names for the same
        /// numbered slot.
        /// </summary>
        public static string GetAttachmentElevationParameterName(int tierIndex) {
            string t = string.Empty;
            switch (tierIndex) {
                case 1:
                    t = Attachment1Elevation;
                    break;
                case 2:
                    t = Attachment2Elevation;
                    break;
                case 3:
                    t = Attachment3Elevation;
                    break;
                case 4:
                    t = Attachment4Elevation;
                    break;
                case 5:
                    t = Attachment5Elevation;
                    break;
            }
            return t;
        }

        /// <summary>
        /// This is the third lookup in the set and returns AttachmentNFacingDown names. Tier 5
        /// gives Attachment5FacingDown. Like the other two, it returns string.Empty for any tier
        /// outside 1 to 5 instead of throwing.
        /// </summary>
        public static string GetAttachmentFacingDownParameterName(int tierIndex) {
            string t = string.Empty;
            switch (tierIndex) {
                case 1:
                    t = Attachment1FacingDown;
                    break;
                case 2:
                    t = Attachment2FacingDown;
                    break;
                case 3:
                    t = Attachment3FacingDown;
                    break;
                case 4:
                    t = Attachment4FacingDown;
                    break;
                case 5:
                    t = Attachment5FacingDown;
                    break;
            }
            return t;
        }

        /// <summary>
        /// The GUID is parsed from fixed text when the type initializes, so all readers share one
        /// value. These two GUIDs are the only members not taken from the HangerWorks key
        /// definitions.
        /// </summary>
        public static System.Guid Anchor1ElevationID = new System.Guid("655e297f-f0bf-4413-b4f0-efdb3e37408e");

        /// <summary>
        /// This GUID sits beside the Attachment1Elevation name string further down. The two are
        /// separate members, and changing one does not affect the other.
        /// </summary>
        public static System.Guid Attachment1ElevationID = new System.Guid("5dca53e7-1a2f-48eb-bf6a-0415192c74f2");

        /// <summary>
        /// All string fields from here on are filled by the static initializer when the class is
        /// first used. An exception raised while reading any key surfaces as a
        /// TypeInitializationException, and the whole class is then unusable.
        /// </summary>
        public static string AdditionalMaterialLength = BradeLia.Data.KeyDefs.HangerWorks.AdditionalMaterialLength.PropertyName;
        
        /// <summary>
        /// This is a distinct key from AdditionalMaterialLength. The two names are never derived
        /// from each other.
        /// </summary>
        public static string AdditionalSupportMaterialLength = BradeLia.Data.KeyDefs.HangerWorks.AdditionalSupportMaterialLength.PropertyName;

        /// <summary>
        /// Anchor names come in numbered pairs, 1 and 2, for the base name, elevation, shear,
        /// tension and visibility. Each member of a pair reads its own key.
        /// </summary>
        public static string Anchor1 = BradeLia.Data.KeyDefs.HangerWorks.Anchor1.PropertyName;

        public static string Anchor1Visibility = BradeLia.Data.KeyDefs.HangerWorks.Anchor1Visibility.PropertyName;

        public static string Anchor2Visibility = BradeLia.Data.KeyDefs.HangerWorks.Anchor2Visibility.PropertyName;

        public static string Anchor1Elevation = BradeLia.Data.KeyDefs.HangerWorks.Anchor1Elevation.PropertyName;

        public static string Anchor1Shear = BradeLia.Data.KeyDefs.HangerWorks.Anchor1Shear.PropertyName;

        public static string Anchor1Tension = BradeLia.Data.KeyDefs.HangerWorks.Anchor1Tension.PropertyName;

        public static string Anchor2 = BradeLia.Data.KeyDefs.HangerWorks.Anchor2.PropertyName;

        public static string Anchor2Elevation = BradeLia.Data.KeyDefs.HangerWorks.Anchor2Elevation.PropertyName;

        public static string Anchor2Shear = BradeLia.Data.KeyDefs.HangerWorks.Anchor2Shear.PropertyName;

        public static string Anchor2Tension = BradeLia.Data.KeyDefs.HangerWorks.Anchor2Tension.PropertyName;

        /// <summary>
        /// These two anchor-support names carry no number and are separate from the numbered
        /// Anchor1 and Anchor2 keys.
        /// </summary>
        public static string AnchorSupportOffset = BradeLia.Data.KeyDefs.HangerWorks.AnchorSupportOffset.PropertyName;

        public static string AnchorSupportRecessDepth = BradeLia.Data.KeyDefs.HangerWorks.AnchorSupportRecessDepth.PropertyName;

        /// <summary>
        /// The unnumbered Attachment names here differ from the numbered Attachment1 to Attachment5
        /// fields. The tier lookups never return them.
        /// </summary>
        public static string AttachmentCutLength = BradeLia.Data.KeyDefs.HangerWorks.AttachmentCutLength.PropertyName;

        public static string AttachmentCutRoundingIncrement = BradeLia.Data.KeyDefs.HangerWorks.AttachmentCutRoundingIncrement.PropertyName;

        public static string AttachmentElevationToClampTop = BradeLia.Data.KeyDefs.HangerWorks.AttachmentElevationToClampTop.PropertyName;

        /// <summary>
        /// Bending, BendingCapacity, BendingDemand and BendingDCR form a set of four separate keys.
        /// Compression, Deflection, Shear and Tension follow the same base, Capacity, Demand and
        /// DCR pattern below.
        /// </summary>
        public static string Bending = BradeLia.Data.KeyDefs.HangerWorks.Bending.PropertyName;

        public static string BendingCapacity = BradeLia.Data.KeyDefs.HangerWorks.BendingCapacity.PropertyName;

        public static string BendingDCR = BradeLia.Data.KeyDefs.HangerWorks.BendingDCR.PropertyName;

        public static string BendingDemand = BradeLia.Data.KeyDefs.HangerWorks.BendingDemand.PropertyName;

        /// <summary>
        /// The quantity names come in threes: unnumbered, 1 and 2. CouplingQuantity and
        /// StiffenerQuantity follow the same pattern, and each variant reads its own key.
        /// </summary>
        public static string BodyQuantity = BradeLia.Data.KeyDefs.HangerWorks.BodyQuantity.PropertyName;

        public static string BodyQuantity1 = BradeLia.Data.KeyDefs.HangerWorks.BodyQuantity1.PropertyName;

        public static string BodyQuantity2 = BradeLia.Data.KeyDefs.HangerWorks.BodyQuantity2.PropertyName;

        public static string BottomOfSupportMinimumExtension = BradeLia.Data.KeyDefs.HangerWorks.BottomOfSupportMinimumExtension.PropertyName;

        public static string BraceType = BradeLia.Data.KeyDefs.HangerWorks.BraceType.PropertyName;

        /// <summary>
        /// CalculatedSupportSpan and the two CalculatedSupportNLength names are separate keys from
        /// SupportSpan and SupportNCutLength further down.
        /// </summary>
        public static string CalculatedSupportSpan = BradeLia.Data.KeyDefs.HangerWorks.CalculatedSupportSpan.PropertyName;

        public static string CalculatedSupport1Length = BradeLia.Data.KeyDefs.HangerWorks.CalculatedSupport1Length.PropertyName;

        public static string CalculatedSupport2Length = BradeLia.Data.KeyDefs.HangerWorks.CalculatedSupport2Length.PropertyName;

        /// <summary>
        /// The unprefixed Capacity, Demand and DCR keys are independent of the Bending, Compression
        /// and other prefixed variants.
        /// </summary>
        public static string Capacity = BradeLia.Data.KeyDefs.HangerWorks.Capacity.PropertyName;

        /// <summary>
        /// The three clamp names read three separate keys.
        /// </summary>
        public static string ClampDiameter = BradeLia.Data.KeyDefs.HangerWorks.ClampDiameter.PropertyName;

        public static string ClampHeight = BradeLia.Data.KeyDefs.HangerWorks.ClampHeight.PropertyName;

        public static string ClampThickness = BradeLia.Data.KeyDefs.HangerWorks.ClampThickness.PropertyName;

        public static string Compression = BradeLia.Data.KeyDefs.HangerWorks.Compression.PropertyName;

        public static string CompressionCapacity = BradeLia.Data.KeyDefs.HangerWorks.CompressionCapacity.PropertyName;

        public static string CompressionDCR = BradeLia.Data.KeyDefs.HangerWorks.CompressionDCR.PropertyName;

        public static string CompressionDemand = BradeLia.Data.KeyDefs.HangerWorks.CompressionDemand.PropertyName;

        public static string CouplingQuantity = BradeLia.Data.KeyDefs.HangerWorks.CouplingQuantity.PropertyName;

        public static string CouplingQuantity1 = BradeLia.Data.KeyDefs.HangerWorks.CouplingQuantity1.PropertyName;

        public static string CouplingQuantity2 = BradeLia.Data.KeyDefs.HangerWorks.CouplingQuantity2.PropertyName;

        public static string DCR = BradeLia.Data.KeyDefs.HangerWorks.DCR.PropertyName;

        public static string Deflection = BradeLia.Data.KeyDefs.HangerWorks.Deflection.PropertyName;

        public static string DeflectionCapacity = BradeLia.Data.KeyDefs.HangerWorks.DeflectionCapacity.PropertyName;

        public static string DeflectionDCR = BradeLia.Data.KeyDefs.HangerWorks.DeflectionDCR.PropertyName;

        public static string DeflectionDemand = BradeLia.Data.KeyDefs.HangerWorks.DeflectionDemand.PropertyName;

        /// <summary>
        /// The deflection ratio denominator names repeat the Demand, Capacity and DCR pattern as
        /// their own three keys. They are not computed from the Deflection names.
        /// </summary>
        public static string DeflectionRatioDenominatorDemand = BradeLia.Data.KeyDefs.HangerWorks.DeflectionRatioDenominatorDemand.PropertyName;

        public static string DeflectionRatioDenominatorCapacity = BradeLia.Data.KeyDefs.HangerWorks.DeflectionRatioDenominatorCapacity.PropertyName;

        public static string DeflectionRatioDenominatorDCR = BradeLia.Data.KeyDefs.HangerWorks.DeflectionRatioDenominatorDCR.PropertyName;

        public static string Demand = BradeLia.Data.KeyDefs.HangerWorks.Demand.PropertyName;

        public static string DoubleStrut = BradeLia.Data.KeyDefs.HangerWorks.DoubleStrut.PropertyName;

        public static string FieldLabor = BradeLia.Data.KeyDefs.HangerWorks.FieldLabor.PropertyName;

        /// <summary>
        /// Each weight name has an Override counterpart with its own key. FillWeight,
        /// InsulationWeight, LiningWeight and PartWeight all follow this pattern.
        /// </summary>
        public static string FillWeight = BradeLia.Data.KeyDefs.HangerWorks.FillWeight.PropertyName;

        public static string FillWeightOverride = BradeLia.Data.KeyDefs.HangerWorks.FillWeightOverride.PropertyName;

        /// <summary>
        /// FillWeightPerLength is a fourth fill-weight key, separate from FillWeight and
        /// FillWeightOverride.
        /// </summary>
        public static string FillWeightPerLength = BradeLia.Data.KeyDefs.HangerWorks.FillWeightPerLength.PropertyName;

        public static string FirstStiffenerFromStrutEdge = BradeLia.Data.KeyDefs.HangerWorks.FirstStiffenerFromStrutEdge.PropertyName;

        public static string FlangeHeight = BradeLia.Data.KeyDefs.HangerWorks.FlangeHeight.PropertyName;

        public static string GravityLoad = BradeLia.Data.KeyDefs.HangerWorks.GravityLoad.PropertyName;

        public static string GrippleProductCode = BradeLia.Data.KeyDefs.HangerWorks.GrippleProductCode.PropertyName;

        /// <summary>
        /// Cost, HangerCost and SupportCost are three distinct keys.
        /// </summary>
        public static string Cost = BradeLia.Data.KeyDefs.HangerWorks.Cost.PropertyName;

        public static string HangerAssemblyID = BradeLia.Data.KeyDefs.HangerWorks.HangerAssemblyID.PropertyName;

        public static string HangerCost = BradeLia.Data.KeyDefs.HangerWorks.HangerCost.PropertyName;

        public static string HangerDCR = BradeLia.Data.KeyDefs.HangerWorks.HangerDCR.PropertyName;

        /// <summary>
        /// Hangers and the two HangerSpacing names are separate from HangerAssemblyID, HangerCost
        /// and HangerDCR.
        /// </summary>
        public static string Hangers = BradeLia.Data.KeyDefs.HangerWorks.Hangers.PropertyName;

        public static string HangerSpacingResult = BradeLia.Data.KeyDefs.HangerWorks.HangerSpacingResult.PropertyName;

        public static string HangerSpacingRule = BradeLia.Data.KeyDefs.HangerWorks.HangerSpacingRule.PropertyName;

        public static string HeadRoom = BradeLia.Data.KeyDefs.HangerWorks.HeadRoom.PropertyName;

        public static string InsulationWeight = BradeLia.Data.KeyDefs.HangerWorks.InsulationWeight.PropertyName;

        public static string InsulationWeightOverride = BradeLia.Data.KeyDefs.HangerWorks.InsulationWeightOverride.PropertyName;

        public static string InteractionDCR = BradeLia.Data.KeyDefs.HangerWorks.InteractionDCR.PropertyName;

        public static string LiningWeight = BradeLia.Data.KeyDefs.HangerWorks.LiningWeight.PropertyName;

        public static string LiningWeightOverride = BradeLia.Data.KeyDefs.HangerWorks.LiningWeightOverride.PropertyName;

        public static string LoadResult = BradeLia.Data.KeyDefs.HangerWorks.LoadResult.PropertyName;

        public static string Locked = BradeLia.Data.KeyDefs.HangerWorks.Locked.PropertyName;

        /// <summary>
        /// This reads the Attachment1 key directly, so it starts with the same text as Attachment1.
        /// Reading the key here avoids reading the Attachment1 field, which is declared further
        /// down: static fields initialize in textual order, so that field would still be null at
        /// this point. Later assignments to one field do not change the other.
        /// </summary>
        public static string LowerHardwareType = BradeLia.Data.KeyDefs.HangerWorks.Attachment1.PropertyName;

        public static string Mark = BradeLia.Data.KeyDefs.HangerWorks.Mark.PropertyName;

        public static string MaterialThickness = BradeLia.Data.KeyDefs.HangerWorks.MaterialThickness.PropertyName;

        public static string OffsetOverride = BradeLia.Data.KeyDefs.HangerWorks.OffsetOverride.PropertyName;

        public static string MaterialSpecification = BradeLia.Data.KeyDefs.HangerWorks.MaterialSpecification.PropertyName;

        public static string PartWeightOverride = BradeLia.Data.KeyDefs.HangerWorks.PartWeightOverride.PropertyName;

        public static string PartWeight = BradeLia.Data.KeyDefs.HangerWorks.PartWeight.PropertyName;

        public static string PrefabID = BradeLia.Data.KeyDefs.HangerWorks.PrefabID.PropertyName;

        public static string ProfileHeight = BradeLia.Data.KeyDefs.HangerWorks.ProfileHeight.PropertyName;

        public static string RodSpan = BradeLia.Data.KeyDefs.HangerWorks.RodSpan.PropertyName;

        /// <summary>
        /// The seismic names are seven independent keys: factors, loads and supports.
        /// </summary>
        public static string SeismicAmplificationFactor = BradeLia.Data.KeyDefs.HangerWorks.SeismicAmplificationFactor.PropertyName;

        public static string SeismicImportanceFactor = BradeLia.Data.KeyDefs.HangerWorks.SeismicImportanceFactor.PropertyName;

        public static string SeismicLongitudinalLoad = BradeLia.Data.KeyDefs.HangerWorks.SeismicLongitudinalLoad.PropertyName;

        public static string SeismicOverstrengthFactor = BradeLia.Data.KeyDefs.HangerWorks.SeismicOverstrengthFactor.PropertyName;

        public static string SeismicResponseModificationFactor = BradeLia.Data.KeyDefs.HangerWorks.SeismicResponseModificationFactor.PropertyName;
        
        public static string SeismicSupports = BradeLia.Data.KeyDefs.HangerWorks.SeismicSupports.PropertyName;

        public static string SeismicTransverseLoad = BradeLia.Data.KeyDefs.HangerWorks.SeismicTransverseLoad.PropertyName;

        public static string Shear = BradeLia.Data.KeyDefs.HangerWorks.Shear.PropertyName;

        public static string ShearCapacity = BradeLia.Data.KeyDefs.HangerWorks.ShearCapacity.PropertyName;

        public static string ShearDCR = BradeLia.Data.KeyDefs.HangerWorks.ShearDCR.PropertyName;

        public static string ShearDemand = BradeLia.Data.KeyDefs.HangerWorks.ShearDemand.PropertyName;

        public static string ShopLabor = BradeLia.Data.KeyDefs.HangerWorks.ShopLabor.PropertyName;

        public static string StiffenerQuantity = BradeLia.Data.KeyDefs.HangerWorks.StiffenerQuantity.PropertyName;

        public static string StiffenerQuantity1 = BradeLia.Data.KeyDefs.HangerWorks.StiffenerQuantity1.PropertyName;

        public static string StiffenerQuantity2 = BradeLia.Data.KeyDefs.HangerWorks.StiffenerQuantity2.PropertyName;

        /// <summary>
        /// StrapCutLength has numbered 1 and 2 variants, each read from its own key.
        /// </summary>
        public static string StrapCutLength = BradeLia.Data.KeyDefs.HangerWorks.StrapCutLength.PropertyName;

        public static string Strap1CutLength = BradeLia.Data.KeyDefs.HangerWorks.Strap1CutLength.PropertyName;

        public static string Strap2CutLength = BradeLia.Data.KeyDefs.HangerWorks.Strap2CutLength.PropertyName;

        public static string SupportBraceDCR = BradeLia.Data.KeyDefs.HangerWorks.SupportBraceDCR.PropertyName;

        public static string SupportedStraights = BradeLia.Data.KeyDefs.HangerWorks.SupportedStraights.PropertyName;

        public static string SupportRecessIntoClamp = BradeLia.Data.KeyDefs.HangerWorks.SupportRecessIntoClamp.PropertyName;

        /// <summary>
        /// The recess depth names are numbered per anchor and are separate from
        /// AnchorSupportRecessDepth and SupportRecessIntoClamp.
        /// </summary>
        public static string SupportRecessIntoAnchor1Depth = BradeLia.Data.KeyDefs.HangerWorks.SupportRecessIntoAnchor1Depth.PropertyName;

        public static string SupportRecessIntoAnchor2Depth = BradeLia.Data.KeyDefs.HangerWorks.SupportRecessIntoAnchor2Depth.PropertyName;

        public static string SupportSpan = BradeLia.Data.KeyDefs.HangerWorks.SupportSpan.PropertyName;

        /// <summary>
        /// The per-support names are numbered 1 and 2 for compression, tension, cut length and
        /// offset from the end of the attachment. Each variant reads its own key.
        /// </summary>
        public static string Support1Compression = BradeLia.Data.KeyDefs.HangerWorks.Support1Compression.PropertyName;

        public static string Support1CutLength = BradeLia.Data.KeyDefs.HangerWorks.Support1CutLength.PropertyName;

        public static string Support1OffsetFromEndOfAttachment = BradeLia.Data.KeyDefs.HangerWorks.Support1OffsetFromEndOfAttachment.PropertyName;

        public static string Support2Compression = BradeLia.Data.KeyDefs.HangerWorks.Support2Compression.PropertyName;

        public static string Support2CutLength = BradeLia.Data.KeyDefs.HangerWorks.Support2CutLength.PropertyName;

        public static string Support2OffsetFromEndOfAttachment = BradeLia.Data.KeyDefs.HangerWorks.Support2OffsetFromEndOfAttachment.PropertyName;
        
        public static string SupportBottomOffset = BradeLia.Data.KeyDefs.HangerWorks.SupportBottomOffset.PropertyName;

        public static string SupportCost = BradeLia.Data.KeyDefs.HangerWorks.SupportCost.PropertyName;

        public static string SupportCutRoundingIncrement = BradeLia.Data.KeyDefs.HangerWorks.SupportCutRoundingIncrement.PropertyName;

        public static string SupportElevationToClampTop = BradeLia.Data.KeyDefs.HangerWorks.SupportElevationToClampTop.PropertyName;

        /// <summary>
        /// Support1 and Support2 are base names distinct from their per-property variants.
        /// </summary>
        public static string Support1 = BradeLia.Data.KeyDefs.HangerWorks.Support1.PropertyName;

        public static string Support1Tension = BradeLia.Data.KeyDefs.HangerWorks.Support1Tension.PropertyName;

        public static string Support2 = BradeLia.Data.KeyDefs.HangerWorks.Support2.PropertyName;

        public static string Support2Tension = BradeLia.Data.KeyDefs.HangerWorks.Support2Tension.PropertyName;

        public static string Tension = BradeLia.Data.KeyDefs.HangerWorks.Tension.PropertyName;

        public static string TensionCapacity = BradeLia.Data.KeyDefs.HangerWorks.TensionCapacity.PropertyName;

        public static string TensionDCR = BradeLia.Data.KeyDefs.HangerWorks.TensionDCR.PropertyName;

        public static string TensionDemand = BradeLia.Data.KeyDefs.HangerWorks.TensionDemand.PropertyName;

        public static string TradeSize = BradeLia.Data.KeyDefs.HangerWorks.TradeSize.PropertyName;

        public static string TypeComments = BradeLia.Data.KeyDefs.HangerWorks.TypeComments.PropertyName;

        public static string UpperBraceOffsetCalculation = BradeLia.Data.KeyDefs.HangerWorks.UpperBraceOffsetCalculation.PropertyName;

        public static string VerticalSupportAngle = BradeLia.Data.KeyDefs.HangerWorks.VerticalSupportAngle.PropertyName;

        /// <summary>
        /// ZoneOfInfluenceRadius has numbered 1 and 2 variants. ShowZoneOfInfluence3D is a separate
        /// key.
        /// </summary>
        public static string ZoneOfInfluenceRadius = BradeLia.Data.KeyDefs.HangerWorks.ZoneOfInfluenceRadius.PropertyName;

        public static string ZoneOfInfluenceRadius1 = BradeLia.Data.KeyDefs.HangerWorks.ZoneOfInfluenceRadius1.PropertyName;

        public static string ZoneOfInfluenceRadius2 = BradeLia.Data.KeyDefs.HangerWorks.ZoneOfInfluenceRadius2.PropertyName;
        
        public static string ShowZoneOfInfluence3D = BradeLia.Data.KeyDefs.HangerWorks.ShowZoneOfInfluence3D.PropertyName;

        public static string PointVisibility = BradeLia.Data.KeyDefs.HangerWorks.PointVisibility.PropertyName;

        /// <summary>
        /// TopElevationOfRod is separate from the numbered TopOfRod1 and TopOfRod2 keys.
        /// </summary>
        public static string TopElevationOfRod = BradeLia.Data.KeyDefs.HangerWorks.TopElevationOfRod.PropertyName;

        public static string TopOfRod1 = BradeLia.Data.KeyDefs.HangerWorks.TopOfRod1.PropertyName;

        public static string TopOfRod2 = BradeLia.Data.KeyDefs.HangerWorks.TopOfRod2.PropertyName;

        public static string TotalWeight = BradeLia.Data.KeyDefs.HangerWorks.TotalWeight.PropertyName;

        /// <summary>
        /// This reads the Attachment2 key, which gives the same initial text as Attachment2, for
        /// the same textual-order reason as LowerHardwareType.
        /// </summary>
        public static string UpperHardwareType = BradeLia.Data.KeyDefs.HangerWorks.Attachment2.PropertyName;

        public static string Weight = BradeLia.Data.KeyDefs.HangerWorks.Weight.PropertyName;

        /// <summary>
        /// These five fields are what GetAttachmentParameterName returns for tiers 1 to 5.
        /// </summary>
        public static string Attachment1 = BradeLia.Data.KeyDefs.HangerWorks.Attachment1.PropertyName;

        public static string Attachment2 = BradeLia.Data.KeyDefs.HangerWorks.Attachment2.PropertyName;

        public static string Attachment3 = BradeLia.Data.KeyDefs.HangerWorks.Attachment3.PropertyName;

        public static string Attachment4 = BradeLia.Data.KeyDefs.HangerWorks.Attachment4.PropertyName;

        public static string Attachment5 = BradeLia.Data.KeyDefs.HangerWorks.Attachment5.PropertyName;

        /// <summary>
        /// GetAttachmentElevationParameterName returns these five fields for tiers 1 to 5.
        /// </summary>
        public static string Attachment1Elevation = BradeLia.Data.KeyDefs.HangerWorks.Attachment1Elevation.PropertyName;

        public static string Attachment2Elevation = BradeLia.Data.KeyDefs.HangerWorks.Attachment2Elevation.PropertyName;

        public static string Attachment3Elevation = BradeLia.Data.KeyDefs.HangerWorks.Attachment3Elevation.PropertyName;

        public static string Attachment4Elevation = BradeLia.Data.KeyDefs.HangerWorks.Attachment4Elevation.PropertyName;

        public static string Attachment5Elevation = BradeLia.Data.KeyDefs.HangerWorks.Attachment5Elevation.PropertyName;

        /// <summary>
        /// GetAttachmentFacingDownParameterName returns these five fields for tiers 1 to 5.
        /// </summary>
        public static string Attachment1FacingDown = BradeLia.Data.KeyDefs.HangerWorks.Attachment1FacingDown.PropertyName;

        public static string Attachment2FacingDown = BradeLia.Data.KeyDefs.HangerWorks.Attachment2FacingDown.PropertyName;

        public static string Attachment3FacingDown = BradeLia.Data.KeyDefs.HangerWorks.Attachment3FacingDown.PropertyName;

        public static string Attachment4FacingDown = BradeLia.Data.KeyDefs.HangerWorks.Attachment4FacingDown.PropertyName;

        public static string Attachment5FacingDown = BradeLia.Data.KeyDefs.HangerWorks.Attachment5FacingDown.PropertyName;
    }
}
