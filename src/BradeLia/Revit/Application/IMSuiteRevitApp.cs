using System;
using System.Globalization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using BradeLia.Common.Products;
using BradeLia.Fab.Authentication;
using BradeLia.Logging;

namespace BradeLia.Revit.Application
{
    /// <summary>
    /// The application class Revit creates from the add-in manifest. OnStartup makes
    /// <see cref="Product"/> the current application product, sets up <see cref="RevitRunTime"/> and
    /// the log, follows sign-in and sign-out and the documents opened, and then hands over to the
    /// product's <see cref="OnRevitStart"/>; OnShutdown hands over to <see cref="OnRevitShutdown"/>.
    /// </summary>
    public abstract class IMSuiteRevitApp : IExternalApplication, IMSuiteApp
    {
        public abstract BradeLiaProduct Product { get; }

        private protected abstract Result OnRevitStart(UIControlledApplication application);

        private protected abstract Result OnRevitShutdown(UIControlledApplication application);

        private protected abstract void OnAuthenticated(object sender, BradeLiaAuthArgs e);

        private protected abstract void OnDeAuthenticated(object sender, EventArgs e);

        /// <summary>
        /// Called with each document opened, so the tabs suit it (e.g. hidden in the family editor).
        /// </summary>
        internal abstract void InitializeTabs(Document doc);

        /// <summary>
        /// The Revit version year, e.g. "2022".
        /// </summary>
        public string RevitVersionNumber { get; private set; }

        /// <summary>
        /// The Revit release as a number, e.g. 2022.1; the year when Revit gives no sub version.
        /// </summary>
        public double RevitSubVersionNumber { get; private set; }

        public Result OnStartup(UIControlledApplication application)
        {
            Product.SetAsCurrentApplicationProduct();
            RevitRunTime.UiControlledApp = application;
            RevitRunTime.BradeLiaApp = this;
            RevitRunTime.SettingsFileLocation = RevitRunTime.GetSettingsFileLocation(Product);
            RevitVersionNumber = application.ControlledApplication.VersionNumber;
            RevitSubVersionNumber = double.TryParse(application.ControlledApplication.SubVersionNumber, NumberStyles.Float, CultureInfo.InvariantCulture, out double sub)
                ? sub
                : double.TryParse(RevitVersionNumber, NumberStyles.Float, CultureInfo.InvariantCulture, out double year) ? year : 0;
            Log.Instance.Initialize(Product.InstallSubPath, RevitVersionNumber);
            Log.Instance.Info($"{Product.Name} starting in Revit {RevitVersionNumber}");

            application.Idling += onIdling;
            application.ControlledApplication.DocumentOpened += onDocumentOpened;
            BradeLiaFabRestClient.Instance.Authenticated += OnAuthenticated;
            BradeLiaFabRestClient.Instance.DeAuthenticated += OnDeAuthenticated;

            return OnRevitStart(application);
        }

        public Result OnShutdown(UIControlledApplication application)
        {
            application.Idling -= onIdling;
            application.ControlledApplication.DocumentOpened -= onDocumentOpened;
            BradeLiaFabRestClient.Instance.Authenticated -= OnAuthenticated;
            BradeLiaFabRestClient.Instance.DeAuthenticated -= OnDeAuthenticated;
            return OnRevitShutdown(application);
        }

        private void onIdling(object sender, IdlingEventArgs e)
        {
            if (sender is UIApplication uiApp)
                RevitRunTime.UiApp = uiApp;
        }

        private void onDocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            try
            {
                InitializeTabs(e.Document);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }
    }
}
