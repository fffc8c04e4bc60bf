/*
 * Two selection modes, all or on screen; SelectAll is the zero default.
 */
namespace MelleVik.HELPERS.ViewModels
{
    public enum SelectionSetMode
    {
        SelectAll,
        SelectOnScreen
    }
}
