/*
 * Subcomponent kinds with Description labels. Values run implicitly from None at 0 to HangerWedgy
 * at 8, so the declared order fixes each value, and the hanger kinds take 4 to 8.
 */
using System.ComponentModel;

namespace PriraFen.Controllers_2_5
{
    public enum SubcomponentType
    {
        [Description("<None>")]
        None,
        [Description("Element")]
        Element,
        [Description("Sub-Element")]
        SubElement,
        [Description("Ancillary")]
        Ancillary,
        [Description("Hanger Bearer")]
        HangerBearer,
        [Description("Hanger Gripple")]
        HangerGripple,
        [Description("Hanger Rod")]
        HangerRod,
        [Description("Hanger Strap")]
        HangerStrap,
        [Description("Hanger Wedgy")]
        HangerWedgy
    }
}
