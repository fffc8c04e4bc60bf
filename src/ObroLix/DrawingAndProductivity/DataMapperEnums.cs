using System.ComponentModel;

namespace ObroLix.DrawingAndProductivity
{
    /// <summary>
    /// Value 4 is not used.
    /// </summary>
    public enum DataMapperCommands
    {
        [Description("None")]
        None = 0,
        [Description("Auto Spool")]
        AutoSpool = 1,
        [Description("Break Spools")]
        BreakSpools = 2,
        [Description("Create Spools")]
        CreateSpools = 3,
        [Description("Hanger Placement")]
        HangerPlacement = 5,
        [Description("Manage Spools >> Rebuild")]
        ManageSpools_Rebuild = 6,
        [Description("DIY Spool Sheets")]
        DIYSpoolSheets = 8,
        [Description("Single Hanger Placement")]
        SingleHangerPlacement = 7,
    }

    /// <summary>
    /// What a data mapper rule maps between: an element's own properties (self updating), an
    /// assembly and its elements, or a hanger and the parts that go with it.
    /// </summary>
    public enum DataMapperMapTypes
    {
        [Description("Self Updating")]
        SelfUpdating = 0,
        [Description("Assemblies")]
        Assemblies = 1,
        [Description("Hanger")]
        Hanger = 2,
    }

    /// <summary>
    /// How mapped values combine; None has no Description.
    /// </summary>
    public enum DataMapperOperator
    {
        None = 0,
        [Description("Concat")]
        Concat = 1,
        [Description("Sum")]
        Sum = 2,
        [Description("Multiply")]
        Multiply = 3,
    }

    /// <summary>
    /// Whether mapped data targets an element instance or an assembly instance.
    /// </summary>
    public enum DataMapperTypeOptions
    {
        [Description("None")]
        None = 0,
        [Description("Element Instance")]
        ElementInstance = 1,
        [Description("Assembly Instance")]
        AssemblyInstance = 2,
    }

    /// <summary>
    /// Kinds of fabrication data; there are no Description attributes.
    /// </summary>
    internal enum FabDataType
    {
        None = 0,
        CustomData = 1,
        AncillaryData = 2,
        DimensionData = 3,
        ConnectorData = 4,
    }
}
