using System.Collections.ObjectModel;
using System.Linq;
using BradeLia.ViewModels;
using Starts = PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement.Views
{
    /// <summary>
    /// The jobs the user can pick from on the fabrication server, with the given job selected,
    /// and how the model is to be tied to the picked job.
    /// </summary>
    internal class RunJobsView : IViewModel
    {
        private readonly int? _jobId;

        internal RunJobsView(int? jobId)
        {
            _jobId = jobId;
            RefreshJobs();
        }

        public ObservableCollection<Starts.Job> JobViews { get => Get<ObservableCollection<Starts.Job>>(); set => SetNotify(value); }
        public Starts.Job SelectedJob { get => Get<Starts.Job>(); set => SetNotify(value); }
        public bool AssociateWithBim360 { get => Get<bool>(); set => SetNotify(value); }
        public bool OverrideProjectInfo { get => Get<bool>(); set => SetNotify(value); }

        /// <summary> Reads the jobs again (none when the server refuses), keeping the selected one when it is still there. </summary>
        internal void RefreshJobs()
        {
            int? selectedId = SelectedJob?.Id ?? _jobId;
            JobViews = new ObservableCollection<Starts.Job>((Starts.Job.GetMany() ?? Enumerable.Empty<Starts.Job>()).OrderBy(x => x.JobName));
            SelectedJob = JobViews.FirstOrDefault(x => selectedId != null && x.Id == selectedId);
        }
    }
}
