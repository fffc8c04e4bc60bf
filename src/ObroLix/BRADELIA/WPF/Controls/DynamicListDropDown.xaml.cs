/*
 * A user control that shows an IList in a combo box, lets the user add entries through a popup
 * text box, and removes items through per-item buttons. New text is added directly when the list
 * holds only strings. Otherwise the ReturnObjectFromText routed event is raised, and a handler
 * must turn the text into an object. The returnObjectFromTextEventSubscribed flag tracks whether
 * such a handler was attached, and it gates that path. Selection changes of the inner combo box
 * are re-raised as this control's own bubbling SelectionChanged event, after an add selects the
 * new item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace ObroLix.BRADELIA.WPF.Controls
{
    public partial class DynamicListDropDown : UserControl
    {

        /// <summary>
        /// Any add of a handler sets this true, and any remove sets it false, even if other
        /// handlers remain attached.
        /// </summary>
        bool returnObjectFromTextEventSubscribed = false;

        /// <summary>
        /// A non-generic IList, because the control adds and removes items in place on the bound
        /// list itself.
        /// </summary>
        public IList ItemsSource
        {
            get { return (IList)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }

        }
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }
        public object SelectedValue
        {
            get { return GetValue(SelectedValueProperty); }
            set { SetValue(SelectedValueProperty, value); }
        }
        public string DisplayMememberPath
        {
            get { return (string)GetValue(DisplayMememberPathProperty); }
            set { SetValue(DisplayMememberPathProperty, value); }
        }
        public string SelectedValuePath
        {
            get { return (string)GetValue(SelectedValuePathProperty); }
            set { SetValue(SelectedValuePathProperty, value); }
        }
        public VerticalAlignment VerticalContentAlignment
        {
            get { return (VerticalAlignment)GetValue(VerticalContentAlignmentProperty); }
            set { SetValue(VerticalContentAlignmentProperty, value); }

        }
        public HorizontalAlignment HorizontalContentAlignment
        {
            get { return (HorizontalAlignment)GetValue(HorizontalContentAlignmentProperty); }
            set { SetValue(HorizontalContentAlignmentProperty, value); }

        }

        public DynamicListDropDown()
        {
            InitializeComponent();
        }

        #region Events
        /// <summary>
        /// Bubbles with the standard SelectionChangedEventHandler signature, so callers handle it
        /// like a Selector's event.
        /// </summary>
        public static readonly RoutedEvent SelectionChangedEvent =
             EventManager.RegisterRoutedEvent("SelectionChanged",
                 RoutingStrategy.Bubble, typeof(SelectionChangedEventHandler), typeof(DynamicListDropDown));

        public event SelectionChangedEventHandler SelectionChanged
        {
            add { AddHandler(SelectionChangedEvent, value); }
            remove { RemoveHandler(SelectionChangedEvent, value); }
        }



        public static readonly RoutedEvent ReturnObjectFromTextEvent =
             EventManager.RegisterRoutedEvent("ReturnObjectFromText",
                 RoutingStrategy.Bubble, typeof(EventHandler<ReturnObjectFromTextEventArgs>), typeof(DynamicListDropDown));

        /// <summary>
        /// Handlers read TextEntry and set ReturnObject. RaiseEvent runs them synchronously, so the
        /// value is ready when the raise returns.
        /// </summary>
        public class ReturnObjectFromTextEventArgs : RoutedEventArgs
        {
            public string TextEntry { get; }
            public object ReturnObject { get; set; }
            public ReturnObjectFromTextEventArgs(RoutedEvent routedEvent, string textEntry) : base(routedEvent)
            {
                TextEntry = textEntry;
            }
        }

        public event EventHandler<ReturnObjectFromTextEventArgs> ReturnObjectFromText
        {
            add
            {
                AddHandler(ReturnObjectFromTextEvent, value);
                returnObjectFromTextEventSubscribed = true;
            }
            remove
            {
                RemoveHandler(ReturnObjectFromTextEvent, value);
                returnObjectFromTextEventSubscribed = false;
            }
        }
        /// <summary>
        /// Returns the same args instance, so the caller can read the ReturnObject that handlers
        /// set.
        /// </summary>
        private ReturnObjectFromTextEventArgs raiseReturnObjectFromTextEvent(string textEntry)
        {
            ReturnObjectFromTextEventArgs e = new ReturnObjectFromTextEventArgs(ReturnObjectFromTextEvent, textEntry);
            RaiseEvent(e);
            return e;
        }

        #endregion
        #region Subscribed to Events

        private void btn_AddNewEntry_Click(object sender, RoutedEventArgs e)
        {

            // The popup opens first. The text box focus is deferred to ContextIdle so it happens
            // after the popup has been shown.
            popup.IsOpen = true;
            
            Dispatcher.BeginInvoke(System.Windows.Threading.DispatcherPriority.ContextIdle,
                new Action(() => txtBox.Focus()));
        }

        private void txtBox_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                addNewEntry();
            }
        }
        private void btn_AcceptNewEntry_Click(object sender, RoutedEventArgs e)
        {
            addNewEntry();
        }
        /// <summary>
        /// Shared by the accept button and the Enter key. The popup closes on a missing list, empty
        /// text, or a null result. It stays open only when non-string items have no converter
        /// handler.
        /// </summary>
        private void addNewEntry()
        {
            if (ItemsSource == null)
            {
                popup.IsOpen = false;
                return;
            }

            if (string.IsNullOrEmpty(txtBox.Text))
            {
                popup.IsOpen = false;
                return;
            }

            // Returns without closing the popup, so the typed text stays visible.
            if (!itemsSourceItemsAreStrings && returnObjectFromTextEventSubscribed == false)
                return;

            // The event is raised even for string lists, but its ReturnObject is then ignored.
            ReturnObjectFromTextEventArgs a = raiseReturnObjectFromTextEvent(txtBox.Text);
            // For example, with a List<string> {"a"} and text "b", "b" is added and selected. With
            // a list of custom objects, the handler's object is used.
            object itemToAdd =  itemsSourceItemsAreStrings ? txtBox.Text: a.ReturnObject;

            if (itemToAdd == null)
            {
                popup.IsOpen = false;
                return;
            }
            else
            {
                // A duplicate is not added again, but it still gets selected below.
                if (!ItemsSource.Contains(itemToAdd))
                {
                    ItemsSource.Add(itemToAdd);
                }
            }

            popup.IsOpen = false;
            // Selecting through the combo box triggers comboBox_SelectionChanged, which raises
            // this control's SelectionChanged.
            comboBox.SelectedItem = itemToAdd;
        }

        private bool itemsSourceItemsAreStrings
        {
            get
            {
                // An empty list counts as all strings only when its element type can hold a
                // string, so typed text is added directly.
                if (ItemsSource.Count == 0)
                {
                    // Looks for an IList<T> interface on the list. A non-generic list such as
                    // ArrayList yields null and counts as string-capable.
                    Type listType = ItemsSource.GetType().GetInterfaces().FirstOrDefault(i => i.IsGenericType && i.GetGenericTypeDefinition() == typeof(IList<>));
                    // An empty List<int> gives false because int cannot hold a string. An empty
                    // List<object> or List<string> gives true.
                    return listType == null || listType.GetGenericArguments()[0].IsAssignableFrom(typeof(string));
                }
                // OfType skips nulls and non-strings. For example, {"a", 3} gives 1 against 2, so
                // false, and a list containing null is also not all strings.
                return ItemsSource.OfType<string>().Count() == ItemsSource.Count;
            }
        }

        private void popup_Closed(object sender, EventArgs e)
        {
            // Clears the entry so that the next opening starts empty.
            txtBox.Text = "";
        }
        /// <summary>
        /// The clicked element's DataContext is taken as the item to remove. IList.Remove drops
        /// only its first occurrence.
        /// </summary>
        private void btn_RemoveFromList_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement frameworkElement = sender as FrameworkElement;
            if (frameworkElement == null)
            {
                return;
            }
            object dataContext = frameworkElement.DataContext;
            if (dataContext == null)
            {
                return;
            }
            ItemsSource.Remove(dataContext);
        }
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

            // Re-raises the inner combo box's removed and added items under this control's own
            // routed event.
            SelectionChangedEventArgs args = new SelectionChangedEventArgs(SelectionChangedEvent, e.RemovedItems, e.AddedItems);
            RaiseEvent(args);
        }
        #endregion
        #region Dependency properties


        public static readonly DependencyProperty ItemsSourceProperty =
            DependencyProperty.Register("ItemsSource",
                typeof(IList),
                typeof(DynamicListDropDown),
                new PropertyMetadata(null));

        /// <summary>
        /// SelectedItem and SelectedValue bind two-way by default, so plain bindings write
        /// selections back.
        /// </summary>
        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem",
                typeof(object),
                typeof(DynamicListDropDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty SelectedValueProperty =
            DependencyProperty.Register("SelectedValue",
                typeof(object),
                typeof(DynamicListDropDown),
                new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty DisplayMememberPathProperty =
            DependencyProperty.Register("DisplayMememberPath",
                typeof(string),
                typeof(DynamicListDropDown),
                new PropertyMetadata(null));

        public static readonly DependencyProperty SelectedValuePathProperty =
            DependencyProperty.Register("SelectedValuePath",
                typeof(string),
                typeof(DynamicListDropDown),
                new PropertyMetadata(null));

        /// <summary>
        /// Defaults are Top for the vertical alignment and Left for the horizontal alignment.
        /// </summary>
        public static readonly DependencyProperty VerticalContentAlignmentProperty =
            DependencyProperty.Register("VerticalContentAlignment",
                typeof(VerticalAlignment),
                typeof(DynamicListDropDown),
                new PropertyMetadata(VerticalAlignment.Top));

        public static readonly DependencyProperty HorizontalContentAlignmentProperty =
            DependencyProperty.Register("HorizontalContentAlignment",
                typeof(HorizontalAlignment),
                typeof(DynamicListDropDown),
                new PropertyMetadata(HorizontalAlignment.Left));


        #endregion
    }



}
