/*
 * Provides two report grid column definitions: one that stores its Id and header directly, and one
 * whose Id comes from a property key. Each also has a parameterless constructor alongside the full
 * one.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS;
using BradeLia.Logging;
using BradeLia.PropertyData;
using BradeLia.PropertyData.PropertyDefinitions;
using System.Xml.Serialization;


namespace FieldPoints
{
    /// <summary>
    /// A column definition for a built-in column.
    /// </summary>
    public class BuiltInColumn : IPointReportingColDef
    {

        public override string Id { get; set; }
        public override string Header { get; set; }

        public BuiltInColumn(string id, string header)
        {
            Id = id;
            Header = header;
        }
        public BuiltInColumn() { }
    }

    /// <summary>
    /// A column definition for a column that is backed by a property key.
    /// </summary>
    public class CustomColumn : IPointReportingColDef
    {
        public PropertyKey PropertyKey { get; set; }

        public override string Header { get; set; }

        public string Source { get; set; }

        /// <summary>
        /// Id always reflects PropertyKey.Key, and assigning to it has no effect. Reading it needs
        /// PropertyKey to be set, which the parameterless constructor does not do.
        /// </summary>
        public override string Id
        {
            get
            {
                return PropertyKey.Key;
            }
            set
            {
            }
        }

        public bool IsSelected { get; set; }
        public CustomColumn(PropertyKey propertyKey, string header, string source)
        {
            PropertyKey = propertyKey;
            Header = header;
            Source = source;
        }
        public CustomColumn() { }
    }
}
