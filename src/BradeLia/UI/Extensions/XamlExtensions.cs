/*
 * WPF value converters for XAML bindings, and helpers that walk the element tree. The converters
 * map Visibility to bool, bool to glyph strings, an enum value to Visibility for one named member,
 * and several bools to their logical AND. The tree helpers climb parents, logical first and then
 * visual, to find an ancestor of a type, or search the visual tree depth-first for a descendant.
 */
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace BradeLia.UI.Extensions
{   
    [ValueConversion(typeof(bool), typeof(Visibility))]
    public class FalseToVisibilityCollapsedValueConverter2 : IValueConverter
    {        

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parses the value's text as Visibility: "Visible" or "0" gives true, "Collapsed" or
            // "Hidden" gives false, and text such as "True" throws InvalidOperationException; a
            // null value throws before parsing.
            if (Enum.TryParse(value.ToString(), out Visibility visibility))
                return visibility == Visibility.Visible ? true : false;

            throw new InvalidOperationException();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Anything that is not a bool, including null, counts as false and yields Collapsed.
            bool isVisible = (value as bool?).GetValueOrDefault();
            return isVisible ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    [ValueConversion(typeof(bool), typeof(String))]
    public class BoolToGlyphValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var parameterString = parameter as String;            
            // Without a parameter the built-in pair is used. With "X|Y", true gives X and false
            // gives Y, while "X" or "X|Y|Z" gives an empty string for false. A null or non-bool
            // value makes the cast throw.
            if (parameterString == null || string.IsNullOrWhiteSpace(parameterString))
            {
                var falseGlyphId = "\xE739";
                var trueGlyphId = "\xF16C";

               return (bool)value ? trueGlyphId : falseGlyphId;
            
            }
            else
            {
                var splitParameters = parameterString.Split('|');
                var trueGlyphId = splitParameters[0];
                var falseGlyphId = (splitParameters.Length == 2) ? splitParameters[1] : "";

                return (bool)value ? trueGlyphId : falseGlyphId;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (value as String == "\xE73A");
        }
    }

    public class EnumVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        { 
            var parameterString = parameter as String; 
            if (parameterString == null) 
                return DependencyProperty.UnsetValue; 
  
            // A value that is not a defined member, such as a combined flags value, yields
            // UnsetValue; a null or non-enum value throws here, outside the try.
            if (Enum.IsDefined(value.GetType(), value) == false) 
                return DependencyProperty.UnsetValue; 
  
            object paramvalue = null; 
  
            try
            {
                // Parses the parameter as the value's own enum type; a name that is not a member
                // throws ArgumentException and gives Collapsed.
                paramvalue = Enum.Parse(value.GetType(), parameterString);
            }
            catch (ArgumentException)
            {
                return Visibility.Collapsed;
            }

            return paramvalue.Equals(value) ? Visibility.Visible : Visibility.Collapsed; 
        } 
  
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return DependencyProperty.UnsetValue;
        }
    }

    public class MultiTrueToBoolConverter : IMultiValueConverter
    {
        /// <summary>
        /// True only when every value is a boxed true; UnsetValue, null or false gives false, and
        /// an empty array gives true.
        /// </summary>
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture) =>
            values.All(a => a is bool b && b);

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture) =>
            throw new NotSupportedException();
    }

    public static class XamlExtensions
    {
        public static T TryFindAncestor<T>(this DependencyObject child)
            where T : DependencyObject
        {
            // Starts at the parent, so the child itself never matches; a node with no parent ends
            // the climb with null.
            DependencyObject parent = GetParentObject(child);
            if (parent == null)
                return default(T);

            if (parent is T ancestor)
                return ancestor;

            return TryFindAncestor<T>(parent);
        }

        public static DependencyObject GetParentObject(this DependencyObject child)
        {
            if (child == null)
                return null;

            // Content elements are not visuals, so only their content parent or logical parent is
            // tried.
            if (child is ContentElement contentElement)
            {
                DependencyObject contentParent = ContentOperations.GetParent(contentElement);
                if (contentParent != null)
                    return contentParent;

                return (contentElement as FrameworkContentElement)?.Parent;
            }

            if (child is FrameworkElement frameworkElement)
            {
                DependencyObject logicalParent = frameworkElement.Parent;
                if (logicalParent != null)
                    return logicalParent;
            }

            // Also the fallback for a FrameworkElement with no logical parent; an object that is
            // not a Visual or Visual3D makes this call throw.
            return VisualTreeHelper.GetParent(child);
        }

        public static T FindVisualChild<T>(this DependencyObject obj)
            where T : DependencyObject
        {
            if (obj == null)
                return default(T);

            // Depth-first: child 0's whole subtree is searched before child 1, so a deep match
            // under child 0 wins over a direct match at child 1.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child is T found)
                    return found;

                T descendant = FindVisualChild<T>(child);
                if (descendant != null)
                    return descendant;
            }

            return default(T);
        }
    }
}
