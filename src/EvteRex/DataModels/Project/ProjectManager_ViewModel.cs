/*
 * Wraps FabPro jobs and packages for display and builds the project manager's state. The
 * constructor takes each list from the form data when it is given and otherwise from the
 * controller. It restores the job and package picks by matching ids, and loads only the picked
 * job's packages through GetPackages. Each package is labelled with its workflow's name, looked up
 * once when the package is wrapped.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using BradeLia.ViewModels;
using PriraFen.Controllers_2_5;
using ProjectManager_Revit.DataModels.Project;

namespace EvteRex.DataModels.Project
{
    /// <summary> A FabPro job in the project manager's list, shown as its number and name. </summary>
    public class Project_ViewModel : IViewModel
    {
        public Project_ViewModel(Job job)
        {
            Job = job;
        }

        public Job Job { get; }
        public int? JobId => Job.Id;
        public string JobNumber => Job.JobNumber;
        public string JobName => Job.JobName;
        /// <summary>
        /// Number, then name, with one space between, e.g. job number 1042 named "Tower" shows
        /// "1042 Tower". ToString returns the same text, so list controls display it.
        /// </summary>
        public string JobNameDisplay => $"{JobNumber} {JobName}";
        public override string ToString() => JobNameDisplay;
    }

    /// <summary> A FabPro package in the project manager's list, shown as its id and name, with its workflow's name. </summary>
    public class Package_ViewModel : IViewModel
    {
        public Package_ViewModel(Package package, IEnumerable<Workflow> workflows)
        {
            Package = package;
            // Matched on workflow id at construction only. Null when workflows is null or none has
            // the package's WorkFlowId.
            WorkflowName = workflows?.FirstOrDefault(w => w.Id == package.WorkFlowId)?.Name;
        }

        public Package Package { get; }
        public int? Id => Package.Id;
        public int? JobId => Package.JobId;
        public string PackageName => Package.PackageName;
        public string WorkflowName { get; }
        /// <summary>
        /// Id, then name, e.g. id 12 named "Level 2" shows "12 Level 2". A null id leaves only a
        /// leading space before the name.
        /// </summary>
        public string PackageNameDisplay => $"{Id} {PackageName}";
        public override string ToString() => PackageNameDisplay;
    }

    /// <summary>
    /// The project manager: the FabPro jobs, the packages of the chosen job and the workflows, with
    /// the picks and the search texts; All* keep the unfiltered lists that the searches narrow.
    /// </summary>
    public class ProjectManager_ViewModel : IViewModel
    {
        public ProjectManager_ViewModel(IProjectManager_Controller controller, IProjectManager_FormData formData)
        {
            // Assigned first because GetPackages, called further down, asks the controller for
            // packages.
            Controller = controller;
            // Built before the packages, which look up their workflow names in it. The form data
            // is preferred, and the controller is asked only when that list is missing.
            Workflows = new ObservableCollection<Workflow>(formData?.Workflows ?? controller.GetWorkflows() ?? new List<Workflow>());
            // AllJobs and Jobs start as the same collection, so narrowing Jobs in place would
            // narrow AllJobs too; a search has to assign a new collection to keep AllJobs whole.
            AllJobs = Jobs = new ObservableCollection<Project_ViewModel>((formData?.Jobs ?? controller.GetJobs() ?? new List<Job>()).Select(j => new Project_ViewModel(j)));
            // Picks the job whose id matches the form data's chosen job; with no form data or no
            // chosen job it stays null.
            SelectedProject = Jobs.FirstOrDefault(j => formData?.SelectedJob != null && j.JobId == formData.SelectedJob.Id);
            JobNameDisplay = SelectedProject?.JobNameDisplay;
            // GetPackages returns an empty list for a null jobId without calling the controller.
            // Otherwise it keeps only the pairs whose job id equals the one asked: for job 7, the
            // pairs (7, A) and (8, B) leave just A. A null result from the controller gives an
            // empty list.
            AllPackages = Packages = GetPackages(SelectedProject?.JobId);
            // Restored the same way, by id, but only among the picked job's packages.
            SelectedPackage = Packages.FirstOrDefault(p => formData?.SelectedPackage != null && p.Id == formData.SelectedPackage.Id);
            PackageNameDisplay = SelectedPackage?.PackageNameDisplay;
            SelectedPackage_PackageName = SelectedPackage?.PackageName;
        }

        public IProjectManager_Controller Controller { get; }

        public ObservableCollection<Workflow> Workflows { get; }

        public ObservableCollection<Project_ViewModel> AllJobs { get => Get<ObservableCollection<Project_ViewModel>>(); set => SetNotify(value); }
        public ObservableCollection<Project_ViewModel> Jobs { get => Get<ObservableCollection<Project_ViewModel>>(); set => SetNotify(value); }
        public ObservableCollection<Package_ViewModel> AllPackages { get => Get<ObservableCollection<Package_ViewModel>>(); set => SetNotify(value); }
        public ObservableCollection<Package_ViewModel> Packages { get => Get<ObservableCollection<Package_ViewModel>>(); set => SetNotify(value); }

        public Project_ViewModel SelectedProject { get => Get<Project_ViewModel>(); set => SetNotify(value); }
        public Package_ViewModel SelectedPackage { get => Get<Package_ViewModel>(); set => SetNotify(value); }

        public string JobNameSearchText { get => Get<string>(); set => SetNotify(value); }
        public string PackageNameSearchText { get => Get<string>(); set => SetNotify(value); }
        public string JobNameDisplay { get => Get<string>(); set => SetNotify(value); }
        public string PackageNameDisplay { get => Get<string>(); set => SetNotify(value); }
        public string SelectedPackage_PackageName { get => Get<string>(); set => SetNotify(value); }

        /// <summary> The packages of the job (none without one). </summary>
        public ObservableCollection<Package_ViewModel> GetPackages(int? jobId)
            => new ObservableCollection<Package_ViewModel>(jobId == null ? Enumerable.Empty<Package_ViewModel>()
                : (Controller.GetPackages(jobId) ?? new List<(int? jobId, Package package)>()).Where(p => p.jobId == jobId).Select(p => new Package_ViewModel(p.package, Workflows)));
    }
}
