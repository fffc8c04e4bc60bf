/*
 * Acts as the Revit add-in entry point. OnStartup builds the ribbon, subscribes two sets of
 * document, idling and ribbon handlers, registers an updater and several placeholder updaters,
 * binds the delete and split commands, registers a dockable properties pane and creates a custom
 * "locked" failure definition. Most document handlers wrap their work by setting
 * BIMProUpdater.IsDisabled to true and then back to false, and several also save and restore
 * IsDisableUpdaters so the add-in's own transactions are flagged. Static flags pass state from
 * event handlers to the Idling handler: ribbon clicks recorded in OnUiElementActivated and a
 * sync-with-central flag are acted on at the next idle, and actions queued through QueueAction are
 * drained there too. Static helpers offer filters, message boxes, document path resolution and
 * shared-parameter setup to the rest of the program.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.UI;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Events;
using Autodesk.Revit.DB.Structure;
using Autodesk.Revit.DB.Plumbing;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.UI.Events;
using Autodesk.Windows;

using SydeNor.MepSystems.Helpers;
using MelleVik;
using MelleVik.Commands;
using MelleVik.MepSystems;
using MelleVik.HELPERS;
using MelleVik.HELPERS.DockableViewHelpers;
using MelleVik.HELPERS.Updaters;
using MelleVik.Common;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.ParameterDefinitions;
using MelleVik.HELPERS.Reports.Models;

using ObroLix.BRATERIO.Revit.Views;

using HangerWorks_Legacy.Application;
using ObroLix.HELPERS.Updaters;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Views;

using BradeLia.Fab;
using BradeLia.Fab.Authentication;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Application;
using BradeLia.Revit.Utilities;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Common.Products;
using BradeLia.Logging;
using BradeLia.Logging.Commands;
using BradeLia.Logging.Analytics;

namespace ObroLix.HELPERS.Application
{
    /// <summary>
    /// Revit creates this through IExternalApplication and calls OnStartup once when the session
    /// starts and OnShutdown once at exit. Almost all state is static, so it is shared by every
    /// open document in the session rather than kept per document.
    /// </summary>
    internal class FabPro1 : IExternalApplication
    {
        /// <summary>
        /// Numeric result pair, with Ok as 0 and Cancel as 1.
        /// </summary>
        public enum DialogResult
        {
            Ok = 0,
            Cancel = 1,
        }

        /// <summary>
        /// Static flag that defaults to false and is shared across the whole session.
        /// </summary>
        public static bool SchemaUpdated { get; set; } = false;

        /// <summary>
        /// Cleared by the save, save-as and sync-with-central handlers below, and set true by other
        /// code. As a single static it does not tell open documents apart.
        /// </summary>
        public static bool DocumentEdited { get; set; } = false;

        #region Filter definitions.

        /// <summary>
        /// These filters are built once by InitializeFilters during startup and stay null until
        /// then, so any code that reads them must run after OnStartup. Class filters match by .NET
        /// element type.
        /// </summary>
        private static ElementClassFilter cableTrayFilter;
        /// <summary>
        /// Fitting filters AND a built-in category with the FamilyInstance class, so only placed
        /// instances of that fitting category pass, not the family types in the same category.
        /// </summary>
        private static LogicalAndFilter cableTrayFittingFilter;

        private static ElementClassFilter conduitFilter;
        private static LogicalAndFilter conduitFittingFilter;

        private static ElementClassFilter ductInsulationFilter;
        private static ElementClassFilter ductLiningFilter;
        private static ElementClassFilter ductFilter;
        private static LogicalAndFilter ductFittingFilter;

        private static ElementClassFilter pipeInsulationFilter;
        private static ElementClassFilter pipeFilter;
        private static LogicalAndFilter pipeFittingFilter;

        private static ElementCategoryFilter genericModelFilter;
        private static ElementClassFilter levelFilter;
        /// <summary>
        /// Matches FamilySymbol types of the generic model category. It is the type-only
        /// counterpart to genericModelFilter, which as a category filter matches both instances and
        /// types.
        /// </summary>
        private static LogicalAndFilter familyTypesFilter;

        private static ElementClassFilter fabricationPartFilter;

        #endregion Filter definitions.

        #region Common HW declared variables
        /// <summary>
        /// Filled in during startup from this assembly's version and shown in the MessageBoxShow
        /// caption. It is null until onStartUpHangerWorks runs.
        /// </summary>
        public static string HangerWorksVersionNumber = null;
        /// <summary>
        /// Ribbon ids of the two custom buttons. IsHangerWorkCommand and IsBIMProCommand treat a
        /// click on any item outside this list as belonging to both products.
        /// </summary>
        internal static List<string> HangerWorksCustomButtonIds { get; } = new List<string>()
        {
            _ModifyPanelCreateHangersButtonId,
            _ModifyPanelSelectHangersButtonId
        };
        /// <summary>
        /// Starts empty. As a get-only static list it keeps the same instance for the whole
        /// session, so callers add to it rather than replace it.
        /// </summary>
        internal static List<Autodesk.Revit.UI.RibbonItem> HangerWorksRibbonButtons { get; } = new List<Autodesk.Revit.UI.RibbonItem>();

        /// <summary>
        /// OnUiElementActivated compares the activated button's Id with these constants to decide
        /// which command Application_Idling should run.
        /// </summary>
        internal const string _ModifyPanelCreateHangersButtonId = "ID_BRATERIO_CREATEHANGERS";
        internal const string _ModifyPanelSelectHangersButtonId = "ID_BRATERIO_SELECTHANGERS";
        private static Autodesk.Windows.RibbonPanel _ModifyPanel = null;
        private static Autodesk.Windows.RibbonButton _ModifyPanelCreateHangersButton = null;
        private static Autodesk.Windows.RibbonButton _ModifyPanelSelectHangersButton = null;
        private static RibbonLabel _hangersLabel = null;
        private static RibbonLabel _selectLabel = null;
        /// <summary>
        /// Set by OnUiElementActivated and read by Application_Idling. Idling clears the flag
        /// before it runs the matching command, so each click triggers that command only once.
        /// </summary>
        private static bool _ModifyPanelCreateHangersClicked = false;
        private static bool _ModifyPanelSelectHangersClicked = false;
        /// <summary>
        /// Guards the UIElementActivated removal in shutDownHangerworks; the handler is removed
        /// only while this is true.
        /// </summary>
        private static bool _UIElementActivatedAdded = false;

        /// <summary>
        /// Filter instances created once when the class loads and shared by all callers. The
        /// meaning of their constructor flags is defined by those types.
        /// </summary>
        private static ConnectableFilter _ConnectableFilter = new ConnectableFilter(true, true);
        private static HangerFilter _HangerFilter = new HangerFilter(true, true);
        private static SeismicSupportFilter _SeismicSupportFilter = new SeismicSupportFilter();

        /// <summary>
        /// These three objects are created together in onStartUpHangerWorks and handed to
        /// ModifyDockableView. The ExternalEvent wraps the handler so that Revit can run work
        /// requested by the pane at a point where API calls are allowed.
        /// </summary>
        private static DockablePaneRequestHandler _DockablePaneRequestHandler = null;
        private static ExternalEvent _ExternalEvent = null;
        private static SelectionChangedWatcher _SelectionChangedWatcher = null;

        /// <summary>
        /// The registered properties pane. It stays null if ModifyDockableView construction throws,
        /// because RegisterModifyDockableView logs and swallows the exception.
        /// </summary>
        internal static ModifyDockableView _ModifyDockableView = null;

        /// <summary>
        /// Set true by DocumentOpening and reset to false in DocumentOpened's finally block, so it
        /// marks the window between the two events.
        /// </summary>
        internal static bool IsDocumentOpening = false;
        /// <summary>
        /// The add-in's own transactions in DocumentOpened, DocumentSavedAs and the sync step in
        /// Application_Idling raise this flag. Each restores the earlier value rather than forcing
        /// false, so an outer caller that had already set it keeps its setting.
        /// </summary>
        internal static bool IsDisableUpdaters = false;
        /// <summary>
        /// Raised by the split command's BeforeExecuted handler and reset on the next Idling tick,
        /// so it brackets the command's run.
        /// </summary>
        internal static bool IsSplitCommandExecuting = false;
        internal static List<FamilyInstance> SelectedAnchorInstancesToValidate = new List<FamilyInstance>();
        #endregion

        #region Locked flag reset support.
        /// <summary>
        /// Fixed id for the locked failure. Posting and definition creation must use the same GUID.
        /// Revit accepts FailureDefinition.CreateFailureDefinition only during application startup,
        /// which is why the definition is made in onStartUpHangerWorks.
        /// </summary>
        private static FailureDefinitionId lockedFailureId = new FailureDefinitionId(new Guid("E14171E0-755B-423E-B3D0-6E4E8E2EF39A"));
        /// <summary>
        /// Set once in onStartUpHangerWorks and null before that.
        /// </summary>
        public static FailureDefinition LockedFailureDefinition { get; private set; }


        /// <summary>
        /// Posts the locked failure against a single element of the given document. Revit then
        /// processes it with the definition's default SkipElements resolution unless a failure
        /// handler resolves it first. Any exception is logged and not rethrown, so callers get no
        /// signal that posting failed.
        /// </summary>
        public static void PostLockedFailure(ElementId elementId, Document document)
        {
            try
            {
                var failure = new FailureMessage(lockedFailureId);
                failure.SetFailingElement(elementId);

                document.PostFailure(failure);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        #endregion Locked flag reset support.

        /// <summary>
        /// The last ribbon item reported by UIElementActivated. This class only overwrites it on
        /// the next activation, so when a command starts some other way it still holds the previous
        /// click.
        /// </summary>
        public static Autodesk.Windows.RibbonItem ClickedButton { get; set; } = null;

        /// <summary>
        /// Instance flag set by DocumentSynchronizedWithCentral and cleared by Application_Idling,
        /// which runs the post-sync cache clear once for each time the flag was raised.
        /// </summary>
        bool isDocumentSynchedWithCentral = false;
        /// <summary>
        /// Set true when synchronizing starts; reset to false only when Application_Idling
        /// processes the synchronized flag.
        /// </summary>
        internal static bool IsDocumentSynchingWithCentral = false;


        #region ResultTracker creation

        /// <summary>
        /// Builds a tracker that carries the handler name, the active document title, a year and
        /// the product. The title is null when there is no UI application, document or active
        /// document, because of the null-conditional chain. Each handler uses the tracker in a
        /// using block, so it is disposed when the handler ends, even on an early return or an
        /// exception.
        /// </summary>
        private ResultTracker createEventTracker(string eventHandlerName)
        {
            return new ResultTracker(new LogEventHandler(eventHandlerName, RevitRunTime.UiApp?.ActiveUIDocument?.Document?.Title, Log.ApplicationYear, BradeLiaProducts.ApplicationProduct));
        }
        #endregion

        #region Warning suppressions

        /// <summary>
        /// Obsolete: "SuppressCreateSpoolWarning" has been moved to 
        /// BradeLia.Revit.Application.WarningSuppressions. This method has been retained only to provide 
        /// backwards compatibility and will be removed in a future version.
        /// </summary>
        [Obsolete("Use WarningSuppressions")]
        public static void SuppressCreateSpoolWarning(object sender, FailuresProcessingEventArgs e)
        {
            // Forwards the call unchanged, so existing subscribers to this class's method keep
            // working.
            WarningSuppressions.SuppressCreateSpoolWarning(sender, e);
        }

        /// <summary>
        /// Obsolete: "SuppressSetParametersWarning" has been moved to 
        /// BradeLia.Revit.Application.WarningSuppressions. This method has been retained only to provide 
        /// backwards compatibility and will be removed in a future version.
        /// </summary>
        [Obsolete("Use WarningSuppressions")]
        public static void SuppressSetParametersWarning(object sender, FailuresProcessingEventArgs e)
        {
            WarningSuppressions.SuppressSetParametersWarning(sender, e);
        }

        /// <summary>
        /// Obsolete: "SuppressCreateSpoolSheetWarning" has been moved to 
        /// BradeLia.Revit.Application.WarningSuppressions. This method has been retained only to provide 
        /// backwards compatibility and will be removed in a future version.
        /// </summary>
        [Obsolete("Use WarningSuppressions")]
        public static void SuppressCreateSpoolSheetWarning(object sender, FailuresProcessingEventArgs e)
        {
            WarningSuppressions.SuppressCreateSpoolSheetWarning(sender, e);
        }

        /// <summary>
        /// Obsolete: "SuppressDuplicateValueWarning" has been moved to 
        /// BradeLia.Revit.Application.WarningSuppressions. This method has been retained only to provide 
        /// backwards compatibility and will be removed in a future version.
        /// </summary>
        [Obsolete("Use WarningSuppressions")]
        public static void SuppressDuplicateValueWarning(object sender, FailuresProcessingEventArgs e)
        {
            WarningSuppressions.SuppressDuplicateValueWarning(sender, e);
        }
        #endregion Warning suppressions

        #region HangerWorks Class Variables


        public static string ServiceColorsJson { get; set; }

        public static bool ConvertedValuesInAutoSpoolProcess { get; set; }

        public static bool ConvertedValuesInAutoSpoolDialog { get; set; }


        private static string InstallSubPath
        {
            get { return BradeLiaProducts.ApplicationProduct.InstallSubPath; }
        }

        private static string BimProInstallSubPath
        {
            get { return BradeLiaProducts.ApplicationProduct.InstallSubPath; }
        }

        /// <summary>
        /// Read from RevitRunTime on every access, so these only work once that runtime holds the
        /// application objects.
        /// </summary>
        public static string RevitVersionNumber => RevitRunTime.BradeLiaApp.RevitVersionNumber;

        public static double RevitSubVersionNumber => RevitRunTime.BradeLiaApp.RevitSubVersionNumber;

        /// <summary>
        /// UiApp and _uiControlledApp come from RevitRunTime, not from the argument passed to
        /// OnStartup. requiredSetupStuff subscribes through _uiControlledApp, so RevitRunTime must
        /// already hold the controlled application at that point, or the subscription throws.
        /// </summary>
        private static UIApplication UiApp => RevitRunTime.UiApp;

        private static UIControlledApplication _uiControlledApp => RevitRunTime.UiControlledApp;
        #endregion

        #region BIMPro Properties
        public static DateTime LastLogin { get; set; }

        /// <summary>
        /// Created on first use by QueueAction and drained by fabPro1IdleThread. Queue&lt;T&gt; has
        /// no locking, so both enqueuing and draining are expected on Revit's main thread.
        /// </summary>
        private static Queue<Action> _postponeActions { get; set; }

        /// <summary>
        /// OnStartup assigns the legacy builder here; onDocumentClosing uses it again to rebuild
        /// the buttons.
        /// </summary>
        public RibbonBuilder RibbonBuilder { get; set; }
        /// <summary>
        /// True when the last clicked item is not one of the two custom buttons, or when that
        /// button's Cookie contains the product name, ignoring case. No click at all gives a null
        /// Id, which is not in the list, so the result is true. A click on
        /// ID_BRATERIO_CREATEHANGERS whose Cookie lacks the name gives false.
        /// </summary>
        internal static bool IsHangerWorkCommand
        {
            get
            {
                return (!HangerWorksCustomButtonIds.Contains(ClickedButton?.Id)
                    || (ClickedButton?.Cookie).ContainsIgnorecase(BradeLiaProducts.HangerWorks_Legacy.Name));
            }
        }
        /// <summary>
        /// Same test as IsHangerWorkCommand with the other product name, so a click on any ordinary
        /// ribbon item makes both properties true at once.
        /// </summary>
        internal static bool IsBIMProCommand
        {
            get
            {
                return (!HangerWorksCustomButtonIds.Contains(ClickedButton?.Id)
                    || (ClickedButton?.Cookie).ContainsIgnorecase(BradeLiaProducts.BIMPro.Name));
            }
        }

        internal static bool IsIdlingCommand { get; set; }
        #endregion

        /// <summary>
        /// Schedules an action for the next Idling event, where fabPro1IdleThread runs the actions
        /// in the order they were queued.
        /// </summary>
        public static void QueueAction(Action action)
        {
            if (_postponeActions == null)
            {
                _postponeActions = new Queue<Action>();
            }
            _postponeActions.Enqueue(action);
        }

        /// <summary>
        /// Creates the ribbon builder first because requiredSetupStuff calls it. It then checks for
        /// notifications if the conditions hold, subscribes to ribbon activation, and runs both
        /// setup halves inside one event tracker. It returns Succeeded whenever the setup calls
        /// finish without throwing.
        /// </summary>
        public Result OnStartup(UIControlledApplication uiControlApp)
        {
            RibbonBuilder = new HWLegacyRibbonBuilder(uiControlApp);

            // Scans the loaded assemblies for one whose module file name is the BIMPro product
            // name plus ".dll". If that assembly is already loaded, the notification check is
            // skipped here.
            var isBradeLiaEntryAssemblyLoaded = AppDomain.CurrentDomain.GetAssemblies()
                .Where(x => x.ManifestModule.Name == BradeLiaProducts.BIMPro.Name + ".dll")
                .FirstOrDefault() != null;
            // Notifications are checked only when all three conditions hold: that assembly is
            // absent, version checking is on for the legacy product, and the session is
            // authenticated.
            if (!isBradeLiaEntryAssemblyLoaded
                && BradeLiaProducts.HangerWorks_Legacy.VersionCheck
                && RevitRunTime.IsAuthenticated)
            {
                BradeLiaUpdateUtils.CheckNotifications(IBradeliaCommand_Revit.ProductVersions);
            }

            // Records which ribbon item the user activates. The Idling handler and the
            // IsHangerWorkCommand and IsBIMProCommand checks depend on it.
            ComponentManager.UIElementActivated += OnUiElementActivated;

            using (createEventTracker("OnStartup"))
            {
                // The order matters. The first call creates the ribbon buttons and document
                // handlers; the second creates filters, the locked failure definition and the
                // dockable pane.
                requiredSetupStuff_FromBIMPro_ForHangerWorks(uiControlApp);
                onStartUpHangerWorks(uiControlApp);
            }
            return Result.Succeeded;
        }
        /// <summary>
        /// Logs the Revit version details and the names of the current ribbon tabs, then builds the
        /// ribbon buttons and sets their visibility. It subscribes one set of document handlers
        /// plus the idle queue drain and watches the Modify tab. For sessions whose user is not
        /// flagged as a BIMPro user, it also registers the updater and the placeholder updaters.
        /// </summary>
        private void requiredSetupStuff_FromBIMPro_ForHangerWorks(UIControlledApplication uiControlApp)
        {
            Log.Instance.Info(BradeLiaProducts.ApplicationProduct.Name + " OnStartUp >> Required From BIMPro start");
            Log.Instance.Info("RevitVersionName: " + uiControlApp.ControlledApplication.VersionName);
            Log.Instance.Info("RevitVersionNumber: " + uiControlApp.ControlledApplication.VersionNumber);
            Log.Instance.Info("RevitVersionBuild: " + uiControlApp.ControlledApplication.VersionBuild);
            if (Autodesk.Windows.ComponentManager.Ribbon == null)
            {
                Log.Instance.Error("Setup: Ribbon is null");
            }

            if (Autodesk.Windows.ComponentManager.Ribbon.Tabs == null)
            {
                Log.Instance.Error("Setup: Tabs are null");
            }

            // Tab names are logged as one comma-joined string after the count.
            List<string> currentTabs = Autodesk.Windows.ComponentManager.Ribbon.Tabs.Select(x => x.Name).ToList();
            Log.Instance.Info(string.Format("Tab Count: {0}", currentTabs.Count));
            var currentTabStr = String.Join(",", currentTabs);
            Log.Instance.Info("Current Tabs: " + currentTabStr);
            Log.Instance.Debug("Ribbon Setup");

            // Buttons are created and then their visibility is set; onDocumentClosing repeats the
            // same pair.
            RibbonBuilder.CreateButtons();

            RibbonBuilder.SetButtonVisibility();

            Log.Instance.Debug("Event Registration");
            // These handlers are a separate set from the ones subscribed in onStartUpHangerWorks.
            // As a result, DocumentOpened, DocumentClosing, DocumentSavedAs and
            // DocumentSynchronizedWithCentral each invoke two handlers of this class.
            _uiControlledApp.ControlledApplication.DocumentOpened += onDocumentOpened;
            _uiControlledApp.ControlledApplication.DocumentClosing += onDocumentClosing;
            _uiControlledApp.ControlledApplication.DocumentSaved += onDocumentSaved;
            _uiControlledApp.ControlledApplication.DocumentSavedAs += onDocumentSavedAs;
            _uiControlledApp.ControlledApplication.DocumentSynchronizedWithCentral += onDocumentSynchronizedWithCentral;
            // Drains the queue filled by QueueAction on each Idling event.
            _uiControlledApp.Idling += fabPro1IdleThread;


            // Only the tab whose Id is "Modify" gets the PropertyChanged handler, and the loop
            // stops at the first match.
            foreach (Autodesk.Windows.RibbonTab tab in Autodesk.Windows.ComponentManager.Ribbon.Tabs)
            {
                if (tab.Id == "Modify")
                {
                    tab.PropertyChanged += onModifyPanelChanged;
                    break;
                }
            }
            Log.Instance.Debug("Updater Registration");
            // Registration is skipped for BIMPro users, so in those sessions this class registers
            // neither BIMProUpdater nor the placeholders.
            if (!BradeLiaFabRestClient.Instance.IsBIMProUser)
            {
                var addInId = _uiControlledApp.ActiveAddInId;
                var updater = new BIMProUpdater(addInId);
                // Registered as optional (the true argument), so Revit does not prompt about a
                // missing updater when a document that used it is opened without this add-in.
                UpdaterRegistry.RegisterUpdater(updater, true);
                // ElementIsElementTypeFilter(true) is inverted, so both triggers fire for non-type
                // elements only. The first trigger covers any change and the second covers
                // deletion.
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(),
                    new ElementIsElementTypeFilter(true),
                    Element.GetChangeTypeAny());
                UpdaterRegistry.AddTrigger(updater.GetUpdaterId(),
                    new ElementIsElementTypeFilter(true),
                    Element.GetChangeTypeElementDeletion());



                // Placeholder updaters, each with a fixed id, are registered as optional.
                // Documents that recorded updaters under those ids therefore open without
                // missing-updater prompts. No triggers are added for them.
                var removedUpdaters = new List<EmptyUpdaterForMissingUpdaterSuppression> {
                    new EmptyUpdaterForMissingUpdaterSuppression("Field Point Updater",
                        addInId, new Guid("3664A354-25E5-4B8F-8211-636418D612C8")),
                    new EmptyUpdaterForMissingUpdaterSuppression("Hanger Attachment Updater",
                        addInId, new Guid("DC042632-9828-48E7-94BB-3792EA4A896A")),
                    new EmptyUpdaterForMissingUpdaterSuppression("Reference Point Updater",
                        addInId, new Guid("CD79CEB5-9FE6-4ADD-9AC4-AED4FEBBE804")),
                    new EmptyUpdaterForMissingUpdaterSuppression("Spool Sheet Updater",
                        addInId, new Guid("E8AAF4CE-00C5-4CB6-8275-F0B8DEA76F4E"))
                };
                removedUpdaters.ForEach(x => { UpdaterRegistry.RegisterUpdater(x, true); });
            }

            Log.Instance.Debug("Update Available Check");
            Log.Instance.Debug(BradeLiaProducts.ApplicationProduct.Name + " OnStartUp >> Required From BIMPro End");
        }
        /// <summary>
        /// Checks isolated storage evidence, records the assembly version and loads dependency
        /// assemblies from the add-in folder. It then builds the filters, subscribes a second set
        /// of document handlers plus Idling, hooks the delete and split commands, creates the pane
        /// infrastructure and defines the locked failure. Only dependency loading and pane
        /// registration catch their own errors; an exception anywhere else leaves OnStartup.
        /// </summary>
        private void onStartUpHangerWorks(UIControlledApplication uiControlApp)
        {
            Log.Instance.Info(BradeLiaProducts.ApplicationProduct.Name + " OnStartUp start");

            var _isolatedStorageHelper = new IsolatedStorageHelper();
            _isolatedStorageHelper.VerifySecurityEvidenceForIsolatedStorage(this.GetType().Assembly);

            HangerWorksVersionNumber = this.GetType().Assembly.GetName().Version.ToString();

            //This must be added to OnStartup in order to be able to resolve IO Packaging dependency.
            PreLoadDependenciesFromPluginFolder();

            //Create filters.
            InitializeFilters();

            uiControlApp.Idling += Application_Idling;
            uiControlApp.ControlledApplication.DocumentOpening += DocumentOpening;
            uiControlApp.ControlledApplication.DocumentOpened += DocumentOpened;
            uiControlApp.ControlledApplication.DocumentClosing += DocumentClosing;
            uiControlApp.ControlledApplication.DocumentSavedAs += DocumentSavedAs;
            uiControlApp.ControlledApplication.DocumentSynchronizedWithCentral += DocumentSynchronizedWithCentral;
            uiControlApp.ControlledApplication.DocumentSynchronizingWithCentral += DocumentSynchronizingWithCentral;
            // Binding a built-in command lets this add-in run code before Revit executes it. Revit
            // allows only one add-in binding per command, so CreateAddInCommandBinding throws if
            // another add-in has already bound it.
            RevitCommandId rcId = RevitCommandId.LookupCommandId("ID_BUTTON_DELETE");
            AddInCommandBinding acb = uiControlApp.CreateAddInCommandBinding(rcId);
            acb.BeforeExecuted += new EventHandler<BeforeExecutedEventArgs>(OnBeforeDeleteCommandExecuted);

            // The split handler only raises IsSplitCommandExecuting; Application_Idling lowers it
            // on the next idle.
            RevitCommandId secondCommand = RevitCommandId.LookupCommandId("ID_SPLIT");
            AddInCommandBinding secondBinding = uiControlApp.CreateAddInCommandBinding(secondCommand);

            secondBinding.BeforeExecuted += new EventHandler<BeforeExecutedEventArgs>(OnBeforeSplitCommandExecuted);

            // The handler, external event and selection watcher must exist before
            // RegisterModifyDockableView, which passes all three into the pane.
            _DockablePaneRequestHandler = new DockablePaneRequestHandler();
            _ExternalEvent = ExternalEvent.Create(_DockablePaneRequestHandler);
            _SelectionChangedWatcher = new SelectionChangedWatcher(uiControlApp);

            RegisterModifyDockableView(uiControlApp);

            // Create a custom failure definition associated with a new
            // GUID, an error level, and a translatable string for the
            // failure description.
            LockedFailureDefinition = FailureDefinition.CreateFailureDefinition(
                lockedFailureId, FailureSeverity.Error,
                "Locked - locked elements cannot be modified or deleted.  Choose Cancel to discard all changes."
            );

            // Most failure definitions must either delete elements or roll
            // back the transaction. We must provide such a resolution type
            // as the default or we will get a runtime exception.
            LockedFailureDefinition.AddResolutionType(
                FailureResolutionType.SkipElements,
                "Skip Elements", typeof(DeleteElements)
            );

            // With SkipElements as the default, Revit can resolve a posted locked failure by
            // itself when no handler picks a resolution.
            LockedFailureDefinition.SetDefaultResolutionType(
                FailureResolutionType.SkipElements
            );

            Log.Instance.Debug(BradeLiaProducts.ApplicationProduct.Name + " OnStartUp End");
        }
        /// <summary>
        /// Builds each static filter. Calling it again replaces every filter with a new, equivalent
        /// instance.
        /// </summary>
        private static void InitializeFilters()
        {
            cableTrayFilter = new ElementClassFilter(typeof(CableTray));
            cableTrayFittingFilter = new LogicalAndFilter(new List<ElementFilter>
            {
                new ElementCategoryFilter(BuiltInCategory.OST_CableTrayFitting),
                new ElementClassFilter(typeof(FamilyInstance))
            });

            conduitFilter = new ElementClassFilter(typeof(Conduit));
            conduitFittingFilter = new LogicalAndFilter(new List<ElementFilter>
            {
                new ElementCategoryFilter(BuiltInCategory.OST_ConduitFitting),
                new ElementClassFilter(typeof(FamilyInstance))
            });

            ductInsulationFilter = new ElementClassFilter(typeof(DuctInsulation));
            ductLiningFilter = new ElementClassFilter(typeof(DuctLining));
            ductFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Mechanical.Duct));
            ductFittingFilter = new LogicalAndFilter(new List<ElementFilter>
            {
                new ElementCategoryFilter(BuiltInCategory.OST_DuctFitting),
                new ElementClassFilter(typeof(FamilyInstance))
            });

            pipeInsulationFilter = new ElementClassFilter(typeof(PipeInsulation));
            pipeFilter = new ElementClassFilter(typeof(Autodesk.Revit.DB.Plumbing.Pipe));
            pipeFittingFilter = new LogicalAndFilter(new List<ElementFilter>
            {
                new ElementCategoryFilter(BuiltInCategory.OST_PipeFitting),
                new ElementClassFilter(typeof(FamilyInstance))
            });

            genericModelFilter = new ElementCategoryFilter(BuiltInCategory.OST_GenericModel);
            levelFilter = new ElementClassFilter(typeof(Level));

            familyTypesFilter = new LogicalAndFilter(new List<ElementFilter>
            {
                new ElementCategoryFilter(BuiltInCategory.OST_GenericModel),
                new ElementClassFilter(typeof(FamilySymbol))
            });

            fabricationPartFilter = new ElementClassFilter(typeof(FabricationPart));
        }
        #region OnShutdown

        /// <summary>
        /// Runs the detach steps inside a tracker and shuts the log down last, so the tracker
        /// disposal and the end message are written before logging stops.
        /// </summary>
        public Result OnShutdown(UIControlledApplication application)
        {
            Log.Instance.Debug("OnShutdown start");

            using (createEventTracker("OnShutDown"))
            {
                shutDownHangerworks(application);
            }

            Log.Instance.Debug("OnShutdown end");
            Log.Instance.ShutDown();

            return Result.Succeeded;
        }
        /// <summary>
        /// Removes handlers subscribed in onStartUpHangerWorks and unregisters the selection
        /// watcher. All steps share one try block, so an exception in one step skips the rest and
        /// is only logged.
        /// </summary>
        private void shutDownHangerworks(UIControlledApplication application)
        {
            try
            {
                if (_UIElementActivatedAdded)
                {
                    ComponentManager.UIElementActivated -= OnUiElementActivated;
                }

                application.ControlledApplication.DocumentOpening -= DocumentOpening;
                application.ControlledApplication.DocumentOpened -= DocumentOpened;
                application.ControlledApplication.DocumentClosing -= DocumentClosing;
                application.ControlledApplication.DocumentSavedAs -= DocumentSavedAs;
                application.ControlledApplication.DocumentSynchronizedWithCentral -= DocumentSynchronizedWithCentral;

                application.Idling -= Application_Idling;

                // The watcher is created during startup. If startup threw before creating it, this
                // call throws and the exception is caught below.
                _SelectionChangedWatcher.Unregister(application);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        #endregion OnShutdown

        #region Events
        /// <summary>
        /// Rebuilds the ribbon buttons and reapplies their visibility as a document closes, with
        /// BIMProUpdater disabled meanwhile. Errors are logged only if Log.Instance exists.
        /// </summary>
        private void onDocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            BIMProUpdater.IsDisabled = true;

            using (createEventTracker("onDocumentClosing"))
            {
                try
                {
                    RibbonBuilder.CreateButtons();
                    RibbonBuilder.SetButtonVisibility();
                }
                catch (Exception ex)
                {
                    if (Log.Instance != null)
                    {
                        Log.Instance.Error(ex);
                    }
                }
            }

            BIMProUpdater.IsDisabled = false;
        }

        /// <summary>
        /// Only records the event through the tracker; the document-opening work itself is done by
        /// DocumentOpened.
        /// </summary>
        private void onDocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            BIMProUpdater.IsDisabled = true;

            using (createEventTracker("onDocumentOpened"))
            {
            }

            BIMProUpdater.IsDisabled = false;
        }

        private void onDocumentSaved(object sender, DocumentSavedEventArgs e)
        {
            BIMProUpdater.IsDisabled = true;

            using (createEventTracker("onDocumentSaved"))
            {
                try
                {
                    // A completed save means the tracked edits are now on disk, so the shared flag
                    // is reset.
                    DocumentEdited = false;
                }
                catch (Exception ex)
                {
                    if (Log.Instance != null)
                    {
                        Log.Instance.Error(ex);
                    }
                }
            }

            BIMProUpdater.IsDisabled = false;
        }

        private void onDocumentSavedAs(object sender, DocumentSavedAsEventArgs e)
        {
            BIMProUpdater.IsDisabled = true;

            using (createEventTracker("onDocumentSavedAs"))
            {
                try
                {
                    // Save As clears the same shared flag as a plain save.
                    DocumentEdited = false;
                }
                catch (Exception ex)
                {
                    if (Log.Instance != null)
                    {
                        Log.Instance.Error(ex);
                    }
                }
            }
            BIMProUpdater.IsDisabled = false;
        }

        private void onDocumentSynchronizedWithCentral(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
            BIMProUpdater.IsDisabled = true;

            using (createEventTracker("onDocumentSynchronizedWithCentral"))
            {
                try
                {
                    // Synchronizing with central also counts as persisting the edits, so the flag
                    // is cleared here too.
                    DocumentEdited = false;
                }
                catch (Exception ex)
                {
                    if (Log.Instance != null)
                    {
                        Log.Instance.Error(ex);
                    }
                }
            }

            BIMProUpdater.IsDisabled = false;
        }

        /// <summary>
        /// Reacts when the Modify tab's Title property changes and logs the current selection as
        /// JSON, one entry per element built by getElementInfo. It returns early without logging
        /// when there is no UI application or no active document. The early returns still dispose
        /// the tracker because they happen inside its using block.
        /// </summary>
        private void onModifyPanelChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            using (createEventTracker("onModifyPanelChanged"))
            {
                try
                {
                    if (sender is Autodesk.Windows.RibbonTab && e.PropertyName == "Title")
                    {
                        try
                        {
                            if (UiApp == null)
                            {
                                return;
                            }

                            UIDocument uiDoc = UiApp.ActiveUIDocument;
                            if (uiDoc == null)
                            {
                                return;
                            }

                            List<string> serializedElements = new List<string>();
                            string stnSerializedSelectionData;

                            // Null ids, invalid ids, missing elements and elements that are no
                            // longer valid are all skipped, so the logged list can be shorter than
                            // the selection.
                            foreach (ElementId elemId in uiDoc.Selection.GetElementIds())
                            {
                                if (elemId == null
                                    || elemId == ElementId.InvalidElementId)
                                {
                                    continue;
                                }

                                Element elem = uiDoc.Document.GetElement(elemId);
                                if (elem != null && elem.IsValidObject)
                                {
                                    serializedElements.Add(getElementInfo(elem));
                                }
                            }
                            var selData = new SelectionData(serializedElements);
                            stnSerializedSelectionData = selData.SerializeOneToJSON();
                            Log.Instance.Info($"Selection Changed: {stnSerializedSelectionData}");
                        }
                        catch (Exception ex)
                        {
                            Log.Instance.Error(ex);
                        }
                    }
                }
                catch (Exception ex)
                {
                    if (Log.Instance != null)
                    {
                        Log.Instance.Error(ex);
                    }
                }
            }
        }

        /// <summary>
        /// A recurring thread which allows the postponing of analysis
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void fabPro1IdleThread(object sender, IdlingEventArgs e)
        {
            using (createEventTracker("fabPro1IdleThread"))
            {
                try
                {
                    if (_postponeActions != null)
                    {
                        while (_postponeActions.Count > 0)
                        {
                            var postpone = _postponeActions.Dequeue();
                            postpone.Invoke();
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Log.Instance.Error(ex);
                }
            }
        }
        #endregion

        #region HWLegacyRibbonBuilder Methods
        /// <summary>
        /// Maps a Revit build string to a numeric version by exact, case-insensitive match after
        /// cutting off everything from the first '(' onward. For example, "20170630_0700(x64)"
        /// becomes "20170630_0700" and returns 2018.1, while an unlisted build returns 0.
        /// </summary>
        private double getPre2019SubVersionFromBuild(string revitBuild)
        {
            if (revitBuild.Contains("("))
            {
                //ex. 20191227_1600(x64)
                int indexOfPeren = revitBuild.IndexOf('(');
                revitBuild = revitBuild.Substring(0, indexOfPeren);
            }

            StringComparison comparison = StringComparison.InvariantCultureIgnoreCase;

            if (revitBuild.Equals("20160225_1515", comparison) || revitBuild.Equals("20160606_1515", comparison) ||
                revitBuild.Equals("20160720_1515", comparison) || revitBuild.Equals("20161205_1400", comparison) ||
                revitBuild.Equals("20181011_1545", comparison))
            {
                return 2017;
            }
            else if (revitBuild.Equals("20161006_0315", comparison) || revitBuild.Equals("20161117_1200", comparison))
            {
                return 2017.1;
            }
            else if (revitBuild.Equals("20170118_1100", comparison) || revitBuild.Equals("20170419_0315", comparison) ||
                revitBuild.Equals("20170816_0615", comparison) || revitBuild.Equals("20171027_0315", comparison) ||
                revitBuild.Equals("20181011_1645", comparison))
            {
                return 2017.2;
            }
            else if (revitBuild.Equals("20170223_1515", comparison) || revitBuild.Equals("20170421_2315", comparison) ||
                revitBuild.Equals("20170525_2315", comparison) || revitBuild.Equals("20181015_0930", comparison))
            {
                return 2018;
            }
            else if (revitBuild.Equals("20170630_0700", comparison) || revitBuild.Equals("20170907_2315", comparison))
            {
                return 2018.1;
            }
            else if (revitBuild.Equals("20170927_1515", comparison))
            {
                return 2018.2;
            }
            else if (revitBuild.Equals("20180329_1100", comparison) || revitBuild.Equals("20180423_1000", comparison) ||
                revitBuild.Equals("20181011_1500", comparison))
            {
                return 2018.3;
            }
            else
            {
                // new double() is 0.0, the value returned for any build not listed above.
                return new double();
            }
        }
        #endregion

        #region HangerWorks Methods
        /// <summary>
        /// Builds "UniqueId|ClassName|" and, when the element has an ElementType, appends the
        /// type's family name, ": " and the type name. A pipe yields its UniqueId, "|Pipe|", then
        /// its type's family and type names. An element with no type ends with the trailing bar.
        /// </summary>
        private string getElementInfo(Element element)
        {
            ElementType elementType = element.Document.GetElement(element.GetTypeId()) as ElementType;
            string elementInfo = element.UniqueId + "|" + element.GetType()?.Name + "|";
            if (elementType != null)
            {
                elementInfo = elementInfo + elementType.FamilyName + ": " + elementType.Name;
            }
            return elementInfo;
        }

        /// <summary>
        /// Creates the properties view from the shared external event, handler and watcher, and
        /// registers it with Revit under ModifyDockableView's fixed GUID. The view is passed as the
        /// pane provider, so RegisterDockablePane requires it to implement IDockablePaneProvider.
        /// Failures are logged and not rethrown.
        /// </summary>
        private void RegisterModifyDockableView(UIControlledApplication application)
        {
            try
            {
                _ModifyDockableView = new ModifyDockableView(application, _ExternalEvent, _DockablePaneRequestHandler, _SelectionChangedWatcher);
                FrameworkElement frameworkElement = _ModifyDockableView;
                DockablePaneProviderData providerData = new DockablePaneProviderData { FrameworkElement = frameworkElement };
                providerData.InitialState = new DockablePaneState { DockPosition = DockPosition.Tabbed };
                DockablePaneId paneId = new DockablePaneId(ModifyDockableView.ModifyDockableViewGuid);
                application.RegisterDockablePane(paneId, "BRATERIO HangerWorks - Properties", _ModifyDockableView);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// Shows a WPF message box whose caption carries the add-in version and the Revit version
        /// number. If showing throws, the error is logged and OK is returned, so callers cannot
        /// tell a failure from an OK click.
        /// </summary>
        internal static MessageBoxResult MessageBoxShow(string sMessage, MessageBoxButton button, MessageBoxImage image)
        {
            try
            {
                string caption = "BRATERIO HangerWorks [v" + HangerWorksVersionNumber + "-" + RevitVersionNumber + "]";
                return MessageBox.Show(sMessage, caption, button, image);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            return MessageBoxResult.OK;
        }

        /// <summary>
        /// Runs only for a document with project information. It posts content counts when the
        /// session is authenticated, tells the standards, settings and mapping caches that the
        /// document is closing, and removes the document's entries from both parameter-definition
        /// caches. BIMProUpdater stays disabled throughout.
        /// </summary>
        private void DocumentClosing(object sender, DocumentClosingEventArgs e)
        {
            BIMProUpdater.IsDisabled = true;

            try
            {
                using (createEventTracker("DocumentClosing"))
                {
                    if (e != null && e.Document != null && e.Document.ProjectInformation != null)
                    {
                        if (RevitRunTime.IsAuthenticated)
                        {
                            GetBrateRioContentCounts.PostBraterioData(e.Document);
                        }

                        // The key joins the path and the project information UniqueId with no
                        // separator. For example, path "C:\a.rvt" and UniqueId "U" give
                        // "C:\a.rvtU".
                        string documentKey = e.Document.PathName + e.Document.ProjectInformation.UniqueId;
                        Standards.NotifyDocumentIsClosing(e.Document);
                        ProjectSettings.NotifyDocumentIsClosing(e.Document);
                        SystemMappingManager.NotifyDocumentIsClosing(e.Document);
                        SystemParameterDefinition.RemoveKey(documentKey);
                        HangerParameterDefinition.RemoveKey(documentKey);
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }

            BIMProUpdater.IsDisabled = false;
        }

        /// <summary>
        /// Runs two separate transactions on a project document, one for shared parameters and one
        /// for filters. Each commits only if either definition class reports creating something,
        /// and otherwise rolls back. A null document or a family document is ignored, and any error
        /// is logged.
        /// </summary>
        public static void InitializeProjectParametersAndFilters(Document document)
        {
            try
            {
                if (document != null && !document.IsFamilyDocument)
                {
                    using (Transaction trans = new Transaction(document))
                    {
                        trans.Start("BRATERIO HangerWorks - Create Shared Parameters");
                        bool systemParametersCreated = SystemParameterDefinition.CreateSharedParameters(document);
                        bool hangerParametersCreated = HangerParameterDefinition.CreateSharedParameters(document);
                        // The non-short-circuit | makes both CreateSharedParameters calls run even
                        // when the first returns true.
                        if (systemParametersCreated | hangerParametersCreated)
                        {
                            trans.CommitAndLog();
                        }
                        else
                        {
                            trans.RollBack();
                        }
                    }

                    using (Transaction trans = new Transaction(document))
                    {
                        trans.Start("BRATERIO HangerWorks - Create Filters");
                        bool systemFiltersCreated = SystemParameterDefinition.CreateFilters(document);
                        bool hangerFiltersCreated = HangerParameterDefinition.CreateFilters(document);
                        // The same single | keeps both CreateFilters calls running regardless of
                        // the first result.
                        if (systemFiltersCreated | hangerFiltersCreated)
                        {
                            trans.CommitAndLog();
                        }
                        else
                        {
                            trans.RollBack();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "There was an unexpected error while adding project parameters, filters, and triggers to document.");
            }
        }

        private void DocumentOpening(object sender, DocumentOpeningEventArgs e)
        {
            BIMProUpdater.IsDisabled = true;
            // Marks the open in progress; DocumentOpened clears the flag in its finally block.
            IsDocumentOpening = true;
            BIMProUpdater.IsDisabled = false;
        }

        /// <summary>
        /// For project documents, initializes ProjectSettings inside a committed transaction and
        /// logs when the application's short curve tolerance exceeds Tolerance.Length.
        /// IsDisableUpdaters is raised throughout and restored in finally, where IsDocumentOpening
        /// is cleared for every document, family documents included.
        /// </summary>
        private void DocumentOpened(object sender, DocumentOpenedEventArgs e)
        {
            BIMProUpdater.IsDisabled = true;

            using (createEventTracker("DocumentOpened"))
            {
                bool temp = IsDisableUpdaters;
                IsDisableUpdaters = true;
                try
                {
                    if (e != null && e.Document != null && !e.Document.IsFamilyDocument)
                    {
                        using (Transaction trans = new Transaction(e.Document))
                        {
                            trans.Start("BRATERIO HangerWorks - Document Opened");
                            ProjectSettings.Instance(e.Document);
                            trans.CommitAndLog();
                        }

                        // The comparison is only logged; neither tolerance is changed.
                        const double lineCreationTolerance = Tolerance.Length;
                        double shortCurveTolerance = e.Document.Application.ShortCurveTolerance;
                        if (shortCurveTolerance > lineCreationTolerance)
                        {
                            string message = string.Format("Application.ShortCurveTolerance {0} is greater than Tolerance.Length {1}, which is used for line creation.", shortCurveTolerance, lineCreationTolerance);
                            Log.Instance.Info(message);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex, "There was an unexpected error on document opened.");
                }
                finally
                {
                    IsDisableUpdaters = temp;
                    IsDocumentOpening = false;
                }
            }

            BIMProUpdater.IsDisabled = false;
        }

        /// <summary>
        /// After Save As, rebuilds the family types cache for a project document while updaters are
        /// flagged off. The family instance set returned through the out parameter is not used.
        /// </summary>
        private void DocumentSavedAs(object sender, DocumentSavedAsEventArgs e)
        {
            BIMProUpdater.IsDisabled = true;

            using (createEventTracker("DocumentSavedAs"))
            {
                bool temp = IsDisableUpdaters;
                IsDisableUpdaters = true;
                try
                {
                    if (e != null && e.Document != null && !e.Document.IsFamilyDocument)
                    {
                        HashSet<FamilyInstance> familyInstances = null;
                        FamilyTypesUpdater.InitializeFamilyTypesCache(e.Document, out familyInstances);
                    }
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex, "There was an unexpected error on document opened.");
                }
                finally
                {
                    IsDisableUpdaters = temp;
                }
            }

            BIMProUpdater.IsDisabled = false;
        }

        private void DocumentSynchronizedWithCentral(object sender, DocumentSynchronizedWithCentralEventArgs e)
        {
            BIMProUpdater.IsDisabled = true;
            // Only sets the instance flag; Application_Idling runs the cache clear at the next
            // idle tick.
            isDocumentSynchedWithCentral = true;
            BIMProUpdater.IsDisabled = false;
        }

        private void DocumentSynchronizingWithCentral(object sender, DocumentSynchronizingWithCentralEventArgs e)
        {
            BIMProUpdater.IsDisabled = true;
            // Cleared again in Application_Idling when the synchronized flag is processed.
            IsDocumentSynchingWithCentral = true;
            BIMProUpdater.IsDisabled = false;
        }

        /// <summary>
        /// Returns a FileInfo for the document's path, with two exceptions. A cloud model maps to
        /// the last "/"-separated segment of its path under the user's Documents folder. An unsaved
        /// document maps to its Title plus ".rvt" in that same folder. For example, a cloud path
        /// ending in "/Model.rvt" gives Documents\Model.rvt.
        /// </summary>
        internal static FileInfo GetSafeDocumentPathInfo(Document document)
        {
            string documentPath = document.PathName;
            if (!string.IsNullOrEmpty(documentPath))
            {
                if (document.IsBIM360Model())
                {
                    documentPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), documentPath.Substring(documentPath.LastIndexOf("/") + 1));
                }
            }
            else
            {
                documentPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), document.Title + ".rvt");
            }
            return new FileInfo(documentPath);
        }

        /// <summary>
        /// Turns this assembly's location into a URI and passes it to the static overload; errors
        /// are logged.
        /// </summary>
        internal void PreLoadDependenciesFromPluginFolder()
        {
            try
            {
                System.Uri uri = new System.Uri(this.GetType().Assembly.Location);
                FileInfo fileInfo = new FileInfo(uri.LocalPath);
                PreLoadDependenciesFromPluginFolder(uri);
            }
            catch (System.Exception ex)
            {
                Log.Instance.Error(ex, "Exception in PreLoadDependenciesFromPluginFolder.");
            }
        }

        /// <summary>
        /// Loads each listed assembly by path from the folder that holds the given assembly. The
        /// loads run in order inside one try block, so if one file is missing or fails to load, the
        /// rest are skipped and the error is only logged.
        /// </summary>
        internal static void PreLoadDependenciesFromPluginFolder(System.Uri assemblyUri)
        {
            try
            {
                FileInfo fileInfo = new FileInfo(assemblyUri.LocalPath);

                Assembly.LoadFrom(System.IO.Path.Combine(fileInfo.Directory.FullName, "DocumentFormat.OpenXml.dll"));
                Assembly.LoadFrom(System.IO.Path.Combine(fileInfo.Directory.FullName, "ImageProcessor.dll"));
                Assembly.LoadFrom(System.IO.Path.Combine(fileInfo.Directory.FullName, "OpenXmlPowerTools.dll"));
                Assembly.LoadFrom(System.IO.Path.Combine(fileInfo.Directory.FullName, "System.IO.Packaging.dll"));
                Assembly.LoadFrom(System.IO.Path.Combine(fileInfo.Directory.FullName, "SpreadsheetGear2017.Core.dll"));
                Assembly.LoadFrom(System.IO.Path.Combine(fileInfo.Directory.FullName, "Syncfusion.Compression.Base.dll"));
                Assembly.LoadFrom(System.IO.Path.Combine(fileInfo.Directory.FullName, "Syncfusion.DocIO.Base.dll"));
                Assembly.LoadFrom(System.IO.Path.Combine(fileInfo.Directory.FullName, "Syncfusion.DocToPdfConverter.Base.dll"));
                Assembly.LoadFrom(System.IO.Path.Combine(fileInfo.Directory.FullName, "Syncfusion.OfficeChart.Base.dll"));
                Assembly.LoadFrom(System.IO.Path.Combine(fileInfo.Directory.FullName, "Syncfusion.Pdf.Base.dll"));
                Assembly.LoadFrom(System.IO.Path.Combine(fileInfo.Directory.FullName, "Syncfusion.SfDiagram.Wpf.dll"));
            }
            catch (System.Exception ex)
            {
                Log.Instance.Error(ex, "Exception in PreLoadDependenciesFromPluginFolder.");
            }
        }

        /// <summary>
        /// Stores the activated item. When that item is a ribbon button, each of the two click
        /// flags is set by comparing the button's Id, so a click on any other button clears both
        /// flags before Idling acts on them.
        /// </summary>
        private void OnUiElementActivated(object sender, UIElementActivatedEventArgs e)
        {
            ClickedButton = e.Item;

            try
            {
                using (createEventTracker("OnUiElementActivated"))
                {
                    ClickedButton = e.Item;

                    Autodesk.Windows.RibbonButton button = e.Item as Autodesk.Windows.RibbonButton;
                    if (button != null)
                    {
                        _ModifyPanelCreateHangersClicked = button.Id == _ModifyPanelCreateHangersButtonId;
                        _ModifyPanelSelectHangersClicked = button.Id == _ModifyPanelSelectHangersButtonId;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// On each idle tick, clears the split flag and, when a document is active, clears the
        /// project parameter id cache. It then runs at most one deferred job: a pending
        /// create-hangers click, a pending select-systems click, or else the post-sync cache clear.
        /// BIMProUpdater.IsDisabled is reset in finally, even on early returns.
        /// </summary>
        private void Application_Idling(object sender, IdlingEventArgs e)
        {
            BIMProUpdater.IsDisabled = true;

            try
            {
                using (createEventTracker("Application_Idling"))
                {
                    // Reset before the document check, so the split flag clears on any idle tick,
                    // even when no document is open.
                    IsSplitCommandExecuting = false;

                    UIApplication uiApp = sender as UIApplication;
                    if (uiApp == null || uiApp.ActiveUIDocument == null || uiApp.ActiveUIDocument.Document == null)
                    {
                        return;
                    }
                    ParameterHelper.ClearProjectParameterIdsCache();

                    // These branches return right after running their command, so a pending sync
                    // step waits for a later idle tick.
                    if (_ModifyPanelCreateHangersClicked)
                    {
                        _ModifyPanelCreateHangersClicked = false;

                        var HangersCommand = new HW.Commands.Create.RunPlaceHangers();
                        HangersCommand.ExecuteIdling();
                        return;
                    }
                    else if (_ModifyPanelSelectHangersClicked)
                    {
                        _ModifyPanelSelectHangersClicked = false;

                        var selectSystemsCommand = new HW.Commands.Modify.RunSelectSystems();
                        selectSystemsCommand.ExecuteIdling();
                        return;
                    }

                    // Clears both sync flags first, so this step runs once per synchronization. It
                    // then clears the largest-mark cache inside a transaction on the active
                    // document, with updaters flagged off and the earlier flag restored afterward.
                    if (isDocumentSynchedWithCentral == true)
                    {
                        IsDocumentSynchingWithCentral = false;

                        isDocumentSynchedWithCentral = false;
                        bool temp = IsDisableUpdaters;
                        IsDisableUpdaters = true;
                        Log.Instance.Info("Document synchronized with central.");
                        using (Transaction trans = new Transaction(uiApp.ActiveUIDocument.Document))
                        {
                            trans.Start("BRATERIO HangerWorks - Document Synchronized With Central");
                            FamilyTypesUpdater.ClearLargestMarkUsedFromCache(uiApp.ActiveUIDocument.Document);
                            trans.CommitAndLog();
                        }
                        IsDisableUpdaters = temp;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            finally
            {
                BIMProUpdater.IsDisabled = false;
            }
        }

        /// <summary>
        /// Bound to the built-in delete command; it lets the command run unchanged.
        /// </summary>
        private void OnBeforeDeleteCommandExecuted(object sender, BeforeExecutedEventArgs e)
        {
        }

        private void OnBeforeSplitCommandExecuted(object sender, BeforeExecutedEventArgs e)
        {
            IsSplitCommandExecuting = true;
        }

        #endregion HangerWorks Methods
    }
}
