using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CydeVio.UserControls
{
    /// <summary>
    /// The selected values of a column filter.
    /// </summary>
    public class FilterSelectionEventArgs : EventArgs
    {
        public FilterSelectionEventArgs(IList selectedItems)
        {
            SelectedItems = selectedItems;
        }

        public IList SelectedItems { get; }
    }

    /// <summary>
    /// A column header's filter button: it opens a list of the column's values (ItemsSource), and
    /// each change of the values picked in it raises FilterSelectionChanged. FilterProperty names the
    /// column it filters.
    /// </summary>
    public class PointReportingFilterButton : UserControl
    {
        public static readonly DependencyProperty FilterPropertyProperty = DependencyProperty.Register(nameof(FilterProperty), typeof(object), typeof(PointReportingFilterButton));
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(PointReportingFilterButton),
            new PropertyMetadata(null, (d, e) => ((PointReportingFilterButton)d).listBox.ItemsSource = (IEnumerable)e.NewValue));

        public object FilterProperty { get => GetValue(FilterPropertyProperty); set => SetValue(FilterPropertyProperty, value); }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        /// <summary> The list of values the user picks from. </summary>
        public ListBox listBox { get; }

        public event EventHandler<FilterSelectionEventArgs> FilterSelectionChanged;

        public PointReportingFilterButton()
        {
            listBox = new ListBox { SelectionMode = SelectionMode.Multiple, MaxHeight = 300, MinWidth = 120 };
            listBox.SelectionChanged += (s, e) => FilterSelectionChanged?.Invoke(this, new FilterSelectionEventArgs(listBox.SelectedItems));
            var toggle = new ToggleButton { Content = "\uE71C", FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"), Padding = new Thickness(2) };
            var popup = new Popup { Child = new Border { Child = listBox, BorderThickness = new Thickness(1), BorderBrush = System.Windows.Media.Brushes.Gray }, PlacementTarget = toggle, StaysOpen = false };
            popup.SetBinding(Popup.IsOpenProperty, new System.Windows.Data.Binding(nameof(ToggleButton.IsChecked)) { Source = toggle, Mode = System.Windows.Data.BindingMode.TwoWay });
            var panel = new Grid();
            panel.Children.Add(toggle);
            panel.Children.Add(popup);
            Content = panel;
        }
    }
}
