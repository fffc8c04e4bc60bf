/*
 * Implements a dropdown control that lets the user check one or many items from ItemsSource and
 * shows them as one delimited string. The selection lives in a private observable list. User
 * clicks flip the IsChecked state of the generated list box item containers, and
 * updateSelectedItemsContainer then reconciles the private list with those check states, copies it
 * into the bound SelectedItems list, sets SelectedItem to the last entry and raises
 * SelectedItemsChanged. Values pushed in from outside through SelectedItems or SelectedItem go the
 * other way: their coerce callbacks edit the private list first and then set the check boxes of
 * the matching containers. The remaining dependency properties control the display text, the item
 * template, an optional text filter over the default collection view, and single or multiple
 * selection.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using System.Runtime.CompilerServices;

namespace ObroLix.BRADELIA.WPF.Controls
{
    public partial class MultiSelectBox : UserControl, INotifyPropertyChanged
    {
        /// <summary>
        /// Placeholder shown in the filter box. Every comparison against it treats this exact text
        /// as "no filter", so searching for this literal string never filters anything.
        /// </summary>
        private const string defaultFilterText = "Search...";
        /// <summary>
        /// Backing store for SelectedItemsInternal; it stays null until the property is first read.
        /// </summary>
        private ObservableCollection<object> _selectedItemsInternal;

        public MultiSelectBox()
        {
            InitializeComponent();
            // Gives each control its own SelectedItems list, because the default list in the
            // metadata is a single instance shared by every MultiSelectBox. SetCurrentValue
            // changes the effective value without replacing the property's value source, so a
            // binding on SelectedItems keeps working.
            SetCurrentValue(SelectedItemsProperty, new List<object>());
            // Subscribed before any containers exist, so the first generation pass already runs
            // the handler that checks the containers of selected items.
            listBox.ItemContainerGenerator.StatusChanged += dropDownListBoxItemContainerGenerator_StatusChanged;

            // The template is still null unless markup loaded by InitializeComponent set it. In
            // that case the fallback comes from resources, and FindResource throws when the key is
            // missing.
            if (ListBoxItemTemplate == null)
            {
                ListBoxItemTemplate = FindResource("listBoxGenericItemContainerStyle") as DataTemplate;
            }

            // The selector is built from the template in effect now; OnListBoxItemTemplateChanged
            // builds a new one whenever the template changes.
            ListBoxItemTemplateSelector = new ListBoxItemTemplateSelector(ListBoxItemTemplate);
        }

        /// <summary>
        /// An observable collection of the selected items.
        /// This is the collection that drives the DisplayText property.
        /// </summary>
        private ObservableCollection<object> SelectedItemsInternal
        {
            // Created lazily so callers never see null. Entries may include nulls, which the
            // helpers below treat as placeholders: they keep them last and never remove or count
            // them.
            get => _selectedItemsInternal ?? (_selectedItemsInternal = new ObservableCollection<object>());
            set => _selectedItemsInternal = value;
        }

        /// <summary>
        /// A data template selector that is responsible for determining if the DisplayMemberPath or 
        /// the ListBoxItemTemplate should be used when defining the ListBoxItemContainerStyle of the muli select dropdown.
        /// </summary>
        public ListBoxItemTemplateSelector ListBoxItemTemplateSelector { get; private set; }

        /// <summary>
        /// Exposes a read only value of if the dropdown is currently open or not.
        /// </summary>
        public bool IsDropDownOpen => pop.IsOpen;

        /// <summary>
        /// Returns the height of the filter text box if FilteringEnabled, 0 if FilteringEnabled is False.
        /// </summary>
        public double FilterTextBoxHeight => FilteringEnabled ? 20 : 0;

        /// <summary>
        /// Returns the height of the select all row if SelectAllEnabled is True and SelectionMode is MultiSelection, else 0.
        /// </summary>
        public double SelectAllRowHeight => (SingleSelectionEnabled || !SelectAllEnabled) ? 0 : 20;

        /// <summary>
        /// Exposes a read only string that represents the selected items.
        /// If an ItemsSource is set, the ItemsSource is inspected 
        /// for the SelectedItems and the Delimiter is used to concatenate them together for display to the user.
        /// </summary>
        public string DisplayText => SelectedItemsInternal?.Any() != true ? DefaultDisplayText : string.Join(Delimiter, selectBackDisplayValues);

        /// <summary>
        /// Maps each selected item to the value of the property named by DisplayMemberPath, falling
        /// back to the item itself when that property is absent or null; string.Join then calls
        /// ToString on each. Example: items whose Name is "A" and "B", with path "Name" and
        /// delimiter ", ", give "A, B".
        /// </summary>
        private IEnumerable<object> selectBackDisplayValues =>
            !string.IsNullOrEmpty(DisplayMemberPath) ? SelectedItemsInternal.Select(x => getDisplayMemberValue(x) ?? x) : SelectedItemsInternal;

        private object getDisplayMemberValue(object source)
        {
            // Looks up one public instance property with exactly this name through reflection. A
            // dotted path, which a WPF Binding would accept, finds no property here and yields
            // null.
            return source.GetType().GetProperty(DisplayMemberPath)?.GetValue(source, null);
        }

        /// <summary>
        /// Reconciles the private selection with the check state of the containers for the given
        /// items, then pushes the result out to SelectedItems, SelectedItem and
        /// SelectedItemsChanged. It is called after every user click, after ItemsSource and
        /// SelectionMode change, and after select all/none.
        /// </summary>
        private void updateSelectedItemsContainer(IList comboBoxItems)
        {
            // A null list, for example ItemsSource not yet set when SelectionMode changes, leaves
            // everything untouched and raises nothing.
            if (comboBoxItems == null)
            {
                return;
            }

            // Records which items changed in this pass, so the event is raised only when something
            // actually did.
            Collection<object> selectedItemsAdded = new Collection<object>();
            Collection<object> selectedItemsRemoved = new Collection<object>();

            // This foreach updates the SelectedItemsInternal
            // based on the state of the currently selected items.
            foreach (object comboBoxItem in comboBoxItems)
            {
                // The container is null for items that have no generated container, such as rows
                // not realized or not in the list box's view. Both null-conditional comparisons
                // below are then false, so such items keep their current selection state.
                MultiSelectListBoxItem listViewItem = getListViewItem(comboBoxItem);
                bool currentlySelected = itemCurrentlySelected(comboBoxItem);

                if (currentlySelected && listViewItem?.IsChecked == false)
                {
                    SelectedItemsInternal.Remove(comboBoxItem);
                    selectedItemsRemoved.Add(comboBoxItem);
                }
                else if (!currentlySelected && listViewItem?.IsChecked == true)
                {
                    // addSelectedItem skips duplicates, so an item is recorded as added only when
                    // it really entered the list.
                    if (addSelectedItem(SelectedItemsInternal, comboBoxItem))
                    {
                        selectedItemsAdded.Add(comboBoxItem);
                    }
                }
            }

            // If using SingleSelection mode, unselect all other items.
            handleSingleSelectionMode(ref selectedItemsRemoved);

            // If nothing was added or removed and the items were generated this likely
            // means that the ItemsSource has been refreshed.  We must clear the SelectedItemsInternal.
            if (!selectedItemsAdded.Any() && !selectedItemsRemoved.Any() && listBoxItemsGenerated)
            {
                // This runs whenever a pass with generated containers neither added nor removed
                // anything, whatever the cause, including an empty list. It also drops items whose
                // containers don't exist.
                SelectedItemsInternal.Clear();
            }

            // Update property values.
            List<object> newSelectedItemsList = SelectedItemsInternal.Where(x => x != null).ToList();
            // Null placeholders are dropped before copying. updateSelectedItems edits the bound
            // SelectedItems list in place rather than assigning a new one.
            updateSelectedItems(newSelectedItemsList);

            // The flag makes SelectedItemCoerceValueCallback skip its selection rewrite, which
            // would otherwise cut the selection down to this one item; the coerce still refreshes
            // the select-all check box. With [A, B, C] selected, SelectedItem becomes C and all
            // three stay selected.
            skipCoerceValueCallBack = true;
            SelectedItem = newSelectedItemsList.LastOrDefault();
            skipCoerceValueCallBack = false;

            // Raise SelectedItemsChanged Event
            if (selectedItemsAdded.Count > 0 || selectedItemsRemoved.Count > 0)
            {
                // RaiseSelectedItemsChangedEvent posts the event to the dispatcher and notifies
                // DisplayText immediately. The else branch still needs the notification, because
                // the text can change without any recorded add or remove, for example when the
                // selection was just cleared above.
                RaiseSelectedItemsChangedEvent(selectedItemsAdded, selectedItemsRemoved, newSelectedItemsList);
            }
            else
            {
                OnPropertyChanged(nameof(DisplayText));
            }

            // Close the dropdown if in single selection mode.
            if (SingleSelectionEnabled && pop.IsOpen)
            {
                // In single selection mode the open popup is closed after every pass, including
                // passes that changed nothing.
                pop.IsOpen = false;
            }
        }

        /// <summary>
        /// Adds an item to a selected items list if not already in the list.
        /// When the last entry of the list is a null placeholder the item is
        /// inserted before it.
        /// </summary>
        /// <returns>True if the item was added.</returns>
        private static bool addSelectedItem(IList to, object item)
        {
            // Uses the list's Contains, so equality follows the items' Equals, and a duplicate
            // returns false without touching the list.
            if (to.Contains(item))
            {
                return false;
            }

            // Keeps a trailing null placeholder last: adding B to [A, null] gives [A, B, null],
            // while adding B to [A] gives [A, B].
            if (to.Count > 0 && to[to.Count - 1] == null)
            {
                to.Insert(to.Count - 1, item);
            }
            else
            {
                to.Add(item);
            }

            return true;
        }

        /// <summary>
        /// For each item in the items collection add it to the selected items collection.
        /// </summary>
        /// <returns>Returns all the items that were added.</returns>
        private static Collection<object> addSelectedItems(IList to, IList basedOn)
        {
            Collection<object> selectedItemsAdded = new Collection<object>();
            // Items are added in basedOn order; items already present stay where they are and are
            // not reported.
            foreach (object item in basedOn)
            {
                if (addSelectedItem(to, item))
                {
                    selectedItemsAdded.Add(item);
                }
            }

            return selectedItemsAdded;
        }

        /// <summary>
        /// Removes an item from the selected items list if it is not contained
        /// in the other list.  Ignores nulls.
        /// </summary>
        /// <returns>True if the item was removed.</returns>
        private static bool removeSelectedItem(IList from, int index, IList basedOn)
        {
            // The caller passes the index of a backward loop, so this RemoveAt only shifts entries
            // that have already been visited.
            if (from[index] != null
                && !basedOn.Contains(from[index]))
            {
                from.RemoveAt(index);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Removes all items from a list of selected items that are not
        /// contained in another list.
        /// </summary>
        /// <returns>All the items removed.</returns>
        private static Collection<object> removeSelectedItems(IList from, IList basedOn)
        {
            Collection<object> selectedItemsRemoved = new Collection<object>();

            // Walks from the end so removals don't skip entries. Example: from [A, B, C] with
            // basedOn [B], C and then A are removed, leaving [B]; the returned collection holds C,
            // A.
            for (int i = from.Count - 1; i >= 0; i--)
            {
                object item = from[i];

                if (removeSelectedItem(from, i, basedOn))
                {
                    selectedItemsRemoved.Add(item);
                }
            }

            return selectedItemsRemoved;
        }

        private bool itemCurrentlySelected(object item)
        {
            // Membership relies on the items' Equals, the same as addSelectedItem.
            return SelectedItemsInternal.Contains(item);
        }

        /// <summary>
        /// Removes all items except the last one added if in single select mode
        /// unselects them within the listview as well.
        /// </summary>
        private void handleSingleSelectionMode(ref Collection<object> itemsRemoved)
        {
            // Nothing to do in multiple mode, or when at most one non-null item is selected.
            if (!SingleSelectionEnabled || SelectedItemsInternal.Count(x => x != null) <= 1)
            {
                return;
            }

            // The last non-null entry is the one kept. addSelectedItem appends new items at the
            // end (before any trailing null), so this is the most recently added item.
            object item = SelectedItemsInternal.LastOrDefault(a => a != null);

            // Walks backwards so RemoveAt does not skip entries. Example: [A, B, C] keeps C,
            // removes B then A, and appends B and A to itemsRemoved.
            for (int i = SelectedItemsInternal.Count - 1; i >= 0; i--)
            {
                object selectedItem = SelectedItemsInternal[i];
                if (selectedItem != null && selectedItem != item)
                {
                    MultiSelectListBoxItem listViewItem = getListViewItem(selectedItem);
                    if (listViewItem != null)
                    {
                        // Unchecking the container keeps the visible check box in step. Items
                        // without a generated container are only removed from the list.
                        listViewItem.IsChecked = false;
                    }

                    SelectedItemsInternal.RemoveAt(i);
                    itemsRemoved.Add(selectedItem);
                }
            }
        }

        /// <summary>
        /// True only once the generator has finished producing containers;
        /// updateSelectedItemsContainer uses it to decide whether an unchanged pass clears the
        /// selection.
        /// </summary>
        private bool listBoxItemsGenerated => listBox?.ItemContainerGenerator.Status == GeneratorStatus.ContainersGenerated;

        private MultiSelectListBoxItem getListViewItem(object item)
        {
            // Returns null when the item has no generated container or the container is not a
            // MultiSelectListBoxItem; callers use that null to skip the item.
            return listBox?.ItemContainerGenerator.ContainerFromItem(item) as MultiSelectListBoxItem;
        }

        private void toggleDropdownListItemsCheckState(IList items, bool isChecked)
        {
            // Only items with a realized container are touched. When containers are generated
            // later, the StatusChanged handler sets IsChecked to true for selected items and never
            // sets it to false.
            foreach (MultiSelectListBoxItem listBoxItem in items.Cast<object>().Select(getListViewItem).Where(x => x != null))
            {
                listBoxItem.IsChecked = isChecked;
            }
        }

        /// <summary>
        /// A IList of objects that represente the items that are available for selection.
        /// </summary>
        public readonly static DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource",
            typeof(IList), typeof(MultiSelectBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                ItemsPropertyChangedCallback, ItemsCoerceValueCallback));

        public IList ItemsSource
        {
            get => (IList)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        /// <summary>
        /// Runs after the coerce callback has already reconciled against the new list, so a
        /// non-empty list is reconciled twice in a row.
        /// </summary>
        private static void ItemsPropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            if (!(dependencyObject is MultiSelectBox c))
            {
                return;
            }

            // An empty or null list skips reconciliation here.
            if (dependencyPropertyChangedEventArgs.NewValue is IList items &&
                items.Count > 0)
            {
                c.updateSelectedItemsContainer(items);
            }

            // Resetting the text to the placeholder fires txtBox_Filter_TextChanged whenever the
            // text actually changes, and that handler removes any filter from the view.
            c.txtBox_Filter.Text = defaultFilterText;
        }

        private static object ItemsCoerceValueCallback(DependencyObject dependencyObject, object baseValue)
        {
            if (!(dependencyObject is MultiSelectBox c) || baseValue == null)
            {
                return baseValue;
            }

            // Coercion runs before the value is stored and returns it unchanged; here it serves
            // only to reconcile the selection against the incoming list.
            c.updateSelectedItemsContainer(baseValue as IList ?? new Collection<object>());
            return baseValue;
        }

        /// <summary>
        /// The selected item.  If the user selects multiple items the last item
        /// in the selected items list is the selected item.  In selecting mode
        /// this will be the only item in the list.
        /// </summary>
        public readonly static DependencyProperty SelectedItemProperty = DependencyProperty.Register("SelectedItem",
            typeof(object), typeof(MultiSelectBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                SelectedItemPropertyChangedCallback, SelectedItemCoerceValueCallback));

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        private static void SelectedItemPropertyChangedCallback(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
        }

        /// <summary>
        /// Set to true only around the SelectedItem assignment in updateSelectedItemsContainer.
        /// While it is true, the SelectedItem coerce leaves the selection alone.
        /// </summary>
        private bool skipCoerceValueCallBack;

        /// <summary>
        /// When a non-null item is assigned from outside, the whole selection is replaced with that
        /// one item; a null value leaves the selection as it is. In every case the method then
        /// recomputes the select-all check box and returns the value unchanged.
        /// </summary>
        private static object SelectedItemCoerceValueCallback(DependencyObject dependencyObject, object baseValue)
        {
            if (!(dependencyObject is MultiSelectBox instance))
            {
                return baseValue;
            }

            if (!instance.skipCoerceValueCallBack && baseValue != null)
            {
                object item = baseValue;

                // Removing first and then adding leaves exactly the item plus any null
                // placeholders. Example: [A, B] with item C becomes [C], with B and A reported as
                // removed.
                Collection<object> itemsRemoved = removeSelectedItems(instance.SelectedItemsInternal, new List<object> { item });
                Collection<object> itemsAdded = addSelectedItems(instance.SelectedItemsInternal, new List<object> { item });

                // Only containers that already exist get their check box changed.
                instance.toggleDropdownListItemsCheckState(itemsAdded, true);
                instance.toggleDropdownListItemsCheckState(itemsRemoved, false);

                if (itemsAdded.Count > 0 || itemsRemoved.Count > 0)
                {
                    instance.RaiseSelectedItemsChangedEvent(itemsAdded, itemsRemoved, instance.SelectedItemsInternal.Where(a => a != null).ToList());
                }
            }

            // The counts come from the public SelectedItems list, which
            // updateSelectedItemsContainer refreshes just before it assigns SelectedItem.
            int selectedItemCount = instance.SelectedItems?.Count ?? 0;
            int itemsSourceCount = instance.ItemsSource?.Count ?? 0;

            // The select-all box is tri-state: all selected means checked, none means unchecked,
            // anything else is indeterminate. Only counts are compared and equality is tested
            // first, so with no items and no selection the box shows checked; 3 of 5 selected
            // gives indeterminate.
            if (selectedItemCount == itemsSourceCount)
            {
                instance.checkBox_SelectAllNone.IsChecked = true;
            }
            else if (selectedItemCount == 0)
            {
                instance.checkBox_SelectAllNone.IsChecked = false;
            }
            else
            {
                instance.checkBox_SelectAllNone.IsChecked = null;
            }

            return baseValue;
        }

        /// <summary>
        /// An IList object that contains the SelectedItemsInternal.  This can
        /// be used if binding is needed or for external access.
        /// </summary>
        public readonly static DependencyProperty SelectedItemsProperty = DependencyProperty.Register("SelectedItems",
            typeof(IList), typeof(MultiSelectBox),
            new FrameworkPropertyMetadata(new List<object>(), FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                SelectedItemsPropertyChangedCallback, SelectedItemsCoerceValueCallback));

        public IList SelectedItems
        {
            get => (IList)GetValue(SelectedItemsProperty);
            set => SetValue(SelectedItemsProperty, value);
        }

        private static void SelectedItemsPropertyChangedCallback(DependencyObject dependencyObject,
            DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
        }

        private static object SelectedItemsCoerceValueCallback(DependencyObject dependencyObject, object baseValue)
        {
            // Treats the incoming list as the desired selection: internal entries missing from it
            // are removed, its new entries are added, and each change is mirrored on existing
            // containers. The incoming list itself is not modified here.
            if (dependencyObject is MultiSelectBox instance &&
                baseValue is IList selectedItems)
            {
                Collection<object> itemsRemoved = removeSelectedItems(instance.SelectedItemsInternal, selectedItems);
                Collection<object> itemsAdded = addSelectedItems(instance.SelectedItemsInternal, selectedItems);

                instance.toggleDropdownListItemsCheckState(itemsAdded, true);
                instance.toggleDropdownListItemsCheckState(itemsRemoved, false);

                if (itemsAdded.Count > 0 || itemsRemoved.Count > 0)
                {
                    instance.RaiseSelectedItemsChangedEvent(itemsAdded, itemsRemoved, instance.SelectedItemsInternal.Where(a => a != null).ToList());
                }
            }

            return baseValue;
        }

        /// <summary>
        /// Makes sure the items contained within the SelectedItems collection are represented.
        /// Only should be called after a user action, never during the coerce because this could cause a 
        /// never ending loop between the SelectedItems coerce and the SelectedItemsInternal.
        /// </summary>
        private void updateSelectedItems(IList selectedItems)
        {
            // Nothing to sync when SelectedItems has been set to null.
            if (SelectedItems == null)
            {
                return;
            }

            // Mutates the existing list instead of assigning a new one, so the property value
            // stays the same and the SelectedItems coerce is not triggered again; a list that
            // raises change notifications reports each single edit. The backward loop keeps
            // RemoveAt from skipping entries.
            for (int i = SelectedItems.Count - 1; i >= 0; i--)
            {
                if (!selectedItems.Contains(SelectedItems[i]))
                {
                    SelectedItems.RemoveAt(i);
                }
            }

            // New items are appended, so surviving items keep their positions. Example:
            // SelectedItems [A, B] with selection [B, C] becomes [B, C], and with selection [C, B]
            // it also becomes [B, C].
            foreach (object item in selectedItems)
            {
                if (!SelectedItems.Contains(item))
                {
                    SelectedItems.Add(item);
                }
            }
        }

        /// <summary>
        /// The Delimiter used in the DisplayText property.
        /// </summary>
        public readonly static DependencyProperty DelimiterProperty = DependencyProperty.Register("Delimiter",
            typeof(string), typeof(MultiSelectBox), new PropertyMetadata(", ", OnDelimiterPropertyChangedCallBack));

        public string Delimiter
        {
            get => (string)GetValue(DelimiterProperty);
            set => SetValue(DelimiterProperty, value);
        }

        private static void OnDelimiterPropertyChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is MultiSelectBox multiSelectControl))
            {
                return;
            }

            multiSelectControl.OnDelimiterChanged();
        }

        /// <summary>
        /// DisplayText is computed on each read, so only the change notification is needed for
        /// bindings to pick up the new delimiter.
        /// </summary>
        protected virtual void OnDelimiterChanged()
        {
            OnPropertyChanged(nameof(DisplayText));
        }

        /// <summary>
        /// The text to be displayed if no items are selected.
        /// </summary>
        public readonly static DependencyProperty DefaultDisplayTextProperty = DependencyProperty.Register(
            "DefaultDisplayText",
            typeof(string), typeof(MultiSelectBox), new PropertyMetadata("<None>", OnDefaultDisplayTextChangedCallBack));

        public string DefaultDisplayText
        {
            get => (string)GetValue(DefaultDisplayTextProperty);
            set => SetValue(DefaultDisplayTextProperty, value);
        }

        private static void OnDefaultDisplayTextChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is MultiSelectBox multiSelectControl))
            {
                return;
            }

            multiSelectControl.OnDefaultDisplayTextChanged();
        }

        protected virtual void OnDefaultDisplayTextChanged()
        {
            OnPropertyChanged(nameof(DisplayText));
        }

        /// <summary>
        /// The path the DisplayText should use to display itself.
        /// </summary>
        public readonly static DependencyProperty DisplayMemberPathProperty = DependencyProperty.Register(
            "DisplayMemberPath",
            typeof(string), typeof(MultiSelectBox), new PropertyMetadata(string.Empty, OnDisplayMemberPathChangedCallBack));

        public string DisplayMemberPath
        {
            get => (string)GetValue(DisplayMemberPathProperty);
            set => SetValue(DisplayMemberPathProperty, value);
        }

        private static void OnDisplayMemberPathChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is MultiSelectBox multiSelectControl))
            {
                return;
            }

            multiSelectControl.OnDisplayMemberPathChanged();
        }

        protected virtual void OnDisplayMemberPathChanged()
        {
            OnPropertyChanged(nameof(DisplayText));
            // Assigning the template triggers OnListBoxItemTemplateChanged, which rebuilds
            // ListBoxItemTemplateSelector. A DisplayMemberPath change therefore replaces any
            // template that was set earlier.
            ListBoxItemTemplate = buildDisplayMemberItemTemplate();
        }

        private DataTemplate buildDisplayMemberItemTemplate()
        {
            // Builds in code a template whose root is a CheckBox, with the data type set to
            // MultiSelectListBoxItem.
            DataTemplate dataTemplate = new DataTemplate { DataType = typeof(MultiSelectListBoxItem) };

            FrameworkElementFactory factory = new FrameworkElementFactory(typeof(CheckBox));
            // SnapsToDevicePixels follows the element the template is applied to.
            factory.SetBinding(SnapsToDevicePixelsProperty, new Binding(nameof(SnapsToDevicePixels))
            {
                RelativeSource = RelativeSource.TemplatedParent
            });
            // The check state follows IsChecked of the nearest MultiSelectListBoxItem ancestor.
            factory.SetBinding(CheckBox.IsCheckedProperty, new Binding(nameof(MultiSelectListBoxItem.IsChecked))
            {
                RelativeSource = new RelativeSource(RelativeSourceMode.FindAncestor, typeof(MultiSelectListBoxItem), 1)
            });
            // The content binding is resolved against the item's data context and accepts any
            // Binding path, including dotted paths that getDisplayMemberValue can't resolve. For
            // such a path the list and DisplayText can show different text.
            factory.SetBinding(ContentControl.ContentProperty, new Binding(DisplayMemberPath));

            dataTemplate.VisualTree = factory;

            return dataTemplate;
        }

        public readonly static DependencyProperty ListBoxItemTemplateProperty = DependencyProperty.Register(
            "ListBoxItemTemplate",
            typeof(DataTemplate), typeof(MultiSelectBox), new FrameworkPropertyMetadata(null,
                FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnListBoxItemTemplateChangedCallBack));

        public DataTemplate ListBoxItemTemplate
        {
            get => (DataTemplate)GetValue(ListBoxItemTemplateProperty);
            set => SetValue(ListBoxItemTemplateProperty, value);
        }

        private static void OnListBoxItemTemplateChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is MultiSelectBox multiSelectControl))
            {
                return;
            }

            multiSelectControl.OnListBoxItemTemplateChanged();
        }

        protected virtual void OnListBoxItemTemplateChanged()
        {
            OnPropertyChanged(nameof(DisplayText));

            // A null template is replaced with the resource template. That assignment re-enters
            // this method, which builds a selector, and the outer call then builds another one.
            if (ListBoxItemTemplate == null)
            {
                ListBoxItemTemplate = FindResource("listBoxGenericItemContainerStyle") as DataTemplate;
            }

            ListBoxItemTemplateSelector = new ListBoxItemTemplateSelector(ListBoxItemTemplate);
        }

        /// <summary>
        /// If set to True there will be a filter box above the dropdown that allows
        /// you to filter on the items. 
        /// </summary>
        public readonly static DependencyProperty FilteringEnabledProperty = DependencyProperty.Register(
            "FilteringEnabled",
            typeof(bool), typeof(MultiSelectBox), new PropertyMetadata(false, OnFilteringEnabledChangedCallBack));

        public bool FilteringEnabled
        {
            get => (bool)GetValue(FilteringEnabledProperty);
            set => SetValue(FilteringEnabledProperty, value);
        }

        private static void OnFilteringEnabledChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is MultiSelectBox multiSelectControl))
            {
                return;
            }

            multiSelectControl.OnFilteringEnabledChanged();
        }

        protected virtual void OnFilteringEnabledChanged()
        {
            // Returning the filter box to the placeholder also drops an active filter through
            // txtBox_Filter_TextChanged whenever the text actually changes.
            txtBox_Filter.Text = defaultFilterText;
            // FilterTextBoxHeight is a plain computed property, so bindings learn of the new 0 or
            // 20 only through this notification.
            OnPropertyChanged(nameof(FilterTextBoxHeight));
        }

        /// <summary>
        /// Selection Mode of the dropdown.
        /// </summary>
        public readonly static DependencyProperty SelectionModeProperty = DependencyProperty.Register("SelectionMode",
            typeof(SelectionMode), typeof(MultiSelectBox),
            new PropertyMetadata(SelectionMode.Multiple, OnSelectionModeChangedCallBack));

        public SelectionMode SelectionMode
        {
            get => (SelectionMode)GetValue(SelectionModeProperty);
            set => SetValue(SelectionModeProperty, value);
        }

        private static void OnSelectionModeChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is MultiSelectBox multiSelectControl))
            {
                return;
            }

            // SingleSelectionEnabled must be set before reconciling, because
            // handleSingleSelectionMode reads it; Extended counts as multiple. Switching to Single
            // with [A, B, C] selected leaves only C selected.
            multiSelectControl.SingleSelectionEnabled = multiSelectControl.SelectionMode == SelectionMode.Single;

            // This method updates the SelectedItemsInternal
            // based on the newly selectionmode
            multiSelectControl.updateSelectedItemsContainer(multiSelectControl.ItemsSource);

            multiSelectControl.OnSelectionModeChanged();
        }

        protected virtual void OnSelectionModeChanged()
        {
            // SingleSelectionEnabled raises no change notification of its own; only
            // SelectAllRowHeight is announced here.
            OnPropertyChanged(nameof(SelectAllRowHeight));
        }

        /// <summary>
        /// Read Only property – display only use
        /// 
        /// Simple reflection of the SelectionMode property 
        /// for styling purposes. Meant for display purposes 
        /// only.
        /// </summary>
        public bool SingleSelectionEnabled { get; private set; }

        /// <summary>
        /// If set to True, when in multiselection mode a select all check box
        /// will appear at the top of the dropdown, if false it will not be displayed.
        /// </summary>
        public readonly static DependencyProperty SelectAllEnabledProperty = DependencyProperty.Register(
            "SelectAllEnabled",
            typeof(bool), typeof(MultiSelectBox), new PropertyMetadata(true, OnSelectAllEnabledChangedCallBack));

        public bool SelectAllEnabled
        {
            get => (bool)GetValue(SelectAllEnabledProperty);
            set => SetValue(SelectAllEnabledProperty, value);
        }

        private static void OnSelectAllEnabledChangedCallBack(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is MultiSelectBox multiSelectControl))
            {
                return;
            }

            multiSelectControl.OnSelectAllEnabledChanged();
        }

        protected virtual void OnSelectAllEnabledChanged()
        {
            OnPropertyChanged(nameof(SelectAllRowHeight));
        }

        /// <summary>
        /// Fires every time the selection is changed.
        /// </summary>
        public event EventHandler<SelectedItemsChangedEventArgs> SelectedItemsChanged
        {
            // Handlers are stored by the routed event system and invoked through RaiseEvent.
            add => AddHandler(SelectedItemsChangedEvent, value);
            remove => RemoveHandler(SelectedItemsChangedEvent, value);
        }

        /// <summary>
        /// Routed Event with a custom event args.
        /// </summary>
        public readonly static RoutedEvent SelectedItemsChangedEvent =
            EventManager.RegisterRoutedEvent("SelectedItemsChanged", RoutingStrategy.Direct,
                typeof(EventHandler<SelectedItemsChangedEventArgs>), typeof(MultiSelectBox));

        /// <summary>
        /// The routed event is posted to the dispatcher, so handlers run after the current click
        /// handler or coerce callback has finished rather than inside it. The callers pass freshly
        /// built collections, so later edits to the private selection don't alter what handlers
        /// receive.
        /// </summary>
        private void RaiseSelectedItemsChangedEvent(ICollection added, ICollection removed, ICollection selected)
        {
            Dispatcher.BeginInvoke(new Action(() =>
            {
                SelectedItemsChangedEventArgs args = new SelectedItemsChangedEventArgs(SelectedItemsChangedEvent, added, removed, selected);
                RaiseEvent(args);
            }));

            // DisplayText is notified synchronously, before any SelectedItemsChanged handler runs.
            OnPropertyChanged(nameof(DisplayText));
        }

        private void showListBox(object sender, RoutedEventArgs e)
        {
            if (!(sender is ToggleButton toggleButton))
            {
                return;
            }

            // Opening refreshes the list box items first, so the view re-evaluates its filter
            // before the popup shows.
            if (toggleButton.IsChecked == true)
            {
                listBox.Items.Refresh();
                pop.IsOpen = true;
            }
            else
            {
                pop.IsOpen = false;
            }
        }

        /// <summary>
        /// Handles a mouse release in the list: the DataContext of the clicked element is taken as
        /// the item, its container's IsChecked is flipped, and the selection is reconciled. With
        /// Shift held and an anchor in listBox.SelectedItem, the items strictly between the anchor
        /// and the clicked item are flipped first.
        /// </summary>
        private void listBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (!(e.OriginalSource is FrameworkElement originalElement))
            {
                return;
            }

            // The anchor is whatever the list box holds as SelectedItem, which
            // setKeyBoardFocusOnItem assigns on each handled click.
            object currentSelectedItem = listBox.SelectedItem;
            if (currentSelectedItem != null
                && (Keyboard.Modifiers & ModifierKeys.Shift) != 0)
            {
                object itemToState = originalElement.DataContext;
                if (itemToState != null)
                {
                    IInputElement currentItemContainer = (IInputElement)listBox.ItemContainerGenerator.ContainerFromItem(listBox.SelectedItem);
                    IInputElement newItemContainer = (IInputElement)listBox.ItemContainerGenerator.ContainerFromItem(itemToState);

                    if (currentItemContainer != null && newItemContainer != null)
                    {
                        int currentItemIndex = -1;
                        int newItemIndex = -1;
                        // Each index stays -1 when its item is not found in listBox.Items.
                        getComboBoxItemIndexes(currentSelectedItem, ref currentItemIndex, itemToState, ref newItemIndex);

                        // Example: with the anchor at index 2 and a click at 6, indexes 3, 4 and 5
                        // are flipped. The clicked item 6 is flipped later by the general path
                        // below, and the anchor keeps its state. Adjacent items (difference 1)
                        // flip nothing here.
                        if (newItemIndex > currentItemIndex &&
                            newItemIndex - currentItemIndex > 1)
                        {
                            // Both items are not adjacent

                            // Do not clear current item because user will want it kept that way.
                            for (int i = currentItemIndex + 1; i <= newItemIndex - 1; i++)
                            {
                                object item = listBox.Items[i];

                                // Do this because annoyingly shift click checkstates
                                // are "out of order" meaning a.IsChecked = !a.IsChecked
                                // takes effect before b.IsChecked = !b.IsChecked.
                                if (item != null)
                                {
                                    MultiSelectListBoxItem multiSelectStateListBoxItem = getListViewItem(item);
                                    multiSelectStateListBoxItem.IsChecked = !multiSelectStateListBoxItem.IsChecked;
                                }
                            }
                        }
                        else if (currentItemIndex - newItemIndex > 1)
                        {
                            // Both items are not adjacent

                            // Do not clear current item because user will want it kept that way.
                            for (int i = currentItemIndex - 1; i >= newItemIndex + 1; i--)
                            {
                                object item = listBox.Items[i];

                                // Do this because annoyingly shift click checkstates
                                // are "out of order" meaning a.IsChecked = !a.IsChecked
                                // takes effect before b.IsChecked = !b.IsChecked.
                                if (item != null)
                                {
                                    MultiSelectListBoxItem multiSelectStateListBoxItem = getListViewItem(item);
                                    multiSelectStateListBoxItem.IsChecked = !multiSelectStateListBoxItem.IsChecked;
                                }
                            }
                        }
                    }

                    // Reconciles once after the range flips. Execution then continues into the
                    // general path, which flips the clicked item and reconciles again.
                    setKeyBoardFocusOnItem(itemToState);
                    updateSelectedItemsContainer(ItemsSource);
                }
            }

            // Clicks whose original source carries no data context do nothing further.
            object itemToSelect = originalElement?.DataContext;
            if (itemToSelect != null)
            {
                MultiSelectListBoxItem multiSelectListBoxItem = getListViewItem(itemToSelect);
                if (multiSelectListBoxItem != null)
                {
                    multiSelectListBoxItem.IsChecked = !multiSelectListBoxItem.IsChecked;
                    setKeyBoardFocusOnItem(itemToSelect);
                    updateSelectedItemsContainer(ItemsSource);
                }
            }
        }

        /// <summary>
        /// Linear scan using Equals. Because of the else-if, when both arguments are equal only
        /// itemIndexFrom is set.
        /// </summary>
        private void getComboBoxItemIndexes(object comboBoxItemFrom, ref int itemIndexFrom, object comboBoxItemTo, ref int itemIndexTo)
        {
            for (int i = 0; i < listBox.Items.Count; i++)
            {
                object currentObject = listBox.Items[i];
                if (currentObject != null)
                {
                    if (currentObject.Equals(comboBoxItemFrom))
                    {
                        itemIndexFrom = i;
                    }
                    else if (currentObject.Equals(comboBoxItemTo))
                    {
                        itemIndexTo = i;
                    }
                }
            }
        }

        private void setKeyBoardFocusOnItem(object comboBoxItem)
        {
            if (comboBoxItem != null)
            {
                // Moves the view's current item and gives the container keyboard focus; the list
                // box's SelectedItem then serves as the anchor for the next Shift click.
                listBox.Items.MoveCurrentTo(comboBoxItem);
                IInputElement itemContainer = (IInputElement)listBox.ItemContainerGenerator.ContainerFromItem(comboBoxItem);
                if (itemContainer != null)
                {
                    itemContainer.Focus();
                    listBox.SelectedItem = itemContainer;
                }
            }
        }

        /// <summary>
        /// Runs on every generator status change, including while generation is still in progress.
        /// It sets IsChecked to true on the containers of selected items that exist and leaves
        /// every other container unchanged.
        /// </summary>
        private void dropDownListBoxItemContainerGenerator_StatusChanged(object sender, EventArgs e)
        {
            foreach (object item in SelectedItemsInternal)
            {
                if (item != null)
                {
                    if (listBox.ItemContainerGenerator.ContainerFromItem(item) is MultiSelectListBoxItem listViewItem)
                    {
                        listViewItem.IsChecked = true;
                    }
                }
            }
        }

        private void txtBox_Filter_TextChanged(object sender, TextChangedEventArgs e)
        {
            // Filters the default collection view of ItemsSource, which WPF shares with controls
            // bound directly to the same collection. The filter therefore applies to the displayed
            // items without changing the source list.
            ICollectionView collectionView = CollectionViewSource.GetDefaultView(ItemsSource);
            if (collectionView == null)
            {
                return;
            }

            string filterText = (sender as TextBox).Text;

            // Empty text and the placeholder both mean no filter.
            if (string.IsNullOrEmpty(filterText) || filterText == defaultFilterText)
            {
                collectionView.Filter = null;
                return;
            }

            // Matching is a case-insensitive substring test on the display value, or on ToString
            // when DisplayMemberPath is blank; for example, filter "ab" keeps "Cabin" and "LAB".
            // Items whose text is null are hidden. The lambda captures filterText, so each text
            // change installs a new filter.
            collectionView.Filter = (o) =>
            {
                string text = string.IsNullOrWhiteSpace(DisplayMemberPath) ? o?.ToString() : getDisplayMemberValue(o)?.ToString();
                return text != null && text.ToUpper().Contains(filterText.ToUpper());
            };
        }

        private void txtBox_Filter_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            // On first focus the placeholder is cleared, so typing starts in an empty box.
            if (txtBox_Filter.Text == defaultFilterText)
            {
                txtBox_Filter.Text = "";
                return;
            }

            // Selecting the existing text is posted to the dispatcher, so it runs after the
            // current focus processing has finished.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                txtBox_Filter.SelectAll();
            }));
        }

        private void pop_Closed(object sender, EventArgs e)
        {
            // Blank text is turned back into the placeholder, which also clears the filter through
            // TextChanged. A non-empty filter stays active for the next opening.
            if (string.IsNullOrWhiteSpace(txtBox_Filter.Text))
            {
                txtBox_Filter.Text = defaultFilterText;
            }

            // Unchecks the toggle button so its next click opens the popup again, since
            // showListBox opens only when the button becomes checked.
            button.IsChecked = false;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            // CallerMemberName supplies the name when this is called from a property; the calls in
            // this class pass nameof(...) explicitly.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private void checkBox_SelectAllNone_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is CheckBox selectAllCheckBox))
            {
                return;
            }

            // Only realized containers of the items currently in listBox.Items are considered, so
            // under an active filter, select all/none affects just the visible rows.
            List<MultiSelectListBoxItem> selectedCheckBox = allListBoxItems.Where(x => x.IsChecked).ToList();
            // A click that leaves the box unchecked while only some rows are checked becomes
            // select all. Example: with 2 of 5 checked, all 5 end up checked rather than none.
            if (selectAllCheckBox.IsChecked == false
                && selectedCheckBox.Any() && selectedCheckBox.Count != allListBoxItems.Count())
            {
                selectAllCheckBox.IsChecked = true;
            }

            // An indeterminate (null) state counts as unchecked here.
            setAllItems(selectAllCheckBox.IsChecked == true);
        }

        private void setAllItems(bool selectedState)
        {
            // Sets all check boxes first and reconciles once afterwards, so a single
            // SelectedItemsChanged event covers the whole change.
            foreach (MultiSelectListBoxItem item in allListBoxItems)
            {
                item.IsChecked = selectedState;
            }

            updateSelectedItemsContainer(ItemsSource);
        }

        /// <summary>
        /// Looks up the container for each item; OfType drops items without a generated container
        /// and containers of any other type.
        /// </summary>
        private IEnumerable<MultiSelectListBoxItem> allListBoxItems => listBox.Items.Cast<object>()
            .Select(x => listBox?.ItemContainerGenerator.ContainerFromItem(x)).OfType<MultiSelectListBoxItem>();
    }
}
