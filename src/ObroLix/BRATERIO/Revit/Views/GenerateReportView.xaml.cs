/*
 * Code-behind for the report-generation dialog bound to a GenerateReportVM. A folder browser sets
 * the report output folder on the view model, and text boxes select their contents on focus. The
 * generate button closes the dialog with a true result only when the view model is valid, and
 * otherwise plays the error sound.
 */
using ObroLix.BRADELIA.WPF.Controls;
using System.Windows;
using ObroLix.HELPERS.Application;
using MelleVik.HELPERS.ViewModels;
using System.Windows.Input;
using System.Media;

namespace ObroLix.BRATERIO.Revit.Views
{
    /// <summary>
    /// Interaction logic for GenerateReportView.xaml
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "InconsistentNaming")]
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "ArrangeAccessorOwnerBody")]
    public partial class GenerateReportView : BIMProWindow
    {
        private GenerateReportVM _Model;
        /// <summary>
        /// Read from DataContext on each access until that yields a GenerateReportVM, then cached,
        /// so a later DataContext change is not picked up.
        /// </summary>
        internal GenerateReportVM Model { get { if (_Model == null) { _Model = this.DataContext as GenerateReportVM; } return _Model; } }
        public GenerateReportView()
        {
            this.InitializeComponent();
        }

        private void BrowseFolderButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog fbd = new System.Windows.Forms.FolderBrowserDialog();
            fbd.SelectedPath = this.Model.ReportOutputFolder;
            fbd.ShowNewFolderButton = true;
            fbd.Description = "Specify Output Folder";
            // ShowDialog blocks until the folder browser closes; any result other than OK keeps
            // the current folder.
            System.Windows.Forms.DialogResult result = fbd.ShowDialog();
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.Model.ReportOutputFolder = fbd.SelectedPath;
            }
        }

        private void GenerateReportButton_Click(object sender, RoutedEventArgs e)
        {
            if(this.Model.IsValid()) { this.DialogResult = true; }
            else { SystemSounds.Hand.Play(); }
        }

        /// <summary>
        /// Selecting all text on focus lets typed input replace the existing value.
        /// </summary>
        private void TextBox_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
        {
            (sender as System.Windows.Controls.TextBox).SelectAll();
        }
    }
}
