using System.Collections.ObjectModel;
using System.Linq;
using BradeLia.ViewModels;
using Starts = PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement.Views
{
    /// <summary> The packages of a job on the fabrication server, with the given package selected. </summary>
    internal class RunPackagesView : IViewModel
    {
        private readonly int? _packageId;

        internal RunPackagesView(Starts.Job job, int? packageId)
        {
            Job = job;
            _packageId = packageId;
            RefreshPackages();
        }

        public Starts.Job Job { get; }
        public ObservableCollection<Starts.Package> PackageViews { get => Get<ObservableCollection<Starts.Package>>(); set => SetNotify(value); }
        public Starts.Package SelectedPackage { get => Get<Starts.Package>(); set => SetNotify(value); }
        public bool OverrideProjectInfo { get => Get<bool>(); set => SetNotify(value); }

        /// <summary> Reads the job's packages again (none without a job id or when the server refuses), keeping the selected one. </summary>
        internal void RefreshPackages()
        {
            int? selectedId = SelectedPackage?.Id ?? _packageId;
            var packages = Job?.Id == null ? null : Starts.Package.GetMany(Job.Id.Value);
            PackageViews = new ObservableCollection<Starts.Package>((packages ?? Enumerable.Empty<Starts.Package>()).OrderBy(x => x.PackageName));
            SelectedPackage = PackageViews.FirstOrDefault(x => selectedId != null && x.Id == selectedId);
        }
    }
}
