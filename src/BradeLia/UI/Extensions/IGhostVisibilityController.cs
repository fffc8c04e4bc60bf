/*
 * A view controller that ghosts the selection, resets ghosting, and exposes a ghosted flag.
 */
using System.ComponentModel;

namespace BradeLia.UI.Extensions
{
    public interface IGhostVisibilityController :
        IViewController,
        INotifyPropertyChanged
    {
        void GhostReset();
        void GhostSelection();
        bool IsGhosted { get; set; }
    }
}
