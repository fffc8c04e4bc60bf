/*
 * Lists element kinds numbered explicitly from 0 to 6, each with display text in a Description
 * attribute; None is the zero default.
 */
using System.ComponentModel;

namespace BradeLia.Common.Enumerations
{
    public enum MepType
    {
        [Description("None")]
        None = 0,
        [Description("Duct")]
        Duct = 1,
        [Description("Cable Tray")]
        CableTray = 2,
        [Description("Conduit")]
        Conduit = 3,
        [Description("Hanger")]
        Hanger = 4,
        [Description("Missing Item")]
        MissingItem = 5,
        [Description("Pipe")]
        Pipe = 6,
    }
}
