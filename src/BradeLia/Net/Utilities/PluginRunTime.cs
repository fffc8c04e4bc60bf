using System;
using System.Diagnostics;
using BradeLia.Common.Interfaces;

namespace BradeLia.Net.Utilities
{
    /// <summary> The host program the plug-in runs in; its main window owns the plug-in's dialogs. </summary>
    public class PluginRunTime : IMSuitePluginApp
    {
        public static PluginRunTime Instance { get; } = new PluginRunTime();

        private PluginRunTime() { }

        /// <summary> The host's main window (IntPtr.Zero when it has none). </summary>
        public IntPtr OwnerApplicationHandle => Process.GetCurrentProcess().MainWindowHandle;
    }
}
