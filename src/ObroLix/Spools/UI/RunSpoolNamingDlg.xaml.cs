/*
 * Asks for a spool name, rejects one already used by the model's existing spools, and writes the
 * accepted, trimmed name back into the data model.
 */
using System;
using System.Windows;
using System.Windows.Input;
using ObroLix.BRADELIA.WPF.Controls;
using ObroLix.Spools;

namespace ObroLix.Spools.UI
{
    using EvteRex.Extensions;

    /// <summary>
    /// Interaction logic for RunSpoolNamingDlg.xaml
    /// </summary>
    public partial class RunSpoolNamingDlg : BIMProWindow
    {
        private RunSpoolNaming_DataModel DataModel { get; set; }

        internal RunSpoolNamingDlg(RunSpoolNaming_DataModel dataModel)
        {
            this.DataModel = dataModel;
            InitializeComponent();

            tbSpoolName.Focus();

            this.DataContext = this.DataModel;
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Trimmed, so surrounding spaces neither affect the duplicate check nor end up in the
            // stored name.
            string sSpoolName = tbSpoolName.Text.Trim();

            // IgnorableNames is passed along to the check. On a clash, a warning is shown and the
            // dialog stays open.
            if (Spooling.SpoolHelpers.IsSpoolNameInUse(this.DataModel.ExistingSpools, this.DataModel.IgnorableNames, sSpoolName))
            {
                System.Windows.MessageBox.Show("Spool name (" + sSpoolName + ") already exists!  Please use a different name.", "Invalid Spool Name", MessageBoxButton.OK, MessageBoxImage.Warning);
                return;
            }

            DataModel.SpoolName = sSpoolName;
            DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            // Closes without DialogResult, so ShowDialog returns false and SpoolName is left
            // unchanged.
            this.Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter : 
                    // Enter submits only while the model reports a valid name. btnOK_Click itself
                    // does not test IsSpoolNameValid.
                    if (this.DataModel.IsSpoolNameValid)
                    {
                        btnOK_Click(sender, e);
                    }
                    break;

                case Key.Escape : 
                    btnCancel_Click(sender, e);
                    break;
            }
        }
    }
}
