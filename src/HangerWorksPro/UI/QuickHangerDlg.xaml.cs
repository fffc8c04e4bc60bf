/*
 * Quick hanger dialog that binds to the given view model and reports through two flags which
 * button closed it. Both flags start false, so closing by any other route leaves them false; Save
 * and Place also sets PlaceHangers.
 */
using HangerWorksPro.ViewModels;
using ObroLix.BRADELIA.WPF.Controls;
using System.Windows;
using System.Windows.Controls;
using System.Runtime.CompilerServices;

namespace HangerWorksPro.UI
{
    /// <summary>
    /// Interaction logic for QuickHangerDlg.xaml
    /// </summary>
    public partial class QuickHangerDlg : BIMProWindow
    {
        public bool Save { get; private set; } = false;
        public bool PlaceHangers { get; private set; } = false;

        public QuickHangerDlg(QuickHanger_ViewModel quickHanger_ViewModel)
        {
            // Assigned before InitializeComponent, so bindings resolve against the view model from
            // the start.
            DataContext = quickHanger_ViewModel;

            InitializeComponent();
        }

        public void btn_SaveAndClose_Click( object sender , RoutedEventArgs e )
        {
            Save = true;
            Close();
        }

        public void btn_SaveAndPlace_Click( object sender , RoutedEventArgs e )
        {
            Save = true;
            PlaceHangers = true;
            Close();
        }
    }
}
