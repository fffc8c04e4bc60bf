/*
 * Code-behind for the label-generation dialog bound to a GenerateLabelsVM. The generate button
 * closes the dialog with a true result only when the view model is valid and at least one report
 * template is selected. Otherwise it plays the error sound, and a missing selection also shows an
 * error message first. The browse button picks the output folder and writes it back to the view
 * model.
 */
using System.Linq;
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ObroLix.HELPERS.Application;
using ObroLix.BRADELIA.WPF.Controls;
using MelleVik.HELPERS.ViewModels;

namespace ObroLix.BRATERIO.Revit.Views
{
    /// <summary>
    /// Interaction logic for GenerateLabelsView.xaml
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "InconsistentNaming")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "<Pending>")]
    public partial class GenerateLabelsView : BIMProWindow
    {
        private GenerateLabelsVM model;
        /// <summary>
        /// Read from DataContext on each access until that yields a GenerateLabelsVM, then cached,
        /// so a later DataContext change is not picked up.
        /// </summary>
        public GenerateLabelsVM Model { get { if (model == null) { model = this.DataContext as GenerateLabelsVM; } return model; } }

        public GenerateLabelsView()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {

        }

        private void GenerateReportButton_Click(object sender, RoutedEventArgs e)
        {

            // && short-circuits, so the template check and its message box run only when the view
            // model is valid; an invalid model only beeps.
            if(Model.IsValid() && ValidateSelectedReports())
            {
                this.DialogResult = true;
            }
            else
            {
                SystemSounds.Hand.Play();
            }
        }

        /// <summary>
        /// Only let it generate a report if at least one item has been selected
        /// </summary>
        private bool ValidateSelectedReports()
        {
            // A null list and a list with nothing selected are treated alike and block generation.
            if(Model.ReportItemList == null || !Model.ReportItemList.Any(x => x.IsSelected))
            {
                FabPro1.MessageBoxShow("Please select at least one report template.", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            (sender as TextBox).SelectAll();
        }

        private void BrowseFolderButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            // The folder dialog opens at the current output folder; any result other than OK
            // leaves the view model unchanged.
            fbd.SelectedPath = this.Model.ReportOutputFolder;
            fbd.ShowNewFolderButton = true;
            fbd.Description = "Specify Output Folder";
            System.Windows.Forms.DialogResult result = fbd.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.Model.ReportOutputFolder = fbd.SelectedPath;
            }
        }
    }
}
