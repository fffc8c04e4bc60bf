using System.Collections;
using System.Windows;

namespace ObroLix.BRADELIA.WPF
{
    /// <summary>
    /// Raised by the multi-select controls after their selection changed: the items added to and
    /// removed from the selection, and the whole selection afterwards.
    /// </summary>
    public class SelectedItemsChangedEventArgs : RoutedEventArgs
    {
        public ICollection Added { get; }
        public ICollection Removed { get; }
        public ICollection Selected { get; }

        public SelectedItemsChangedEventArgs(RoutedEvent routedEvent, ICollection added, ICollection removed, ICollection selected) : base(routedEvent)
        {
            Added = added;
            Removed = removed;
            Selected = selected;
        }
    }
}
