using BradeLia.Net.Utilities.StringValidators;
using BradeLia.ViewModels;
using Starts = PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement.Views
{
    /// <summary> The new job being entered: valid when its name and number are filled in with characters the server takes. </summary>
    internal class RunJobsAddJobView : IViewModel
    {
        internal RunJobsAddJobView(Starts.Job job)
        {
            Job = job;
        }

        public Starts.Job Job { get; }

        public bool IsJobValid => isValidName(Job?.JobName) && isValidName(Job?.JobNumber);

        private static bool isValidName(string name) => !string.IsNullOrWhiteSpace(name) && !BradeLiaFabClient_NameValidator.IsInvalid(name);
    }
}
