/*
 * An editable settings rule that offers both collapsed and expanded WPF cards, and declares its
 * own GetCollapsedCard rather than extending IBIMProSettingsRule.
 */
using BradeLia.Common.Interfaces;
using System.Windows.Controls;

namespace BradeLia.UI.Extensions
{
    public interface IBIMProSettingsRuleExpandable:
        IBIMProSettingsRuleBase,
        IEditable
    {
        #region -- Public Method(s) -- 

        UserControl GetCollapsedCard();

        UserControl GetExpandedCard();

        #endregion -- Public Method(s) -- 
    }
}
