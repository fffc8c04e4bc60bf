/*
 * A view controller with one settable flag for retaining visibility graphics.
 */
using System.ComponentModel;

namespace BradeLia.UI.Extensions
{
    public interface IRetainVisibilityGraphicsController :
        IViewController,
        INotifyPropertyChanged
    {
        bool RetainVisibilityGraphics { get; set; }
    }
}
