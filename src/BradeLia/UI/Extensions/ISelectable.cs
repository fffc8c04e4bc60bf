/*
 * Anything with a settable selected flag, such as settings rules.
 */
namespace BradeLia.UI.Extensions
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
