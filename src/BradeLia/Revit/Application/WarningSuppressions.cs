using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.UI;

namespace BradeLia.Revit.Application
{
    /// <summary>
    /// FailuresProcessing handlers that delete warnings so they don't interrupt a command. Each is
    /// attached by hand (+=) or for a using block through its UIApplication overload.
    /// </summary>
    public static class WarningSuppressions
    {
        /// <summary>
        /// Deletes the "duplicate value" warnings, e.g. of marks or numbers given twice.
        /// </summary>
        public static void SuppressDuplicateValueWarning(object sender, FailuresProcessingEventArgs e)
        {
            deleteWarnings(e, m => m.GetFailureDefinitionId() == BuiltInFailures.GeneralFailures.DuplicateValue);
        }

        /// <summary>
        /// Deletes every warning raised while parameters are set.
        /// </summary>
        public static void SuppressSetParametersWarning(object sender, FailuresProcessingEventArgs e)
        {
            deleteWarnings(e, m => true);
        }

        /// <summary>
        /// Deletes every warning raised while a spool (assembly) is created.
        /// </summary>
        public static void SuppressCreateSpoolWarning(object sender, FailuresProcessingEventArgs e)
        {
            deleteWarnings(e, m => true);
        }

        /// <summary>
        /// Deletes every warning raised while spool sheets are created.
        /// </summary>
        public static void SuppressCreateSpoolSheetWarning(object sender, FailuresProcessingEventArgs e)
        {
            deleteWarnings(e, m => true);
        }

        public static IDisposable SuppressDuplicateValueWarning(UIApplication uiApp) => new Suppression(uiApp, SuppressDuplicateValueWarning);

        public static IDisposable SuppressSetParametersWarning(UIApplication uiApp) => new Suppression(uiApp, SuppressSetParametersWarning);

        public static IDisposable SuppressCreateSpoolWarning(UIApplication uiApp) => new Suppression(uiApp, SuppressCreateSpoolWarning);

        public static IDisposable SuppressCreateSpoolSheetWarning(UIApplication uiApp) => new Suppression(uiApp, SuppressCreateSpoolSheetWarning);

        private static void deleteWarnings(FailuresProcessingEventArgs e, Func<FailureMessageAccessor, bool> match)
        {
            FailuresAccessor accessor = e.GetFailuresAccessor();
            foreach (FailureMessageAccessor message in accessor.GetFailureMessages())
            {
                if (message.GetSeverity() == FailureSeverity.Warning && match(message))
                    accessor.DeleteWarning(message);
            }
        }

        /// <summary>
        /// Keeps one handler attached to the application's FailuresProcessing until disposed.
        /// </summary>
        private class Suppression : IDisposable
        {
            private readonly Autodesk.Revit.ApplicationServices.Application _application;
            private readonly EventHandler<FailuresProcessingEventArgs> _handler;

            public Suppression(UIApplication uiApp, EventHandler<FailuresProcessingEventArgs> handler)
            {
                _application = uiApp.Application;
                _handler = handler;
                _application.FailuresProcessing += _handler;
            }

            public void Dispose()
            {
                _application.FailuresProcessing -= _handler;
            }
        }
    }
}
