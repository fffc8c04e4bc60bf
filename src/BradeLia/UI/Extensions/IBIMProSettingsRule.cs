/*
 * A settings rule that supplies its collapsed card as a WPF UserControl.
 */
using System.Windows.Controls;

namespace BradeLia.UI.Extensions
{
    public interface IBIMProSettingsRule  :
        IBIMProSettingsRuleBase
    {
        UserControl GetCollapsedCard();
    }
}
