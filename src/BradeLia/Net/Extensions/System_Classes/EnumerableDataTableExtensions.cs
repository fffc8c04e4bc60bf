/*
 * Turns a sequence of objects into a DataTable, and a DataTable into a CSV file. CreateDataTable
 * fixes the columns from T's public properties first, then adds one row per item, passing each
 * value through cellOf so it fits its column's type. CreateCsv writes any DataTable, with fields
 * quoted by csvField.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using BradeLia.Common.Attributes;

namespace BradeLia.Net.Extensions.System_Classes
{
    public static class EnumerableDataTableExtensions
    {
        /// <summary>
        /// One row an item, one column a public property of T. With useColumnNames a property's
        /// DataTableColumnName is its header; collection properties (other than strings) are left
        /// out unless includeCollections, which joins their items with ", ".
        /// </summary>
        public static DataTable CreateDataTable<T>(this IEnumerable<T> items, bool useColumnNames, bool includeCollections)
        {
            // This list's order fixes the columns: column i is filled from properties[i]. Strings
            // stay although they are IEnumerable, and indexers are dropped.
            var properties = typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanRead && p.GetIndexParameters().Length == 0)
                .Where(p => includeCollections || p.PropertyType == typeof(string) || !typeof(IEnumerable).IsAssignableFrom(p.PropertyType))
                .ToList();
            var table = new DataTable(typeof(T).Name);
            foreach (PropertyInfo property in properties)
            {
                string name = (useColumnNames ? property.GetCustomAttribute<DataTableColumnNameAttribute>()?.ColumnName : null) ?? property.Name;
                Type type = Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
                // Nullable types are unwrapped (int? gives an int column) because a DataColumn
                // can't be typed Nullable; any other type, such as Guid, a class or a List, gets a
                // string column.
                bool plain = type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || type == typeof(DateTime);
                table.Columns.Add(name, plain ? type : typeof(string));
            }
            foreach (T item in items ?? Enumerable.Empty<T>())
            {
                table.Rows.Add(properties.Select(p => cellOf(p.GetValue(item), table.Columns[properties.IndexOf(p)].DataType)).ToArray());
            }
            return table;
        }

        /// <summary> Writes the table to path as comma-separated values, the header row first when includeHeaders. </summary>
        public static void CreateCsv(this DataTable table, string path, bool append, bool includeHeaders)
        {
            using (var writer = new StreamWriter(path, append))
            {
                if (includeHeaders)
                    writer.WriteLine(string.Join(",", table.Columns.Cast<DataColumn>().Select(c => csvField(c.ColumnName))));
                foreach (DataRow row in table.Rows)
                    writer.WriteLine(string.Join(",", row.ItemArray.Select(v => csvField(v == DBNull.Value ? "" : Convert.ToString(v)))));
            }
        }

        private static object cellOf(object value, Type columnType)
        {
            // Null becomes DBNull, which CreateCsv writes as an empty field.
            if (value == null) return DBNull.Value;
            // Typed columns take the value as it is; a string column gets collections joined (a
            // list of 1 and 2 gives "1, 2") and anything else its ToString().
            if (columnType != typeof(string) || value is string) return value;
            return value is IEnumerable items ? string.Join(", ", items.Cast<object>()) : value.ToString();
        }

        /// <summary>
        /// Quotes only a field holding a comma, quote or line break, doubling inner quotes: a,b
        /// gives "a,b" and a"b gives "a""b"; other text is unchanged.
        /// </summary>
        private static string csvField(string text)
            => text.IndexOfAny(new[] { ',', '"', '\n', '\r' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
    }
}
