/*
 * A base view controller that can reset, clear the selection or select in view, and exposes the
 * select button's visibility with change notification.
 */
using System.ComponentModel;
using System.Windows;

namespace BradeLia.UI.Extensions
{
    public interface IViewController :
        INotifyPropertyChanged
    {
        void Reset();

        void ClearSelection();

        void SelectInView();

        Visibility SelectButtonVisibility { get; }
    }
}
