/*
 * Dialog for choosing a job and a package, backed by a ProjectManager_ViewModel whose Controller
 * creates jobs and packages and reloads them. Each list has two collections: AllJobs/AllPackages
 * holds the full set, and Jobs/Packages holds what is shown. The search handlers rebuild the shown
 * collection from the full one. Picking a job clears the package fields and reloads packages when
 * the current package belongs to another job. OK closes with DialogResult true, while Cancel just
 * closes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ObroLix.BRADELIA.WPF.Controls;
using EvteRex.Extensions;
using EvteRex.DataModels.Project;
using static EvteRex.Extensions.WPFExtensions;

namespace EvteRex.UI.Project
{
    public partial class ProjectManagerDlg : BIMProWindow
    {
        internal ProjectManager_ViewModel ProjectManagerViewModel { get; set; }
        public IProjectManager_Controller ProjectManagerController { get; set; }

        public ProjectManagerDlg(ProjectManager_ViewModel viewModel)
        {
            ProjectManagerViewModel = viewModel;
            ProjectManagerController = viewModel.Controller;
            // DataContext and the resource dictionary are set before InitializeComponent, so
            // bindings and resources are in place when the XAML loads.
            DataContext = ProjectManagerViewModel;
            this.MergeBradeLiaResourceDictionary();

            InitializeComponent();
        }

        private void okay_Click(object sender, RoutedEventArgs e)
        {
            // A true DialogResult tells the ShowDialog caller that the selection was confirmed.
            DialogResult = true;
            this.Close();
        }

        private void cancel_Click(object sender, RoutedEventArgs e)
        {
            // DialogResult is left unset, so ShowDialog returns false.
            this.Close();
        }

        private void addJob_Click(object sender, RoutedEventArgs e)
        {
            var newJob = ProjectManagerController.AddJob();

            // A null from AddJob means no job was created, and the lists stay as they are.
            if (newJob == null)
                return;

            var result = new Project_ViewModel(newJob);

            // The full job list is reloaded from the controller, and AllJobs and Jobs both get
            // this same new collection, which drops any job search filter in effect.
            var viewModels = new ObservableCollection<Project_ViewModel>(ProjectManagerController.GetJobs().Select(x =>
            {
                return new Project_ViewModel(x);
            }));

            ProjectManagerViewModel.AllJobs = ProjectManagerViewModel.Jobs = viewModels;
            // The selection is a fresh Project_ViewModel wrapping newJob, a separate object from
            // the ones in the rebuilt list.
            ProjectManagerViewModel.SelectedProject = result;
        }

        private void addPackage_Click(object sender, RoutedEventArgs e)
        {
            // A package can only be added under a selected job.
            if (ProjectManagerViewModel.SelectedProject == null)
                return;

            var newPackage = ProjectManagerController.AddPackage(ProjectManagerViewModel.SelectedProject.Job);

            if (newPackage == null)
                return;

            var newPack = new Package_ViewModel(newPackage, ProjectManagerViewModel.Workflows);

            var packages = ProjectManagerController.GetPackages(newPackage.JobId);

            // The controller returns pairs of job id and package; only pairs whose Item1 equals
            // the new package's JobId are kept, and each is wrapped with a list copy of Workflows.
            ProjectManagerViewModel.AllPackages = ProjectManagerViewModel.Packages = new ObservableCollection<Package_ViewModel>(packages?.
                Where(x => x.Item1.Equals(newPackage.JobId)).
                Select(x => new Package_ViewModel(x.Item2, ProjectManagerViewModel.Workflows.ToList()))
            );

            ProjectManagerViewModel.SelectedPackage = newPack;
        }

        private void SearchTextChanged_Packages(object sender, TextChangedEventArgs e)
        {
            // Package search has no effect until a job is selected.
            if (ProjectManagerViewModel.SelectedProject == null)
                return;

            var result = FilterItems(ProjectManagerViewModel.AllPackages, ProjectManagerViewModel.PackageNameSearchText,
                    (item) => item.PackageNameDisplay);

            ProjectManagerViewModel.Packages = result;
        }

        private void SearchTextChanged_Jobs(object sender, TextChangedEventArgs e)
        {
            var result = FilterItems(ProjectManagerViewModel.AllJobs, ProjectManagerViewModel.JobNameSearchText,
                    (item) => item.JobNameDisplay);

            ProjectManagerViewModel.Jobs = result;
        }

        /// <summary>
        /// Null or empty search text returns a copy of every item; otherwise ToLower on both sides
        /// gives a case-insensitive substring match, so "pump" keeps "Hot Pump Room".
        /// </summary>
        private ObservableCollection<T> FilterItems<T>(IEnumerable<T> allItems, string searchText, Func<T, string> nameSelector)
        {
            if (string.IsNullOrEmpty(searchText))
            {
                return new ObservableCollection<T>(allItems);
            }
            return new ObservableCollection<T>(allItems.Where(item =>  nameSelector(item).ToLower().Contains(searchText.ToLower())));
        }

        private void jobs_SelectionChanged(object sender, RoutedEventArgs e)
        {
            var comboBox = sender as ComboBox;

            if (comboBox == null || comboBox.SelectedIndex == -1)
                return;

            var item = comboBox.SelectedValue as Project_ViewModel;

            if (item == null)
                return;

            ProjectManagerViewModel.SelectedProject = item;
            // Shows the number, a space and the name, so job number 1024 named "Tower" displays as
            // "1024 Tower".
            ProjectManagerViewModel.JobNameDisplay = item?.JobNumber + " " + item?.JobName;
            // This also holds when no package is selected and the job has an id, since a null
            // JobId differs from it, so the package fields are reset and reloaded for the new job.
            if (ProjectManagerViewModel?.SelectedPackage?.JobId != ProjectManagerViewModel?.SelectedProject?.JobId)
            {
                ProjectManagerViewModel.SelectedPackage = null;
                ProjectManagerViewModel.SelectedPackage_PackageName = string.Empty;
                ProjectManagerViewModel.PackageNameSearchText = string.Empty;
                ProjectManagerViewModel.PackageNameDisplay = string.Empty;
                ProjectManagerViewModel.AllPackages = ProjectManagerViewModel.Packages = ProjectManagerViewModel.GetPackages(ProjectManagerViewModel?.SelectedProject?.JobId);
            }
            // The dropdown is closed in code once a job is picked.
            jobComboBox.IsDropDownOpen = false;
        }

        private void packages_SelectionChanged(object sender, RoutedEventArgs e)
        {
            var comboBox = sender as ComboBox;
            if (comboBox == null || comboBox.SelectedIndex == -1)
                return;

            var item = comboBox.SelectedValue as Package_ViewModel;

            if (item == null)
                return;

            ProjectManagerViewModel.SelectedPackage = item;
            // Shows the id, a space and the name, so package 7 named "Level 2" displays as "7
            // Level 2".
            ProjectManagerViewModel.PackageNameDisplay = $"{item?.Id} {item?.PackageName}";
            ProjectManagerViewModel.SelectedPackage_PackageName = item?.PackageName;
            packageComboBox.IsDropDownOpen = false;
        }
    }
}
