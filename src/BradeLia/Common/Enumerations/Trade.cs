/*
 * Lists trades with display text; None is 0 and Architecture through Structure take 1 to 5
 * implicitly in declared order.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum Trade
    {
        [Description("None")]
        None = 0,
        [Description("Architecture")]
        Architecture,
        [Description("Duct")]
        Duct,
        [Description("Electrical")]
        Electrical,
        [Description("Pipe")]
        Pipe,
        [Description("Structure")]
        Structure,
    }
}
