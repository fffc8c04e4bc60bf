/*
 * End connection types and element types for PCF output, each value labelled by its Description.
 */
using System.ComponentModel;

namespace ObroLix.HELPERS.PCF
{

    /// <summary>
    /// Member names are two-letter codes listed alphabetically from None (0) to SW (17); each
    /// Description gives the spelled-out end type.
    /// </summary>
    public enum EndType
    {
        [Description("None")]
        None = 0,
        [Description("Ball and Socket 1")]
        BS = 1,
        [Description("Butt Weld")]
        BW = 2,
        [Description("Clamped")]
        CL = 3,
        [Description("Compression")]
        CP = 4,
        [Description("Flared")]
        FA = 5,
        [Description("Flanged")]
        FL = 6,
        [Description("Gland")]
        GF = 7,
        [Description("Glued")]
        GL = 8,
        [Description("Liner / Clamp")]
        LC = 9,
        [Description("Liner Nut")]
        LN = 10,
        [Description("Reducing Liner / Nut")]
        LR = 11,
        [Description("Male Part")]
        MP = 12,
        [Description("Push Fit")]
        PF = 13,
        [Description("Plain End")]
        PL = 14,
        [Description("Ball and Socket 2")]
        SB = 15,
        [Description("Screwed / Threaded")]
        SC = 16,
        [Description("Socket Weld")]
        SW = 17,
    }

    /// <summary>
    /// Unlike the title-case labels elsewhere, FabricationItem's Description is the upper-case
    /// hyphenated keyword FABRICATION-ITEM, so text taken from it keeps that exact form.
    /// </summary>
    public enum PcfElementType
    {
        [Description("None")]
        None = 0,
        [Description("FABRICATION-ITEM")]
        FabricationItem = 1,
    }
}
