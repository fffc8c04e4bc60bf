/*
 * Wraps a server package for the edit dialog, turning its text due date and its workflow id into a
 * date and a workflow name the dialog can bind to. The workflows are read from the server once, in
 * the constructor, and each setter writes straight onto Package through NotifyPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using BradeLia.Net.Utilities.StringValidators;
using BradeLia.ViewModels;
using Starts = PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement.Views
{
    /// <summary>
    /// A package being made or edited: its name, due date (kept on the package as yyyy-MM-dd) and
    /// workflow (shown by name, kept as the workflow's id).
    /// </summary>
    internal class RunPackagesEditPackageView : IViewModel
    {
        internal RunPackagesEditPackageView(Starts.Package package)
        {
            Package = package;
            // A null reply from the server becomes an empty list, so no workflow name can then be
            // shown or picked.
            WorkflowViews = Starts.Workflow.GetMany() ?? new List<Starts.Workflow>();
        }

        public Starts.Package Package { get; }

        public List<Starts.Workflow> WorkflowViews { get; }

        public string PackageName
        {
            get => Package.PackageName;
            set => NotifyPropertyChanged(() => Package.PackageName = value);
        }

        public DateTime? DueDate
        {
            // Text that doesn't parse with the invariant culture, empty or null included, gives no
            // date.
            get => DateTime.TryParse(Package.DueDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date) ? date : (DateTime?)null;
            // A null date clears the package's due date to null.
            set => NotifyPropertyChanged(() => Package.DueDate = value?.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture));
        }

        public string Workflow
        {
            get => WorkflowViews.FirstOrDefault(x => x.Id == Package.WorkFlowId)?.Name;
            // The first workflow with that name gives the id; a name with no match sets the
            // workflow id to null.
            set => NotifyPropertyChanged(() => Package.WorkFlowId = WorkflowViews.FirstOrDefault(x => x.Name == value)?.Id);
        }

        /// <summary>
        /// The same rule as for job names: not blank and no character the server refuses.
        /// </summary>
        public bool IsPackageValid => !string.IsNullOrWhiteSpace(PackageName) && !BradeLiaFabClient_NameValidator.IsInvalid(PackageName);
    }
}
