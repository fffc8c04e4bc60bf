/*
 * Columns a hanger report can show, each with Description header text; there is no None member, so
 * Mark is 0 and the default value. Several headers state units, such as inches for Size and feet
 * for Length and TotalLength.
 */
using System.ComponentModel;

namespace ObroLix.Hangers
{
    public enum HangerReportingColumns
    {
        [Description("Mark")]
        Mark,
        [Description("Spool Name")]
        SpoolName,
        [Description("Description")]
        Description,
        [Description("Size (Inches)")]
        Size,
        [Description("Material")]
        Material,
        [Description("Service Name")]
        ServiceName,
        [Description("Hanger Name")]
        HangerName,
        /// <summary>
        /// HangerNameEditable is a separate column from HangerName, with its own header.
        /// </summary>
        [Description("Hanger Name (Editable)")]
        HangerNameEditable,
        [Description("Group")]
        Group,
        [Description("Service Color")]
        ServiceColor,
        [Description("Rod Diameter")]
        RodDiameter,
        [Description("Rod Count")]
        RodCount,
        [Description("Bottom Of Pipe/Insulation")]
        BottomOfPipeElevation,
        /// <summary>
        /// Header text spells out the list format: element with its quantity or length.
        /// </summary>
        [Description("Ancillary List (Element (Quantity/ Length))")]
        AncillaryList,
        [Description("Dimension Data")]
        DimensionData,
        [Description("Attachment List (Size/ Rod Extension/ Description)")]
        AttachmentList,
        [Description("Notes")]
        Notes,
        [Description("Comments")]
        Comments,
        [Description("Length (Feet)")]
        Length,
        [Description("Type")]
        Type,
        [Description("Hanger Specifications")]
        HangerSpecifications,
        /// <summary>
        /// TotalLength is 21, the highest value.
        /// </summary>
        [Description("Total Length (feet)")]
        TotalLength,
    }
}
