using System.Collections.ObjectModel;
using BradeLia.ViewModels;

namespace ObroLix.Hangers
{
    /// <summary> A named way of placing hangers, with the parts the placed hangers' names are built from. </summary>
    public class HangerPlacementRule : IViewModel
    {
        public string RuleName { get => Get<string>(); set => SetNotify(value); }

        public ObservableCollection<HangerNamePart> HangerNameParts { get => Get(() => new ObservableCollection<HangerNamePart>()); set => SetNotify(value); }

        public override string ToString() => RuleName;
    }
}
