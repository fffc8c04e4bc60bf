/*
 * Adds a new item to a settings list.
 */
namespace BradeLia.UI.Extensions
{
    public interface IBIMProSettingsListBoxOperator
    {
        void AddSettingsItem();
    }
}
