/*
 * A view controller that zooms to extents or to the selection, with a zoom-to flag.
 */
using System.ComponentModel;

namespace BradeLia.UI.Extensions
{
    public interface IZoomController :
        IViewController,
        INotifyPropertyChanged
    {
        void ZoomExtents();
        void ZoomSelection();
        bool IsZoomTo { get; set; }
    }
}
