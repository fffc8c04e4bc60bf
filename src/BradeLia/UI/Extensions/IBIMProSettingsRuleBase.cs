/*
 * Base for settings rules: it is selectable, clones as the base type, and carries a settable rule
 * name.
 */
namespace BradeLia.UI.Extensions
{
    public interface IBIMProSettingsRuleBase:
        ISelectable,
        ICloneable<IBIMProSettingsRuleBase>
    {
        // Public Property Definition(s)
        #region Properties
        string RuleName { get; set; }
        #endregion Properties
    }
}
