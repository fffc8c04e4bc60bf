using System;
using System.IO;
using Autodesk.Revit.UI;
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;

namespace BradeLia.Revit.Application
{
    /// <summary>
    /// What the running add-in knows of its host: the Revit applications, the add-in's application
    /// class and its settings folder, and whether the user is signed in. Set by
    /// <see cref="IMSuiteRevitApp"/> at startup; UiApp is taken from the idle events,
    /// because Revit hands the UIApplication to an application only there.
    /// </summary>
    public static class RevitRunTime
    {
        public static UIControlledApplication UiControlledApp { get; internal set; }

        public static UIApplication UiApp { get; internal set; }

        public static IMSuiteRevitApp BradeLiaApp { get; internal set; }

        public static bool IsAuthenticated => BradeLiaFabRestClient.Instance.IsAuthenticated;

        /// <summary>
        /// The product's settings folder in the roaming application data, e.g.
        /// ...\FabPro\HangerWorks_Legacy. Null before startup.
        /// </summary>
        public static string SettingsFileLocation { get; internal set; }

        internal static string GetSettingsFileLocation(BradeLiaProduct product)
        {
            string subPath = product.SettingsPath ?? product.InstallSubPath ?? product.Name;
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
                subPath.Trim('\\', '/').Replace('\\', Path.DirectorySeparatorChar));
        }
    }
}
