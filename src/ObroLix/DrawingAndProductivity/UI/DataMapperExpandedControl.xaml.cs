/*
 * Code-behind for a WPF control that edits one DataMapperRule held in its DataContext, while the
 * hosting window's DataMapperDataModel is looked up on Loaded and used only for search editing.
 * Button handlers move PropertyOrTextView items between a rule's available and chosen source lists
 * and keep each chosen item's Order equal to its 1-based position. Dragging inside the
 * chosen-source list box reorders and renumbers items. Selection and text handlers rebuild filter
 * predicates on the rule's source and target collection views from component, source-slicer and
 * name-search tests.
 */
using ObroLix.DrawingAndProductivity.DataModel;
using ObroLix.HELPERS.Views;
using ObroLix.BRADELIA.WPF;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.UI.Extensions;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for DataMapperExpandedControl.xaml
    /// </summary>
    public partial class DataMapperExpandedControl : UserControl
    {
        /// <summary>
        /// Assigned only when Loaded fires, so it is null until the control has loaded.
        /// </summary>
        public DataMapperDataModel DataModel { get; private set; }

        public DataMapperExpandedControl()
        {
            InitializeComponent();
            Loaded += DataMapperExpandedControl_Loaded;
        }

        private void DataMapperExpandedControl_Loaded(object sender, RoutedEventArgs e)
        {
            Window window = this.FindParent<Window>();
            // Read from the window, not this control, whose DataContext is the rule; stays null if
            // the window's DataContext is another type.
            DataModel = window.DataContext as DataMapperDataModel;
        }

        private void btn_AddSearch_Click(object sender, RoutedEventArgs e)
        {            
            DataModel.EditSearches();
        }

        private void btn_AddSourceData_Click(object sender, RoutedEventArgs e)
        {
            if (dataGrid_AvailableSourceItems.SelectedItems.Count == 0) return;

            Button btn = sender as Button;
            // The rule comes from the clicked button's DataContext, not from this control's.
            DataMapperRule rule = btn?.DataContext as DataMapperRule;
            if (rule?.SourceItems == null) return;
            
            // Copied to a list first, so removing items from the available collection, which can
            // change the grid's selection, does not disturb the loop.
            foreach (var view in dataGrid_AvailableSourceItems.SelectedItems.Cast<PropertyOrTextView>().ToList())
            {
                rule.AvailableSourceItems.Remove(view);
                // Appends after existing items: with two chosen items the next one gets Order 3.
                view.Order = rule.SourceItems.Count() + 1;
                rule.SourceItems.Add(view);
            }
        }

        private void btn_AddTextEntry_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            DataMapperRule rule = btn?.DataContext as DataMapperRule;
            if (rule?.SourceItems == null) return;

            // Adds a blank user text entry at the end of the chosen list.
            rule.SourceItems.Add(new PropertyOrTextView(string.Empty) { Order = rule.SourceItems.Count() + 1 });
        }

        private void btn_DeleteSourceData_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;
            DataMapperRule rule = btn?.DataContext as DataMapperRule;
            if (rule?.SourceItems == null) return;

            PropertyOrTextView view = listBox_SelectedSourceProperties.SelectedItem as PropertyOrTextView;
            if (view == null) return;
            //If property isn't a user entered text value, add it back to collection for further use.
            if (!view.IsTextEntry) rule.AvailableSourceItems.Add(view);
            // Removal leaves a gap in the Order numbers, which the next call closes.
            rule.SourceItems.Remove(view);

            reorderSourceItems(rule);
        }

        /// <summary>
        /// Renumbers by list position from 1; removing the middle of orders 1,2,3 leaves 1,2.
        /// </summary>
        private void reorderSourceItems(DataMapperRule rule)
        {
            for (int i = 0;i< rule.SourceItems.Count;i++)
            {
                rule.SourceItems[i].Order = i + 1;
            }            
        }

        private void textBlock_SourceItemReorder_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            // The sender sits inside a list item, so the parent ListBoxItem supplies the dragged
            // DataContext.
            var item = (sender as System.Windows.DependencyObject)?.FindParent<ListBoxItem>();
            if (item != null && e.LeftButton == MouseButtonState.Pressed)
            {
                // DoDragDrop blocks until the drop finishes, so the item is selected after the
                // move.
                DragDrop.DoDragDrop(item, item.DataContext, DragDropEffects.Move);
                item.IsSelected = true;
            }
        }

        private void ListBoxItem_Drop(object sender, DragEventArgs e)
        {
            ListBoxItem item = sender as ListBoxItem;
            ListBox listBox = item?.FindParent<ListBox>();
            DataMapperRule rule = listBox?.DataContext as DataMapperRule;
            if (rule == null) return;

            PropertyOrTextView dataContext = item.DataContext as PropertyOrTextView;
            PropertyOrTextView transferredItem = e.Data.GetData(typeof(PropertyOrTextView)) as PropertyOrTextView;

            // These Items indexes are applied to rule.SourceItems below, so they match only while
            // the list box shows that collection in the same order.
            int listBoxItemIndex = listBox.Items.IndexOf(transferredItem);
            int dataContextIndex = listBox.Items.IndexOf(dataContext);
            // Drops of items that are not in this list are ignored.
            if (listBoxItemIndex < 0 || dataContextIndex < 0) return;

            // Moving index 0 onto index 2 of [A,B,C] gives [B,C,A].
            rule.SourceItems.Move(listBoxItemIndex, dataContextIndex);
            
            int i = 1;
            // Renumbers after the move, so [B,C,A] gets Orders 1,2,3.
            foreach (PropertyOrTextView view in listBox.Items)
            {
                view.Order = i;
                i++;
            }
        }

        /// <summary>
        /// Map type feeds the component test on both sides.
        /// </summary>
        private void combox_MapType_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            filterSourceItems();
            filterTargetItems();
        }

        private void comboBox_Component_Source_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            filterSourceItems();
        }

        private void txtBox_PropertySerach_TextChanged(object sender, TextChangedEventArgs e)
        {
            filterSourceItems();
        }

        private void msb_SourceFilter_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            filterSourceItems();
        }

        private void comboBox_Component_Target_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            filterTargetItems();
        }

        private void txtBox_PropertySerach_Target_TextChanged(object sender, TextChangedEventArgs e)
        {
            filterTargetItems();
        }

        private void msb_SourceFilter_Target_SelectedItemsChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            filterTargetItems();
        }

        private void filterTargetItems()
        {
            DataMapperRule rule = DataContext as DataMapperRule;
            if (rule == null || rule.TargetItemsCollectionView == null) return;
            var searchText = txtBox_PropertySerach_Target.Text;

            // The predicate captures the current search text, so it is replaced on every change;
            // assigning Filter refreshes the view.
            rule.TargetItemsCollectionView.Filter = x =>
            {
                PropertyView prop = x as PropertyView;
                if (prop == null) return false;

                return passesComponentFilters(prop, rule.MapType, rule.TargetComponent)
                && passesSourceSlicers(prop, rule.SelectedTargetFilters)
                && passesSearchFilter(prop, searchText);
            };
        }

        private void filterSourceItems()
        {
            try
            {
                DataMapperRule rule = DataContext as DataMapperRule;
                if (rule == null) return;
                if (rule.SourceItemsCollectionView == null) return;
                var searchText = txtBox_PropertySerach.Text;

                rule.SourceItemsCollectionView.Filter = x =>
                {
                    // Source entries wrap a PropertyView, and text entries without a Property are
                    // hidden.
                    PropertyView prop = (x as PropertyOrTextView)?.Property;
                    if (prop == null) return false;

                    return passesComponentFilters(prop, rule.MapType, rule.SourceComponent)
                    && passesSourceSlicers(prop, rule.SelectedSourceFilters)
                    && passesSearchFilter(prop, searchText);
                };
            }
            catch (System.Exception e)
            {
                // Errors are logged and swallowed, leaving the previous filter in place.
                Log.Instance.Error(e, "Failed to filter DataMapper properties.");
            }

        }
        private bool passesComponentFilters(PropertyView prop, DataMapperMapTypes mapType, DataComponent component)
        {
            // A self-updating map with no component shows every property.
            if (component == DataComponent.None && mapType == DataMapperMapTypes.SelfUpdating) return true; //self updating map

            // A property whose Components is null passes.
            return prop?.Components?.Contains(component) ?? true;
        }
        private bool passesSourceSlicers(PropertyView prop, IEnumerable<string> selectedFilters)
        {
            if (selectedFilters == null || selectedFilters.Count() == 0) return true;

            // Passes when any selected filter contains the property's Source as a substring, so a
            // filter "AB" matches Source "A".
            return !string.IsNullOrEmpty(prop?.Source) && selectedFilters.Any(x => x.Contains(prop.Source));
        }
        private bool passesSearchFilter(PropertyView prop, string searchText)
        {
            // Case-insensitive substring match; an empty search passes everything, a missing name
            // fails.
            if (!string.IsNullOrEmpty(searchText)) return prop?.PropertyName?.ToLower().Contains(searchText.ToLower()) ?? false;

            return true;
        }

        private void selectAllText(object sender, KeyboardFocusChangedEventArgs e)
        {

            TextBox txtBox = sender as TextBox;
            if (txtBox == null) return;

            // Queued on the dispatcher so the selection is made after the current focus handling
            // finishes.
            txtBox.Dispatcher.BeginInvoke((System.Action)(() => { txtBox.SelectAll(); }));
        }

        private void btn_AssignTarget_Click(object sender, RoutedEventArgs e)
        {
            DataMapperRule rule = DataContext as DataMapperRule;
            if (rule == null) return;
            PropertyView prop = dataGrid_AvailableTargetItems.SelectedItem as PropertyView;
            if (prop == null) return;
            
            // Only the grid's single selected item is used as the target.
            rule.Target = prop;
        }
    }
}
