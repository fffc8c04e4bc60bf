using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace CydeVio.TrackChanges
{
    /// <summary>
    /// A tracked cell's background from its change status and acceptance: new green, modified
    /// yellow, an accepted change a stronger green, a rejected one red, unsyncable grey.
    /// </summary>
    public class SyncStatusAndAcceptedToBackgroundPropertyMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            var status = values.Length > 0 && values[0] is TrackedStatus s ? s : TrackedStatus.None;
            var accepted = values.Length > 1 ? values[1] as bool? : null;
            if (status == TrackedStatus.Unsyncable) return Brushes.LightGray;
            if (status != TrackedStatus.New && status != TrackedStatus.Modified) return Brushes.Transparent;
            if (accepted == true) return Brushes.LightGreen;
            if (accepted == false) return Brushes.LightCoral;
            return status == TrackedStatus.New ? Brushes.Honeydew : Brushes.LightYellow;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }

    /// <summary>
    /// The display text of a relational cell's previous ids, through the column's IComboBoxColumnInfo
    /// (the converter parameter).
    /// </summary>
    public class IdToRelationalValueConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
            => parameter is IComboBoxColumnInfo info && value is List<object> previousValues ? info.GetDisplayValueByPreviousValues(previousValues) : value;

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => throw new NotSupportedException();
    }
}
