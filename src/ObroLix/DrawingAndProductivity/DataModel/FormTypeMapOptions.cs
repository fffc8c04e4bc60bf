using System.ComponentModel;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary>
    /// The form type group a user maps a part or family to, by the group's name (None: no
    /// override, the calculated form type stands).
    /// </summary>
    public enum FormTypeMapOptions
    {
        [Description("None")]
        None = 0,
        [Description("Accessory")]
        Accessory = 1,
        [Description("Angled Tap")]
        AngledTap = 2,
        [Description("Bend")]
        Bend = 3,
        [Description("Cap")]
        Cap = 4,
        [Description("Coupling")]
        Coupling = 5,
        [Description("Cross")]
        Cross = 6,
        [Description("Elbow")]
        Elbow = 7,
        [Description("Equipment")]
        Equipment = 8,
        [Description("Flange")]
        Flange = 9,
        [Description("Hanger")]
        Hanger = 10,
        [Description("Joint")]
        Joint = 11,
        [Description("Multi Direction")]
        MultiDirection = 12,
        [Description("Ignorable")]
        Ignorable = 13,
        [Description("Offset")]
        Offset = 14,
        [Description("OLetOrTap")]
        OLetOrTap = 15,
        [Description("O Let")]
        OLet = 16,
        [Description("Point")]
        Point = 17,
        [Description("Reducer Concentric")]
        ReducerConcentric = 18,
        [Description("Reducer Eccentric")]
        ReducerEccentric = 19,
        [Description("Straight")]
        Straight = 20,
        [Description("Support")]
        Support = 21,
        [Description("Tap")]
        Tap = 22,
        [Description("Tee Or Wye")]
        TeeOrWye = 23,
        [Description("Weld")]
        Weld = 24,
    }
}
