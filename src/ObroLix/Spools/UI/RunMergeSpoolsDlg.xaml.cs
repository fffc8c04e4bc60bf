/*
 * Hosts the spool merge view model as the window's data context and forwards the button clicks to
 * it.
 */
using System.Windows;
using System.Windows.Controls;
using ObroLix.BRADELIA.WPF.Controls;
using ObroLix.Spools;

namespace ObroLix.Spools.UI
{
    using EvteRex.Extensions;

    /// <summary>
    /// Interaction logic for RunMergeSpoolsDlg.xaml
    /// </summary>
    public partial class RunMergeSpoolsDlg : BIMProWindow
    {
        private Spooling.SpoolMergerViewModel dataModel;
        public RunMergeSpoolsDlg(Spooling.SpoolMergerViewModel dataModel)
        {
            this.dataModel = dataModel;
            // DataContext and the merged resources are set before InitializeComponent, so they
            // exist while the XAML loads.
            DataContext = dataModel;
            this.MergeBradeLiaResourceDictionary();
            InitializeComponent();
        }
        private void ok_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            // Null when nothing is selected or the item is not a string; that value goes to
            // MergeSpools as is.
            string spoolname = spoolNamesList.SelectedItem as string;
            this.dataModel.MergeSpools(spoolname);
        }
        private void selectSpools_Click(object sender, RoutedEventArgs e)
        {
            // Reports success to the caller before asking the model to pick more spools.
            this.DialogResult = true;
            this.dataModel.SelectAdditionalSpools();
        }
        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
