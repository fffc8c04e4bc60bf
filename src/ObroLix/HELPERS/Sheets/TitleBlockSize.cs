/*
 * Sheet title block sizes numbered 1 to 6 from smallest to largest, with each Description giving a
 * letter size and inches. No member is 0, so default(TitleBlockSize) matches no named size.
 */
using System.ComponentModel;
using Autodesk.Revit.DB;
using BradeLia.Geometry;

namespace ObroLix.HELPERS.Sheets
{
    //FabPro: Titleblock Size
    public enum TitleBlockSize
    {
        [Description("A - 8.5\" x 11\"")]
        EightByEleven = 1,
        [Description("B - 11\" x 17\"")]
        ElevenBySeventeen = 2,
        [Description("C - 18\" x 24\"")]
        EighteenByTwentyfour = 3,
        [Description("D - 24\" x 36\"")]
        TwentyfourByThirtysix = 4,
        [Description("E1 - 30\" x 42\"")]
        ThirtyByFourtytwo = 5,
        [Description("E - 36\" x 48\"")]
        ThirtySixByFourtyEight = 6,
    }
}
