using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;
using BradeLia;
using BradeLia.Common.Products;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.Logging.Analytics.Results;
using BradeLia.Logging.Commands;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.Application;
using BradeLia.Revit.Ribbon;
using EvteRex.Extensions;
using CydeVio.Dialogs;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Fab.Authentication;

namespace ObroLix.HELPERS
{
    /// <summary>
    /// Base class for Revit external commands in BradeLia.
    ///
    /// <para>
    /// This type centralizes the common lifecycle and infrastructure for BradeLia Revit commands,
    /// including:
    /// </para>
    /// <list type="bullet">
    ///   <item><description><b>Validation</b> — preflight checks (<see cref="validate"/>).</description></item>
    ///   <item><description><b>Logging</b> — lifecycle logging for command start/stop and per-run context.</description></item>
    ///   <item><description><b>Analytics</b> — outcome tracking (success/fail/cancel) and optional WPF result popup display.</description></item>
    ///   <item><description><b>Ribbon integration</b> — reference to the BradeLia ribbon button.</description></item>
    /// </list>
    /// </summary>
    public abstract class IBradeliaCommand_Revit : IExternalCommand, IMSuiteCommand
    {
        /// <summary>
        /// Product pairs for revit / ralrino products amongst installed products
        /// </summary>
        public static List<ProductVersion> ProductVersions;

        /// <summary>
        /// The main execution logic for the command.
        ///
        /// <para>
        /// Implementations should return a <see cref="Result"/> that reflects the command outcome:
        /// success, cancelled, or failure.
        /// </para>
        /// </summary>
        /// <remarks>
        /// Keep main-thread implications in mind: Revit API calls generally must occur on the Revit API thread.
        /// </remarks>
        private protected abstract Result RunMethod();

        /// <summary>
        /// Preflight validation hook.
        ///
        /// <para>
        /// Implementations are responsible for user-facing messaging
        /// (e.g., a task dialog), or logging, if desired.
        /// </para>
        ///
        /// <para>
        /// Intended uses include:
        /// </para>
        /// <list type="bullet">
        ///   <item><description>Selection requirements (e.g., “select at least one element”, “must choose a single spool”)</description></item>
        ///   <item><description>Workspace preconditions (e.g., active view type, open document, required model state)</description></item>
        ///   <item><description>Data preconditions (e.g., missing settings, incompatible parameters, invalid database/project state)</description></item>
        /// </list>
        /// </summary>
        private protected abstract bool validate();

        /// <summary>
        /// The base class reads GetType().Name, which is never null on an instance, so the ?. only
        /// matters in overrides.
        /// </summary>
        internal virtual string ClassName => GetType()?.Name;

        /// <summary>
        /// Indicates whether the command requires an authenticated BradeLia session/login.
        /// Concrete command implementations may override this property to opt in or out of authentication.
        /// </summary>
        internal virtual bool RequireLogin => true;

        /// <summary>
        /// Indicates whether the command requires a product-specific entitlement/trial/access check
        /// (for example, active trial, paid license, or feature access tied to a specific BradeLia product).
        ///
        /// <para>
        /// This is distinct from <see cref="RequireLogin"/>: a user may be authenticated (logged in) while still
        /// lacking access to the command associated with a particular product entitlement.
        /// </para>
        /// </summary>
        internal virtual bool RequireProductAccess => true;

        /// <summary>
        /// Indicates whether all preflight checks for this command passed.
        /// Each read runs <see cref="validate"/> again.
        /// </summary>
        internal bool ValidationPassed => validate();

        /// <summary>
        /// The current Revit UI application.
        /// </summary>
        internal UIApplication UIApp => RevitRunTime.UiApp;

        /// <summary>
        /// Active Revit UI document.
        /// </summary>
        internal UIDocument ActiveUIDoc => UIApp?.ActiveUIDocument;

        /// <summary>
        /// Active Revit Document
        /// </summary>
        internal Document Doc => UIApp?.ActiveUIDocument?.Document;

        /// <summary>
        /// Active Revit View
        /// </summary>
        internal View ActiveView => UIApp?.ActiveUIDocument?.ActiveView;

        /// <summary>
        /// A "Null" string is used instead of null so log and analytics fields are always filled.
        /// </summary>
        public string ModelYear => UIApp?.Application?.VersionNumber ?? "Null";

        public string ModelName => Doc?.Title ?? "Null";

        /// <summary>
        /// Each read analyses the model again. The value is not cached.
        /// </summary>
        public ModelInfo ModelInfo => ModelAnalyzer.GetModelInfo(Doc, false);

        public NetworkInfo NetworkInfo => NetworkAnalyzer.GetNetworkInfo();

        public string ActiveViewName => ActiveView?.Name ?? "Null";

        public ICollection UserSelection { get; private set; }

        internal abstract BradeLiaButton Button { get; }

        public abstract BradeLiaProduct BradeLiaProduct { get; }

        internal virtual string ToolTipDes { get; }

        /// <summary>
        /// When set enables per-product settings.
        /// </summary>
        internal virtual string SettingsFolderPathOverride { get; }

        /// <summary>
        /// Override checks <see cref="SettingsFolderPathOverride"/> first, then
        /// falls back to <see cref="RevitRunTime.SettingsFileLocation"/>, so commands
        /// that don't declare an override keep the shared folder.
        /// </summary>
        internal string SettingsFolderPath => SettingsFolderPathOverride ?? RevitRunTime.SettingsFileLocation;

        /// <summary>
        /// Returns and sets if Command displays UI for user.
        /// </summary>
        internal virtual bool HasUI { get; set; }

        public abstract string SubGroup { get; }

        /// <summary>
        /// Product falls back to Unknown's Prefix rather than its Name, so the prefix and product
        /// fields match when no product is set.
        /// </summary>
        public string ProductPrefix => BradeLiaProduct?.Prefix ?? BradeLiaProducts.Unknown.Prefix;

        public string Product => BradeLiaProduct?.Name ?? BradeLiaProducts.Unknown.Prefix;

        public abstract string Name { get; }

        /// <summary>
        /// Maps a Revit <see cref="Result"/> to a <see cref="Status"/> used for metrics and reporting.
        /// </summary>
        /// <param name="result">The command <see cref="Result"/>.</param>
        /// <returns>
        /// <see cref="Status.Succeeded"/> for <see cref="Result.Succeeded"/>,
        /// <see cref="Status.Cancelled"/> for <see cref="Result.Cancelled"/>,
        /// <see cref="Status.Failed"/> for <see cref="Result.Failed"/>,
        /// otherwise <see cref="Status.None"/>.
        /// </returns>
        internal Status GetStatus(Result result)
        {
            // Any value outside the three Revit results maps to None, so Execute would leave the
            // tracker status unset.
            switch (result)
            {
                case Result.Succeeded:
                    return Status.Succeeded;
                case Result.Cancelled:
                    return Status.Cancelled;
                case Result.Failed:
                    return Status.Failed;
                default:
                    return Status.None;
            }
        }

        internal string GetSubGroup()
        {
            // The last namespace segment that does not start with "Command" is used. For example,
            // "A.Pipe_Hangers.Commands" gives "PipeHangers" passed through CamelCaseToTitleCase.
            // If every segment starts with "Command", the full namespace is used instead.
            return GetType().Namespace
                .Split('.')
                .LastOrDefault(x => !x.StartsWith("Command"))?
                .Replace("_", string.Empty)
                .CamelCaseToTitleCase()
                ?? GetType().Namespace
                ?? "";
        }

        internal string GetCommand()
        {
            // ClassName is null only in an override, and then these calls throw before the ?? is
            // reached. Every occurrence of "Run" is removed, not just a prefix. For example,
            // "Run_HW_PlaceHanger" becomes "PlaceHanger" before title casing.
            return ClassName
                   .Replace("Run", string.Empty)
                   .Replace("_HW", string.Empty)
                   .Replace("_", string.Empty)
                   .CamelCaseToTitleCase()
                   ?? "";
        }


        internal ResultTracker ResultTracker { get; private set; }

        /// <summary>
        /// When enabled, the command displays a post-run WPF popup (<see cref="BradeLiaResultsPopUp"/>) on success.
        /// </summary>
        internal virtual bool ShowResultsPopUp { get; set; }

        /// <summary>
        /// Optional message to display in the post-run WPF results popup when <see cref="ShowResultsPopUp"/> is enabled.
        ///
        /// <para>
        /// If it remains <c>null</c>/empty, a generic default message is shown.
        /// </para>
        /// </summary>
        internal virtual string ResultsPopUpMessage { get; set; }

        /// <summary>
        /// Revit entry point for external commands.
        ///
        /// <para>
        /// The supplied arguments are not used; the call is delegated to <see cref="Execute()"/>.
        /// </para>
        /// </summary>
        /// <param name="commandData">Revit-provided external command context.</param>
        /// <param name="message">Revit message output parameter.</param>
        /// <param name="elements">Revit elements passed by Revit for some invocation paths.</param>
        /// <returns>A <see cref="Result"/> indicating success, cancellation, or failure.</returns>
        public Result Execute(ExternalCommandData commandData,
            ref string message, ElementSet elements)
        {
            return Execute();
        }

        public Result Execute()
        {
            try
            {
                // The selection is captured as integer ids before tracking starts, so
                // UserSelection shows what was selected when the command was invoked. It is null
                // when no UI document is active.
                UserSelection = ActiveUIDoc?.Selection?.GetElementIds()?.Select(x=>x.IntegerValue)?.ToList();
                // The tracker is disposed when the block exits, including on an exception. The
                // catch below runs after disposal, so ResultTracker is no longer usable there.
                using (ResultTracker = new ResultTracker(this, null, false))
                {
                    Log.Instance.Info($"{ClassName} start");
                    Log.Instance.Info($"RevitModel: {ModelName}");
                    Log.Instance.Info($"View: {ActiveView?.Id?.ToString() ?? "Null"}");

                    Result result = ExecuteManually();
                    // A status that the command set itself during ExecuteManually takes
                    // precedence. The returned Result is only mapped when the status is still
                    // None.
                    if (ResultTracker.Results.ResultStatus == Status.None)
                        ResultTracker.Results.ResultStatus = GetStatus(result);

                    // The popup is shown inside the tracked block and before the end log, so an
                    // exception thrown while showing it is caught below and the command returns
                    // Failed.
                    displayResultsPopUP(result);
                    Log.Instance.Info($"{ClassName} end");
                    return result;
                }

            }
            catch (Exception e)
            {
                // The "end" line is logged here too, so every "start" has a matching end even when
                // the run throws.
                Log.Instance.Info($"{ClassName} end");
                Log.Instance.Error(e);
                return Result.Failed;
            }
        }

        private void displayResultsPopUP(Result result)
        {
            // The popup appears only for Succeeded. Cancelled and Failed runs never show it.
            if (ShowResultsPopUp && result == Result.Succeeded)
            {
                var popUp = new BradeLiaResultsPopUp(string.IsNullOrWhiteSpace(ResultsPopUpMessage) ? "Success!" : ResultsPopUpMessage)
                {
                    DisplayDuration = ResultsPopUpDisplayDuration,
                    LeftOffsetFromEdge = 100,
                    TopOffsetFromEdge= 75
                };
                // The owner is set before Show so the popup is tied to the Revit window and placed
                // by the fixed offsets rather than centred.
                popUp.SetRevitAsWindowOwner(System.Windows.WindowStartupLocation.Manual);
                popUp.Show();
            }
        }

        /// <summary>
        /// Set in the same units BradeLiaResultsPopUp.DisplayDuration expects. Its default is 1.
        /// </summary>
        internal virtual double ResultsPopUpDisplayDuration { get; set; } = 1;

        internal abstract Result ExecuteManually();

      
    }
}
