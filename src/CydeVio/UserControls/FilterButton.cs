using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CydeVio.UserControls
{
    /// <summary>
    /// The items picked in a FilterButton's list.
    /// </summary>
    public class FilterSelectionEventArgs2 : EventArgs
    {
        public FilterSelectionEventArgs2(IList selectedItems)
        {
            SelectedItems = selectedItems;
        }

        public IList SelectedItems { get; }
    }

    /// <summary>
    /// A column header's filter button over a list of filter items (ItemsSource): FilterProperty names
    /// the property filtered and ColumnName the column; each change of the picked items raises
    /// FilterSelectionChanged, and ClearFilter unpicks them all.
    /// </summary>
    public class FilterButton : UserControl
    {
        public static readonly DependencyProperty FilterPropertyProperty = DependencyProperty.Register(nameof(FilterProperty), typeof(string), typeof(FilterButton));
        public static readonly DependencyProperty ColumnNameProperty = DependencyProperty.Register(nameof(ColumnName), typeof(string), typeof(FilterButton));
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(nameof(ItemsSource), typeof(IEnumerable), typeof(FilterButton),
            new PropertyMetadata(null, (d, e) => ((FilterButton)d)._listBox.ItemsSource = (IEnumerable)e.NewValue));

        private readonly ListBox _listBox;

        public string FilterProperty { get => (string)GetValue(FilterPropertyProperty); set => SetValue(FilterPropertyProperty, value); }
        public string ColumnName { get => (string)GetValue(ColumnNameProperty); set => SetValue(ColumnNameProperty, value); }
        public IEnumerable ItemsSource { get => (IEnumerable)GetValue(ItemsSourceProperty); set => SetValue(ItemsSourceProperty, value); }

        public event EventHandler<FilterSelectionEventArgs2> FilterSelectionChanged;

        public FilterButton()
        {
            _listBox = new ListBox { SelectionMode = SelectionMode.Multiple, MaxHeight = 300, MinWidth = 120, DisplayMemberPath = "DisplayName" };
            _listBox.SelectionChanged += (s, e) => FilterSelectionChanged?.Invoke(this, new FilterSelectionEventArgs2(_listBox.SelectedItems));
            var toggle = new ToggleButton { Content = "\uE71C", FontFamily = new System.Windows.Media.FontFamily("Segoe MDL2 Assets"), Padding = new Thickness(2) };
            var popup = new Popup { Child = new Border { Child = _listBox, BorderThickness = new Thickness(1), BorderBrush = System.Windows.Media.Brushes.Gray }, PlacementTarget = toggle, StaysOpen = false };
            popup.SetBinding(Popup.IsOpenProperty, new System.Windows.Data.Binding(nameof(ToggleButton.IsChecked)) { Source = toggle, Mode = System.Windows.Data.BindingMode.TwoWay });
            var panel = new Grid();
            panel.Children.Add(toggle);
            panel.Children.Add(popup);
            Content = panel;
        }

        public void ClearFilter() => _listBox.SelectedItems.Clear();
    }
}
