/*
 * Dialog bound to a BradeLiaUpdates_Model: the confirm button closes it with DialogResult true,
 * and two buttons open the model's download and release-notes addresses through explorer.exe.
 */
using System.Windows;
using System.Windows.Controls;
using ObroLix.BRADELIA.WPF.Controls;
using EvteRex.DataModels.BradeLiaUpdates;
using static EvteRex.Extensions.WPFExtensions;
using System.Windows.Controls.Primitives;
using System.Diagnostics;

namespace EvteRex.UI
{
    public partial class RunBradeLiaUpdatesDlg : BIMProWindow
    {
        internal BradeLiaUpdates_Model DataModel { get; set; }

        internal RunBradeLiaUpdatesDlg(BradeLiaUpdates_Model viewModel)
        {
            // DataContext is assigned after InitializeComponent, and the bindings update when it
            // is set.
            InitializeComponent();
            DataModel = viewModel;
            DataContext = DataModel;
        }

        public void confirmSuppressionTime_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            this.Close();
        }

        private void downloads_Click(object sender, RoutedEventArgs e)
        {
            // explorer.exe is started with DownloadUrl as its command-line argument.
            System.Diagnostics.Process.Start("explorer.exe", DataModel.DownloadUrl);
        }

        private void releaseNotes_Click(object sender, RoutedEventArgs e)
        {
            // The same approach is used for ReleaseNotesUrl.
            System.Diagnostics.Process.Start("explorer.exe", DataModel.ReleaseNotesUrl);
        }
    }
}
