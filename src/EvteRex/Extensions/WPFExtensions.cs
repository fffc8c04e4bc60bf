using System.Windows;

namespace EvteRex.Extensions
{
    /// <summary>
    /// The WPF helpers under the name EvteRex's callers use; each hands on to its one copy in
    /// BradeLia.UI.Extensions (the resource dictionary and window owner ones in WPFExtensions.Window.cs).
    /// </summary>
    static partial class WPFExtensions
    {
        public static T FindParent<T>(this DependencyObject dependencyObject) where T : DependencyObject => BradeLia.UI.Extensions.DependencyObjectExtensions.FindParent<T>(dependencyObject);

        public static T GetChildOfType<T>(this DependencyObject depObj) where T : DependencyObject => BradeLia.UI.Extensions.DependencyObjectExtensions.GetChildOfType<T>(depObj);

        public static T TryFindAncestor<T>(this DependencyObject child) where T : DependencyObject => BradeLia.UI.Extensions.XamlExtensions.TryFindAncestor<T>(child);

        public static T FindVisualChild<T>(this DependencyObject obj) where T : DependencyObject => BradeLia.UI.Extensions.XamlExtensions.FindVisualChild<T>(obj);
    }
}
