/*
 * Collects a new job's name and number in a modal dialog and hands the job back only when it
 * passes validation and is not already stored. The constructor creates an empty job and wraps it
 * in the view the window binds to. ok_Click checks the view's validity flag and the stored jobs
 * before setting DialogResult to true.
 */
using Autodesk.Revit.UI;
using ObroLix.ProjectManagement.Views;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Starts = PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement.UI
{
    /// <summary>
    /// Interaction logic for RunJobsAddJobDlg.xaml
    /// </summary>
    public partial class RunJobsAddJobDlg
    {
        internal Starts.Job Job { get; set; }
        internal ProjectManagement.Views.RunJobsAddJobView View { get; set; }

        internal RunJobsAddJobDlg()
        {
            this.Job = new Starts.Job();
            this.View = new ProjectManagement.Views.RunJobsAddJobView(this.Job);

            this.InitializeComponent();
            // Focus must come after InitializeComponent, which creates the title box.
            this.tbJobTitle.Focus();

            this.DataContext = this.View;
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                // Enter anywhere in the window acts like OK, so the same validation and duplicate
                // checks apply.
                case Key.Enter:
                    this.ok_Click(sender, e);
                    break;

                case Key.Escape:
                    this.cancel_Click(sender, e);
                    break;
            }
        }

        private void ok_Click(object sender, RoutedEventArgs e)
        {
            string jobName = this.Job.JobName;
            string jobNumber = this.Job.JobNumber;

            if (View.IsJobValid == false)
            {
                TaskDialog.Show("Invalid Job Name or Number", "Please enter a valid Name and Number and try again.");
                return;
            }

            // A job counts as a duplicate only when both name and number match exactly, so the
            // same name with a different number passes.
            if (Starts.Job.GetMany().Any(p => p.JobName.Equals(jobName) && p.JobNumber.Equals(jobNumber)))
            {
                TaskDialog.Show("Duplicate Job Name and Number", "Another Job with the same name and number already exists, please pick a new Name or Number and try again.");
                return;
            }

            this.Job = this.View.Job;
            this.DialogResult = true;
            this.Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is not set to true here, so the caller's check for true skips the new
            // job.
            this.Close();
        }
    }
}
