/*
 * Makes a WPF window owned by the current process's main window, so the dialog is tied to that
 * window and stays in front of it.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace MelleVik.HELPERS
{
    internal class WindowOwnerHelper
    {
        private IntPtr _Hwnd;

        public WindowOwnerHelper(IntPtr hwnd)
        {
            _Hwnd = hwnd;
        }

        public IntPtr Handle
        {
            get { return _Hwnd; }
        }

        public static WindowOwnerHelper ApplicationWindow
        {
            get
            {
                // A new wrapper is built on each read. MainWindowHandle is IntPtr.Zero when the
                // process has no main window, and that zero is then used as the owner.
                return new WindowOwnerHelper(System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle);
            }
        }

        public static void SetOwnerToApplicationWindow(System.Windows.Window window)
        {
            // Create a WindowInteropHelper instance
            // for the main window
            WindowInteropHelper helper = new WindowInteropHelper(window);

            // Set owner to main window
            // through Handle property
            helper.Owner = ApplicationWindow.Handle;
        }
    }
}
