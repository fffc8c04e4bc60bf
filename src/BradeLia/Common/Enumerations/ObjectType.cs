/*
 * Lists object kinds with Description text; None (shown as <None>) is 0, and the rest take 1 to 5
 * implicitly in declared order.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum ObjectType
    {
        [Description("<None>")]
        None = 0,
        [Description("Cut")]
        Cut,
        [Description("Hanger")]
        Hanger,
        [Description("Hanger Cut")]
        HangerCut,
        [Description("Joint")]
        Joint,
        [Description("Material")]
        Material
    }
}
