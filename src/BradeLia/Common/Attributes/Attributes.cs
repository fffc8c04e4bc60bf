using System;

namespace BradeLia.Common.Attributes
{
    /// <summary> The default file extension of a FileExtension member (".csv"). </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class DefaultExtensionAttribute : Attribute
    {
        public DefaultExtensionAttribute(string defaultExtension) { DefaultExtension = defaultExtension; }
        public string DefaultExtension { get; }
    }

    /// <summary> The file dialog filter of a FileExtension member ("CSV Files (*.csv) | *.csv"). </summary>
    [AttributeUsage(AttributeTargets.Field)]
    public class FileDialogFilterAttribute : Attribute
    {
        public FileDialogFilterAttribute(string filter) { Filter = filter; }
        public string Filter { get; }
    }

    /// <summary> The column heading under which a property is shown or exported. </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class DataTableColumnNameAttribute : Attribute
    {
        public DataTableColumnNameAttribute(string columnName) { ColumnName = columnName; }
        public string ColumnName { get; }
    }

    /// <summary> The tooltip text of an option. </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class ToolTipAttribute : Attribute
    {
        public ToolTipAttribute(string toolTip) { ToolTip = toolTip; }
        public string ToolTip { get; }
    }

    /// <summary> The short form of an option, such as a unit symbol ("ft"). </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class AbbreviationAttribute : Attribute
    {
        public AbbreviationAttribute(string abbreviation) { Abbreviation = abbreviation; }
        public string Abbreviation { get; }
    }
}
