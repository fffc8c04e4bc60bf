/*
 * User control that shows a set of custom column mapping rules. It exposes a bindable
 * ColumnMappings collection for its XAML and opens the links inside it with the system's default
 * handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using EvteRex.DataModels.ColumnMapper;
using EvteRex.Extensions;

namespace EvteRex.UI.ColumnMapper
{
    /// <summary>
    /// Interaction logic for ColumnMapperTabContent.xaml
    /// </summary>
    public partial class ColumnMapperTabContent : UserControl
    {
        public ColumnMapperTabContent()
        {
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
        /// <summary>
        /// Registered so a parent can bind a rule collection to the control. The default is null
        /// until something is bound.
        /// </summary>
        public static readonly DependencyProperty ColumnMappingsProperty =
           DependencyProperty.Register("ColumnMappings", typeof(ObservableCollection< CustomColumnMapRule_ViewModel>), typeof(ColumnMapperTabContent), new PropertyMetadata(null));

        public ObservableCollection< CustomColumnMapRule_ViewModel> ColumnMappings
        {
            get { return (ObservableCollection< CustomColumnMapRule_ViewModel>)GetValue(ColumnMappingsProperty); }
            set { SetValue(ColumnMappingsProperty, value); }
        }
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            // With UseShellExecute on, the URI is opened by the shell with the registered default
            // program instead of being run as an executable path.
            Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
            // Marking the event handled stops it from going on to other handlers, such as the
            // hyperlink's own navigation.
            e.Handled = true;
        }
    }
}
