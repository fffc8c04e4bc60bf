/*
 * Collects a renumber prefix and number in a window bound to the shared reporting view model, and
 * closes with a true result only when both inputs pass validation.
 */
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Maths.Units;
using System.Windows;
using System.Windows.Controls;

namespace FieldPoints.UI
{
    /// <summary>
    /// Interaction logic for PointRenumberDlg.xaml
    /// </summary>
    public partial class PointRenumberDlg : BIMProWindow
    {
        private PointReportingViewModel ViewModel;
        public PointRenumberDlg(PointReportingViewModel viewModel)
        {
            ViewModel = viewModel;
            InitializeComponent();
            DataContext = viewModel;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (string.IsNullOrWhiteSpace(prefix.Text) || string.IsNullOrWhiteSpace(number.Text))
            {
                System.Windows.Forms.MessageBox.Show("Prefix and Number cannot be blank");
                return;
            }

            int parsedNumber;
            // int.TryParse accepts a leading sign and surrounding spaces, so "-5" passes while
            // "12a" or "3.0" is rejected.
            if (!int.TryParse(number.Text, out parsedNumber))
            {
                System.Windows.Forms.MessageBox.Show("Number must be an integer");
                return;
            }

            // Setting DialogResult on a window shown with ShowDialog closes it and returns true to
            // the caller.
            DialogResult = true;
        }
    }
}
