/*
 * Names each family file kind the code can refer to, such as anchors, clevises, straps, tags,
 * seismic parts and trapeze hangers by tier count, with NoneFamily last.
 */
namespace SydeNor.Data
{
    public enum FamilyFileType
    {
        /// <summary>
        /// Values take default numbers in declaration order starting at 0, so NoneFamily is 45 and
        /// inserting a member shifts every later value.
        /// </summary>
        AnchorAtomicPlusUndercut,
        AnchorDDIPlus,
        AnchorHangermatePlusConcrete,
        AnchorHangermatePlusSteel,
        AnchorHangermatePlusWood,
        AnchorMiniUndercutPlus,
        AnchorPin,
        AnchorPowerBoltPlus,
        AnchorPowerStudPlusHD5,
        AnchorPowerStudSD1,
        AnchorPowerStudSD2,
        AnchorPowerStudSD4,
        AnchorPowerStudSD6,
        AnchorScrewBoltPlus,
        AnchorSnakePlus,
        AnchorVertigoPlusConcrete,
        AnchorVertigoPlusSteel,
        AnchorVertigoPlusWood,
        AnchorWedgeBoltPlus,
        AnchorWoodKnocker2,
        Cable,
        ClampConduit,
        DoubleStrapHanger,
        DoubleSupportHanger,
        /// <summary>
        /// Trapeze values are ordered alphabetically, not by tier: FiveTierTrapezeHanger is 24 and
        /// OneTierTrapezeHanger is 31, so a tier count cannot be cast to this enum.
        /// </summary>
        FiveTierTrapezeHanger,
        FourTierTrapezeHanger,
        GrippleRodStiffener,
        GrippleSeismicKit,
        HangerTagPointMark,
        HangerTagPrefabID,
        HangerTagPrefabIDTotalLoadPointLoad1PointLoad2,
        OneTierTrapezeHanger,
        RoundHangerStrap,
        RoundTwoPieceStrapDoubleSupport,
        SeismicSupport,
        SingleStrapHanger,
        SingleSupportHanger,
        StandardClevis,
        StandardClevisWithRoller,
        SteelAnchorWeldLug,
        SteelAngleLStrut,
        Strap,
        ThreadedRodStiffened,
        ThreeTierTrapezeHanger,
        TwoTierTrapezeHanger,
        NoneFamily
    }
}
