using BradeLia.UI.Extensions;

namespace BradeLia.ViewModels
{
    /// <summary>
    /// The rules of a settings window: an observable collection of T that the rule list box shows
    /// through BaseCollection, as IBIMProSettingsRuleBase.
    /// </summary>
    public class BIMProSettingsCollection<T> : ObservableCollectionWithBase<T, IBIMProSettingsRuleBase> where T : IBIMProSettingsRuleBase
    {
    }
}
