using BradeLia.Common.Attributes;

namespace BradeLia.Common.Extensions
{
    public static class AttributeExtensions
    {
        /// <summary> The column header the attribute gives its property. </summary>
        public static string GetColumnName(this DataTableColumnNameAttribute attribute) => attribute.ColumnName;
    }
}
