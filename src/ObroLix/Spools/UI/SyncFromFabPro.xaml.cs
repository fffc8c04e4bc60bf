/*
 * A window over a SyncFabProModel that relays its buttons to the model: select-all goes through
 * the model's command table, while CSV export and conflict resolution are called directly.
 */
namespace ObroLix.Spools.UI
{
    using System.Windows;
    using ObroLix.BRADELIA.WPF.Controls;

    /// <summary>
    /// Interaction logic for SyncFromFabPro.xaml
    /// </summary>
    public partial class SyncFromFabPro : BIMProWindow
    {
        public Spooling.SyncFabProModel<object> DataModel;

        public SyncFromFabPro(Spooling.SyncFabProModel<object> model)
        {
            this.InitializeComponent();
            this.DataModel = model;
            this.DataContext = this.DataModel;
        }

        private void selectAll_Click(object sender, RoutedEventArgs e)
        {
            var cmd = "Select All";

            // Does nothing if the model registered no command under this key.
            if (this.DataModel.Commands.ContainsKey(cmd))
            {
                this.DataModel.Commands[cmd].Invoke();
            }
        }

        private void close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void exportToCSV_Click(object sender, RoutedEventArgs e)
        {
            this.DataModel.exportToCSV(sender, e);
        }

        private void resolveSelectedConflicts_Click(object sender, RoutedEventArgs e)
        {
            // Closes only when resolution returns false; a true result leaves the window open.
            if (!this.DataModel.resolveSelectedConflicts(sender, e))
            {
                this.Close();
            }
        }
    }
}
