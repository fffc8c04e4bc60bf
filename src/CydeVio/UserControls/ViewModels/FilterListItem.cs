using System;

namespace CydeVio.UserControls.ViewModels
{
    /// <summary>
    /// A value a column can be filtered by, as its filter list shows it. Items showing the same name
    /// are one item, so values that read alike (a blank package and "&lt;No Package Assigned&gt;")
    /// are listed once; IsValid is false for an item that stands for no real value.
    /// </summary>
    public class FilterListItem : IEquatable<FilterListItem>
    {
        public FilterListItem(object value, bool isValid) : this(value, value?.ToString(), isValid) { }

        public FilterListItem(object value, string displayName, bool isValid = true)
        {
            Value = value;
            DisplayName = displayName;
            IsValid = isValid;
        }

        public object Value { get; }

        public string DisplayName { get; }

        public bool IsValid { get; }

        public string SortValue => DisplayName ?? string.Empty;

        public bool Equals(FilterListItem other) => other != null && DisplayName == other.DisplayName && IsValid == other.IsValid;

        public override bool Equals(object obj) => Equals(obj as FilterListItem);

        public override int GetHashCode() => (DisplayName?.GetHashCode() ?? 0) ^ IsValid.GetHashCode();

        public override string ToString() => DisplayName;
    }

    /// <summary>
    /// A filter set on a column: the property it filters and the column's name, which the list of
    /// applied filters shows. One a property and column.
    /// </summary>
    public class FilterLineItem : IEquatable<FilterLineItem>
    {
        public FilterLineItem(string propertyName, string columnName)
        {
            PropertyName = propertyName;
            ColumnName = columnName;
        }

        public string PropertyName { get; }

        public string ColumnName { get; }

        public bool Equals(FilterLineItem other) => other != null && PropertyName == other.PropertyName && ColumnName == other.ColumnName;

        public override bool Equals(object obj) => Equals(obj as FilterLineItem);

        public override int GetHashCode() => (PropertyName?.GetHashCode() ?? 0) ^ (ColumnName?.GetHashCode() ?? 0);

        public override string ToString() => ColumnName;
    }
}
