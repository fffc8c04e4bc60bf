/*
 * Registers a string attached property, ColumnId, which has no value by default, so any WPF
 * element can carry a column id. The static Get and Set pair uses the names WPF expects for an
 * attached property, and ColumnIdExtensions offers the same access as extension methods.
 */
using System.Windows;

namespace FieldPoints.UI
{
    public class Extensions : DependencyObject
    {
        /// <summary>
        /// The name "ColumnId" must match the GetColumnId and SetColumnId accessors for XAML to
        /// find the attached property.
        /// </summary>
        public static readonly DependencyProperty ColumnIdProperty = DependencyProperty.RegisterAttached("ColumnId", typeof(string), typeof(Extensions), new PropertyMetadata(null));
        public static void SetColumnId(DependencyObject element, string value)
        {
            element.SetValue(ColumnIdProperty, value);
        }
        public static string GetColumnId(DependencyObject element)
        {
            return (string)element.GetValue(ColumnIdProperty);
        }
    }

    /// <summary> The ColumnId attached property in the extension form the dialogs call it in. </summary>
    public static class ColumnIdExtensions
    {
        public static string GetColumnId(this DependencyObject element) => Extensions.GetColumnId(element);
        public static void SetColumnId(this DependencyObject element, string value) => Extensions.SetColumnId(element, value);
    }
}
