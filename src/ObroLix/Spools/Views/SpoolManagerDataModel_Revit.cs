
/*
 * Runs a spool manager window over a Revit model. It turns each AssemblyInstance in the chosen
 * selection scope into an AssemblyDataModel_Revit row and keeps those rows in step with shared
 * parameters on the assembly. It then acts on the selected rows: fetching spool status from a
 * remote service by spool id, uploading spools with their job and package, exporting fabrication
 * job files, renaming, assigning packages, and deleting or updating spool sheets together with
 * their schedules, dimensions, tags and continuation notes. The constructor loads jobs and
 * packages on a background task and marshals model reads and collection changes onto the
 * dispatcher, and packages are loaded before rows are built so each row can check its package.
 * Visibility modes (isolate, ghost, section box) live in a ViewController that is replaced
 * whenever the active view changes. Upload settings are read during load and written back to a
 * user-level file and a model-named file when the window closes.
 */
using PriraFen.Controllers_2_5;
using BradeLia.UI.Extensions;
using CydeVio.UserControls.ViewModels;
using CydeVio.Dialogs.ViewModels.Message;

using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.ComponentModel;
using System.Diagnostics;

using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Selection;

using Autodesk.Revit.DB;
using Visibility = System.Windows.Visibility;

using ObroLix.HELPERS;
using ObroLix.HELPERS.Application;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Extensions;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Views;
using ObroLix.ProjectManagement;
using ObroLix.ProjectManagement.Views;
using ObroLix.UIFramework;
using KeyDefs = BradeLia.Data.KeyDefs;
using ObroLix.Spools.UI;
using ObroLix.DrawingAndProductivity;
using ObroLix.DrawingAndProductivity.UI;
using System;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using Autodesk.Revit.DB.Fabrication;
using BradeLia.Net.Utilities;
using BradeLia.Net.Utilities.StringValidators;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.Controllers;
using BradeLia.Revit.Utilities;
using BradeLia.Revit.PropertyData;
using BradeLia.Data;

using SolmeRia.Revit;
using BradeLia.Net;

using Autodesk.Revit.UI.Events;
using System.Runtime.ExceptionServices;
using System.Text.RegularExpressions;
using BradeLia.Net.Extensions.Primitives;
using System.Threading.Tasks;
using BradeLia.Logging.Analytics;

namespace ObroLix.Spools.Views
{
    /// <summary>
    /// SpoolManagerDataModel_Revit is the core logic/data for the Spool Manager.  
    /// </summary>
    public class SpoolManagerDataModel_Revit
        : SpoolManagerDataModel, ITemporaryIsolateController, IViewController, INotifyPropertyChanged, BradeLia.UI.Extensions.IScopeBoxController, BradeLia.UI.Extensions.IGhostVisibilityController, BradeLia.UI.Extensions.IRetainVisibilityGraphicsController
    {
        /// <summary>
        /// Jobs fetched from the server by the constructor's background task; null until that task
        /// has run. writeToFabricationNotes, getSettings and setSpoolViewsToSettings look jobs up
        /// here by id.
        /// </summary>
        private List<Job> _jobs;
        /// <summary>
        /// Packages known for the current job. The list is first filled from the job id stored in
        /// the model, then replaced by initializePackages with the packages of the document's
        /// assigned job, refetched by UploadSheets and extended by CreatePackage. Package validity
        /// checks compare a spool's package name and id against this list.
        /// </summary>
        private List<Package> _packages;
        /// <summary>
        /// The job and package whose ids are stored in the model's extensible storage; either stays
        /// null when its id matches nothing fetched. setSpoolViewsToSettings falls back to this
        /// pair for spools whose own package is not found.
        /// </summary>
        private Job _job;
        private Package _package;

        #region Controllers
        /// <summary>
        /// Command context handed in by the caller; it is read only to obtain the data map director
        /// when sheets are deleted and recreated.
        /// </summary>
        private IBradeliaCommand_Revit _bradeliaCommandRevit = null;
        #endregion

        #region Revit UI
        UIDocument _uiDoc;
        #endregion

        #region Revit Document
        /// <summary>
        /// Built lazily by the Factory property on first use and then reused.
        /// </summary>
        ObroLix.ProjectManagement.FabProObjectFactory _factory;
        /// <summary>
        /// Sheets collected once in the constructor. buildAssemblyDataModel decides HasSheet from
        /// this list, so sheets made later are only reflected after updateSpoolSheets rereads
        /// sheets with a fresh collector.
        /// </summary>
        List<ViewSheet> _sheets;
        #endregion

        /// <summary>
        /// Upload settings; null until readUploadSettings runs on the dispatcher during load. Until
        /// then the upload checkbox properties read false and their setters only raise change
        /// notices.
        /// </summary>
        private UploadDrawingsSettings _settings;

        /// <summary>
        /// Upper bound used by ValidateFetchDataSelection: a selection of 200 passes, 201 is
        /// refused with a message.
        /// </summary>
        private const int FETCH_DATA_MAX_SPOOLS_NUMBER = 200;

        #region Properties
        /// <summary>
        /// Visibility mode flags, each false until set. updateVisibilityGraphics applies every mode
        /// whose flag is on, and Reset clears all three together.
        /// </summary>
        public bool IsGhosted
        {
            get => Get(() => false);
            set => SetNotify(value);
        }

        public bool IsIsolated
        {
            get => Get(() => false);
            set => SetNotify(value);
        }

        public bool IsScopeBoxed
        {
            get => Get(() => false);
            set => SetNotify(value);
        }

        /// <summary>
        /// Section boxes apply only to 3D views, so this follows the view the current controller
        /// was built for; the ViewController setter raises the change notice for it.
        /// </summary>
        public bool IsScopeBoxable
        {
            get => ViewController.OriginalView is View3D;
        }

        /// <summary>
        /// Narrows the base selection to Revit-backed rows. The sequence is deferred, so each
        /// enumeration reads the current selection again.
        /// </summary>
        public IEnumerable<AssemblyDataModel_Revit> SelectedSpools
        {
            get => base.SelectedSpools.OfType<AssemblyDataModel_Revit>();
        }

        internal IEnumerable<AssemblyInstance> SelectedAssemblies => SelectedSpools.Select(p => p.Assembly);

        protected Document Document => _uiDoc?.Document;

        /// <summary>
        /// Raises IsScopeBoxable along with itself, because that property is derived from the
        /// controller's original view.
        /// </summary>
        internal ViewController ViewController { get => Get(() => default(ViewController)); set => SetNotify(value, nameof(IsScopeBoxable)); }

        internal FabProObjectFactory Factory
        {
            get
            {
                // Stays null while no UIDocument is set; once built, the same factory and its
                // element pool are returned every time.
                if (_factory == null && _uiDoc != null)
                {
                    _factory = new FabProObjectFactory(_uiDoc.Document, new ObroLix.Creation.FabProObjectSettings());
                }
                return _factory;
            }
        }

        #endregion

        /// <summary>
        /// IsFabDataFetching stays true for the whole synchronous fetch and the filter refresh that
        /// follows it.
        /// </summary>
        public override void FetchData()
        {
            IsFabDataFetching = true;
            fetchData();
            UpdateFilters();
            IsFabDataFetching = false;
        }

        #region Spools

        private void fetchData()
        {
            //Validate the selection before going any further
            var spoolsCount = SelectedSpools.Count();
            // Passes the count already computed so the selection is not enumerated a second time.
            if (!ValidateFetchDataSelection(spoolsCount))
            {
                return;
            }
            //Display a warning window to users to confirm the data fetching
            var message = spoolsCount == 1 ? "Do you want to fetch 1 spool from FAB?" : $"Do you want to fetch {spoolsCount} spools from FAB?";
            var result = TaskDialog.Show("Fetch spools", message, TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No);
            // Only an explicit No stops the fetch here.
            if (result == TaskDialogResult.No) return;

            //Fetch the data from the server for each of the selected spools and apply them to the UI and Revit model
            var dataModels = SelectedSpools.OfType<AssemblyDataModel_Revit>();
            // One request covers the selected spools; spools without a stored spool id are left
            // out of it and end up in the no-data branch below.
            var responses = fetchData(dataModels);
            foreach (var dataModel in dataModels)
            {
                //Retrieve the data for a specific spool
                var spoolData = responses?.FirstOrDefault(m => dataModel.Assembly.get_Parameter(PropDefs.BIMPro.m_spool_id.Guid)?.AsInteger() is { } id &&
                                                                m.Id == id);

                // A response is matched through the spool id parameter on the assembly. A spool
                // whose parameter is missing or holds an id the server did not return matches
                // nothing, and its row is simply re-read from the model parameters.
                if (spoolData == null)
                {
                    //Add the missing or corrupted parameters
                    assignParamsAsProperties(dataModel, dataModel.Assembly);
                }
                else
                {
                    //Set the Revit model parameters with the retrieved data from the server
                    setSpoolProperty(dataModel, PropDefs.BIMPro.m_area, nameof(AssemblyDataModel.Area), spoolData.DrawingArea ?? "");
                    // setSpoolProperty does nothing for a null value, so fields the server left
                    // empty keep their current row and parameter values. The area above is the
                    // exception: a missing area is turned into an empty string and therefore
                    // clears the stored one.
                    setSpoolProperty(dataModel, PropDefs.BIMPro.m_FAB_budget, nameof(AssemblyDataModel.FpBudget), spoolData.FpBudget?.ToString());
                    setSpoolProperty(dataModel, PropDefs.BIMPro.m_FAB_status, nameof(AssemblyDataModel.ServerStatus), spoolData.DrawingStatus);
                    setSpoolProperty(dataModel, PropDefs.BIMPro.m_FAB_workflow, nameof(AssemblyDataModel.WorkFlow), spoolData.WorkFlowName);
                    setSpoolProperty(dataModel, PropDefs.BIMPro.m_FAB_hours_left, nameof(AssemblyDataModel.HoursLeft), spoolData.HoursAheadBehind?.ToString());
                    setSpoolProperty(dataModel, PropDefs.BIMPro.m_FAB_estimated_time_left, nameof(AssemblyDataModel.EstimatedTimeLeft), spoolData.EstTimeLeft?.ToString());
                    // The work item count goes through the int? overload, which writes a number
                    // rather than text.
                    setSpoolProperty(dataModel, PropDefs.BIMPro.m_FAB_work_items_count, nameof(AssemblyDataModel.WorkItemsCount), spoolData.WorkItemCount);
                    setSpoolProperty(dataModel, PropDefs.BIMPro.m_FAB_completed_on, nameof(AssemblyDataModel.FabCompletedOn), spoolData.FabCompletedOn);
                    // Percent complete is rounded to two decimals before it becomes text, e.g.
                    // 45.678 is stored as 45.68; a null percentage leaves the stored one
                    // untouched.
                    if (spoolData.PercentComplete != null)
                    {
                        var percentComplete = Math.Round(spoolData.PercentComplete.Value, 2).ToString();
                        setSpoolProperty(dataModel, PropDefs.BIMPro.m_FAB_percent_complete, nameof(AssemblyDataModel.PercentComplete), percentComplete);
                    }
                    if (spoolData.DueDate != null)
                    {
                        // The due date is converted to a DateTime and formatted with FormatFPDate
                        // before storing, while the other fields are stored as received or through
                        // ToString.
                        setSpoolProperty(dataModel, PropDefs.BIMPro.m_FAB_due_date, nameof(AssemblyDataModel.DueDate), spoolData.DueDate.Value.AsDateTime().FormatFPDate());
                    }
                }
            }

            //Last step, we update the drawing list display with new values
            if (responses.Count > 0)
            {
                // Reports how many drawings came back, which can be lower than the number selected
                // when some spools were never uploaded.
                BalloonManager.ShowBalloon("FAB Data fetching is finished", $"{responses.Count} spools were fetched and updated.");
            }

            // Raising SpoolsView lets bound columns pick up the values written into the rows.
            NotifyPropertyChanged(p => p.SpoolsView);
        }

        /// <summary>
        /// Verifies whether the spool selection is valid for fetching data via the API
        /// </summary>
        /// <param name="count">Validate the given count instead of computing it to save resources</param>
        /// <returns></returns>
        private bool ValidateFetchDataSelection(int? count = null)
        {
            // A count of 0, or one above FETCH_DATA_MAX_SPOOLS_NUMBER, shows an error and returns
            // false; the caller stops on false.
            var _count = count ?? SelectedSpools.Count();
            if (_count == 0)
            {
                TaskDialog.Show("Fetch data error", "You must select at least one spool to use this feature.");
                return false;
            }
            if (_count > FETCH_DATA_MAX_SPOOLS_NUMBER)
            {
                TaskDialog.Show("Fetch data error", $"Only {FETCH_DATA_MAX_SPOOLS_NUMBER} spools can be selected for this feature.");
                return false;
            }
            return true;
        }

        #endregion

        /// <summary>
        /// Created in the constructor; the scope getters, spool reading, renaming and view
        /// switching all go through it.
        /// </summary>
        public SelectionScopeController<AssemblyDataModel> ScopeController { get; set; }

        public UploadDrawingsSettings UploadDrawingsSettings { get => _settings; }

        /// <summary>
        /// Null until Factory exists, or when the factory's pool is not a BIMProElementPool.
        /// </summary>
        internal BIMProElementPool ElementPool
        {
            get
            {
                return Factory?.ElementPool as BIMProElementPool;
            }
        }

        Visibility IViewController.SelectButtonVisibility => Visibility.Visible;
        /// <summary>
        /// Changing the filter re-runs the SelectionScope setter with the current scope so the rows
        /// are rebuilt. While the list is loading (IsDataAlreadyLoaded false), only the flag is
        /// stored.
        /// </summary>
        public override bool SelectedOnly
        {
            get => Get(() => false);
            set
            {
                SetNotify(value);
                if (IsDataAlreadyLoaded)
                {
                    // Assigning the scope to itself runs the setter's view switch and row reload.
                    SelectionScope = SelectionScope;
                }
            }
        }

        #region Selection Scope

        public override SelectionScopeVM SelectionScope
        {
            get => ScopeController.Scope;
            set
            {
                // The scope is stored before any check, so a scope with ViewId -1, an invalid id,
                // or an id that is not a view changes the stored scope but keeps the current view,
                // graphics and rows.
                NotifyPropertyChanged(()=> ScopeController.Scope = value);
                if (value?.ViewId == -1) return;
                var viewId = new ElementId(value.ViewId);
                if (!viewId.IsValid()) return;
                var element = Document.GetElement(viewId);
                if (element is not View view) return;

                // Marks the list as loading; SelectedOnly changes made during this window only
                // store the flag.
                IsDataAlreadyLoaded = false;

                // Visibility overrides are reset on the old view before the controller is
                // replaced, then reapplied for the new view, all in one transaction.
                Document.WrapInTransaction(() =>
                {
                    ViewController.ResetAll();
                    ViewController = new ViewController(_uiDoc, view, null, null, default);
                    updateVisibilityGraphics();
                }, "Swap Graphics");
                // Revit changes views through a request, so the new view becomes active after this
                // call returns rather than during it.
                _uiDoc.RequestViewChange(view);
                // The background task reads the items through the Dispatcher, on the UI thread
                // where the Revit API may be called, as is refreshing the view and filters.
                Task.Run(() =>
                {
                    Dispatcher.Invoke(ReadSpoolItems);
                    Dispatcher.Invoke(() =>
                    {
                        NotifyPropertyChanged(p => p.SpoolsView, () => SpoolsView.Refresh());
                        UpdateFilters();
                        IsDataAlreadyLoaded = true;
                    });
                });
            }
        }
        public override IEnumerable<SelectionScopeVM> AvailableScopes => ScopeController.AvailableScopes;

        #endregion

        #region Export
        public override bool IsExportAvaliable
        {
            get { return true; }
        }

        /// <summary>
        /// Upload option pass-throughs: reads fall back to false and writes are dropped until
        /// _settings is loaded, but the change notice is raised either way.
        /// </summary>
        public override bool UploadFamilyInstanceSubComponents
        {
            get
            {
                return UploadDrawingsSettings?.UploadFamilyInstanceSubComponents ?? false;
            }
            set
            {
                if (UploadDrawingsSettings != null)
                {
                    UploadDrawingsSettings.UploadFamilyInstanceSubComponents = value;
                }

                NotifyPropertyChanged(p => p.UploadFamilyInstanceSubComponents);
            }
        }

        public override bool UploadFabricationAncillaries
        {
            get
            {
                return UploadDrawingsSettings?.UploadFabricationAncillaries ?? false;
            }
            set
            {
                if (UploadDrawingsSettings != null)
                {
                    UploadDrawingsSettings.UploadFabricationAncillaries = value;
                }

                NotifyPropertyChanged(p => p.UploadFabricationAncillaries);
            }
        }

        public override bool UploadHangerCuts
        {
            get
            {
                return UploadDrawingsSettings?.UploadHangerCuts ?? false;
            }
            set
            {
                if (UploadDrawingsSettings != null)
                {
                    UploadDrawingsSettings.UploadHangerCuts = value;
                }

                NotifyPropertyChanged(p => p.UploadHangerCuts);
            }
        }
        #endregion

        public override bool IsMAJExportAvaliable { get { return true; } }

        /// <summary>
        /// Order matters here: the UIDocument and ViewController are set before the document is
        /// read, and ScopeController must exist before the background task reads spools through it.
        /// </summary>
        internal SpoolManagerDataModel_Revit(UIDocument uiDoc, SpoolManagerSettings settings, Spooling.ColumnFilterSettings columnFilterSettings, EvteRex.DataModels.DrawingAndProductivity.ExportMAJSettings exportMAJSettings, IBradeliaCommand_Revit bradeliaCommand_Revit) : base(settings, columnFilterSettings, exportMAJSettings)
        {
            _uiDoc = uiDoc;
            // The first controller has no view, so IsScopeBoxable is false until a scope with a
            // view is applied.
            ViewController = new ViewController(uiDoc,null, null, null);
            NotifyPropertyChanged(() => IsScopeBoxable);

            _bradeliaCommandRevit = bradeliaCommand_Revit;
            // Collected once and used by buildAssemblyDataModel for every row it builds.
            _sheets = new FilteredElementCollector(Document)
                                    .OfClass(typeof(ViewSheet))
                                    .Cast<ViewSheet>()
                                    .ToList();

            // Offers every named PDF export setting in the document as a print setting choice.
            foreach (string s in ExportPDFSettings.ListNames(Document))
            {
                PrintSettings.Add(s);
            }
            // The job id goes through Convert.ToInt32, while the package id is unboxed with a
            // cast, which throws InvalidCastException unless the stored value is a boxed int.
            int _jobId = Convert.ToInt32(BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.JobID));
            int _packageId = (int)BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.PackageID);
            // Rows are produced by buildAssemblyDataModel, and the collector filter limits
            // candidates to assembly instances.
            ScopeController = new SelectionScopeController<AssemblyDataModel>(_uiDoc, buildAssemblyDataModel, 
                                                                                    x=>x.OfClass(typeof(AssemblyInstance)));
            // Jobs and packages are fetched off the UI thread. Every read of the model and every
            // change to the spool collection or its view goes through Dispatcher.Invoke.
            Task.Run(() =>
            {
                // Server calls run here, on the background task.
                _jobs = Job.GetMany();
                _packages = Package.GetMany(_jobId);
                // FirstOrDefault leaves _job or _package null when the stored id is not among the
                // fetched items.
                _job = _jobs.FirstOrDefault(a => a.Id == _jobId);
                _package = _packages.FirstOrDefault(a => a.Id == _packageId);
                // Upload settings copy _jobs and _job, so they are read only after both are set.
                Dispatcher.Invoke(readUploadSettings);
                // Has to finish before spools are read, since buildAssemblyDataModel checks each
                // spool's package against _packages.
                initializePackages();

                //If nothing is set into the settings, try to read the active view
                if (ScopeController.ScopeIds.Count == 0)
                {
                    // The previous scope's view id is captured before the scope is replaced with
                    // the whole-project scope below; only ids above 1 are treated as a view.
                    var activeViewId = ScopeController?.Scope?.ViewId > 1 ? new ElementId(ScopeController.Scope.ViewId) : ElementId.InvalidElementId;
                    Dispatcher.Invoke(() => ScopeController.Scope = new SelectionScopeVM(global::SelectionScope.Project, "Model"));
                    Dispatcher.Invoke(ReadSpoolItems);

                    if (activeViewId.IsValid())
                    {
                        var element = Dispatcher.Invoke(() => Document.GetElement(activeViewId));
                        // When that view was a sheet, rows whose spool name equals the sheet
                        // number become selected and all others deselected, e.g. sheet SP-12
                        // selects spool SP-12.
                        if (element is ViewSheet sheet)
                        {
                            Dispatcher.Invoke(() =>
                            {
                                Spools.ForEach(x => x.Selected = sheet.SheetNumber == x.SpoolName);
                            });
                        }
                    }

                }
                else Dispatcher.Invoke(ReadSpoolItems);

                Dispatcher.Invoke(() =>
                {
                    // Reads file paths, upload time and server fields from parameters for the
                    // loaded rows, then sorts descending with the multi-key comparer before the
                    // first refresh.
                    var dataModels = Spools.OfType<AssemblyDataModel_Revit>();

                    if (dataModels.Any())
                        assignParams(dataModels);

                    (SpoolsView as ListCollectionView).CustomSort = new MultipleAssemblyDataModelComparer(ListSortDirection.Descending);
                    NotifyPropertyChanged(p => p.SpoolsView, () => SpoolsView.Refresh());
                    // From here on, SelectedOnly changes reload the list.
                    IsDataAlreadyLoaded = true;
                });
            });
        }

        /// <summary>
        /// Exports one fabrication job file per selected spool into a folder the user picks. When
        /// WriteToFabricationNotes is on, job and package text is first written into each part's
        /// notes in a committed transaction, and spools whose parts reference an unknown job or
        /// package are left out; otherwise every selected spool is exported.
        /// </summary>
        public override void ExportMAJs(Window window)
        {
            if (SelectedSpools.Any())
            {
                var invalidSpoolNames = new List<string>();
                bool anySpoolsParameterPackageIsNotValid = false;
                var spoolsToExport = new List<AssemblyDataModel_Revit>();
                //Get the directory to export the MAJs to from the user
                string folderPath = getFolderPath(window);
                // Cancelling the folder dialog ends the export before any model change.
                if (folderPath == null) return;

                if (ExportMAJSettings.WriteToFabricationNotes)
                {

                    using (Transaction transaction = new Transaction(Document, "Export MAJ - Updating Fabrication Notes"))
                    {
                        transaction.Start();
                        foreach (AssemblyDataModel_Revit dataModel in SelectedSpools)
                        {
                            // Only fabrication parts among the assembly members get notes; other
                            // members are ignored.
                            var fabParts = dataModel.Assembly.GetMemberIds().Select((ElementId id) => Document.GetElement(id)).OfType<FabricationPart>();
                            //Write to the fabrication notes and see if the package(s) that belong to the spool is/are updated
                            if (!writeToFabricationNotes(fabParts))
                            {
                                anySpoolsParameterPackageIsNotValid = true;
                                invalidSpoolNames.Add(dataModel.SpoolName);
                            }
                            else
                            {
                                spoolsToExport.Add(dataModel);
                            }
                        }

                        if (anySpoolsParameterPackageIsNotValid)
                        {
                            // Returning inside the using block disposes the started transaction
                            // without a commit, which discards the notes written so far.
                            if (spoolsToExport.Count == 0)
                            {
                                TaskDialog.Show("Error", "Not a single spool with a valid package were selected.");
                                return;
                            }
                            // Answering No rolls back the notes for every spool, valid ones
                            // included, and nothing is exported.
                            if (TaskDialog.Show("Only MAJs for spools with a valid package can be exported", "Export only valid packages?", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No) == TaskDialogResult.No)
                            {
                                transaction.RollBack();
                                return;
                            }
                        }

                        // Committing keeps the notes written on every part with a resolvable job
                        // and package, including such parts inside spools listed as invalid.
                        transaction.Commit();
                    }
                }
                else spoolsToExport = SelectedSpools.ToList();

                //Do the export for the current iteration of the spool
                SaveMAJFile(spoolsToExport, folderPath);
                // Lists the spools dropped for invalid packages; this appears after the valid
                // spools have been written.
                if (invalidSpoolNames.Count > 0)
                {
                    TaskDialog.Show("Some spools failed to export", $"Spools: \n{string.Join("\n", invalidSpoolNames)}");
                }

                //Open the explorer folder at the end on the export
                if (Directory.Exists(folderPath))
                {
                    Process.Start("explorer.exe", folderPath);
                }
            }
        }

        #region Override
        /// <summary>
        /// Reapplies any active visibility mode to the new selection, then raises the
        /// selection-derived properties bound in the UI.
        /// </summary>
        public override void SelectionChanged()
        {
            updateVisibilityGraphics();

            NotifyPropertyChanged(() => BuildSheetsLabel);
            NotifyPropertyChanged(() => AnySpoolSelectedHasSheet);
            NotifyPropertyChanged(() => AnySpoolSelected);
            NotifyPropertyChanged(() => AnySpoolRowSelected);
            NotifyPropertyChanged(() => SelectedSpoolsCount);
            NotifyPropertyChanged(() => AnySpoolSelectedReadyToUpload);
            NotifyPropertyChanged(() => SeveralSpoolRowSelected);
        }

        /// <summary>
        /// The three settings entry points differ only in the dialog buttons they show:
        /// AskUserForSettings shows OK for a one-off run, CreateNewSettings shows
        /// save-as-and-close, and ModifySettings opens the given path with save-and-close.
        /// </summary>
        public override (bool, SettingsPath_View) AskUserForSettings()
        {
            return getSettingsFromUser(null, false, false, true);
        }
        public override (bool, SettingsPath_View) CreateNewSettings()
        {
            return getSettingsFromUser(null, true);
        }
        public override (bool, SettingsPath_View) ModifySettings(string path)
        {
            return getSettingsFromUser(path, false, true);
        }

        /// <summary>
        /// Renames the selected assemblies in sequence from a name the user confirms. Conflicts are
        /// checked against the type names of every assembly in the current scope; afterwards the
        /// new names are copied back into the rows and the list is sorted by name.
        /// </summary>
        public override void BulkRename(string suggestedName)
        {
            List<string> existingNames = ScopeController.GetAllItems().Select(p => (p as AssemblyDataModel_Revit)?.Assembly?.AssemblyTypeName).ToList();

            List<AssemblyInstance> selectedAssemblies = SelectedSpools.Select(p => p.Assembly).ToList();
            List<string> selectedNames = selectedAssemblies.Select(p => p.AssemblyTypeName).ToList();

            RunSpoolNaming_DataModel spoolNamingDataModel = new RunSpoolNaming_DataModel(suggestedName, existingNames, selectedNames);
            RunSpoolNamingDlg renameWindow = new RunSpoolNamingDlg(spoolNamingDataModel);
            renameWindow.ShowDialog();

            // A dialog closed without confirming returns null or false, and both leave the names
            // unchanged.
            if (!renameWindow.DialogResult.GetValueOrDefault())
            {
                return;
            }

            string theName = spoolNamingDataModel.SpoolName;
            renameSelectedAssemblies(theName, selectedAssemblies, existingNames);
            foreach (AssemblyDataModel_Revit info in SelectedSpools)
            {
                // Rows are refreshed from Assembly.Name because renameSelectedAssemblies may
                // append a .n suffix and may later remove it again.
                info.SpoolName = info.Assembly.Name;
            }

            SortSpoolsView(ListSortDirection.Ascending, nameof(AssemblyDataModel.SpoolName));
        }

        /// <summary>
        /// Needs a job id in the upload settings; without one nothing happens.
        /// </summary>
        public override void CreatePackage()
        {
            if (!_settings.Job.Id.HasValue) return;
            // The new package has to be added to _packages before SetPackageData runs, because
            // SetPackageData looks the package object up there by id.
            var output = Revit_Core.Application.PackageManager.CreatePackage(_settings.Job.Id.Value);

            //Update the global list of packages
            _packages.Add(output);

            //Add it to the available packages
            CurrentPackages.Add(new CheckBoxPackageViewModel(output.PackageName, output.Id.ToString()));

            //Set the package to the spools
            SetPackageData(SelectedSpools, output.PackageName, output.Id.ToString());
            
            //Update the UI accordingly
            SpoolsView.Refresh();
            NotifyPropertyChanged(() => SpoolsView);
            NotifyPropertyChanged(() => AvaliablePackagesCollection);
        }

        /// <summary>
        /// Assigns a package to the given spools in one transaction: the row fields, the assembly's
        /// package parameters, and the same parameters on every element that depends on the
        /// assembly. A blank package name marks the rows invalid, and a package id not found in
        /// _packages hands a null package to UpdatePackageParameters.
        /// </summary>
        public override void SetPackageData(IEnumerable<AssemblyDataModel> spools, string packageName, string packageId)
        {
            var package = _packages.FirstOrDefault(p => p.Id.ToString() == packageId);
            Document.WrapInTransaction(() =>
            {
                // Each row is opened with EditItem before its fields change, and the CommitEdit at
                // the end closes the open edit so the collection view picks up the new values.
                var editableView = (IEditableCollectionView)_spoolsView;
                foreach (AssemblyDataModel_Revit spoolData in spools.OfType<AssemblyDataModel_Revit>())
                {
                    editableView.EditItem(spoolData);
                    spoolData.PackageName = packageName;
                    spoolData.IsPackageValid = !string.IsNullOrWhiteSpace(packageName);
                    spoolData.PackageID = packageId;

                    var spool = spoolData.Assembly;
                    //Update the spool itself
                    Revit_Core.Application.PackageManager_Extensions.UpdatePackageParameters(package, spool);
                    //And update its members
                    spool.GetDependentElements(null).Select(id => _uiDoc.Document.GetElement(id)).ToList().ForEach(elem => Revit_Core.Application.PackageManager_Extensions.UpdatePackageParameters(package, elem));
                }
                editableView.CommitEdit();
            }, "Package Update");
        }

        /// <summary>
        /// Finds each selected spool's sheet among all sheets in the document. If no spool has one,
        /// it stops with a message; if only some lack one, it lists them and goes on only on OK. It
        /// then requests a view change to each sheet found, in selection order.
        /// </summary>
        public override void OpenSelectedSheets()
        {
            var allSheetViews = new FilteredElementCollector(Document)
                                    .OfClass(typeof(ViewSheet))
                                    .Cast<ViewSheet>();

            var sheetViews = new List<ViewSheet>();
            var itemsWithoutSheets = new List<string>();
            foreach (var spool in SelectedSpools)
            {
                var sheet = SpoolHelpers_Revit.GetSpoolViewSheet(spool.Assembly, allSheetViews);
                if (sheet == null)
                {
                    itemsWithoutSheets.Add(spool.SpoolName);
                    continue;
                }
                sheetViews.Add(sheet);
            }

            if (itemsWithoutSheets.Count > 0 && sheetViews.Count == 0)
            {
                TaskDialog.Show("Spools without Sheets", "All selected Spools are missing Sheets.  Add Sheets to those Spools, or re-select different Spools, and try again.");
                return;
            }


            if (itemsWithoutSheets.Count > 0)
            {
                if (TaskDialog.Show("Spools without Sheets", "There were " + itemsWithoutSheets.Count.ToString() + " Spools without sheets.  Would you like to open the others?" + Environment.NewLine + Environment.NewLine + "Spools without Sheets:" + Environment.NewLine + string.Join(Environment.NewLine, itemsWithoutSheets), TaskDialogCommonButtons.Ok) != TaskDialogResult.Ok)
                {
                    return;
                }
            }

            foreach (var vs in sheetViews)
            {
                _uiDoc.RequestViewChange(vs);
            }
        }

        /// <summary>
        /// Opens the recorded PDF files through Explorer. A single selection reports its missing
        /// file directly; with several, existing files open and all missing paths are reported
        /// together. Spools without HasPdf or with a blank path are passed over with no message in
        /// both cases.
        /// </summary>
        public override void OpenSelectedPdfs()
        {
            var selectedSheetInfosCount = SelectedSpools.Count();
            if (selectedSheetInfosCount == 0)
            {
                System.Windows.Forms.MessageBox.Show("At least one spool must be selected to use this functionality.", "Open PDF");
                return;
            }
            if (selectedSheetInfosCount == 1)
            {
                var selectedSheetInfo = SelectedSpools.First();
                if (selectedSheetInfo.HasPdf && (!string.IsNullOrWhiteSpace(selectedSheetInfo.PdfPath)))
                {
                    if (System.IO.File.Exists(selectedSheetInfo.PdfPath))
                    {
                        // Close only releases the Process handle; the launched program keeps
                        // running.
                        Process.Start("explorer.exe", selectedSheetInfo.PdfPath).Close();
                    }
                    else
                    {
                        System.Windows.MessageBox.Show($"Unable to find file:\n\n{selectedSheetInfo.PdfPath}", "Open PDF");
                    }

                    return;
                }
            }
            else
            {
                var filePathsToOpen = new List<string>();
                var missingFiles = new List<string>();
                foreach (var selectedSheetInfo in SelectedSpools)
                {
                    if (selectedSheetInfo.HasPdf && (!string.IsNullOrWhiteSpace(selectedSheetInfo.PdfPath)))
                    {
                        if (File.Exists(selectedSheetInfo.PdfPath))
                        {
                            filePathsToOpen.Add(selectedSheetInfo.PdfPath);
                        }
                        else
                        {
                            missingFiles.Add(selectedSheetInfo.PdfPath);
                        }
                    }
                }

                if (missingFiles.Any())
                {
                    if (missingFiles.Count == 1)
                    {
                        System.Windows.MessageBox.Show($"Unable to find file:\n\n{missingFiles.First()}", "Open PDF");
                    }
                    else
                    {
                        var missingFilesText = string.Join("\n", missingFiles);
                        System.Windows.MessageBox.Show($"Unable to find files:\n\n{missingFilesText}", "Open PDF");
                    }
                }

                foreach (var path in filePathsToOpen)
                {
                    Process.Start("explorer.exe", path).Close();
                }
            }
        }

        /// <summary>
        /// IsUploading is true while the confirmation runs and the upload is started; the upload
        /// itself continues asynchronously after the flag is reset.
        /// </summary>
        public override void UploadSelectedSheets()
        {
            IsUploading = true;
            UploadSheets();
            IsUploading = false;
        }

        /// <summary>
        /// Asks for confirmation, refreshes the packages for the stored job, and drops rows whose
        /// spool name fails the name validator. When some rows have packages outside the job, the
        /// user can go on with only the valid ones. The remaining rows are then handed to the
        /// uploader.
        /// </summary>
        private void UploadSheets()
        {
            var spoolsCount = SelectedSpools.Count();
            if (spoolsCount == 0)
            {
                System.Windows.Forms.MessageBox.Show("At least one spool must be selected to use this functionality.", "Upload spools");
                return;
            }
            var message = spoolsCount == 1 ? "Do you want to send 1 spool to FAB?" : $"Do you want to send {spoolsCount} spools to FAB?";
            if (System.Windows.MessageBox.Show(message, "Upload spools", MessageBoxButton.YesNo) != MessageBoxResult.Yes) return;

            // Packages are refetched for the stored job so the validity check below uses current
            // server data.
            int _jobId = Convert.ToInt32(BimProExtensibleStorageManager.Instance.GetValue(BimProExtensibleStorageManager.Settings.JobID));
            _packages = Package.GetMany(_jobId);
            //Get all the selected elements with their corrected spool name to avoid any possible exceptions that would pop up
            List<AssemblyDataModel_Revit> selectedSpoolManagerInfos = SelectedSpools.Where(x => !BradeLiaFabClient_NameValidator.IsInvalid(x?.SpoolName)).ToList();
            // As a side effect, every selected row with an unknown package is also marked invalid.
            if (packageDoesNotExistInCurrentJob())
            {
                //Display the user if he wants to continue with the export
                var log = "Only spools with the packages from the current job can be exported";
                if (System.Windows.MessageBox.Show(log, "Do you want to continue export?", MessageBoxButton.YesNo) == MessageBoxResult.No)
                {
                    BradeLia.Logging.Log.Instance.Error(log);
                    return;
                }
                else
                {
                    //Update selectedSpoolManagerInfos to export only spools with valid packageID and throw error when
                    //there is no valid packageId in selectedSpoolManagerInfos 
                    selectedSpoolManagerInfos = getSpoolsWithValidPackage().Where(x => !BradeLiaFabClient_NameValidator.IsInvalid(x?.SpoolName)).ToList();

                    if (selectedSpoolManagerInfos.Count == 0)
                    {
                        var error = "Not a single spool from the correct package was selected or the spool name(s) are invalid.";
                        System.Windows.MessageBox.Show(error);
                        BradeLia.Logging.Log.Instance.Error(error);
                        return;
                    }
                }
            }

            Spooling_Revit.SpoolManagerUploader_Revit uploader = new Spooling_Revit.SpoolManagerUploader_Revit();
            // Keeps one row per assembly type name, the first in selection order; e.g. two
            // selected rows whose assemblies share type name SP-1 give a single upload entry.
            var assemblyDataModelInfos = selectedSpoolManagerInfos.GroupBy(x => x.Assembly.AssemblyTypeName).Select(x => x.FirstOrDefault()).Where(x => x != null).ToList();
            // Writes the per-spool job and package views into _settings, which the uploader reads;
            // once the uploader's task completes, the parameter values it wrote are read back into
            // these rows on the UI thread.
            setSpoolViewsToSettings(assemblyDataModelInfos, _settings);
            //Execute asynchronously the upload service, this should not block the UI in any case
            uploader.Execute(_uiDoc, _settings).ContinueWith(_ => Dispatcher.Invoke(() => reloadUpdatedValues(assemblyDataModelInfos)));
        }

        /// <summary>
        /// A selected row is invalid when no package in _packages has both its id, compared as
        /// text, and its name; e.g. a row with id 42 whose package has since been renamed fails.
        /// </summary>
        private bool packageDoesNotExistInCurrentJob()
        {
            var invalidPackages = SelectedSpools.Where(_ => !_packages.Any(package => package.Id.ToString() == _.PackageID && package.PackageName == _.PackageName)).ToList();
            invalidPackages.ForEach(x => x.IsPackageValid = false);
            return invalidPackages.Count > 0 ? true : false;
        }

        /// <summary>
        /// The complement of packageDoesNotExistInCurrentJob's test over the same selection, with
        /// no side effects on the rows.
        /// </summary>
        private List<AssemblyDataModel_Revit> getSpoolsWithValidPackage()
        {
            return SelectedSpools.Where(s => _packages.Any(p => p.Id.ToString() == s.PackageID && p.PackageName == s.PackageName)).ToList();
        }

        /// <summary>
        /// Rereads the server-backed parameters after an upload; a missing parameter, or a value of
        /// another type, becomes null through the as casts.
        /// </summary>
        private void reloadUpdatedValues(List<AssemblyDataModel_Revit> dataModels)
        {
            foreach (var dataModel in dataModels)
            {
                dataModel.UploadedDateTime = PropDefs.BIMPro.m_uploaded_time.GetProperty(dataModel.Assembly)?.Value as string;
                dataModel.ServerStatus = PropDefs.BIMPro.m_FAB_status.GetProperty(dataModel.Assembly)?.Value as string;
                dataModel.PercentComplete = PropDefs.BIMPro.m_FAB_percent_complete.GetProperty(dataModel.Assembly)?.Value as string;
                dataModel.WorkFlow = PropDefs.BIMPro.m_FAB_workflow.GetProperty(dataModel.Assembly)?.Value as string;
                dataModel.HoursLeft = PropDefs.BIMPro.m_FAB_hours_left.GetProperty(dataModel.Assembly)?.Value as string;
                dataModel.FpBudget = PropDefs.BIMPro.m_FAB_budget.GetProperty(dataModel.Assembly)?.Value as string;
                dataModel.EstimatedTimeLeft = PropDefs.BIMPro.m_FAB_estimated_time_left.GetProperty(dataModel.Assembly)?.Value as string;
                dataModel.WorkItemsCount = PropDefs.BIMPro.m_FAB_work_items_count.GetProperty(dataModel.Assembly)?.Value as int?;
                dataModel.DueDate = PropDefs.BIMPro.m_FAB_due_date.GetProperty(dataModel.Assembly)?.Value as string;
                dataModel.FabCompletedOn = PropDefs.BIMPro.m_FAB_completed_on.GetProperty(dataModel.Assembly)?.Value as string;
            }
            UpdateFilters();
        }

        #endregion
        #region Generic
        /// <summary>
        /// The print setting parameter is written in its own transaction before the base class
        /// records the choice; rows that are not Revit-backed skip the parameter write.
        /// </summary>
        public override void UpdatePrintSetting(AssemblyDataModel assemblyDataModel, string settingName)
        {
            if (assemblyDataModel is AssemblyDataModel_Revit spoolDataModel)
            {
                var parameter = spoolDataModel.Assembly.get_Parameter(KeyDefs.BIMPro.FpPrintSetting.GUID);
                Document.WrapInTransaction(() => parameter.Set(settingName), "UpdatePrintSetting");
            }
            base.UpdatePrintSetting(assemblyDataModel, settingName);
        }

        #endregion

        /// <summary>
        /// Resets element parameters for the selected spools, one call per settings group, with the
        /// spool sheet creation warning suppressed for the duration; one Result is collected per
        /// group.
        /// </summary>
        public override void RefreshData()
        {
            if (!SelectedAssemblies.Any())
                return;
            List<AssemblyDataModel_Revit> assembliesDataModels = SelectedSpools?.ToList();

            List<Result> results = new List<Result>();

            using (BradeLia.Revit.Application.WarningSuppressions.SuppressCreateSpoolSheetWarning(_uiDoc.Application))
            {

                updateSpoolSheets(assembliesDataModels, (spools, settings) =>
                {
                    var result = Spooling_Revit.SetSpoolData.ResetElementParameters(_uiDoc, settings, spools.Select(x => x.Assembly).ToList());
                    results.Add(result);
                });
            }
            if (results.All(x => x == Result.Succeeded))
                TaskDialog.Show("Refresh Data Success!", $"Successfully updated data for {SelectedAssemblies.Count()} assemblies.");
            else
            {
                TaskDialog.Show("Refresh Data Failure", $"Data failed to refresh for {results.Count(x => x == Result.Failed)}");
            }
        }

        /// <summary>
        /// Switches to a view that shows the selected assemblies if needed and selects them. In
        /// non-assembly views it also reapplies the visibility modes and reveals the assemblies
        /// present in the view.
        /// </summary>
        public override void SelectInModel()
        {
            HashSet<ElementId> _ids = new HashSet<ElementId>(SelectedAssemblies.Select(x => x.Id));
            if (!(_ids?.Count > 0)) return;

            if (!ChangeActiveView(_ids.ToList())) return;

            _uiDoc.Selection.SetElementIds(new List<ElementId>());
            _uiDoc.Selection.SetElementIds(_ids);

            // In an assembly view it stops after selecting; graphics and the SelectedOnly option
            // are left as they are.
            if (_uiDoc.ActiveView.IsAssemblyView) return;

            var shownIds = new FilteredElementCollector(_uiDoc.Document, _uiDoc.ActiveView.Id)
                .ToElementIds()
                .Where(p => _ids.Contains(p))
                .ToList();

            updateVisibilityGraphics();

            ViewExtensions.ShowElements_Safe(_uiDoc, shownIds);
            if (shownIds.Count == 0) return;
            // The SelectedOnly filter is offered only when at least one selected assembly is in
            // the active view.
            SelectedOnlyEnabled = true;
        }

        /// <summary>
        /// Runs either the delete-and-recreate action or the in-place update for each settings
        /// group, and returns how many of the given spools have a sheet afterwards; filters are
        /// refreshed in both cases.
        /// </summary>
        public override int UpdateSheets(bool deleteAndRecreate, IEnumerable<AssemblyDataModel> assemblyDataModels)
        {
            List<AssemblyDataModel_Revit> theseSpools = assemblyDataModels?.OfType<AssemblyDataModel_Revit>().ToList();
            int retVal = 0;
            if (deleteAndRecreate)
            {
                retVal = updateSpoolSheets(theseSpools, deleteAndRecreateSheets);
            }
            else
            {
                retVal = updateSpoolSheets(theseSpools, updateExistingSheets);
            }
            UpdateFilters();
            return retVal;
        }

        #region ITemporaryIsolateController

        /// <summary>
        /// Each explicit interface reset hands one mode's reset to the current ViewController and
        /// leaves the matching flag as it is.
        /// </summary>
        void ITemporaryIsolateController.IsolateReset()
        {
            ViewController.ResetIsolate();
        }

        #endregion

        #region IScopeBoxController

        void BradeLia.UI.Extensions.IScopeBoxController.ScopeBoxReset()
        {
            ViewController.ResetSectionBox();
        }

        #endregion

        #region IGhostVisibilityController
        void BradeLia.UI.Extensions.IGhostVisibilityController.GhostReset()
        {
            ViewController.ResetGhost();
        }
        #endregion

        #region IViewController
        /// <summary>
        /// Clearing the selection resets every visibility mode together with its flag.
        /// </summary>
        void IViewController.ClearSelection()
        {
            Reset();
        }

        #endregion
        #region Actions

        /// <summary>
        /// Flags are cleared before the controller reset, so later updateVisibilityGraphics calls
        /// do nothing until a mode is turned on again.
        /// </summary>
        public void Reset()
        {
            IsGhosted = IsIsolated = IsScopeBoxed = false;
            ViewController.ResetAll();
        }

        /// <summary>
        /// The three action buttons share one path; which modes are applied depends on IsIsolated,
        /// IsGhosted and IsScopeBoxed at the moment of the call.
        /// </summary>
        public void IsolateSelection()
        {
            updateVisibilityGraphicsByActionBtn();
        }

        public void ScopeBoxSelection()
        {
            updateVisibilityGraphicsByActionBtn();
        }

        public void GhostSelection()
        {
            updateVisibilityGraphicsByActionBtn();
        }

        #endregion

        void IViewController.SelectInView()
        {
            SelectInModel();
        }
        #region Initialization
        /// <summary>
        /// Assigning the scope runs the full view switch and reload in the SelectionScope setter.
        /// </summary>
        public override void InitializeSpoolData(SelectionScopeVM scope)
        {
            SelectionScope = scope;
        }
        #endregion

        /// <summary>
        /// Copies the current jobs, job and package into the upload settings, then writes them
        /// twice: to the user-level file (empty name) and to one named after the document file
        /// without its extension.
        /// </summary>
        public override void Window_Closing(object sender, CancelEventArgs e)
        {
            //Serialize upload settings to the model
            _settings.Jobs = _jobs;
            _settings.Job = _job;
            _settings.Package = _package;
            _settings.SerializeToXml(DocUtils.GetModelOrUserSettingsPathName(BradeLia.XMLSettings.SettingsType.UploadDrawingsSettings, string.Empty));
            _settings.SerializeToXml(DocUtils.GetModelOrUserSettingsPathName(BradeLia.XMLSettings.SettingsType.UploadDrawingsSettings, Path.GetFileNameWithoutExtension(Document.PathName)));
        }


        #region Deselect
        protected ICollection<ElementId> GetSelectedElementIds()
        {
            return _uiDoc.Selection.GetElementIds();
        }

        protected void DeselectAll()
        {
            ApplySelection(new List<ElementId>());
        }
        #endregion

        #region Select
        protected void ApplySelection(ICollection<ElementId> elementIds)
        {
            _uiDoc.Selection.SetElementIds(elementIds);
        }
        #endregion

        #region Iteraction

        /// <summary>
        /// Rebuilds rows for a scope. If none of the elements selected in Revit fall in the scope,
        /// the SelectedOnly filter is switched off and disabled; otherwise it is enabled and, when
        /// on, only the selected elements become rows.
        /// </summary>
        protected override List<AssemblyDataModel> ReadSpoolItemsByScope(SelectionScopeVM scope)
        {
            ScopeController.Scope = scope;
            // Intersects the Revit selection with the scope's element ids, so selected elements
            // outside the scope are ignored.
            List<ElementId> selectedElementIds = _uiDoc.Selection.GetElementIds().Where(i => ScopeController.ScopeIds.Contains(i)).ToList();

            if (!selectedElementIds.Any())
            {
                // The SelectedOnly setter triggers a reload only when IsDataAlreadyLoaded is true.
                SelectedOnly = SelectedOnlyEnabled = false;
                return ScopeController.GetItems();
            }
            SelectedOnlyEnabled = true;
            if (SelectedOnly) return ScopeController.GetItems(selectedElementIds);
            return ScopeController.GetItems();
        }

        #endregion

        #region Helpers

        /// <summary>
        /// Returns null when the user closes or cancels the folder picker.
        /// </summary>
        private string getFolderPath(Window window)
        {
            Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog folderBrowser = new Microsoft.WindowsAPICodePack.Dialogs.CommonOpenFileDialog
            {
                Title = "Select MAJs Folder",
                IsFolderPicker = true,
            };

            if (folderBrowser.ShowDialog(window) != Microsoft.WindowsAPICodePack.Dialogs.CommonFileDialogResult.Ok)
            {
                return null;
            }
            return folderBrowser.FileName;
        }

        /// <summary>
        /// Exports the spools with the selected settings as .MAJs
        /// </summary>
        /// <param name="spoolsToSave"></param>
        /// <param name="folderPath"></param>
        private void SaveMAJFile(ICollection<AssemblyDataModel_Revit> spoolsToSave, string folderPath)
        {
            // Insulation, olet and tap connections and spool names are changed only so the
            // exported files carry them; the rollback below undoes them in the model, while the
            // MAJPath set on each row survives and is saved afterwards.
            using (Transaction transaction = new Transaction(_uiDoc.Document, "Update insulation"))
            {
                transaction.Start();
                foreach (var dataModel in spoolsToSave)
                {
                    var fabParts = dataModel.Assembly.GetMemberIds().Select((ElementId id) => Document.GetElement(id)).OfType<FabricationPart>().ToList();
                    //Update the insulation of the fab parts
                    TurnOffInsulations(fabParts);
                    //Determine the path of the file
                    var path = Path.Combine(folderPath, dataModel.SpoolName + ".MAJ");
                    // The path is the chosen folder joined with the spool name and .MAJ, e.g.
                    // folder Out and spool SP-4 give Out\SP-4.MAJ.
                    if (string.IsNullOrEmpty(path)) return;
                    //Update the name of the spool in the fabrication parts
                    writeSpoolName(fabParts);
                    //Write the file
                    saveAsFabricationJob(fabParts, path, ExportMAJSettings.IncludeDynamicHoles);
                    dataModel.MAJPath = path;
                }

                // Undoes every model change made for the export; files already written stay on
                // disk.
                transaction.RollBack();
            }

            // Runs after the rollback, so the path parameters are committed in a separate
            // transaction.
            SetMAJPathParameters(spoolsToSave);
        }

        /// <summary>
        /// Stores each row's MAJPath on its assembly, all in one transaction.
        /// </summary>
        public void SetMAJPathParameters(ICollection<AssemblyDataModel_Revit> spools)
        {
            Document.WrapInTransaction(() =>
            {
                foreach (var dataModel in spools)
                {
                    SpoolManager.ChangeMAJPath(dataModel.Assembly, dataModel.MAJPath);
                }
            }, "MAJ Path change");
        }

        /// <summary>
        /// Does nothing unless TurnOffInsulation is set. Then every part is detached from olets or
        /// taps, and parts with insulation get specification 0.
        /// </summary>
        private void TurnOffInsulations(ICollection<FabricationPart> fabParts)
        {
            if (ExportMAJSettings.TurnOffInsulation)
            {
                foreach (FabricationPart current in fabParts)
                {
                    DisconnectOletOrTaps(current);
                    if (current.HasInsulation && current.InsulationSpecification != 0)
                    {
                        current.InsulationSpecification = 0;
                    }
                }
            }
        }

        private void DisconnectOletOrTaps(FabricationPart fabricationPart)
        {
            // The connected connectors are copied to a list first, because disconnecting changes
            // which connectors report IsConnected.
            foreach (Connector connectedConnector in fabricationPart.ConnectorManager.Connectors.OfType<Connector>().Where((Connector a) => a.IsConnected).ToList())
            {
                // Only links whose other end is owned by an olet or tap are broken; other
                // connections stay.
                Connector connector = connectedConnector.AllRefs.OfType<Connector>().FirstOrDefault((Connector a) => a.Owner.IsOLetOrTap());
                if (connector != null)
                {
                    connectedConnector.DisconnectFrom(connector);
                }
            }
        }

        /// <summary>
        /// Each field becomes one line ending in a comma; the address line joins street, city,
        /// state with zip, and country, and the due date is empty when the package has none.
        /// </summary>
        private string getFabricationNotes(Job job, Package package)
        {
            return "Job Name: " + job.JobName + ",\n" + "Job Number: " + job.JobNumber + ",\n" + "Package Name: " + package.PackageName + ",\n" + "Package Description: " + package.Description + ",\n" + "Package Address: " + package.JobSiteAddress + ", " + package.JobSiteCity + ", " + package.JobSiteState + " " + package.JobSiteZip + ", " + package.JobSiteCountry + "\n" + "Package Due Date: " + (string.IsNullOrWhiteSpace(package?.DueDate) ? string.Empty : package.DueDate);
        }

        /// <summary>
        /// Returns false when any part with a notes parameter references a job id not in _jobs or a
        /// package id not in _packages. Such parts keep their old notes while the others are still
        /// written, and parts without a notes parameter are ignored.
        /// </summary>
        private bool writeToFabricationNotes(IEnumerable<Element> fabPartElements)
        {
            bool anySpoolParameterPackageIsNotValid = false;
            foreach (FabricationPart fabPart in fabPartElements)
            {
                Parameter fabNotesParam = fabPart.LookupParameter("Fabrication Notes");
                if (fabNotesParam != null)
                {

                    // The job id is read as an integer and the package id as text, matching how
                    // jobs compare by int and packages by id text below.
                    int jobId = fabPart.get_Parameter(PropDefs.BIMPro.m_job_id.Guid).AsInteger();
                    string packageId = fabPart.get_Parameter(PropDefs.BIMPro.m_package_id.Guid).AsString();

                    Job job = _jobs.FirstOrDefault(j => j.Id == jobId);
                    Package package = _packages.FirstOrDefault(p => p.Id.ToString() == packageId);

                    if (job == null || package == null)
                    {
                        anySpoolParameterPackageIsNotValid = true;
                        continue;
                    }

                    string fabNotes = getFabricationNotes(job, package);
                    fabNotesParam.Set(fabNotes);
                }
            }
            return !anySpoolParameterPackageIsNotValid;
        }

        /// <summary>
        /// Copies the value of one built-in parameter into each fabrication part's SpoolName,
        /// inside its own wrapped transaction.
        /// </summary>
        private void writeSpoolName(IEnumerable<Element> fabPartElements)
        {
            Document.WrapInTransaction(() =>
            {
                foreach (FabricationPart fabPart in fabPartElements.OfType<FabricationPart>())
                {
                    Parameter spoolParam = fabPart.get_Parameter((BuiltInParameter)(-1150420));
                    if (spoolParam != null)
                    {
                        fabPart.SpoolName = spoolParam.AsString();
                    }
                }
            }, "Export MAJ - Updating Spool Name");
        }

        /// <summary>
        /// Writes the given parts as one fabrication job file at filePath; includeDynamicHoles
        /// comes from the export settings.
        /// </summary>
        private void saveAsFabricationJob(IEnumerable<Element> fabPartElements, string filePath, bool includeDynamicHoles)
        {
            FabricationSaveJobOptions options = new FabricationSaveJobOptions(includeDynamicHoles);
            FabricationPart.SaveAsFabricationJob(Document, fabPartElements.Select(x => x.Id).ToHashSet(), filePath, options);
        }

        /// <summary>
        /// Collects the non-null, non-zero spool ids of the given rows and requests their drawings
        /// in one call; e.g. ids 0, null and 57 send only 57. With no id left, a message is shown
        /// and an empty list is returned.
        /// </summary>
        private ICollection<Drawing> fetchData(IEnumerable<AssemblyDataModel_Revit> assemblyDataModels)
        {
            //Retrieve the ids form the given element
            var ids = assemblyDataModels.Select((m) => m.Assembly.get_Parameter(PropDefs.BIMPro.m_spool_id.Guid)?.AsInteger()).Where(m => m != null && m != 0);

            //Validate that the list as some elements
            if (ids.Count() == 0)
            {
                System.Windows.Forms.MessageBox.Show("Some spools must be uploaded before using FAB Data fetching.");
                return new List<Drawing>();
            }
            //Fetch the drawings
            return Drawing.GetMany(ids);
        }

        /// <summary>
        /// Sets the row property named by propertyName through reflection and writes the same text
        /// to the shared parameter, in a transaction named after the property. A null value does
        /// nothing, and the name must match a property on the row type, since GetProperty gives
        /// null otherwise.
        /// </summary>
        private void setSpoolProperty(AssemblyDataModel_Revit spool, BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters.SharedParameterDefinition paramDefinition, string propertyName, string value)
        {
            var instance = spool.Assembly;
            //Retrieve the corresponding property
            var spoolProperty = spool.GetType().GetProperty(propertyName);
            if (value != null)
            {
                //Set the given value to the spool property
                spoolProperty.SetValue(spool, value);
                //And update the document
                Document.WrapInTransaction(() =>
                {
                    var parameter = paramDefinition.GetProperty(instance);
                    parameter.WriteValue(value, false);
                }, $"Update {propertyName}");
            }
        }
        /// <summary>
        /// Same steps as the text overload, for integer values; the target property must accept an
        /// int?.
        /// </summary>
        private void setSpoolProperty(AssemblyDataModel_Revit spool, BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters.SharedParameterDefinition paramDefinition, string propertyName, int? value)
        {
            var instance = spool.Assembly;
            //Retrieve the corresponding property
            var spoolProperty = spool.GetType().GetProperty(propertyName);
            if (value != null)
            {
                //Set the given value to the spool property
                spoolProperty.SetValue(spool, value);
                //And update the document
                Document.WrapInTransaction(() =>
                {
                    var parameter = paramDefinition.GetProperty(instance);
                    parameter.WriteValue(value, false);
                }, $"Update {propertyName}");
            }
        }

        /// <summary>
        /// PDF path, upload time and MAJ path are filled only when their parameter holds a
        /// non-empty string, so existing row values survive blanks; the server fields are then
        /// overwritten regardless.
        /// </summary>
        private void assignParams(IEnumerable<AssemblyDataModel_Revit> assemblyDataModels)
        {
            //Set paramaters
            foreach (var dataModel in assemblyDataModels)
            {
                var assembly = dataModel.Assembly;

                // PDF File path
                var pdfPath = assembly.get_Parameter(PropDefs.BIMPro.m_pdf_file.Guid)?.AsString();
                if (!string.IsNullOrEmpty(pdfPath))
                {
                    dataModel.HasPdf = true;
                    dataModel.PdfPath = pdfPath;
                }

                // Uploaded Date/Time
                var uploadedDateTime = assembly.get_Parameter(PropDefs.BIMPro.m_uploaded_time.Guid)?.AsString();
                if (!string.IsNullOrEmpty(uploadedDateTime))
                {
                    dataModel.UploadedDateTime = uploadedDateTime;
                }

                //MAJ Path
                var majPath = assembly.get_Parameter(PropDefs.BIMPro.m_maj_path.Guid)?.AsString();
                if (!string.IsNullOrEmpty(majPath))
                {
                    dataModel.MAJPath = majPath;
                }

                //Add all the parameters as properties
                assignParamsAsProperties(dataModel, assembly);

            }
        }
        /// <summary>
        /// Every field is reassigned; a missing parameter or a value of another type yields null.
        /// </summary>
        private void assignParamsAsProperties(AssemblyDataModel_Revit spool, AssemblyInstance assembly)
        {
            spool.ServerStatus = PropDefs.BIMPro.m_FAB_status.GetProperty(assembly)?.Value as string;
            spool.WorkFlow = PropDefs.BIMPro.m_FAB_workflow.GetProperty(assembly)?.Value as string;
            spool.FpBudget = PropDefs.BIMPro.m_FAB_budget.GetProperty(assembly)?.Value as string;
            spool.HoursLeft = PropDefs.BIMPro.m_FAB_hours_left.GetProperty(assembly)?.Value as string;
            spool.EstimatedTimeLeft = PropDefs.BIMPro.m_FAB_estimated_time_left.GetProperty(assembly)?.Value as string;
            spool.WorkItemsCount = PropDefs.BIMPro.m_FAB_work_items_count.GetProperty(assembly)?.Value as int?;
            spool.PercentComplete = PropDefs.BIMPro.m_FAB_percent_complete.GetProperty(assembly)?.Value as string;
            spool.FabCompletedOn = PropDefs.BIMPro.m_FAB_completed_on.GetProperty(assembly)?.Value as string;
            spool.DueDate = PropDefs.BIMPro.m_FAB_due_date.GetProperty(assembly)?.Value as string;
        }
        /// <summary>
        /// Replaces _packages with the packages of the job assigned to the document and adds each
        /// of them to CurrentPackages. With no assigned job, or a job without an id, _packages
        /// keeps the list fetched for the stored job id.
        /// </summary>
        private void initializePackages()
        {
            // The document is read through Dispatcher.Invoke because this runs on the background
            // load task.
            Job job = Dispatcher.Invoke(() => _uiDoc.Document.GetAssignedJob());
            if (job is not null)
            {
                if (job.Id != null)
                {
                    _packages = Package.GetMany((int)job.Id);
                    Dispatcher.Invoke(() =>
                    {
                        foreach (var package in this._packages)
                        {
                            CurrentPackages.Add(new CheckBoxPackageViewModel(package.PackageName, package.Id.ToString()));
                        }

                        NotifyPropertyChanged(p => p.CurrentPackagesView, () => CurrentPackagesView.Refresh());
                    });
                }
            }
        }

        /// <summary>
        /// Row factory passed to the scope controller; it returns null for elements that are not
        /// assemblies.
        /// </summary>
        private AssemblyDataModel buildAssemblyDataModel(Element element)
        {
            if (!(element is AssemblyInstance assemblyInstance))
            {
                return null;
            }
            ViewSheet spoolViewSheet = SpoolHelpers_Revit.GetSpoolViewSheet(assemblyInstance, _sheets);
            bool hasSheets = spoolViewSheet != null;

            string packageName = assemblyInstance.get_Parameter(KeyDefs.BIMPro.FpElementPackageName.GUID)?.AsString();
            string packageID = assemblyInstance.get_Parameter(KeyDefs.BIMPro.FpElementPackageId.GUID)?.AsString();

            //Check if the current spool belongs to a valid package
            bool isPackageValid = packageName != "<No Package Assigned>" && _packages.Any(p => p.PackageName == packageName && p.Id.ToString() == packageID);
            // A spool is package-valid only when its name is not the placeholder text and
            // _packages holds a package with the same name and the same id as text.
            AssemblyDataModel_Revit info = new AssemblyDataModel_Revit(assemblyInstance, packageName, packageID, hasSheets, false, isPackageValid);
            // Member ids plus the assembly's own id: the row starts selected when any of them was
            // in the controller's original selection.
            ICollection<ElementId> assemblyIds = assemblyInstance.GetMemberIds();
            assemblyIds.Add(element.Id);

            // Dispatcher.Invoke runs the check directly when already on the UI thread and waits
            // for it otherwise.
            Dispatcher.Invoke(() =>
            {
                //Verify whether one of the elements of the assembly are currently in selection
                info.Selected = assemblyIds.Any(x => ViewController.OriginalSelection.Contains(x));
            });

            // Every row change is forwarded to the summary properties through
            // dataModel_PropertyChanged.
            info.PropertyChanged += dataModel_PropertyChanged;

            return info;
        }

        /// <summary>
        /// Reacts to any property of any row, not only Selected, and re-raises the counts and flags
        /// derived from the selection.
        /// </summary>
        private void dataModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            NotifyPropertyChanged(() => AnySpoolSelected);
            NotifyPropertyChanged(() => AnySpoolRowSelected);
            NotifyPropertyChanged(() => SelectedSpoolsCount);
            NotifyPropertyChanged(() => BuildSheetsLabel);
            NotifyPropertyChanged(() => AnySpoolSelectedHasSheet);
            NotifyPropertyChanged(() => AnySpoolSelectedReadyToUpload);
            NotifyPropertyChanged(() => SeveralSpoolRowSelected);
        }

        #region Settings

        /// <summary>
        /// Shows the settings dialog with the requested buttons. For any path other than AlwaysAsk,
        /// the dialog's settings are serialized to it before the exit state is checked; Cancel then
        /// returns false with an empty path, and any other exit returns true with the chosen path.
        /// </summary>
        private (bool, SettingsPath_View) getSettingsFromUser(string path = null, bool saveAsClose = false, bool saveClose = false, bool saveRun = false)
        {
            var unit = new RunCreateDiySpoolSheetDlg(_uiDoc, path)
            {
                ShowCancel = true,
                ShowSaveAndClose = saveClose,
                ShowSaveAsClose = saveAsClose,
                ShowSaveAs = false,
                ShowOkay = saveRun,
            };

            unit.ShowDialog();
            if (unit.SettingsPath.FullPath != SettingsPath_View.AlwaysAsk)
            {
                var found = unit.SettingsPath.FullPath;
                unit.Settings.SerializeToXml(found);
            }
            if (unit.ExitState == RunCreateDiySpoolSheetDlg.ExitSelection.Cancel) return (false, (SettingsPath_View)"");

            return (true, unit.SettingsPath);
        }

        /// <summary>
        /// Writes the PDF path parameter and keeps its folder in the upload settings for the next
        /// browse.
        /// </summary>
        protected void setPdfPathToSpool(AssemblyDataModel_Revit _assemblyDataModel, string pdfPath)
        {
            //Update BIMPro element
            Document.WrapInTransaction(() =>
            {
                PropDefs.BIMPro.m_pdf_file.GetProperty(_assemblyDataModel.Assembly)?.WriteValue(pdfPath, false);
            }, "Set Pdf Path to Spool");

            //Update folder browser
            _settings.PdfPath = Path.GetDirectoryName(pdfPath);
        }

        /// <summary>
        /// Writes the MAJ path parameter in its own transaction; an assembly without that parameter
        /// is left unchanged.
        /// </summary>
        protected void setMAJPathToSpool(AssemblyDataModel_Revit _assemblyDataModel, string majPath)
        {
            //Update BIMPro element
            Document.WrapInTransaction(() =>
            {
                PropDefs.BIMPro.m_maj_path.GetProperty(_assemblyDataModel.Assembly)?.WriteValue(majPath, false);
            }, "Set MAJ Path to Spool");

        }

        /// <summary>
        /// Builds one SpoolView per row, resolves its job and package, records the MAJ path, and
        /// replaces settings.SelectedSpoolViews with the result keyed by spool name. Dictionary.Add
        /// throws on a repeated spool name.
        /// </summary>
        private void setSpoolViewsToSettings(List<AssemblyDataModel_Revit> dataModels, UploadDrawingsSettings settings)
        {
            var selectedSpools = new Dictionary<string, SpoolView>();
            foreach (var dataModel in dataModels)
            {
                var _spoolView = new SpoolView_Revit(dataModel.Assembly);

                var _spoolJobView = settings.Jobs.FirstOrDefault(p =>
                {
                    return p.Id.ToString() == _spoolView.JobId;
                });
                // The package is matched by id against _packages, the job by id text against
                // settings.Jobs.
                var _spoolPackageView = _packages.FirstOrDefault(p => p.Id == _spoolView.PackageId);
                //Treat cases where the spool has both the package and job assigned to it or not
                if (_spoolPackageView != null && _spoolJobView != null)
                {
                    _spoolView.SetJobAndPackage(_spoolJobView, _spoolPackageView);
                }
                else if (_spoolPackageView != null && _spoolJobView == null)
                {
                    // Package known but job not: the package's due date and workflow fill the
                    // view, a blank or 0 job id is replaced by the package's job, and the job is
                    // then looked up by the package's job id.
                    if (_spoolPackageView != null && _spoolPackageView.DueDate != null && !string.IsNullOrWhiteSpace(_spoolPackageView.DueDate))
                    {
                        _spoolView.DueDate = _spoolPackageView.DueDate;
                    }
                    if (_spoolPackageView?.WorkFlowId != null)
                    {
                        _spoolView.FlowId = _spoolPackageView?.WorkFlowId;
                    }

                    if (string.IsNullOrWhiteSpace(_spoolView.JobId) || _spoolView.JobId == "0")
                    {
                        _spoolView.JobId = settings.Jobs.FirstOrDefault(p => p.Id == _spoolPackageView.JobId)?.Id.ToString();
                    }

                    _spoolJobView = settings.Jobs.FirstOrDefault(p => p.Id == _spoolPackageView.JobId);
                    _spoolView.SetJobAndPackage(_spoolJobView, _spoolPackageView);
                }
                else if (_spoolPackageView == null && _spoolJobView != null)
                {
                    // Without a known package, the spool gets the job and package stored for the
                    // model, whether or not its own job was found.
                    _spoolView.SetJobAndPackage(_job, _package);
                }
                else if (_spoolPackageView == null && _spoolJobView == null)
                {
                    _spoolView.SetJobAndPackage(_job, _package);
                }

                _spoolView.MajPath = dataModel.MAJPath;
                //And add it to the package
                selectedSpools.Add(_spoolView.SpoolName, _spoolView);
            }

            settings.SelectedSpoolViews = selectedSpools;
        }

        /// <summary>
        /// Prefers the file named for this document, then the user-level file, then new defaults; a
        /// file that deserializes to null also yields defaults. Jobs and Job are then overwritten
        /// from the fetched fields.
        /// </summary>
        private UploadDrawingsSettings getSettings()
        {
            UploadDrawingsSettings _settings = null;
            string localPath = DocUtils.GetModelOrUserSettingsPathName(BradeLia.XMLSettings.SettingsType.UploadDrawingsSettings, _uiDoc.Document.PathName);
            string remotePath = DocUtils.GetModelOrUserSettingsPathName(BradeLia.XMLSettings.SettingsType.UploadDrawingsSettings, string.Empty);
            if (!File.Exists(localPath) && !File.Exists(remotePath))
            {
                _settings = new UploadDrawingsSettings();
            }
            else if (File.Exists(localPath))
            {
                _settings = UploadDrawingsSettings.DeSerializeFromXml(localPath);
            }
            else if (File.Exists(remotePath))
            {
                _settings = UploadDrawingsSettings.DeSerializeFromXml(remotePath);
            }

            if (_settings == null)
            {
                _settings = new UploadDrawingsSettings();
            }
            _settings.Jobs = _jobs;
            _settings.Job = _job;
            return _settings;
        }

        #endregion

        #region BradeLia.UI.Extensions Helpers
        /// <summary>
        /// If no suitable view is found, or the user declines the switch, all modes and flags are
        /// reset instead.
        /// </summary>
        private void updateVisibilityGraphicsByActionBtn()
        {
            var selectedAssembliesList = SelectedAssemblies.ToList();
            if (!ChangeActiveView(selectedAssembliesList.Select(a => a.Id).ToList()))
            {
                Reset();
                return;
            }

            updateVisibilityGraphics();
        }

        /// <summary>
        /// Returns at once when no mode is on; otherwise each active mode is applied to the
        /// selected assemblies in one transaction, isolate first, then ghost, then section box.
        /// </summary>
        private void updateVisibilityGraphics()
        {
            if (!IsIsolated && !IsGhosted && !IsScopeBoxed)
                return;

            var _selectedAssembliesList = SelectedAssemblies.ToList();

            Document.WrapInTransaction(() =>
            {
                if (IsIsolated)
                {
                    ViewController.VisibilityIsolate(_selectedAssembliesList, false);
                }
                if (IsGhosted)
                {
                    ViewController.VisibilityGhost(_selectedAssembliesList);
                }
                if (IsScopeBoxed)
                {
                    ViewController.SetSectionBox(_selectedAssembliesList);
                }
            }, "Update Visibility Graphics");
        }
        #endregion
        /// <summary>
        /// Returns true at once when the scope controller reports that the active view contains the
        /// ids. Otherwise it looks for a view that does; finding none, or a declined prompt,
        /// returns false. On consent, the old controller is reset, a new one is built for that
        /// view, and the view becomes active.
        /// </summary>
        private bool ChangeActiveView(List<ElementId> ids)
        {
            if (ScopeController.IsViewContatinsTargetElements(_uiDoc.ActiveView.Id.IntegerValue, ids)) return true;
            int viewId = ScopeController.GetViewIdThatContainsElements(ids);
            Element element = _uiDoc.Document.GetElement(new ElementId(viewId));
            if (element == null) return false;

            var dlg = new global::BRADELIA.WPF.Dialogs.BradeLiaMessageDlg(new BradeLiaMessage_ViewModel("Switching to 3D View", "To select spools, we need to move you to a 3D view where these elements are visible", "Switching to 3D View", "Proceed?"));
            dlg.ShowDialog();

            if (!dlg.DialogResult.GetValueOrDefault()) return false;

            ViewController.ResetAll();
            ViewController = new ViewController(_uiDoc, element as View, null, null, default);
            _uiDoc.ActiveView = element as View;
            return true;
        }

        /// <summary>
        /// Renames the selected assemblies in the order the user clicks them. It first ensures a
        /// view showing them, asks for the base name, then collects picks until every selected
        /// assembly is ordered, and finally renames and sorts as BulkRename does.
        /// </summary>
        public override void RenameSelectedAssembliesBySelectionOrder(string suggestedName)
        {
            List<string> existingNames = ScopeController.GetAllItems().Select(p => (p as AssemblyDataModel_Revit)?.Assembly?.AssemblyTypeName).ToList();

            List<AssemblyInstance> selectedAssemblies = SelectedSpools.Select(p => p.Assembly).ToList();
            List<string> selectedNames = selectedAssemblies.Select(p => p.AssemblyTypeName).ToList();

            if (!ChangeActiveView(selectedAssemblies.Select(p => p.Id).ToList())) return;

            RunSpoolNaming_DataModel spoolNamingDataModel = new RunSpoolNaming_DataModel(suggestedName, existingNames, selectedNames);
            RunSpoolNamingDlg userNamingWindow = new RunSpoolNamingDlg(spoolNamingDataModel);
            userNamingWindow.ShowDialog();

            if (!userNamingWindow.DialogResult.GetValueOrDefault()) return;

            string theName = spoolNamingDataModel.SpoolName;

            // Isolates the selected assemblies and shows an options bar while the user clicks them
            // in the wanted order.
            ViewController.VisibilityIsolate(selectedAssemblies, true);
            SelectionOrderOptionBar renameSpoolOptionBar = new SelectionOrderOptionBar("Use this if you want to rename the remaining items automatically", "Cancel rename functionality without renaming items");
            RibbonController.ShowOptionsBar(renameSpoolOptionBar);
            List<ElementId> _pickedItems = new List<ElementId>();
            do
            {
                try
                {
                    // Picking an element again removes it from the order; ghosting is reset and
                    // reapplied to the remaining picks, so only those stay ghosted.
                    ElementId id = _uiDoc.Selection.PickObject(ObjectType.Element).ElementId;
                    if (_pickedItems.Contains(id))
                    {
                        _pickedItems.Remove(id);

                        ViewController.ResetGhost();
                        ViewController.VisibilityGhostElement(_pickedItems);
                    }
                    else
                    {
                        _pickedItems.Add(id);
                        ViewController.VisibilityGhostElement(new List<ElementId>() { id });
                    }
                }
                catch (Autodesk.Revit.Exceptions.OperationCanceledException)
                {
                    // Escape cancels the whole operation: graphics are reset and nothing is
                    // renamed.
                    ViewController.ResetAll();
                    RibbonController.HideOptionsBar();
                    return;
                }
                catch (Exception)
                {
                    // Other pick failures end the loop. When the options bar flag is 1, assemblies
                    // not yet picked are appended in their selection order and renaming goes
                    // ahead; otherwise renaming is abandoned.
                    if (renameSpoolOptionBar.flag == 1)
                    {
                        foreach (AssemblyInstance item in selectedAssemblies)
                        {
                            if (!_pickedItems.Contains(item.Id))
                            {
                                _pickedItems.Add(item.Id);
                            }
                        }
                        break;
                    }

                    ViewController.ResetAll();
                    RibbonController.HideOptionsBar();
                    return;
                }
            } while (selectedAssemblies.Count != _pickedItems.Count);

            ViewController.ResetAll();
            RibbonController.HideOptionsBar();
            // Sorts by pick position; e.g. picks B, A, C order the assemblies B, A, C before names
            // are handed out.
            selectedAssemblies = selectedAssemblies.OrderBy(d => _pickedItems.IndexOf(d.Id)).ToList();

            renameSelectedAssemblies(theName, selectedAssemblies, existingNames);
            foreach (AssemblyDataModel_Revit info in SelectedSpools)
            {
                info.SpoolName = info.Assembly.Name;
            }

            // Adds a spool name sort description after any that are already present.
            SpoolsView.SortDescriptions.Add(new SortDescription(nameof(AssemblyDataModel.SpoolName), ListSortDirection.Ascending));
        }

        /// <summary>
        /// Groups the spools by their sheet settings path, loads each settings file, resolves
        /// missing ones and AlwaysAsk through the user, and runs the action once per group inside a
        /// ResultTracker. It then refreshes HasSheet and SpoolUpToDate and returns how many spools
        /// now have a sheet.
        /// </summary>
        private int updateSpoolSheets(
            List<AssemblyDataModel_Revit>                       spoolsToUpdate,
             Action<List<AssemblyDataModel_Revit>
                  , ViewFrames_Revit.Sheets.SpoolSheetSettings>  action)
        {
            //Holds all objects that will be used to update the spool data (i.e. delete/wipe clean and update)
            int _countOfUpdatedSpools = 0;
            if (spoolsToUpdate?.Count == 0) return _countOfUpdatedSpools;
            //Group the spools into dictionaries by their settings
            var spoolsGroupedBySettings = spoolsToUpdate.GroupBy(x => x.SettingsPath).ToDictionary(x => x.Key, x => x.ToList());
            //Get the settings
            Func<SettingsPath_View, ViewFrames_Revit.Sheets.SpoolSheetSettings> getSettings = (path) => ViewFrames_Revit.Sheets.SpoolSheetSettings.GetFromModelOrUser(_uiDoc.Document, path.FullPath);
            // Settings are loaded once per distinct path rather than once per spool.
            var pathToSettingsMap = spoolsGroupedBySettings.Keys.ToDictionary(x => x, x => getSettings(x));
            //Check if the settings are invalid/missing for the spools in stead of reassigning them
            var spoolsWithMissingOrInvalidSettings = pathToSettingsMap.Where(x => x.Value == null && x.Key.Name != SettingsPath_View.AlwaysAsk).Select(x => x.Key).ToList();
            // Only a null result for a path other than AlwaysAsk counts as missing or invalid;
            // Cancel on the prompt stops before any change and returns 0.
            TaskDialogResult specifyMissing = TaskDialogResult.None;
            if (spoolsWithMissingOrInvalidSettings.Count > 0)
            {
                specifyMissing = TaskDialog.Show("Settings Not Found", $"The following settings could not be found or were in valid:\n\n{string.Join("\n", spoolsWithMissingOrInvalidSettings.Select(x => x.FullPath))}\n\nWould you like to specify those settings now?" +
                    $"\n-->" + $" Yes" + $"\t\t to launch DIY Spool Sheets settings to choose your settings" + 
                    $"\n-->" + $" No" + $"\t\t to skip those spools" +
                    $"\n-->" + $" Cancel" +$"\t\t to go back.", TaskDialogCommonButtons.Yes | TaskDialogCommonButtons.No | TaskDialogCommonButtons.Cancel);

                if (specifyMissing == TaskDialogResult.Cancel)
                {
                    return _countOfUpdatedSpools;
                }
            }
            //Check if the spools have the "Ask me every time" settings
            var spoolsThatNeedUserSpecifiedSettings = getSpoolsThatNeedUserSpecifiedSettings(spoolsGroupedBySettings, spoolsWithMissingOrInvalidSettings, specifyMissing);

            //If some spools require user specified settings we show the window for the user to specify the settings
            if (spoolsThatNeedUserSpecifiedSettings.Count > 0)
            {
                // One dialog covers every spool that needs settings; e.g. spools with AlwaysAsk
                // plus spools with a missing path P2 answered Yes all get the chosen settings, and
                // cancelling this dialog returns 0 without rebuilding anything.
                var settingsPath = AskUserForSettings();
                if (!settingsPath.Item1) return _countOfUpdatedSpools;
                // Keys are settings paths, so each call remaps the whole group that spool belongs
                // to.
                spoolsThatNeedUserSpecifiedSettings.ForEach(x => pathToSettingsMap[x.SettingsPath] = getSettings(settingsPath.Item2));
            }

            #region Re-Build Sheets

            using (var resultTracker = new ResultTracker("Re-Build Sheets", spoolsToUpdate))
            {
                foreach (var group in spoolsGroupedBySettings)
                {
                    // Groups with missing settings are skipped when the user answered No; the
                    // rest, AlwaysAsk groups included, run with their mapped settings.
                    if (specifyMissing == TaskDialogResult.No && spoolsWithMissingOrInvalidSettings.Contains(group.Key)) continue;
                    action(group.Value, pathToSettingsMap[group.Key]);
                }
            }

            #endregion

            //Update the data that is displayed in the spool manager UI
            var viewSheets = new FilteredElementCollector(_uiDoc.Document)
                                        .OfClass(typeof(ViewSheet))
                                        .Cast<ViewSheet>();
            // Sheets are read again after the action, since it may have created or deleted them.
            // An out-of-date flag of 1 marks the spool stale; any other or missing value marks it
            // current.
            foreach (AssemblyDataModel_Revit spoolManagerInfo in spoolsToUpdate)
            {
                AssemblyInstance spoolAssembly = spoolManagerInfo.Assembly;
                if (spoolAssembly != null)
                {
                    ViewSheet spoolViewSheet = SpoolHelpers_Revit.GetSpoolViewSheet(spoolAssembly, viewSheets);
                    spoolManagerInfo.HasSheet = spoolViewSheet != null;
                    spoolManagerInfo.SpoolUpToDate = spoolAssembly.get_Parameter(KeyDefs.BIMPro.FpSpoolOutOfDate.GUID)?.AsInteger() == 1 ? false : true;
                    if (spoolManagerInfo.HasSheet)
                    {
                        _countOfUpdatedSpools++;
                    }
                }
            }
            return _countOfUpdatedSpools;
        }

        /// <summary>
        /// Collects the AlwaysAsk group and, only when the user chose Yes, every group whose
        /// settings were missing.
        /// </summary>
        private static List<AssemblyDataModel_Revit> getSpoolsThatNeedUserSpecifiedSettings(Dictionary<SettingsPath_View, List<AssemblyDataModel_Revit>> spoolsGroupedBySettings, List<SettingsPath_View> missingOrInvalidSettings, TaskDialogResult specifyMissing)
        {
            //Get all the spools that don't have a valid path
            var spoolsThatNeedUserSpecifiedSettings = new List<AssemblyDataModel_Revit>();

            if (spoolsGroupedBySettings.TryGetValue(SettingsPath_View.AlwaysAsk, out var ss))
                spoolsThatNeedUserSpecifiedSettings.AddRange(ss);

            if (specifyMissing == TaskDialogResult.Yes)
                spoolsThatNeedUserSpecifiedSettings.AddRange(missingOrInvalidSettings.SelectMany(x => spoolsGroupedBySettings[x]));
            return spoolsThatNeedUserSpecifiedSettings;
        }

        /// <summary>
        /// Hands out sequential names to the selected assemblies in list order inside one
        /// transaction group. The name is either counted as a whole number or split into a prefix
        /// and numeric suffix. Taken names get a temporary .n suffix that is dropped again at the
        /// end when the base name has become free.
        /// </summary>
        private void renameSelectedAssemblies(string name, List<AssemblyInstance> selectedAssemblies, List<string> existingNames)
        {
            //Get the Prefix and Suffix from the proposed name
            Spooling.SpoolHelpers.GetPrefixSuffixAsString(name, out string _prefix, out string _suffix);
            //Validate the suffix
            int.TryParse(_suffix, out int _suffixInt);
            // An unparsable or zero suffix starts the sequence at 1.
            if (_suffixInt == 0)
            {
                _suffixInt = 1;
            }
            //Keep track of spools changing name to members of the same type
            var duplicatedAssemblies = selectedAssemblies.Where(x => x.GetMembers(Document).Any(y => y is FamilyInstance)).GroupBy(GetSpoolUniqueId).Where(a => a.Count() > 1).SelectMany(a => a).ToList();

            //Keep track of all the conflicting names
            List<string> _tempNames = new List<string>();
            //For int names use the current Int
            int _precedingZeroCount = SpoolHelpers_Revit.GetSuffixPrecedingZerosFromName(Spooling.SpoolHelpers.SpoolNameRegex, name);
            // A purely numeric name without leading zeros, or 0 itself, is counted up as a number,
            // e.g. 12 gives 12, 13, 14; 012 does not qualify and takes the prefix and suffix path.
            bool _nameIsInt = int.TryParse(name, out int _currentNum) &&
                              (!new Regex("^0+").IsMatch(name) || name == "0");

            //Get all the sheets
            var _views = new FilteredElementCollector(Document)
                                    .OfClass(typeof(ViewSheet))
                                    .Cast<ViewSheet>()
                                    .ToList();
            var _conflictingSpoolNames = new List<string>();
            Document.WrapInTransactionGroup(() =>
            {
                Document.WrapInTransaction(() =>
                {
                    if (duplicatedAssemblies.Count() > 0)
                    {
                        // Among assemblies with family instance members, those sharing a spool
                        // unique id on their first family instance member each get a new GUID
                        // before renaming.
                        duplicatedAssemblies.ForEach(a => GetSpoolUniqueIdParameter(a).SetParameterValue(Guid.NewGuid().ToString()));
                    }
                }, "Update parameters");
                Document.WrapInTransaction(() =>
                {
                    // Non-numeric names are the prefix plus the suffix padded with the D format to
                    // _precedingZeroCount digits, e.g. prefix SP-, suffix 7 and 3 digits give
                    // SP-007.
                    foreach (var item in selectedAssemblies)
                    {
                        //Change the name of the ViewSheet
                        string _nextName = !_nameIsInt ? _prefix + _suffixInt.ToString("D" + _precedingZeroCount.ToString()) : _currentNum.ToString();
                        var conflictingSheetNames = _views.Where(x => !existingNames.Contains(_nextName) && x.SheetNumber == _nextName).Select(a => a.SheetNumber);

                        // A name taken by any spool in the scope, or by a sheet number that is not
                        // also a spool name, gets the first free .n suffix (checked against spool
                        // names only), e.g. SP-3 becomes SP-3.1; such names are recorded as
                        // temporary.
                        if (existingNames.Distinct().Contains(_nextName) || conflictingSheetNames.Any())
                        {
                            _conflictingSpoolNames.AddRange(conflictingSheetNames);
                            int i = 0;
                            string targetString = string.Empty;
                            do
                            {
                                i++;
                                targetString = _nextName + "." + i;
                            } while (existingNames.Contains(targetString));

                            _tempNames.Add(targetString);
                            _nextName = targetString;
                        }

                        SpoolManager.ChangeSpoolName(item, _nextName, false);

                        if (_nameIsInt)
                        {
                            _currentNum++;
                        }
                        else
                        {
                            _suffixInt++;
                        }
                    }

                    // Temporary names are retried after all renames: the part before the last dot
                    // is restored when no conflicting sheet and no spool in the scope uses it any
                    // more. E.g. renaming SP-1 and SP-2 starting at SP-2 first yields SP-2.1 and
                    // SP-3; SP-2 is then free, so SP-2.1 becomes SP-2.
                    var temporaryAssemblies = selectedAssemblies.Where(x => _tempNames.Contains(x.AssemblyTypeName)).ToList();
                    var allExistingSpools = ScopeController.GetAllItems().Select(p => (p as AssemblyDataModel_Revit)?.Assembly?.AssemblyTypeName).ToList();
                    foreach (var item in temporaryAssemblies)
                    {
                        var splits = item.AssemblyTypeName.Split('.');
                        var existingName = string.Join(".", splits.Take(splits.Length - 1));

                        if (!_conflictingSpoolNames.Contains(existingName) && !allExistingSpools.Contains(existingName))
                        {
                            _tempNames.Remove(item.Name);
                            SpoolManager.ChangeSpoolName(item, existingName, true);
                        }
                    }

                    // Names still temporary at this point are listed to the user.
                    if (_tempNames.Any())
                    {
                        System.Windows.Forms.MessageBox.Show("Revit document had conflicting spool names:\n- " + string.Join("\n- ", _tempNames));
                    }

                }, "Update spool names");

            }, "Spool Manager");
        }

        #region Spool Sheets
        /// <summary>
        /// Reads the unique id parameter from the assembly's first family instance member.
        /// </summary>
        private Parameter GetSpoolUniqueIdParameter(AssemblyInstance assemblyInstance)
        {
            var familyInstanceMember = assemblyInstance.GetMembers(Document).OfType<FamilyInstance>().FirstOrDefault();
            return familyInstanceMember.get_Parameter(KeyDefs.BIMPro.FpSpoolUniqueId.GUID);
        }

        /// <summary>
        /// Empty string when the assembly has no family instance member or that member lacks the
        /// parameter.
        /// </summary>
        private string GetSpoolUniqueId(AssemblyInstance assemblyInstance)
        {
            string result = string.Empty;
            FamilyInstance familyInstanceMember = assemblyInstance.GetMembers(Document).OfType<FamilyInstance>().FirstOrDefault();
            if (familyInstanceMember != null && familyInstanceMember.get_Parameter(KeyDefs.BIMPro.FpSpoolUniqueId.GUID) != null)
            {
                result = familyInstanceMember.get_Parameter(KeyDefs.BIMPro.FpSpoolUniqueId.GUID).AsString();
            }
            return result;
        }

        /// <summary>
        /// Deletes the spool views, inserted elements and sheets of the given spools and creates
        /// new sheets, all inside one transaction group.
        /// </summary>
        private void deleteAndRecreateSheets(List<AssemblyDataModel_Revit> selectedSpoolManagerInfos, ViewFrames_Revit.Sheets.SpoolSheetSettings settings)
        {
            List<View> allViewsToDelete = new List<View>();
            List<ViewSheet> allSheetsToDelete = new List<ViewSheet>();
            foreach (AssemblyDataModel_Revit spoolManagerInfo in selectedSpoolManagerInfos)
            {
                AssemblyInstance spoolAssembly = spoolManagerInfo.Assembly;
                List<View> viewsToDelete = SpoolManager.GetViewsToDelete(_uiDoc.Document, spoolAssembly, settings);
                allViewsToDelete.AddRange(viewsToDelete.Where((View p) => p != null));
                ViewSheet sheetToDelete = SpoolManager.GetSheetToDelete(spoolAssembly);
                if (sheetToDelete != null)
                {
                    allSheetsToDelete.Add(sheetToDelete);
                }
            }
            // ViewSheet derives from View, so sheets and views merge into one distinct id list for
            // closing.
            IEnumerable<ElementId> viewIdsToDelete = allViewsToDelete.Concat(allSheetsToDelete).Select((View p) => p.Id).Distinct();
            // Open views are closed before any transaction starts, ahead of their deletion.
            SpoolManager.CloseViewsForDeletion(_uiDoc, viewIdsToDelete);
            using (TransactionGroup transactionGroup = new TransactionGroup(_uiDoc.Document, "Spool Manager"))
            {
                transactionGroup.Start();
                using (Transaction transaction = new Transaction(_uiDoc.Document, "Spool Manager"))
                {
                    transaction.Start();
                    try
                    {
                        foreach (AssemblyDataModel_Revit spoolManagerInfo in selectedSpoolManagerInfos)
                        {
                            // A failure on one spool is logged and the others continue; a failure
                            // outside the loop rolls back every deletion.
                            try
                            {
                                AssemblyInstance spoolAssembly = spoolManagerInfo.Assembly;
                                SpoolManager.DeleteSpoolViewsAndInsertedElements(_uiDoc.Document, spoolAssembly, settings);
                                SpoolManager.DeleteSpoolSheet(_uiDoc.Document, spoolAssembly);
                                spoolManagerInfo.HasSheet = false;
                                ObroLix.HELPERS.Parameters.ParameterHelpers.SetParameterValue(spoolAssembly.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpSpoolOutOfDate.GUID), 0);
                                spoolManagerInfo.SpoolUpToDate = true;
                            }
                            catch (Exception exc)
                            {
                                BradeLia.Logging.Log.Instance.Error(exc);
                            }
                        }
                        transaction.Commit();
                    }
                    catch (Exception exc2)
                    {
                        transaction.RollBack();
                        BradeLia.Logging.Log.Instance.Error(exc2);
                    }
                }
                // Sheet creation runs after the deletion transaction ends, inside the same group,
                // with the data map director of the rebuild command.
                List<AssemblyInstance> selectedSpools = selectedSpoolManagerInfos.Select((AssemblyDataModel_Revit p) => p.Assembly).Where((AssemblyInstance p) => p != null).ToList();
                DataMapDirector _dataMapDirector = DataMapper_Revit.IBradeliaCommandRevitExtensions.GetDataMapDirector(_bradeliaCommandRevit, DrawingAndProductivity.DataMapperCommands.ManageSpools_Rebuild);
                ViewFrames_Revit.Sheets.SpoolSheet.CreateSpoolSheets(_uiDoc, selectedSpools, settings, _dataMapDirector);
                // Assimilate merges the group's transactions into a single undo entry.
                transactionGroup.Assimilate();
            }
        }

        /// <summary>
        /// Updates existing spool sheets in place, in one transaction for all given spools. For
        /// each spool it reads the current sheet design, fills data on new objects, re-places and
        /// aligns the shown schedules, rebuilds annotations in every view, and marks the spool
        /// current.
        /// </summary>
        private void updateExistingSheets(List<AssemblyDataModel_Revit> selectedSpoolManagerInfos, ViewFrames_Revit.Sheets.SpoolSheetSettings settings)
        {
            Document document = _uiDoc.Document;
            List<ViewSheet> viewSheets = new FilteredElementCollector(document).OfClass(typeof(ViewSheet)).Cast<ViewSheet>()
                .ToList();
            using (TransactionGroup transactionGroup = new TransactionGroup(_uiDoc.Document, "Spool Manager"))
            {
                transactionGroup.Start();
                using (Transaction transaction = new Transaction(_uiDoc.Document, "Spool Manager"))
                {
                    transaction.Start();
                    try
                    {
                        // Family symbols named by the settings are loaded once, before any spool
                        // is processed.
                        settings.LoadFamilySymbols(document);
                        foreach (AssemblyDataModel_Revit spool in selectedSpoolManagerInfos)
                        {
                            AssemblyInstance spoolAssembly = spool.Assembly;
                            ViewSheet spoolSheet = SpoolHelpers_Revit.GetSpoolViewSheet(spoolAssembly, viewSheets);
                            ViewFrames_Revit.Sheets.SpoolSheet spoolDesign = new ViewFrames_Revit.Sheets.SpoolSheet(document);
                            spoolDesign.Read(Factory, spoolSheet, spoolAssembly, settings);
                            List<BradeLia.Controllers.FabProObject> existingObjects = spoolDesign.FabProCuts.Cast<BradeLia.Controllers.FabProObject>().Concat(spoolDesign.FabProMaterials).Concat(spoolDesign.FabProHangers).Concat(spoolDesign.FabProJoints)
                                .ToList();
                            // Splits the objects read from the sheet into new ones and ones to
                            // delete; only the new ones get their schedule data set.
                            FabProObjectExtensions_Revit.GetNewExistingObjects(existingObjects, out List<BradeLia.Controllers.FabProObject> newObjects, out List<BradeLia.Controllers.FabProObject> objectsToDelete);
                            updateScheduleData(settings, existingObjects, newObjects, spoolAssembly.AssemblyTypeName, out List<ElementId> failedIds);
                            // Schedules are first re-placed at their grid positions, and only once
                            // all of them are placed is each aligned to the element above it.
                            if (spoolDesign.BomSchedule != null && spoolDesign.BomSchedule.ScheduleInstance != null && settings.ShowBom)
                            {
                                updateScheduleLocation(spoolDesign.BomSchedule, spoolDesign.SheetGrid, settings.BomLocation);
                            }
                            if (spoolDesign.SecondBomSchedule != null && spoolDesign.SecondBomSchedule.ScheduleInstance != null && settings.ShowBom)
                            {
                                updateScheduleLocation(spoolDesign.SecondBomSchedule, spoolDesign.SheetGrid, settings.BomLocation);
                            }
                            if (spoolDesign.HangerBomSchedule != null && spoolDesign.HangerBomSchedule.ScheduleInstance != null && settings.ShowBom)
                            {
                                updateScheduleLocation(spoolDesign.HangerBomSchedule, spoolDesign.SheetGrid, settings.BomLocation);
                            }
                            if (spoolDesign.CutListSchedule != null && spoolDesign.CutListSchedule.ScheduleInstance != null && settings.ShowCutList)
                            {
                                updateScheduleLocation(spoolDesign.CutListSchedule, spoolDesign.SheetGrid, settings.CutListLocation);
                            }
                            if (spoolDesign.SecondCutListSchedule != null && spoolDesign.SecondCutListSchedule.ScheduleInstance != null && settings.ShowCutList)
                            {
                                updateScheduleLocation(spoolDesign.SecondCutListSchedule, spoolDesign.SheetGrid, settings.CutListLocation);
                            }
                            if (spoolDesign.JointSchedule != null && spoolDesign.JointSchedule.ScheduleInstance != null && settings.ShowJointTracking)
                            {
                                updateScheduleLocation(spoolDesign.JointSchedule, spoolDesign.SheetGrid, settings.JointTrackingLocation);
                            }
                            if (spoolDesign.BomSchedule != null && spoolDesign.BomSchedule.ScheduleInstance != null && settings.ShowBom)
                            {
                                alignScheduleLocation(spoolDesign.BomSchedule, spoolDesign.SheetGrid, settings.BomLocation);
                            }
                            if (spoolDesign.SecondBomSchedule != null && spoolDesign.SecondBomSchedule.ScheduleInstance != null && settings.ShowBom)
                            {
                                alignScheduleLocation(spoolDesign.SecondBomSchedule, spoolDesign.SheetGrid, settings.BomLocation);
                            }
                            if (spoolDesign.HangerBomSchedule != null && spoolDesign.HangerBomSchedule.ScheduleInstance != null && settings.ShowBom)
                            {
                                alignScheduleLocation(spoolDesign.HangerBomSchedule, spoolDesign.SheetGrid, settings.BomLocation);
                            }
                            if (spoolDesign.CutListSchedule != null && spoolDesign.CutListSchedule.ScheduleInstance != null && settings.ShowCutList)
                            {
                                alignScheduleLocation(spoolDesign.CutListSchedule, spoolDesign.SheetGrid, settings.CutListLocation);
                            }
                            if (spoolDesign.SecondCutListSchedule != null && spoolDesign.SecondCutListSchedule.ScheduleInstance != null && settings.ShowCutList)
                            {
                                alignScheduleLocation(spoolDesign.SecondCutListSchedule, spoolDesign.SheetGrid, settings.CutListLocation);
                            }
                            if (spoolDesign.JointSchedule != null && spoolDesign.JointSchedule.ScheduleInstance != null && settings.ShowJointTracking)
                            {
                                alignScheduleLocation(spoolDesign.JointSchedule, spoolDesign.SheetGrid, settings.JointTrackingLocation);
                            }
                            // Each view's contents are reset before its annotations are rebuilt.
                            foreach (ViewFrames_Revit.Views.BIMProView spoolIsoView in spoolDesign.IsometricViews)
                            {
                                spoolIsoView.Definition.ResetContents();
                                updateAnnotations(spoolIsoView, settings, spoolDesign.SpoolAssembly, existingObjects, ElementPool);
                            }
                            foreach (ViewFrames_Revit.Views.BIMProView spoolPlanView in spoolDesign.PlanViews)
                            {
                                spoolPlanView.Definition.ResetContents();
                                updateAnnotations(spoolPlanView, settings, spoolDesign.SpoolAssembly, existingObjects, ElementPool);
                            }
                            foreach (ViewFrames_Revit.Views.BIMProView spoolElevView in spoolDesign.ElevationViews)
                            {
                                spoolElevView.Definition.ResetContents();
                                updateAnnotations(spoolElevView, settings, spoolDesign.SpoolAssembly, existingObjects, ElementPool);
                            }
                            // Marks the spool current and stamps its type name as the spool name
                            // on its fabrication parts and member parameters.
                            ObroLix.HELPERS.Parameters.ParameterHelpers.SetParameterValue(spoolAssembly.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpSpoolOutOfDate.GUID), 0);
                            Revit_Core.Extensions.AssemblyExtensions.SetAssemblyFabPartSpoolNames(spoolAssembly, spoolAssembly.AssemblyTypeName);
                            Revit_Core.Extensions.AssemblyExtensions.SetAssemblyMemberSpoolNameParameters(spoolAssembly, spoolAssembly.AssemblyTypeName);
                            spool.SpoolUpToDate = true;
                        }
                        // All spools share this transaction, so an exception on any spool rolls
                        // back the changes made for every spool.
                        transaction.Commit();
                    }
                    catch (Exception exc)
                    {
                        transaction.RollBack();
                        BradeLia.Logging.Log.Instance.Error(exc);
                    }
                }
                transactionGroup.Assimilate();
            }
        }

        /// <summary>
        /// Prepares new objects for the schedules: BOM groups when GroupBom is on, status and spool
        /// name on each element, cut, material, hanger and joint parameters, node tag numbers
        /// across old and new objects, and display flags. An exception is logged and leaves
        /// _failedIds holding whatever was gathered before it.
        /// </summary>
        private void updateScheduleData(ViewFrames_Revit.Sheets.SpoolSheetSettings settings, IEnumerable<BradeLia.Controllers.FabProObject> objects, IEnumerable<BradeLia.Controllers.FabProObject> newObjects, string spoolName, out List<ElementId> _failedIds)
        {
            _failedIds = new List<ElementId>();
            try
            {
                _failedIds = new List<ElementId>();
                IEnumerable<FabProObject_Revit> newCuts = from p in newObjects.OfType<FabProObject_Revit>()
                                                          where p.ObjectType == BradeLia.Common.Enumerations.ObjectType.Cut
                                                          select p;
                IEnumerable<FabProObject_Revit> newHangers = from p in newObjects.OfType<FabProObject_Revit>()
                                                             where p.ObjectType == BradeLia.Common.Enumerations.ObjectType.Hanger
                                                             select p;
                IEnumerable<FabProObject_Revit> newJoints = from p in newObjects.OfType<FabProObject_Revit>()
                                                            where p.ObjectType == BradeLia.Common.Enumerations.ObjectType.Joint
                                                            select p;
                IEnumerable<FabProObject_Revit> newMaterials = from p in newObjects.OfType<FabProObject_Revit>()
                                                               where p.ObjectType == BradeLia.Common.Enumerations.ObjectType.Material
                                                               select p;
                if (settings.GroupBom)
                {
                    // Straight cuts go to Piping and other cuts to the fittings group; missing or
                    // read-only parameters are skipped.
                    foreach (FabProObject_Revit newCut in newCuts)
                    {
                        if (newCut.ObjectType == BradeLia.Common.Enumerations.ObjectType.Cut)
                        {
                            Parameter bomGroupParameter = newCut.BimProElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.m_bom_group.GUID);
                            if (bomGroupParameter != null && !bomGroupParameter.IsReadOnly)
                            {
                                if (newCut.BimProElement.IsStraight)
                                {
                                    bomGroupParameter.Set("Piping");
                                }
                                else
                                {
                                    bomGroupParameter.Set("Fittings, Equipment & Accessories");
                                }
                            }
                        }
                    }
                    foreach (FabProObject_Revit newMaterial in newMaterials)
                    {
                        if (newMaterial.ObjectType == BradeLia.Common.Enumerations.ObjectType.Material)
                        {
                            Parameter materialBomGroupParameter = newMaterial.BimProElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.m_bom_group.GUID);
                            if (materialBomGroupParameter != null && !materialBomGroupParameter.IsReadOnly)
                            {
                                // Materials follow the cut rules of the settings, so
                                // non-bought-out caps, nipples or olets can land in Piping.
                                if (newMaterial.BimProElement.IsFabProCut(settings.TreatNonBoughtOutCapsAsCuts, settings.TreatNonBoughtOutNipplesAsCuts, settings.TreatNonBoughtOutOLetsAsCuts))
                                {
                                    materialBomGroupParameter.Set("Piping");
                                }
                                else
                                {
                                    materialBomGroupParameter.Set("Fittings, Equipment & Accessories");
                                }
                            }
                        }
                    }
                }
                // Each element is handled once even when several objects share it; elements inside
                // an assembly are marked Spooled and the others cleared.
                foreach (BIMProElement_Revit newElement in newObjects.Select((BradeLia.Controllers.FabProObject p) => p.BimProElement).OfType<BIMProElement_Revit>().Distinct())
                {
                    Parameter statusParameter = newElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpStatus.GUID);
                    if (newElement.Element.AssemblyInstanceId != ElementId.InvalidElementId)
                    {
                        if (statusParameter != null && !statusParameter.IsReadOnly)
                        {
                            statusParameter.Set("Spooled");
                        }
                    }
                    else if (statusParameter != null && !statusParameter.IsReadOnly)
                    {
                        statusParameter.Set(string.Empty);
                    }
                    if (newElement.Element is FabricationPart part)
                    {
                        part.SpoolName = spoolName;
                    }
                }
                ViewFrames_Revit.Sheets.SpoolSheet.SetCutParameters(newCuts, addParams: true, ref _failedIds);
                ViewFrames_Revit.Sheets.SpoolSheet.SetMaterialParameters(newMaterials, addParams: true, ref _failedIds);
                ViewFrames_Revit.Sheets.SpoolSheet.SetHangerParameters(newHangers, addParams: true, ref _failedIds);
                ViewFrames_Revit.Sheets.SpoolSheet.SetJointParameters(newJoints, addParams: true, ref _failedIds);
                // Numbers are computed over existing and new objects together, with appendValues
                // false.
                ViewFrames_Revit.Sheets.SpoolSheet.SetNodeTagNumbers(objects.Except(newObjects), newObjects, settings.GroupBom, settings.SortBom, settings.BomSortOrder, settings.TreatNonBoughtOutCapsAsCuts, settings.TreatNonBoughtOutNipplesAsCuts, settings.TreatNonBoughtOutOLetsAsCuts, appendValues: false, settings.JointTagRule, settings.NodeTagNumberingApproach);
                foreach (BradeLia.Controllers.FabProObject newObject in newObjects)
                {
                    // Joints carry their parameters on the joint data element; other objects use
                    // their own element.
                    BIMProElement_Revit parameterElement = newObject.ObjectType == BradeLia.Common.Enumerations.ObjectType.Joint ? newObject.JointDataElement as BIMProElement_Revit : newObject.BimProElement as BIMProElement_Revit;
                    Parameter displayParam = null;
                    if (newObject.ObjectType == BradeLia.Common.Enumerations.ObjectType.Cut)
                    {
                        displayParam = parameterElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpDisplayCutsheet.GUID);
                    }
                    else if (newObject.ObjectType == BradeLia.Common.Enumerations.ObjectType.Material)
                    {
                        displayParam = parameterElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpDisplayBom.GUID);
                    }
                    else if (newObject.ObjectType == BradeLia.Common.Enumerations.ObjectType.Hanger)
                    {
                        displayParam = parameterElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpDisplayHangerBom.GUID);
                    }
                    else if (newObject.ObjectType == BradeLia.Common.Enumerations.ObjectType.Joint)
                    {
                        // With JointsOnlyShowWelds on, joints that are not welds are not flagged
                        // for display.
                        if (settings.JointsOnlyShowWelds && !newObject.IsFabProWeld)
                        {
                            continue;
                        }
                        displayParam = parameterElement.Element.get_Parameter(BradeLia.Data.KeyDefs.BIMPro.FpDisplayJoint.GUID);
                    }
                    if (displayParam != null && !displayParam.IsReadOnly)
                    {
                        displayParam.Set(1);
                    }
                }
            }
            catch (Exception exc)
            {
                BradeLia.Logging.Log.Instance.Error(exc);
            }
        }

        /// <summary>
        /// Deletes the placed schedule and puts a fresh instance on the same sheet. For a position
        /// other than 0, the grid supplies an insertion point treated as the top left, so the
        /// bottom left lies one schedule height lower; e.g. insertion (2, 5, 0) with height 1.5
        /// gives (2, 3.5, 0). Position 0 keeps the sheet origin.
        /// </summary>
        private void updateScheduleLocation(ViewFrames_Revit.Schedules.BIMProSchedule bimproSchedule, ViewFrames_Revit.Sheets.BIMProSheetGrid sheetGrid, ViewFrames.Sheets.SheetPositionType sheetPosition)
        {
            try
            {
                _uiDoc.Document.Delete(bimproSchedule.ScheduleInstance.Id);
                ScheduleSheetInstance scheduleInstance = ScheduleSheetInstance.Create(_uiDoc.Document, sheetGrid.Sheet.Id, bimproSchedule.Schedule.Id, XYZ.Zero);
                bimproSchedule.ScheduleInstance = scheduleInstance;
                bimproSchedule.ScheduleDefinition = new ViewFrames_Revit.Sheets.SheetElementDefinition(sheetGrid.Sheet, sheetGrid, sheetPosition, bimproSchedule.ScheduleInstance);
                if (sheetPosition != 0)
                {
                    sheetGrid.AssignContents(bimproSchedule.ScheduleDefinition);
                }
                XYZ scheduleInsertionPoint = XYZ.Zero;
                if (sheetPosition != 0)
                {
                    scheduleInsertionPoint = bimproSchedule.ScheduleDefinition.GetInsertionPoint();
                    bimproSchedule.ScheduleDefinition.BottomLeft = scheduleInsertionPoint.Subtract(new XYZ(0.0, bimproSchedule.ScheduleDefinition.Height, 0.0));
                }
                // The grid receives the definition again, now with its bottom left set.
                sheetGrid.AssignContents(bimproSchedule.ScheduleDefinition);
                bimproSchedule.ScheduleInstance.Point = scheduleInsertionPoint;
            }
            catch (Exception exc)
            {
                BradeLia.Logging.Log.Instance.Error(exc);
            }
        }

        /// <summary>
        /// Moves an already placed schedule to the point returned by AlignToSheetElementAbove,
        /// deriving the bottom left the same way as updateScheduleLocation; position 0 moves it to
        /// the origin.
        /// </summary>
        private void alignScheduleLocation(ViewFrames_Revit.Schedules.BIMProSchedule bimproSchedule, ViewFrames_Revit.Sheets.BIMProSheetGrid sheetGrid, ViewFrames.Sheets.SheetPositionType sheetPosition)
        {
            try
            {
                XYZ alignedPoint = XYZ.Zero;
                if (sheetPosition != 0)
                {
                    alignedPoint = bimproSchedule.ScheduleInstance.Point;
                    alignedPoint = bimproSchedule.ScheduleDefinition.AlignToSheetElementAbove(alignedPoint);
                    bimproSchedule.ScheduleDefinition.BottomLeft = alignedPoint.Subtract(new XYZ(0.0, bimproSchedule.ScheduleDefinition.Height, 0.0));
                }
                sheetGrid.AssignContents(bimproSchedule.ScheduleDefinition);
                bimproSchedule.ScheduleInstance.Point = alignedPoint;
            }
            catch (Exception exc)
            {
                BradeLia.Logging.Log.Instance.Error(exc);
            }
        }

        /// <summary>
        /// Runs size tags, continuations, dimensions and then node tags for one view, using the
        /// view creation setting matched by view name; node tags come last and are given the view's
        /// existing dimensions, tags and continuation notes.
        /// </summary>
        private void updateAnnotations(ViewFrames_Revit.Views.BIMProView bimproView, ViewFrames_Revit.Sheets.SpoolSheetSettings settings, SpoolAssembly spoolAssembly, IEnumerable<BradeLia.Controllers.FabProObject> fabObjects, global::Creation.ObjectPool<BradeLia.Data.ITraversable> elementPool)
        {
            ViewFrames_Revit.Views.ViewCreationSettings setting = getViewCreationSettingByView(settings, bimproView);
            updateSizeTags(bimproView, setting, settings, spoolAssembly.SpoolElements, elementPool);
            updateContinuations(settings.ContinuationTagRule, bimproView, setting, spoolAssembly);
            bool addBelowText = true;
            updateDimensions(bimproView, settings, setting, spoolAssembly, addBelowText);
            updateTags(bimproView, settings, setting, spoolAssembly, fabObjects);
        }

        /// <summary>
        /// Picks the setting whose title suffix ends the view name, ignoring case; e.g. a view
        /// named SP-3 - ISO matches suffix iso. No match gives null, and each update step then does
        /// nothing for that view.
        /// </summary>
        private ViewFrames_Revit.Views.ViewCreationSettings getViewCreationSettingByView(ViewFrames_Revit.Sheets.SpoolSheetSettings settings, ViewFrames_Revit.Views.BIMProView bimproView)
        {
            ViewFrames_Revit.Views.ViewCreationSettings source = null;
            if (bimproView is ViewFrames_Revit.Views.BIMProViewElevation)
            {
                source = (from p in settings.ElevationViewSettings
                          where bimproView.SketchableView.View.Name.EndsWith(p.TitleSuffix, StringComparison.InvariantCultureIgnoreCase)
                          select p).FirstOrDefault();
            }
            else if (bimproView is ViewFrames_Revit.Views.BIMProViewIsometric)
            {
                source = (from p in settings.IsometricViewSettings
                          where bimproView.SketchableView.View.Name.EndsWith(p.TitleSuffix, StringComparison.InvariantCultureIgnoreCase)
                          select p).FirstOrDefault();
            }
            else if (bimproView is ViewFrames_Revit.Views.BIMProViewPlan)
            {
                source = (from p in settings.PlanViewSettings
                          where bimproView.SketchableView.View.Name.EndsWith(p.TitleSuffix, StringComparison.InvariantCultureIgnoreCase)
                          select p).FirstOrDefault();
            }
            return source;
        }

        private List<TextNote> getExistingContinuations(ViewFrames_Revit.Views.BIMProView bimproView)
        {
            List<TextNote> existingContinuations = new List<TextNote>();
            if (bimproView is ViewFrames_Revit.Views.BIMProViewIsometric isometricView)
            {
                existingContinuations = isometricView.ContinuationTextNotes;
            }
            else if (bimproView is ViewFrames_Revit.Views.BIMProViewPlan planView)
            {
                existingContinuations = planView.ContinuationTextNotes;
            }
            else if (bimproView is ViewFrames_Revit.Views.BIMProViewElevation elevationView)
            {
                existingContinuations = elevationView.ContinuationTextNotes;
            }
            // Only still-valid notes are returned, so notes deleted earlier in this pass drop out.
            return (from p in existingContinuations
                    where p.IsValidObject
                    select p).ToList();
        }

        /// <summary>
        /// When the matched setting enables continuation texts, places new continuation notes with
        /// the rule's text type, or the first text type when that name is blank or not found, and
        /// then deletes the notes that existed before. With no text type in the document at all,
        /// the old notes stay.
        /// </summary>
        private void updateContinuations(Tags.Model.SpoolSheetTagRule continuationRule, ViewFrames_Revit.Views.BIMProView bimproView, ViewFrames_Revit.Views.ViewCreationSettings setting, SpoolAssembly spoolAssembly)
        {
            try
            {
                bool hasContinuationTexts = false;
                ViewFrames_Revit.Views.ViewCreationElevationSetting viewElevSetting = setting as ViewFrames_Revit.Views.ViewCreationElevationSetting;
                ViewFrames_Revit.Views.ViewCreationIsometricSetting viewIsoSetting;
                ViewFrames_Revit.Views.ViewCreationPlanSetting viewPlanSetting;
                if (viewElevSetting != null && viewElevSetting.HasContinuationTexts)
                {
                    hasContinuationTexts = true;
                }
                else if ((viewIsoSetting = setting as ViewFrames_Revit.Views.ViewCreationIsometricSetting) != null && viewIsoSetting.HasContinuationTexts)
                {
                    hasContinuationTexts = true;
                }
                else if ((viewPlanSetting = setting as ViewFrames_Revit.Views.ViewCreationPlanSetting) != null && viewPlanSetting.HasContinuationTexts)
                {
                    hasContinuationTexts = true;
                }
                if (hasContinuationTexts)
                {
                    List<TextNote> existingContinuations = getExistingContinuations(bimproView);
                    List<TextNoteType> typeCollection = new FilteredElementCollector(_uiDoc.Document).OfClass(typeof(TextNoteType)).Cast<TextNoteType>()
                        .ToList();
                    TextNoteType continuationTextNoteType = null;
                    if (!string.IsNullOrWhiteSpace(continuationRule.TextNoteTypeName))
                    {
                        continuationTextNoteType = typeCollection.FirstOrDefault((TextNoteType p) => p.Name == continuationRule.TextNoteTypeName);
                    }
                    if (continuationTextNoteType == null)
                    {
                        continuationTextNoteType = typeCollection.FirstOrDefault();
                    }
                    if (continuationTextNoteType != null)
                    {
                        HELPERS.Annotations.TextNotes.PlaceContinuationNotes(continuationTextNoteType, continuationRule.Prefix, continuationRule.Suffix, bimproView.SketchableView.View, spoolAssembly, continuationRule.AddLeader);
                        _uiDoc.Document.Delete(existingContinuations.Select((TextNote p) => p.Id).ToList());
                        existingContinuations.Clear();
                    }
                }
            }
            catch (Exception exc)
            {
                BradeLia.Logging.Log.Instance.Error(exc);
            }
        }

        private List<Dimensions_Revit.DimensionDefinition_4_4_2_2> getExistingDimensionDefinitions(ViewFrames_Revit.Views.BIMProView bimproView)
        {
            List<Dimensions_Revit.DimensionDefinition_4_4_2_2> existingDimensionDefinitions = new List<Dimensions_Revit.DimensionDefinition_4_4_2_2>();
            if (bimproView is ViewFrames_Revit.Views.BIMProViewIsometric isometricView)
            {
                existingDimensionDefinitions = isometricView.DimensionDefinitions;
            }
            else if (bimproView is ViewFrames_Revit.Views.BIMProViewPlan planView)
            {
                existingDimensionDefinitions = planView.DimensionDefinitions;
            }
            else if (bimproView is ViewFrames_Revit.Views.BIMProViewElevation elevationView)
            {
                existingDimensionDefinitions = elevationView.DimensionDefinitions;
            }
            // Definitions whose dimension has been deleted are dropped.
            return (from p in existingDimensionDefinitions
                    where p.Dimension.IsValidObject
                    select p).ToList();
        }

        /// <summary>
        /// Rebuilds dimensions from the rules and keeps an existing dimension when a new definition
        /// references the same two elements in either order; unmatched existing dimensions are
        /// deleted and definitions without a match are created.
        /// </summary>
        private void updateDimensions(ViewFrames_Revit.Views.BIMProView bimproView, ViewFrames_Revit.Sheets.SpoolSheetSettings settings, ViewFrames_Revit.Views.ViewCreationSettings setting, SpoolAssembly spoolAssembly, bool addBelowText)
        {
            try
            {
                bool hasDimensions = false;
                ViewFrames_Revit.Views.ViewCreationElevationSetting viewElevSetting = setting as ViewFrames_Revit.Views.ViewCreationElevationSetting;
                ViewFrames_Revit.Views.ViewCreationIsometricSetting viewIsoSetting;
                ViewFrames_Revit.Views.ViewCreationPlanSetting viewPlanSetting;
                if (viewElevSetting != null && viewElevSetting.HasDimensions)
                {
                    hasDimensions = true;
                }
                else if ((viewIsoSetting = setting as ViewFrames_Revit.Views.ViewCreationIsometricSetting) != null && viewIsoSetting.HasDimensions)
                {
                    hasDimensions = true;
                }
                else if ((viewPlanSetting = setting as ViewFrames_Revit.Views.ViewCreationPlanSetting) != null && viewPlanSetting.HasDimensions)
                {
                    hasDimensions = true;
                }
                if (hasDimensions)
                {
                    List<Dimension> existingDimensions = getExistingDimensionDefinitions(bimproView).Select((p) => p.Dimension).ToList();
                    Document doc = bimproView.SketchableView.View.Document;
                    List<Dimension> dimensionsToDelete = new List<Dimension>();
                    List<DimensionType> dimTypeCollection = DimensionExtensions_4_4_2_2.GetFilteredDimensionTypes(doc);
                    Dimensions_Revit.BIMPro_DimensionType_4_4_2_2 angularType = new Dimensions_Revit.BIMPro_DimensionType_4_4_2_2(dimTypeCollection.FirstOrDefault((DimensionType x) => DimensionExtensions_4_4_2_2.AsBradeliaDimensionStyleType(x.StyleType) == Dimensions.Common.Enumerations.BradeliaDimensionStyleType.Angular).Name, doc);
                    Dimensions_Revit.BIMPro_DimensionType_4_4_2_2 linearType = new Dimensions_Revit.BIMPro_DimensionType_4_4_2_2(dimTypeCollection.FirstOrDefault((DimensionType x) => DimensionExtensions_4_4_2_2.AsBradeliaDimensionStyleType(x.StyleType) == Dimensions.Common.Enumerations.BradeliaDimensionStyleType.Linear).Name, doc);
                    HELPERS.Creation.BIMProElementPool bimproElementPool = new HELPERS.Creation.BIMProElementPool(doc);
                    Dimensions_Revit.Engine.DimensionBuild_Director_4_4_2_2 dimensionDirector = new Dimensions_Revit.Engine.DimensionBuild_Director_4_4_2_2(spoolAssembly.SpoolElements, settings.Beta_DimensionSettings.DimensionRules, doc, bimproElementPool);
                    dimensionDirector.BuildDefinitions(bimproView.SketchableView);
                    List<Dimensions_Revit.DimensionDefinition_4_4_2_2> dimensionDefinitionsToKeep = new List<Dimensions_Revit.DimensionDefinition_4_4_2_2>();
                    HashSet<ElementId> _dimensionIdsToKeep = new HashSet<ElementId>();
                    foreach (Dimensions_Revit.DimensionDefinition_4_4_2_2 current in dimensionDirector.DimensionDefinitions)
                    {
                        bool isNewDimension = false;
                        foreach (Dimension item in existingDimensions)
                        {
                            Reference leftRef = item.References[0];
                            leftRef.ConvertToStableRepresentation(doc);
                            Reference rightRef = item.References[1];
                            rightRef.ConvertToStableRepresentation(doc);
                            if ((item.References.Size == 2 && current.LeftReference.Element.Element.Id == leftRef.ElementId && current.RightReference.Element.Element.Id == rightRef.ElementId) || (current.LeftReference.Element.Element.Id == rightRef.ElementId && current.RightReference.Element.Element.Id == leftRef.ElementId))
                            {
                                isNewDimension = true;
                                _dimensionIdsToKeep.Add(item.Id);
                                break;
                            }
                        }
                        if (isNewDimension)
                        {
                            dimensionDefinitionsToKeep.Add(current);
                        }
                    }
                    // E.g. definitions A-B and C-D against existing dimensions B-A and E-F keep
                    // B-A, delete E-F and create C-D.
                    IEnumerable<Dimensions_Revit.DimensionDefinition_4_4_2_2> newDimensionDefinitions = dimensionDirector.DimensionDefinitions.Except(dimensionDefinitionsToKeep);
                    dimensionsToDelete = (from p in existingDimensions
                                          where !_dimensionIdsToKeep.Contains(p.Id)
                                          select p).ToList();
                    if (dimensionsToDelete.Count > 0)
                    {
                        doc.Delete(dimensionsToDelete.Select((Dimension p) => p.Id).ToList());
                    }
                    SketchableView_4_4_2_2 bimproViewAdapted = new SketchableView_4_4_2_2(bimproView.SketchableView.View);
                    Dimensions_Revit.DimensionHelpers_4_4_2_2.CreateDimensionsByView(newDimensionDefinitions, bimproViewAdapted, doc);
                }
            }
            catch (Exception exc)
            {
                BradeLia.Logging.Log.Instance.Error(exc);
            }
        }

        private List<IndependentTag> getExistingNodeTags(ViewFrames_Revit.Views.BIMProView bimproView)
        {
            List<IndependentTag> existingNodeTags = new List<IndependentTag>();
            if (bimproView is ViewFrames_Revit.Views.BIMProViewIsometric isometricView)
            {
                existingNodeTags = isometricView.NodeTags;
            }
            else if (bimproView is ViewFrames_Revit.Views.BIMProViewPlan planView)
            {
                existingNodeTags = planView.NodeTags;
            }
            else if (bimproView is ViewFrames_Revit.Views.BIMProViewElevation elevationView)
            {
                existingNodeTags = elevationView.NodeTags;
            }
            return existingNodeTags;
        }

        /// <summary>
        /// When the matched setting enables node tags and at least one tag symbol is configured,
        /// creates node tags for cuts, materials, hangers and joints that no existing tag of the
        /// matching family already points at.
        /// </summary>
        private void updateTags(ViewFrames_Revit.Views.BIMProView bimproView, ViewFrames_Revit.Sheets.SpoolSheetSettings settings, ViewFrames_Revit.Views.ViewCreationSettings setting, SpoolAssembly spoolAssembly, IEnumerable<BradeLia.Controllers.FabProObject> fabproObjects)
        {
            try
            {
                bool hasNodeTags = false;
                ViewFrames_Revit.Views.ViewCreationElevationSetting viewElevSetting = setting as ViewFrames_Revit.Views.ViewCreationElevationSetting;
                ViewFrames_Revit.Views.ViewCreationIsometricSetting viewIsoSetting;
                ViewFrames_Revit.Views.ViewCreationPlanSetting viewPlanSetting;
                if (viewElevSetting != null && viewElevSetting.HasNodeTags)
                {
                    hasNodeTags = true;
                }
                else if ((viewIsoSetting = setting as ViewFrames_Revit.Views.ViewCreationIsometricSetting) != null && viewIsoSetting.HasNodeTags)
                {
                    hasNodeTags = true;
                }
                else if ((viewPlanSetting = setting as ViewFrames_Revit.Views.ViewCreationPlanSetting) != null && viewPlanSetting.HasNodeTags)
                {
                    hasNodeTags = true;
                }
                if (hasNodeTags)
                {
                    List<IndependentTag> existingNodeTags = getExistingNodeTags(bimproView);
                    List<FamilySymbolSize> tagSymbols = new List<FamilySymbolSize>();
                    if (settings.MaterialTagSymbol != null)
                    {
                        tagSymbols.Add(settings.MaterialTagSymbol);
                    }
                    if (settings.JointTagSymbol != null)
                    {
                        tagSymbols.Add(settings.JointTagSymbol);
                    }
                    if (settings.CutTagSymbol != null)
                    {
                        tagSymbols.Add(settings.CutTagSymbol);
                    }
                    if (tagSymbols.Count > 0)
                    {
                        // Regenerates the document before reading which elements the existing tags
                        // point at.
                        bimproView.SketchableView.View.Document.Regenerate();
                        // Already tagged elements are found by comparing the tag name with the
                        // symbol's family name; objects on those elements are left out, so only
                        // untagged objects get new tags.
                        HashSet<ElementId> _taggedCutIds = new HashSet<ElementId>(existingNodeTags
                                                                                  .Where(p => p.Name.Equals(settings.CutTagSymbol?.FamilyName))
                                                                                  .SelectMany(p => getTaggedLocalElementIds(p))
                                                                                  .Distinct());
                        HashSet<ElementId> _taggedJointIds = new HashSet<ElementId>(existingNodeTags
                                                                                    .Where(p => p.Name.Equals(settings.JointTagSymbol?.FamilyName))
                                                                                    .SelectMany(p => getTaggedLocalElementIds(p))
                                                                                    .Distinct());
                        HashSet<ElementId> _taggedMaterialIds = new HashSet<ElementId>(existingNodeTags
                                                                                      .Where(p => p.Name.Equals(settings.MaterialTagSymbol?.FamilyName))
                                                                                      .SelectMany(p => getTaggedLocalElementIds(p))
                                                                                      .Distinct());
                        List<Dimensions_Revit.DimensionDefinition_4_4_2_2> existingDimensionDefinitions = getExistingDimensionDefinitions(bimproView);
                        List<IndependentTag> existingTags = getExistingSizeTags(bimproView).Concat(existingNodeTags).ToList();
                        List<TextNote> existingContinuations = getExistingContinuations(bimproView);
                        List<FabProObject_Revit> newSpoolCuts = fabproObjects.Where((BradeLia.Controllers.FabProObject p) => p.ObjectType == BradeLia.Common.Enumerations.ObjectType.Cut).OfType<FabProObject_Revit>().Where((FabProObject_Revit p) => !_taggedCutIds.Contains(p.BimProElement.Element.Id))
                            .ToList();
                        List<FabProObject_Revit> newSpoolMaterials = fabproObjects.Where((BradeLia.Controllers.FabProObject p) => p.ObjectType == BradeLia.Common.Enumerations.ObjectType.Material).OfType<FabProObject_Revit>().Where((FabProObject_Revit p) => !_taggedMaterialIds.Contains(p.BimProElement.Element.Id))
                            .ToList();
                        List<FabProObject_Revit> newSpoolHangers = (from p in (from p in fabproObjects
                                                                               where p.ObjectType == BradeLia.Common.Enumerations.ObjectType.Hanger
                                                                               select p).OfType<FabProObject_Revit>()
                                                                    where !_taggedMaterialIds.Contains(p.BimProElement.Element.Id)
                                                                    select p).ToList();
                        List<FabProObject_Revit> newSpoolJoints = (from p in (from p in fabproObjects
                                                                              where p.ObjectType == BradeLia.Common.Enumerations.ObjectType.Joint
                                                                              select p).OfType<FabProObject_Revit>()
                                                                   where !_taggedJointIds.Contains(p.BimProElement.Element.Id)
                                                                   select p).ToList();
                        ViewFrames_Revit.Sheets.SpoolSheet.CreateNodeTags(bimproView.SketchableView.View, spoolAssembly, newSpoolJoints, newSpoolMaterials, newSpoolCuts, newSpoolHangers, existingDimensionDefinitions, existingTags, existingContinuations, tagSymbols, settings);
                    }
                }
            }
            catch (Exception exc)
            {
                BradeLia.Logging.Log.Instance.Error(exc);
            }
        }

        /// <summary>
        /// Isometric views never return size tags; plan and elevation views return their
        /// still-valid ones.
        /// </summary>
        private List<IndependentTag> getExistingSizeTags(ViewFrames_Revit.Views.BIMProView bimproView)
        {
            List<IndependentTag> existingSizeTags = new List<IndependentTag>();
            if (!(bimproView is ViewFrames_Revit.Views.BIMProViewIsometric))
            {
                if (bimproView is ViewFrames_Revit.Views.BIMProViewPlan planView)
                {
                    existingSizeTags = planView.SizeTags;
                }
                else if (bimproView is ViewFrames_Revit.Views.BIMProViewElevation elevationView)
                {
                    existingSizeTags = elevationView.SizeTags;
                }
            }
            return (from p in existingSizeTags
                    where p.IsValidObject
                    select p).ToList();
        }

        /// <summary>
        /// Tags one straight per pipe size that has no size tag yet, in plan or elevation views
        /// whose setting enables size tags.
        /// </summary>
        private void updateSizeTags(ViewFrames_Revit.Views.BIMProView bimproView, ViewFrames_Revit.Views.ViewCreationSettings setting, ViewFrames_Revit.Sheets.SpoolSheetSettings settings, List<BIMProElement_Revit> allBIMProElements, global::Creation.ObjectPool<BradeLia.Data.ITraversable> elementPool)
        {
            try
            {
                bool hasSizeTags = false;
                // True only when an elevation or plan setting has size tags; isometric or
                // unmatched settings leave it false.
                if ((!(setting is ViewFrames_Revit.Views.ViewCreationElevationSetting viewElevSetting) || !viewElevSetting.HasSizeTags) && (!(setting is ViewFrames_Revit.Views.ViewCreationPlanSetting viewPlanSetting) || !viewPlanSetting.HasSizeTags))
                {
                    if (setting is ViewFrames_Revit.Views.ViewCreationIsometricSetting)
                    {
                        hasSizeTags = false;
                    }
                }
                else
                {
                    hasSizeTags = true;
                }
                if (hasSizeTags)
                {
                    List<IndependentTag> existingSizeTags = getExistingSizeTags(bimproView);
                    List<BIMProElement_Revit> straights = (from p in allBIMProElements
                                                           where p.IsStraight
                                                           select p into spoolElt
                                                           select spoolElt).ToList();
                    // Straights are grouped by the size text of their first non-curve connector;
                    // e.g. three straights of size A and one of size B give two entries, and an
                    // existing tag on any size-A straight removes that entry, so only the size-B
                    // straight gets a tag.
                    Dictionary<string, List<Element>> sizeToStraightMap = new Dictionary<string, List<Element>>();
                    foreach (BIMProElement_Revit straight in straights)
                    {
                        ConnectorData_Revit connData = straight.ConnectorDatas.OfType<ConnectorData_Revit>().FirstOrDefault((ConnectorData_Revit p) => p.Connector.ConnectorType != ConnectorType.Curve);
                        if (connData != null)
                        {
                            if (sizeToStraightMap.ContainsKey(connData.SizesDisplay))
                            {
                                sizeToStraightMap[connData.SizesDisplay].Add(straight.Element);
                            }
                            else
                            {
                                sizeToStraightMap.Add(connData.SizesDisplay, new List<Element> { straight.Element });
                            }
                        }
                    }
                    foreach (IndependentTag existingSizeTag in existingSizeTags)
                    {
                        Element _existingStraight = getTaggedLocalElements(existingSizeTag).FirstOrDefault();
                        Connector firstStraightConnector = Connectors.GetConnectorsSortedById(_existingStraight, true).Where((Connector p) => p.ConnectorType != ConnectorType.Curve).FirstOrDefault();
                        BIMProElement_Revit spoolStraight = straights.FirstOrDefault((BIMProElement_Revit p) => p.UniqueId == _existingStraight.UniqueId);
                        ConnectorData_Revit taggedConnData = ConnectorData_Revit.Create(elementPool, spoolStraight, firstStraightConnector);
                        if (taggedConnData != null && sizeToStraightMap.ContainsKey(taggedConnData.SizesDisplay))
                        {
                            sizeToStraightMap.Remove(taggedConnData.SizesDisplay);
                        }
                    }
                    if (sizeToStraightMap.Count > 0)
                    {
                        List<Element> allStraightsToTag = new List<Element>();
                        foreach (KeyValuePair<string, List<Element>> straightTagMap in sizeToStraightMap)
                        {
                            Element straightToTag = straightTagMap.Value.FirstOrDefault((Element p) => p != null);
                            if (straightToTag != null)
                            {
                                allStraightsToTag.Add(straightToTag);
                            }
                        }
                        // Tags are placed at the Top position with the leader options of the size
                        // tag rule.
                        HELPERS.Annotations.TagUtils.PlaceElementRelativeTags(bimproView.SketchableView.View, allStraightsToTag, settings.SizeTagSymbol, settings.SizeTagRule.AddLeader, settings.SizeTagRule.AddLeaderElbow, settings.SizeTagRule.AddLeaderGap, ViewFrames.AnnotationPositionType.Top);
                    }
                }
            }
            catch (Exception exc)
            {
                BradeLia.Logging.Log.Instance.Error(exc);
            }
        }

        private List<ElementId> getTaggedLocalElementIds(IndependentTag tag)
        {
            return tag.GetTaggedLocalElementIds().ToList();
        }

        private List<Element> getTaggedLocalElements(IndependentTag tag)
        {
            return tag.GetTaggedLocalElements().ToList();
        }

        #endregion

        #region Upload Settings
        /// <summary>
        /// Loads _settings and raises the three upload options so bound checkboxes show the loaded
        /// values; _jobs and _job have to be set before this runs.
        /// </summary>
        private void readUploadSettings()
        {
            _settings = getSettings();

            //Update the UI accordingly
            NotifyPropertyChanged(p => p.UploadFamilyInstanceSubComponents);
            NotifyPropertyChanged(p => p.UploadFabricationAncillaries);
            NotifyPropertyChanged(p => p.UploadHangerCuts);
        }
        #endregion

        #endregion
    }
}
