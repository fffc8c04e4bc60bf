/*
 * Helpers for WPF windows and keyboard input inside Revit. WPFExtensions turns a WPF Key into the
 * character it would type, using user32 calls with the current keyboard state. It also loads the
 * shared BradeLia resource dictionary from the executing assembly and merges it into an element.
 * WPFUtils sets the Revit window handle from PluginRunTime as a dialog's native owner.
 */
using System;
using System.Text;
using System.Windows;
using System.Runtime.InteropServices;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Controls;
using Image = System.Windows.Controls.Image;
using Color = System.Windows.Media.Color;
using Brush = System.Windows.Media.Brush;
using System.Runtime.InteropServices.ComTypes;
using Autodesk.Revit.UI;

namespace BradeLia.UI.Extensions
{
    static class WPFExtensions
    {
        /// <summary>
        /// Translates a virtual key and scan code, under a 256-byte key state, into UTF-16
        /// characters; it returns -1 for a dead key, 0 for none, or the count written.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int ToUnicode(uint wVirtKey, uint wScanCode, byte[] lpKeyState, [Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pwszBuff, int cchBuff, uint wFlags);
        [DllImport("user32.dll")]
        public static extern bool GetKeyboardState(byte[] lpKeyState);

        [DllImport("user32.dll")]
        public static extern uint MapVirtualKey(uint uCode, MapType uMapType);
        /// <summary>
        /// Translation modes for MapVirtualKey; GetCharFromKey uses only virtual key to scan code.
        /// </summary>
        public enum MapType : uint
        {
            MAPVK_VK_TO_VSC = 0,
            MAPVK_VSC_TO_VK = 1,
            MAPVK_VK_TO_CHAR = 2,
            MAPVK_VSC_TO_VK_EX = 3
        }

        internal static ResourceDictionary GetBradeLiaResourceDictionary()
        {
            string assemblyName = Assembly.GetExecutingAssembly().GetName().Name;
            // Builds a relative pack URI; for an assembly named Tools it is
            // /Tools;component/BradeLia_ResourceDictionary.xaml.
            return Application.LoadComponent(new Uri("/" + assemblyName + ";component/BradeLia_ResourceDictionary.xaml", UriKind.Relative)) as ResourceDictionary;
        }

        internal static void MergeBradeLiaResourceDictionary(this FrameworkElement element)
        {
            var dict = WPFExtensions.GetBradeLiaResourceDictionary();
            // Each call appends another merged dictionary, so calling it twice on one element
            // merges the dictionary twice.
            element.Resources?.MergedDictionaries.Add(dict);
        }

        public static char GetCharFromKey(this Key key)
        {
            // A space is returned when the key gives no character or is a dead key.
            char ch = ' ';

            int virtualKey = KeyInterop.VirtualKeyFromKey(key);
            // The key state, including Shift and Caps Lock, decides the result, so Shift+A gives
            // 'A' and A alone 'a'.
            byte[] keyboardState = new byte[256];
            GetKeyboardState(keyboardState);

            uint scanCode = MapVirtualKey((uint)virtualKey, MapType.MAPVK_VK_TO_VSC);
            StringBuilder stringBuilder = new StringBuilder(2);

            int result = ToUnicode((uint)virtualKey, scanCode, keyboardState, stringBuilder, stringBuilder.Capacity, 0);
            switch (result)
            {
                case -1:
                    break;
                case 0:
                    break;
                case 1:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
                // When two or more characters are written, only the first is kept.
                default:
                    {
                        ch = stringBuilder[0];
                        break;
                    }
            }
            return ch;
        }
    }

    static class WPFUtils
    {
        [DllImport("kernel32.dll")]
        public static extern uint GetCurrentThreadId();

        /// <summary>
        /// Set the owner of the dlg to Revit as it's parent window
        /// </summary>
        public static void SetRevitAsWindowOwner(this Window dlg, WindowStartupLocation startupLocation = WindowStartupLocation.CenterOwner)
        {
            // A null dialog or a missing Revit handle is only logged, by throwing and catching an
            // exception in place, and the method returns without changing the dialog.
            if (dlg == null)
            {
                try { throw new ArgumentNullException("dlg", "invalid dlg in SetRevitAsWindowOwner"); }
                catch (Exception ex) { Logging.Log.Instance.Error(ex); }
                return;
            }

            if (Net.Utilities.PluginRunTime.Instance.OwnerApplicationHandle == IntPtr.Zero)
            {
                try { throw new ArgumentNullException("dlg", "ownerHandle dlg in SetRevitAsWindowOwner"); }
                catch (Exception ex) { Logging.Log.Instance.Error(ex); }
                return;
            }

            dlg.WindowStartupLocation = startupLocation;

            var wih = new System.Windows.Interop.WindowInteropHelper(dlg);
            var ownerHandle = Net.Utilities.PluginRunTime.Instance.OwnerApplicationHandle;

            if (ownerHandle != IntPtr.Zero)
            {
                // The native owner ties the WPF dialog to the Revit window, which CenterOwner uses
                // to place it.
                wih.Owner = ownerHandle;                
            }
            else
            {
                try { throw new Exception("could not find RevitWindowHandle in SetRevitAsWindowOwner"); }
                catch (Exception ex) { Logging.Log.Instance.Error(ex); }
            }
        }
    }
}
