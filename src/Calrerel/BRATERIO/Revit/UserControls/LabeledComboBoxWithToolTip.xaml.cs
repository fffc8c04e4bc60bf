/*
 * Registers the same four bindable dependency properties as the plain labeled combo box, but with
 * this control as owner, so the two types keep separate registrations; the constructor loads this
 * control's own markup.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Calrerel.BRATERIO.Revit.UserControls
{
    public partial class LabeledComboBoxWithToolTip : UserControl
    {



        public static readonly DependencyProperty LabelContentProperty =
            DependencyProperty.Register("LabelContent", typeof(object), typeof(LabeledComboBoxWithToolTip));

        /// <summary>
        /// Wrappers only call GetValue and SetValue, because WPF bindings and XAML write the
        /// dependency property directly and skip the wrapper, so logic added here would not run for
        /// them.
        /// </summary>
        public object LabelContent
        {
            get { return GetValue(LabelContentProperty); }
            set { SetValue(LabelContentProperty, value); }
        }

        /// <summary>
        /// Typed as the non-generic IEnumerable, so any collection fits, including a list of
        /// ComboBoxItemWithTooltip objects.
        /// </summary>
        public static readonly DependencyProperty ComboBoxItemsSourceProperty =
            DependencyProperty.Register("ComboBoxItemsSource", typeof(System.Collections.IEnumerable), typeof(LabeledComboBoxWithToolTip));

        public System.Collections.IEnumerable ComboBoxItemsSource
        {
            get { return (System.Collections.IEnumerable)GetValue(ComboBoxItemsSourceProperty); }
            set { SetValue(ComboBoxItemsSourceProperty, value); }
        }



        public static readonly DependencyProperty ComboBoxSelectedItemProperty =
                    DependencyProperty.Register("ComboBoxSelectedItem", typeof(object), typeof(LabeledComboBoxWithToolTip), new PropertyMetadata(null, (s, e) => { }));

        public object ComboBoxSelectedItem
        {
            get { return GetValue(ComboBoxSelectedItemProperty); }
            set { SetValue(ComboBoxSelectedItemProperty, value); }
        }

        /// <summary>
        /// Default true keeps the combo box enabled until a caller sets false.
        /// </summary>
        public static readonly DependencyProperty ComboBoxIsEnabledProperty =
                    DependencyProperty.Register("ComboBoxIsEnabled", typeof(bool), typeof(LabeledComboBoxWithToolTip), new PropertyMetadata(true));


        public bool ComboBoxIsEnabled
        {
            get { return (bool)GetValue(ComboBoxIsEnabledProperty); }
            set { SetValue(ComboBoxIsEnabledProperty, value); }
        }


        public LabeledComboBoxWithToolTip()
        {
            InitializeComponent();
        }
    }
}
