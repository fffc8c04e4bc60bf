/*
 * Single quick hanger dialog bound to the passed view model; the caller learns the outcome from
 * Save and PlaceHangers after it closes.
 */
using HangerWorksPro.ViewModels;
using ObroLix.BRADELIA.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace HangerWorksPro.UI
{
    /// <summary>
    /// Interaction logic for QuickHangerSingleDlg.xaml
    /// </summary>
    public partial class QuickHangerSingleDlg : BIMProWindow
    {
        public bool Save { get; private set; } = false;
        /// <summary>
        /// PlaceHangers is only set together with Save, so when it is true Save is also true.
        /// </summary>
        public bool PlaceHangers { get; private set; } = false;

        public QuickHangerSingleDlg( QuickHangerSingle_ViewModel quickHangerSingle_ViewModel )
        {
            // Assigned before the XAML loads.
            DataContext = quickHangerSingle_ViewModel;

            InitializeComponent( );
        }

        public void btn_SaveAndClose_Click( object sender , RoutedEventArgs e )
        {
            Save = true;
            Close( );
        }

        public void btn_SaveAndPlace_Click( object sender , RoutedEventArgs e )
        {
            Save = true;
            PlaceHangers = true;
            Close( );
        }
    }
}
