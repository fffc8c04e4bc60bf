/*
 * Provides a dialog over a ModelMaintenance_ViewModel that is both exposed as FormData and used as
 * the DataContext. Update delegates to FormData.Update, and Close closes the window. StateChanged
 * is hooked before InitializeComponent, and its handler puts a minimized window straight back to
 * Normal, so the dialog cannot stay minimized.
 */
using System.Windows;
using System.Windows.Controls;
using ObroLix.BRADELIA.WPF.Controls;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

namespace EvteRex.Utilities.ModelMaintenance
{
    public partial class ModelMaintenanceDlg : BIMProWindow
    {
        public ModelMaintenance_ViewModel FormData { get; }

        public ModelMaintenanceDlg(
            ModelMaintenance_ViewModel modelMaintenance_ViewModel)
        {
            StateChanged += WindowStateChanged;
            InitializeComponent();

            this.FormData = modelMaintenance_ViewModel;
            this.DataContext = modelMaintenance_ViewModel;

        }

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            FormData.Update();
        }

        private void WindowStateChanged(object sender, System.EventArgs e)
        {
            if (WindowState == System.Windows.WindowState.Minimized)
            {
                WindowState = System.Windows.WindowState.Normal;
            }
        }
    }
}
