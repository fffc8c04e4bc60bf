using System.Collections.Generic;
using System.Linq;
using BradeLia.Net.Utilities.StringValidators;
using BradeLia.ViewModels;

namespace ObroLix.Spools
{
    /// <summary>
    /// What the spool naming dialog edits: the spool name, the names spools of the model already
    /// have and those that don't count as taken (the spools being renamed, or the suggested name).
    /// A name is valid when it is not blank, has only characters the fabrication server accepts
    /// and no other spool has it (case ignored).
    /// </summary>
    public class RunSpoolNaming_DataModel : IViewModel
    {
        public RunSpoolNaming_DataModel(string spoolName, List<string> existingSpools, List<string> ignorableNames)
        {
            ExistingSpools = (existingSpools ?? new List<string>()).Where(x => x != null).ToList();
            IgnorableNames = (ignorableNames ?? new List<string>()).Where(x => x != null).ToList();
            SpoolName = spoolName ?? string.Empty;
        }

        public List<string> ExistingSpools { get; }

        public List<string> IgnorableNames { get; }

        public string SpoolName
        {
            get => Get<string>();
            set => SetNotify(value, nameof(IsSpoolNameValid));
        }

        public bool IsSpoolNameValid
        {
            get
            {
                string name = SpoolName?.Trim();
                return !string.IsNullOrEmpty(name)
                    && !BradeLiaFabClient_NameValidator.IsInvalid(name)
                    && !Spooling.SpoolHelpers.IsSpoolNameInUse(ExistingSpools, IgnorableNames, name);
            }
        }
    }
}
