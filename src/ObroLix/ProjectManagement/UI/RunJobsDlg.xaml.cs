/*
 * Lets the user pick a stored job, optionally add a new one, and choose whether to associate with
 * BIM 360 and override project info. The constructor seeds the view with the current job's id and
 * the saved association flag. ok_Click copies the selected job and both flags into properties that
 * the caller reads after DialogResult becomes true. Adding a job opens the add-job dialog, stores
 * the result and selects it in the list.
 */
using Autodesk.Revit.UI;
using ObroLix.ProjectManagement.Views;
using System.Windows;
using System.Windows.Input;
using ObroLix.HELPERS.Application;
using Starts = PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement.UI
{
    /// <summary>
    /// Interaction logic for RunJobsDlg.xaml
    /// </summary>
    public partial class RunJobsDlg
    {
        internal ProjectManagement.Views.RunJobsView View { get; set; }

        internal Starts.Job SelectedJob { get; set; }
        internal bool AssociateWithBim360 { get; set; }
        internal bool OverrideProjectInfo { get; set; }

        internal RunJobsDlg(Starts.Job job, bool isBIM360Project)
        {
            // The saved association flag is read only for BIM 360 projects, and the cast expects
            // the stored setting to be a bool.
            bool associatedWithBim360 = isBIM360Project
                ? (bool)BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.AssociatedWithBim360)
                : false;

            this.View = new ProjectManagement.Views.RunJobsView(job?.Id);
            // This is set before DataContext is assigned, so the binding starts with the stored
            // value.
            this.View.AssociateWithBim360 = associatedWithBim360;

            this.InitializeComponent();
            this.associateWithBim360.IsEnabled = isBIM360Project;
            this.associateWithBim360.Visibility = Visibility.Hidden;
            this.DataContext = this.View;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            if (this.jobs.SelectedIndex == -1)
            {
                TaskDialog.Show("Job Not Selected", "Pick a Job and try again");
                return;
            }

            SelectedJob = this.jobs.SelectedItem as Starts.Job;
            AssociateWithBim360 = View.AssociateWithBim360;
            OverrideProjectInfo = View.OverrideProjectInfo;

            this.DialogResult = true;
            this.Close();
        }

        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            View.RefreshJobs();
        }

        private void addJob_Click(object sender, RoutedEventArgs e)
        {
            ProjectManagement.UI.RunJobsAddJobDlg RJAJDlg = new RunJobsAddJobDlg();
            RJAJDlg.ShowDialog();
            if (RJAJDlg.DialogResult == true)
            {
                // PostOne returns the stored job, and a null return is treated as a failed save,
                // so nothing is listed.
                Starts.Job job = Starts.Job.PostOne(RJAJDlg.Job);
                if (job == null)
                {
                    TaskDialog.Show("Job Not Added", "The job could not be saved. Try again");
                    return;
                }
                // The stored job's id is copied to the local job before it is listed.
                RJAJDlg.Job.Id = job == null ? 0 : job.Id;
                // The new job is appended to the bound list and selected without reloading the
                // whole list from the store.
                View.JobViews.Add(RJAJDlg.Job);
                this.jobs.SelectedItem = RJAJDlg.Job;
            }
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }
    }
}
