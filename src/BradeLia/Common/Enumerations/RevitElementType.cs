/*
 * Lists element sources numbered 0 to 9 with display text, None the default. Several Description
 * strings differ from the member name in casing or wording, so compare values, not text.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum RevitElementType
    {
        [Description("None")]
        None = 0,
        /// <summary>
        /// FabricationPart is 1; the family kinds run from 2 to 9.
        /// </summary>
        [Description("Fabrication Part")]
        FabricationPart = 1,
        [Description("Custom Family")]
        CustomFamily = 2,
        [Description("SysQue Family")]
        SysQueFamily = 3,
        [Description("Victaulic Family")]    
        VictaulicFamily = 4,
        [Description("BIM Object Family")]
        BimObjectFamily = 5,
        [Description("UNIFI Family")]
        UnifiFamily = 6,
        [Description("CADworks")]
        CadWorksFamily = 7,
        [Description("ENGworks")]
        EngWorksFamily = 8,
        [Description("eVolve Family")]
        EvolveFamily = 9
    }
}
