using System.ComponentModel;

namespace BradeLia.XMLSettings
{
    /// <summary>
    /// Identifies each settings kind by an integer from 0 to 18 that is set explicitly on every
    /// member, along with a Description string. Because every value is explicit, adding or
    /// reordering members does not shift existing numbers, but changing a number changes which kind
    /// a stored value maps to.
    /// </summary>
    public enum SettingsType
    {
        /// <summary>
        /// Zero, so a default-initialized value reads as None.
        /// </summary>
        [Description("None")]
        None = 0,
        [Description("QuickTagSettings")]
        QuickTagSettings = 1,
        [Description("UploadSpoolsSettings")]
        UploadDrawingsSettings = 2,
        [Description("SpoolSheetSettings")]
        SpoolSheetSettings = 3,
        [Description("SpoolMapSettings")]
        SpoolMapSettings = 4,
        [Description("CreateSpoolSettings")]
        CreateSpoolSettings = 5,
        [Description("HangerPlacementSettings")]
        HangerPlacementSettings = 6,
        [Description("HangerReportingSettings")]
        HangerReportingSettings = 7,
        [Description("RackHangerPlacementSettings")]
        RackHangerPlacementSettings = 8,
        /// <summary>
        /// Value 9, the midpoint of the range.
        /// </summary>
        [Description("DataMapperSettings")]
        DataMapperSettings = 9,
        [Description("PointPlacementSettings")]
        PointPlacementSettings = 10,
        [Description("PointReportingSettings")]
        PointReportingSettings = 11,
        [Description("ItemNumberingSettings")]
        ItemNumberingSettings = 12,
        [Description("SelectAllLikeSettings")]
        SelectAllLikeSettings = 13,
        [Description("ColorSpoolsSettings")]
        ColorSpoolsSettings = 14,
        [Description("ColorServicesSettings")]
        ColorServicesSettings = 15,
        [Description("FabricationPropertiesSettings")]
        FabricationPropertiesSettings = 16,
        [Description("RandomsSettings")]
        RandomsSettings = 17,
        /// <summary>
        /// Highest value, 18; a new member should take 19 to avoid reusing a number.
        /// </summary>
        [Description("UploadDataSettings")]
        UploadDataSettings = 18
    }
}
