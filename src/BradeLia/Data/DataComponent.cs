/*
 * Lists data components numbered 0 to 6 with display text, None the default; texts ending in (s),
 * such as Field Point(s), name parts that can hold more than one item.
 */
using BradeLia.Common.Interfaces;
using System.ComponentModel;

namespace BradeLia.Data
{
    public enum DataComponent
    {
        [Description("None")]
        None = 0,
        [Description("Assembly")]
        Assembly = 1,
        [Description("Assembly Element(s)")]
        AssemblyElements = 2,
        [Description("Field Point(s)")]
        FieldPoints = 3,
        [Description("Hanger")]
        Hanger = 4,
        [Description("Hanger Attachments")]
        HangerAttachments = 5,
        [Description("Supported Straight(s)")]
        SupportedStraights = 6,
    }
}
