/*
 * Code-behind for the point-export dialog, whose DataContext is an ExportPointVM. A save-file
 * dialog picks the CSV output path and writes it back to the view model. The generate button
 * closes the dialog with a true result only when the view model reports itself valid, and
 * otherwise plays the error sound.
 */
using System.Media;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ObroLix.BRADELIA.WPF.Controls;
using MelleVik.HELPERS.ViewModels;

namespace ObroLix.BRATERIO.Revit.Views
{
    /// <summary>
    /// Interaction logic for ExportPointView.xaml
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("ReSharper", "InconsistentNaming")]
    public partial class ExportPointView : BIMProWindow
    {
        private ExportPointVM _Model;
        /// <summary>
        /// Read from DataContext on each access until that yields an ExportPointVM; after that the
        /// cached instance is returned, so a later DataContext change is not picked up.
        /// </summary>
        internal ExportPointVM Model { get { if (_Model == null) { _Model = this.DataContext as ExportPointVM; } return _Model; } }

        public ExportPointView()
        {
            this.InitializeComponent();
        }

        private void BrowseFileButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.SaveFileDialog sfd = new System.Windows.Forms.SaveFileDialog();
            sfd.Filter = "CSV Files (*.csv)|*.csv";
            sfd.FilterIndex = 1;
            sfd.Title = "Specify Output File Name";
            sfd.FileName = this.Model.OutputFilePath;
            sfd.InitialDirectory = this.Model.OutputFilePath;
            System.Windows.Forms.DialogResult result = sfd.ShowDialog();
            // Any result other than OK, such as cancelling, leaves the output path unchanged.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                this.Model.OutputFilePath = sfd.FileName;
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
            (sender as TextBox).SelectAll();
        }
    }
}
