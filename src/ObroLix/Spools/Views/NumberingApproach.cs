/*
 * When numbering values are written; DoNotSet is zero, and SetAllOnce shows as Overwrite new items
 * only.
 */
using System.ComponentModel;

namespace ObroLix.Spools.Views
{
    public enum NumberingApproach
    {
        [Description("Do Not Set")]
        DoNotSet,
        [Description("Set empty values only")]
        SetEmptyValuesOnly,
        [Description("Overwrite new items only")]
        SetAllOnce,
        [Description("Overwrite all values always")]
        SetAllAlways
    }
}
