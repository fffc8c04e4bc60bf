/*
 * Code-behind for a dropdown control where the user picks a BIM parameter and source filters, and
 * each choice is pushed into the CustomColumnMapRule_ViewModel found in DataContext. Every handler
 * does nothing unless DataContext is that view model type. The parameter list sits in a popup
 * named "Popup_BIMParams" inside a ComboBox template: a click opens it and a selection closes it.
 * Once the control has loaded, it also listens to mouse presses on its window and closes the first
 * popup in its own visual tree when a click lands outside that popup.
 */
using ObroLix.BRADELIA.WPF;
using ObroLix.BRADELIA.WPF.Controls;
using EvteRex.DataModels.ColumnMapper;
using System;
using System.Windows;
using System.Windows.Input;
using EvteRex.Extensions;
using System.Windows.Controls;
using System.Windows.Media;
using static EvteRex.Extensions.WPFExtensions;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Linq;

namespace EvteRex.UI.ColumnMapper
{
    /// <summary>
    /// Interaction logic for BIMParamsDropdown.xaml
    /// </summary>
    public partial class BIMParamsDropdown : UserControl
    {
        public BIMParamsDropdown()
        {
            // The shared resource dictionary is merged before InitializeComponent so the XAML can
            // resolve those resources as it loads.
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }

        private void BIMParam_SelectionChanged(object sender, RoutedEventArgs e)
        {
            var comboBox = sender as ComboBox;

            // SelectedIndex -1 means no item is selected, so a cleared selection never overwrites
            // the view model's parameter.
            if (comboBox != null && comboBox.SelectedIndex != -1)
            {
                var viewModel = DataContext as CustomColumnMapRule_ViewModel;
                if (viewModel != null)
                {
                    viewModel.SelectedBIMParameter = comboBox.SelectedValue as BIMColumnParameter;
                    // The sender here is the ComboBox itself, so EnablePopup finds its popup
                    // directly and closes it once a pick is made.
                    EnablePopup(sender, false);
                }
            }
        }

        private void SearchTextChanged_BIMParams(object sender, TextChangedEventArgs e)
        {
            var viewModel = DataContext as CustomColumnMapRule_ViewModel;
            if (viewModel != null)
            {
                viewModel.FilterParams();
                var textBox = sender as TextBox;
                if (textBox != null)
                {
                    // Focus is put back on the search box after the list is filtered, so the user
                    // can keep typing.
                    textBox.Focus();
                }
            }
        }

        private void sourceDropdown_SelectionChanged(object sender, SelectedItemsChangedEventArgs e)
        {
            var viewModel = DataContext as CustomColumnMapRule_ViewModel;
            if (viewModel != null)
            {
                var multiSelectBox = sender as MultiSelectBox;
                if (multiSelectBox != null)
                {
                    // The box's DisplayText string is what gets passed on, not a collection of
                    // selected items.
                    viewModel.SelectSourceAndFilter(multiSelectBox.DisplayText);
                }
            }
        }

        #region Popup

        public void EnablePopup(object sender, bool isEnabled)
        {
            // The sender may be the ComboBox or an element inside it, as with MouseDown_Selected;
            // in the second case the nearest ComboBox ancestor in the visual tree is used.
            var comboBox = (sender as ComboBox) ?? FindParent<ComboBox>(sender as DependencyObject);
            // The popup is looked up by name in the ComboBox's control template; if no ComboBox or
            // popup is found, nothing changes.
            var popup = comboBox?.Template.FindName("Popup_BIMParams", comboBox) as Popup;
            if (popup != null)
            {
                popup.IsOpen = isEnabled;
            }
        }
        public void MouseDown_Selected(object sender, RoutedEventArgs e)
        {
            EnablePopup(sender, true);
        }

        /// <summary>
        /// Climbs the visual tree one parent at a time and returns the nearest ancestor of type T.
        /// </summary>
        private T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject is T parent)
            {
                return parent;
            }
            else
            {
                return FindParent<T>(parentObject);
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            var window = Window.GetWindow(this);
            // The tunnelling PreviewMouseDown on the whole window sees every click in the window
            // before the element under the mouse handles it.
            window.PreviewMouseDown += UserControl_PreviewMouseDown;
        }
        private void UserControl_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var popup = FindPopup(this);
            if (popup != null)
            {
                if (!IsClickInsidePopup(popup, e))
                {
                    popup.IsOpen = false;
                }
            }
        }

        /// <summary>
        /// Depth-first, pre-order search that returns the first Popup in the subtree, or null if
        /// there is none.
        /// </summary>
        private Popup FindPopup(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                if (child is Popup popup)
                {
                    return popup;
                }
                var childPopup = FindPopup(child);
                if (childPopup != null)
                {
                    return childPopup;
                }
            }
            return null;
        }

        private bool IsClickInsidePopup(Popup popup, MouseButtonEventArgs e)
        {
            // The rectangle is the child's rendered size in its own coordinates, so with a 200x300
            // child a click at (-5, 40) falls outside and closes the popup.
            Point position = e.GetPosition(popup.Child);
            Rect popupRect = new Rect(0, 0, popup.Child.RenderSize.Width, popup.Child.RenderSize.Height);
            return popupRect.Contains(position);
        }
        #endregion

    }
}
