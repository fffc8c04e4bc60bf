/*
 * A view controller for scope boxes; IsScopeBoxable is read-only, unlike the settable IsScopeBoxed
 * flag.
 */
using System.ComponentModel;

namespace BradeLia.UI.Extensions
{
    public interface IScopeBoxController :
        IViewController,
        INotifyPropertyChanged
    {
        void ScopeBoxReset();
        void ScopeBoxSelection();
        bool IsScopeBoxed { get; set; }
        bool IsScopeBoxable { get; }
    }
}
