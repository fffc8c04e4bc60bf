/*
 * Edits one package, either a new one for a given job or an existing one, through a view bound to
 * the window. Both constructors set IsNewPackage and the package before calling initialize, which
 * must follow InitializeComponent because it touches the name and due-date controls. On OK the
 * view's validity flag is checked first, and only new packages are checked for a name already used
 * in the same job.
 */
using Autodesk.Revit.UI;
using BradeLia.Logging;
using ObroLix.ProjectManagement.Views;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Starts = PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement.UI
{
    /// <summary>
    /// Interaction logic for RunPackagesEditPackageDlg.xaml
    /// </summary>
    public partial class RunPackagesEditPackageDlg
    {
        internal bool IsNewPackage;

        internal Starts.Package Package { get; set; }
        internal ProjectManagement.Views.RunPackagesEditPackageView View { get; set; }

        internal RunPackagesEditPackageDlg(int jobId)
        {
            this.IsNewPackage = true;

            this.Package = new Starts.Package()
            {
                JobId = jobId,
                JobSiteCountry = "United States",
            };
            this.View = new ProjectManagement.Views.RunPackagesEditPackageView(this.Package);

            this.InitializeComponent();
            this.DataContext = this.View;

            this.initialize();
        }

        internal RunPackagesEditPackageDlg(Starts.Package package)
        {
            this.IsNewPackage = false;

            this.Package = package;
            this.View = new ProjectManagement.Views.RunPackagesEditPackageView(this.Package);

            this.InitializeComponent();
            this.DataContext = this.View;

            this.initialize();
        }

        private void initialize()
        {
            // New packages start with today's due date and the first workflow's name, or null when
            // the workflow list is empty.
            if(this.IsNewPackage)
            {
                this.packageName.Focus();
                this.View.DueDate = DateTime.Today;
                this.View.Workflow = this.View.WorkflowViews.FirstOrDefault()?.Name;
            }
            else
            {
                // The name of an existing package cannot be changed here, which is why ok_Click
                // skips the duplicate check for it.
                this.packageName.IsEnabled = false;
                // The date picker falls back to today when the stored due date is blank, cannot be
                // parsed or lies before today. A parsable date from today on is left as it is.
                if(String.IsNullOrWhiteSpace(this.Package?.DueDate) || !DateTime.TryParse(this.Package.DueDate, out DateTime dueDate) || dueDate < DateTime.Today)
                {
                    this.dueDate.SelectedDate = DateTime.Today;
                }
                if(this.Package == null || this.Package.WorkFlowId == null)
                {
                    this.View.Workflow = this.View.WorkflowViews.FirstOrDefault()?.Name;
                }
            }
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            switch(e.Key)
            {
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
            string packageName = this.Package?.PackageName;

            if(this.View.IsPackageValid == false)
            {
                TaskDialog.Show("Invalid Package Name", "Please enter a valid Package Name and try again.");
                return;
            }

            if(this.IsNewPackage)
            {
                // Names are compared with string.Equals, which is case-sensitive, so "Main" and
                // "main" count as different. For new packages, JobId was set from the
                // constructor's jobId.
                if(Starts.Package.GetMany(this.Package.JobId.Value).Any(p => p.PackageName.Equals(packageName)))
                {
                    TaskDialog.Show("Duplicate Package Name", "Another Package with the same name already exists, please pick a new Name and try again.");
                    return;
                }
            }

            this.DialogResult = true;
            this.Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
