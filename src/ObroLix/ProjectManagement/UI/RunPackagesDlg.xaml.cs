/*
 * Lets the user pick a package of a given job, create or edit packages, and hand the choice back
 * to the caller. The view is built from the job and the id of the current package. ok_Click copies
 * the selected package, the view's job and the override flag into properties that the caller reads
 * after DialogResult becomes true. New packages go through PackageManager, and edits go through
 * the edit dialog followed by PutOne.
 */
using Autodesk.Revit.UI;
using Revit_Core.Application;
using ObroLix.ProjectManagement.Views;
using System.Windows;
using System.Windows.Input;
using Starts = PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement.UI
{
    /// <summary>
    /// Interaction logic for RunPackagesDlg.xaml
    /// </summary>
    public partial class RunPackagesDlg
    {
        internal RunPackagesView View { get; set; }

        internal Starts.Package SelectedPackage { get; set; }
        internal Starts.Job Job { get; set; }
        internal bool OverrideProjectInfo { get; set; }

        internal RunPackagesDlg(Starts.Job job, Starts.Package package)
        {
            this.View = new ProjectManagement.Views.RunPackagesView(job, package?.Id);

            this.InitializeComponent();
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
            if (this.packages.SelectedIndex == -1)
            {
                TaskDialog.Show("Package Not Selected", "Pick a Package and try again");
                return;
            }

            this.SelectedPackage = this.packages.SelectedItem as Starts.Package;
            this.Job = View.Job;
            this.OverrideProjectInfo = this.View.OverrideProjectInfo;
            
            this.DialogResult = true;
            this.Close();
        }

        private void refresh_Click(object sender, RoutedEventArgs e)
        {
            this.View.RefreshPackages();
        }

        private void addPackage_Click(object sender, RoutedEventArgs e)
        {
            // View.Job must have an id, because reading Value on a null id throws. The created
            // package is added to the bound list and selected.
            Starts.Package package = PackageManager.CreatePackage(View.Job.Id.Value);
            this.View.PackageViews.Add(package);
            this.packages.SelectedItem = package;
        }

        private void editPackage_Click(object sender, RoutedEventArgs e)
        {
            if (this.packages.SelectedIndex == -1)
            {
                TaskDialog.Show("Package Not Selected", "Pick a Package and try again");
                return;
            }

            // The edit dialog receives the selected package object itself, and PutOne stores it
            // only when that dialog closes with DialogResult true.
            RunPackagesEditPackageDlg RPEPDlg = new RunPackagesEditPackageDlg(this.packages.SelectedItem as Starts.Package);
            RPEPDlg.ShowDialog();
            if (RPEPDlg.DialogResult == true)
                Starts.Package.PutOne(RPEPDlg.Package);
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            // DialogResult false tells the caller that no package was chosen.
            this.Close();
        }
    }
}
