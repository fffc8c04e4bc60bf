/*
 * Passes window setup to BradeLia.UI.Extensions.
 */
using System.Windows;

namespace EvteRex.Extensions
{
    static partial class WPFExtensions
    {
        internal static void MergeBradeLiaResourceDictionary(this FrameworkElement element) => BradeLia.UI.Extensions.WPFExtensions.MergeBradeLiaResourceDictionary(element);

        /// <summary>
        /// This one calls WPFUtils rather than WPFExtensions; the default placement is CenterOwner.
        /// </summary>
        public static void SetRevitAsWindowOwner(this Window dlg, WindowStartupLocation startupLocation = WindowStartupLocation.CenterOwner) => BradeLia.UI.Extensions.WPFUtils.SetRevitAsWindowOwner(dlg, startupLocation);
    }
}
