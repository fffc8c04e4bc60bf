/*
 * A user control that exposes label content, an item source, a selected item and an enabled flag
 * as dependency properties, so a containing view can set or bind them like built-in properties;
 * the constructor loads the control's markup.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Calrerel.BRATERIO.Revit.UserControls
{
    public partial class LabeledComboBox : UserControl
    {



        /// <summary>
        /// Registered with no metadata, so the default is null; the registered name has to match
        /// the wrapper property, since bindings find the property by that name.
        /// </summary>
        public static readonly DependencyProperty LabelContentProperty =
            DependencyProperty.Register("LabelContent", typeof(object), typeof(LabeledComboBox));

        public object LabelContent
        {
            get { return GetValue(LabelContentProperty); }
            set { SetValue(LabelContentProperty, value); }
        }

        public static readonly DependencyProperty ComboBoxItemsSourceProperty =
            DependencyProperty.Register("ComboBoxItemsSource", typeof(System.Collections.IEnumerable), typeof(LabeledComboBox));

        public System.Collections.IEnumerable ComboBoxItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ComboBoxItemsSourceProperty); }
            set { SetValue(ComboBoxItemsSourceProperty, value); }
        }



        /// <summary>
        /// Default null; the change callback is empty, so setting a selection runs no code here.
        /// </summary>
        public static readonly DependencyProperty ComboBoxSelectedItemProperty =
                    DependencyProperty.Register("ComboBoxSelectedItem", typeof(object), typeof(LabeledComboBox), new PropertyMetadata(null, (s, e) => { }));

        public object ComboBoxSelectedItem
        {
            get { return GetValue(ComboBoxSelectedItemProperty); }
            set { SetValue(ComboBoxSelectedItemProperty, value); }
        }

        /// <summary>
        /// Defaults to true, so the combo box stays enabled unless a caller sets false.
        /// </summary>
        public static readonly DependencyProperty ComboBoxIsEnabledProperty =
                    DependencyProperty.Register("ComboBoxIsEnabled", typeof(bool), typeof(LabeledComboBox), new PropertyMetadata(true));


        public bool ComboBoxIsEnabled
        {
            get { return (bool)GetValue(ComboBoxIsEnabledProperty); }
            set { SetValue(ComboBoxIsEnabledProperty, value); }
        }



        public LabeledComboBox()
        {
            InitializeComponent();
        }
    }
}
