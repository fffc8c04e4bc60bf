using System;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;

namespace BradeLia.Revit.HangerWorksPro.Automation
{
    /// <summary>
    /// A rule of the data mapper's automation list: it names, by its ID, the data mapper rule that
    /// is run automatically (Guid.Empty while none is chosen).
    /// </summary>
    public class DataMapperAutomationRule : IViewModel, IBIMProSettingsRuleBase
    {
        public string RuleName
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        public bool IsSelected
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public Guid DataMapperRuleID
        {
            get => Get<Guid>();
            set => SetNotify(value);
        }

        public IBIMProSettingsRuleBase Clone() => CloneFields<DataMapperAutomationRule>();
    }
}
