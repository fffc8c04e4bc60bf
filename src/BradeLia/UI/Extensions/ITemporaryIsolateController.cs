/*
 * A view controller that isolates the selection, resets isolation, and exposes an isolated flag.
 */
using System.ComponentModel;

namespace BradeLia.UI.Extensions
{
    public interface ITemporaryIsolateController :
        IViewController,
        INotifyPropertyChanged
    {
        void IsolateReset();
        void IsolateSelection();
        bool IsIsolated { get; set; }
    }
}
