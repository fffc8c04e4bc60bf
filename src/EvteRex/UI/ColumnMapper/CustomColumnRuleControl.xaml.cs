/*
 * Code-behind for one column mapping rule row. A delete action resets both of the rule's
 * selections to the "<None>" entries. Choosing a Fab column from the combo box stores it on the
 * rule and closes the drop-down. Each change to the search text rebuilds the filtered Fab column
 * list from the full list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using EvteRex.DataModels.ColumnMapper;
using EvteRex.Extensions;

namespace EvteRex.UI.ColumnMapper
{
    /// <summary>
    /// Interaction logic for CustomColumnRuleControl.xaml
    /// </summary>
    public partial class CustomColumnRuleControl : UserControl
    {
        public CustomColumnRuleControl()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
        private void deleteBIMParamFabSelection(object sender, RoutedEventArgs e)
        {
            var viewModel = DataContext as CustomColumnMapRule_ViewModel;
            // FirstOrDefault yields null when no item is named "<None>", so the selection is
            // cleared instead.
            viewModel.SelectedBIMParameter = viewModel.AllBIMParameters.Where(x => x.BIMParamName == "<None>").FirstOrDefault();
            viewModel.SelectedFabColumn = viewModel.AllFABColumns.Where(x => x.FabColumnName == "<None>").FirstOrDefault();
        }
        private void FABColumn_SelectionChanged(object sender, RoutedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            // SelectedIndex -1 means nothing is selected, for example after the items change, and
            // the view model is then left as it is.
            if (comboBox == null || comboBox.SelectedIndex == -1) { return; }
            var selectedFabColumn = comboBox.SelectedValue as FabColumnParameter;
            var viewModel = this.DataContext as CustomColumnMapRule_ViewModel;
            if (viewModel != null)
            {
                viewModel.SelectedFabColumn = selectedFabColumn;
            }
            // The list is closed by hand after a pick.
            RightFabComboBox.IsDropDownOpen = false;
        }
        private void SearchTextChanged_FABColumns(object sender, TextChangedEventArgs e)
        {
            var viewModel = DataContext as CustomColumnMapRule_ViewModel;
            if (viewModel != null)
            {
                // The search text is read from the view model's FABColumnSearchText, not from the
                // event, so it depends on that property already holding the typed text.
                viewModel.FilteredFABColumns = FilterItems(viewModel.AllFABColumns, viewModel.FABColumnSearchText, item => item.FabColumnName);
            }
        }
        /// <summary>
        /// Returns a new collection on each call, so the caller replaces the list instead of
        /// editing it.
        /// </summary>
        private ObservableCollection<T> FilterItems<T>(IEnumerable<T> allItems, string searchText, Func<T, string> nameSelector)
        {
            if (string.IsNullOrEmpty(searchText))
                return new ObservableCollection<T>(allItems);
            // Matching ignores case by lower-casing both sides, so "pipe" matches "Pipe Size". A
            // null name from the selector would throw here.
            return new ObservableCollection<T>(allItems.Where(item => nameSelector(item).ToLower().Contains(searchText.ToLower())));
        }
    }
}
