/*
 * A one-way multi-binding converter that takes a search view model and an interaction controller
 * and returns the parameters the controller gives for that search's settings.
 */
using System;
using System.Windows.Data;
using Tags.Model;
using SelectAllLike.ViewModel;
using System.Windows;
using SelectAllLike.Model;

namespace Tags.UI
{
    public class ParametersFromSearchConverter : IMultiValueConverter
    {
        public object ConvertFromSearch(Search search, IQuickTagInteractionController interactionModel)
        {
                return interactionModel.GetParametersBySearch(search);
        }

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // values[0] must be a Search_ViewModel and values[1] an
            // IQuickTagInteractionController; a missing or wrongly typed value gives UnsetValue,
            // so the binding falls back to its fallback or default value.
            var search = values[0] as Search_ViewModel;
            var interactionModel = values[1] as IQuickTagInteractionController;
            if (search == null || interactionModel == null)
                return DependencyProperty.UnsetValue;
                
            return ConvertFromSearch(search.Settings, interactionModel);
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            // Parameters cannot be turned back into a search, so the binding must be one-way.
            throw new NotSupportedException();
        }
    }
}
