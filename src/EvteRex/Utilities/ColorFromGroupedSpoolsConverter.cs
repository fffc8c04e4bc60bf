/*
 * Binds a group's color to the PackageColor of the first AssemblyDataModel in the bound list. A
 * value that is not an IList makes OfType throw, and a list with no AssemblyDataModel makes First
 * throw. ConvertBack is not supported.
 */
using ObroLix.Spools.Views;
using System.Collections.Generic;
using System;
using System.Windows.Data;
using System.Windows;
using System.Globalization;
using System.Linq;
using System.Collections;

namespace EvteRex.Utilities
{
    [ValueConversion(typeof(System.Collections.ObjectModel.ReadOnlyCollection<Object>), typeof(String))]
    public class ColorFromGroupedSpoolsConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
                return (value as IList).OfType<AssemblyDataModel>().First().PackageColor;            
        }    

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
