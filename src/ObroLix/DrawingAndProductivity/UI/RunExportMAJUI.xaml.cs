/*
 * A dialog that binds an ExportMAJDataModel as its DataContext and closes with a true DialogResult
 * when the export button is pressed.
 */
using EvteRex.DataModels.DrawingAndProductivity;
using System.Windows;
using System.Windows.Controls;

namespace ObroLix.DrawingAndProductivity.UI
{
    /// <summary>
    /// Interaction logic for Run_ExportMAJ.xaml
    /// </summary>
    public partial class RunExportMAJDlg : ObroLix.BRADELIA.WPF.Controls.BIMProWindow
    {
        public ExportMAJDataModel DataModel { get; set; }

        internal RunExportMAJDlg(ExportMAJDataModel dataModel)
        {
            InitializeComponent();
            DataModel = dataModel;
            DataContext = DataModel;
        }

        private void btn_ExportMAJ_Click(object sender, RoutedEventArgs e)
        {
            // Any other way of closing leaves ShowDialog returning false, so the caller only
            // exports on this path.
            DialogResult = true;
            Close();
        }
    }
}
