/*
 * Option sets for field point conversion, import change tracking and point reports, covering
 * column order, header text, extra export format and units; each value carries a fully qualified
 * Description label.
 */
namespace ObroLix.FieldPoints
{

    public enum ConversionType
    {
        [System.ComponentModel.Description("None")]
        None = 0,
        [System.ComponentModel.Description("BIMPro")]
        BIMPro = 1,
        [System.ComponentModel.Description("APL")]
        APL = 2,
    }

    /// <summary>
    /// default(FieldPointChangeType) is Default (0), not NoChange (1), so an unset value stays
    /// distinct from an explicit no-change result.
    /// </summary>
    internal enum FieldPointChangeType
    {
        [System.ComponentModel.Description("Default")]
        Default = 0,
        [System.ComponentModel.Description("No Change")]
        NoChange = 1,
        [System.ComponentModel.Description("Added in Import")]
        AddedInImport = 2,
        [System.ComponentModel.Description("Not in Import")]
        NotInImport = 3,
        [System.ComponentModel.Description("Update")]
        Update = 4,
    }

    /// <summary>
    /// Here YXZ is 1 and XYZ is 2, while PointReportHeaderText numbers XYZ as 1, so the two enums
    /// cannot be cast into each other by value.
    /// </summary>
    public enum PointReportColumnOrder
    {
        [System.ComponentModel.Description("None")]
        None = 0,
        [System.ComponentModel.Description("YXZ")]
        YXZ = 1,
        [System.ComponentModel.Description("XYZ")]
        XYZ = 2,
    }

    public enum PointReportHeaderText
    {
        [System.ComponentModel.Description("None")]
        None = 0,
        [System.ComponentModel.Description("XYZ")]
        XYZ = 1,
        [System.ComponentModel.Description("ENH")]
        ENH = 2,
    }

    public enum PointReportAdditionalExport
    {
        [System.ComponentModel.Description("None")]
        None = 0,
        [System.ComponentModel.Description("DXF")]
        DXF = 1,
        [System.ComponentModel.Description("DWG")]
        DWG = 2,
        [System.ComponentModel.Description("IFC")]
        IFC = 3,
    }

    /// <summary>
    /// Each unit carries an Abbreviation attribute alongside its Description, so short and long
    /// labels are read separately; SurveyFeet abbreviates to ussf.
    /// </summary>
    public enum PointReportUnits
    {
        [BradeLia.Common.Attributes.Abbreviation("None")]
        [System.ComponentModel.Description("None")]
        None = 0,
        [BradeLia.Common.Attributes.Abbreviation("ft")]
        [System.ComponentModel.Description("Decimal Feet")]
        DecimalFeet = 1,
        [BradeLia.Common.Attributes.Abbreviation("in")]
        [System.ComponentModel.Description("Decimal Inches")]
        DecimalInches = 2,
        [BradeLia.Common.Attributes.Abbreviation("m")]
        [System.ComponentModel.Description("Decimal Meters")]
        DecimalMeters = 3,
        [BradeLia.Common.Attributes.Abbreviation("ussf")]
        [System.ComponentModel.Description("Survey Feet")]
        SurveyFeet = 4,
    }
}
