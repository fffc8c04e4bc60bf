using System.Windows;

namespace EvteRex.Extensions
{
    /// <summary>
    /// The WPF helpers under the name EvteRex's callers use; each hands on to its one copy in BradeLia.UI.Extensions.
    /// </summary>
    static class WPFExtensions
    {
        internal static void MergeBradeLiaResourceDictionary(this FrameworkElement element) => BradeLia.UI.Extensions.WPFExtensions.MergeBradeLiaResourceDictionary(element);

        public static void SetRevitAsWindowOwner(this Window dlg, WindowStartupLocation startupLocation = WindowStartupLocation.CenterOwner) => BradeLia.UI.Extensions.WPFUtils.SetRevitAsWindowOwner(dlg, startupLocation);

        public static T FindParent<T>(this DependencyObject dependencyObject) where T : DependencyObject => BradeLia.UI.Extensions.DependencyObjectExtensions.FindParent<T>(dependencyObject);

        public static T GetChildOfType<T>(this DependencyObject depObj) where T : DependencyObject => BradeLia.UI.Extensions.DependencyObjectExtensions.GetChildOfType<T>(depObj);

        public static T TryFindAncestor<T>(this DependencyObject child) where T : DependencyObject => BradeLia.UI.Extensions.XamlExtensions.TryFindAncestor<T>(child);

        public static T FindVisualChild<T>(this DependencyObject obj) where T : DependencyObject => BradeLia.UI.Extensions.XamlExtensions.FindVisualChild<T>(obj);
    }
}
