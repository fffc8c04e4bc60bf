/*
 * Hosts the upload dialog over a data model that supplies its bound data and performs the adds,
 * duplicates and deletes on its view lists. Push and Enter close with DialogResult true, Escape
 * closes with false, and the closing handler has the model update and serialize its settings. The
 * buttons pass the selected rows of the project list or the spooling list to the model one at a
 * time.
 */
using ObroLix.ProjectManagement.DataModel;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ObroLix.ProjectManagement.UI
{
    /// <summary>
    /// Interaction logic for RunUploadDataDlg.xaml
    /// </summary>
    public partial class RunUploadDataDlg
    {
        internal IUploadDataDataModel DataModel;

        internal RunUploadDataDlg(IUploadDataDataModel dataModel)
        {
            // The data context is set before InitializeComponent so bindings resolve against the
            // model from the start.
            this.DataContext = this.DataModel = dataModel;

            this.InitializeComponent();
        }

        private void push_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
            this.Close();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch(e.Key)
            {
                case Key.Enter:
                    this.push_Click(sender, e);
                    break;

                case Key.Escape:
                    this.DialogResult = false;
                    this.Close();
                    break;
            }
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // This handler ignores DialogResult, so settings are saved on push and on cancel
            // alike.
            this.DataModel.UpdateSettingsAndSerialize();
        }

        private void btn_Add_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (this.projectViews.SelectedItems.Count == 0)
                {
                    MessageBox.Show("Please select one or more rows to add", "Error");
                    return;
                }
                // Selected rows are copied to a list first, so the loop does not enumerate the
                // live selection while the model changes its collections. OfType drops rows of any
                // other type.
                foreach (ViewView view in this.projectViews.SelectedItems.OfType<ViewView>().ToList())
                {
                    this.DataModel.AddView(view);
                }
            }
            catch (Exception ex)
            {
                // Errors while adding are logged and not rethrown, so the dialog stays open.
                BradeLia.Logging.Log.Instance.Error(ex);
            }
        }

        private void btn_Duplicate_Click(object sender, RoutedEventArgs e)
        {
            if (this.projectViews.SelectedItems.Count == 0)
            {
                MessageBox.Show("Please select one or more rows to remove", "Error");
                return;
            }
            foreach (ViewView spoolview in this.projectViews.SelectedItems.OfType<ViewView>().ToList())
            {
                this.DataModel.DuplicateView(spoolview);
            }
        }

        private void btn_Remove_Click(object sender, RoutedEventArgs e)
        {
            // The model is taken from the clicked button's data context rather than from
            // DataModel, yet deletion still goes through DataModel.
            var udm = (sender as System.Windows.Controls.Button)?.DataContext as UploadDataDataModel_Revit;
            // Intersect keeps only selected rows that really are in the spooling list. The result
            // is copied to a list before any view is deleted.
            var toDelete = udm.SpoolingViewViews.Intersect(this.spoolingViews.SelectedItems.OfType<ViewView>().ToList()).ToList();
            if (toDelete.Count() == 0)
            {
                MessageBox.Show("Please select one or more rows to remove", "Error");
                return;
            }
            foreach (ViewView view in toDelete)
            {
                this.DataModel.DeleteView(view);
            }
        }
    }
}
