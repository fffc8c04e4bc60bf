// Stand-in for the host's API (Revit): the UI application, and the one an add-in's start is handed.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Autodesk.Revit.ApplicationServices;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public class UIApplication
    {
        public UIApplication(Application application)
        {
            Application = application;
            application.DocumentClosed += (s, e) =>
            {
                if (ActiveUIDocument != null && !application.Documents.Contains(ActiveUIDocument.Document)) ActiveUIDocument = null;
            };
        }

        public Application Application { get; }

        public UIDocument ActiveUIDocument { get; private set; }

        public event EventHandler<IdlingEventArgs> Idling;

        /// <summary>Opens a model file and makes it the active document; null if its opening was cancelled.</summary>
        public UIDocument OpenAndActivateDocument(string fileName)
        {
            var document = Application.OpenDocumentFile(fileName);
            return document == null ? null : ActiveUIDocument = new UIDocument(document, this);
        }

        /// <summary>
        /// Host-facing: runs the commands posted since the last Idling, raises Idling (sender is this UIApplication),
        /// then runs the raised external events.
        /// </summary>
        public void RaiseIdling()
        {
            var commands = posted.ToArray();
            posted.Clear();
            foreach (var command in commands) run(command);
            Idling?.Invoke(this, new IdlingEventArgs());
            ExternalEvent.RunPending(this);
        }

        private readonly List<RevitCommandId> posted = new List<RevitCommandId>();

        /// <summary>The command runs at the next Idling, when control has come back to the host.</summary>
        public void PostCommand(RevitCommandId commandId) => posted.Add(commandId);

        /// <summary>
        /// An add-in's command is created from its assembly and executed, as a click runs it; Revit's own commands
        /// don't run here and are only written to the console.
        /// </summary>
        private void run(RevitCommandId commandId)
        {
            if (commandId.FullClassName == null)
            {
                Console.WriteLine("[PostCommand] " + commandId.Name);
                return;
            }
            var command = (IExternalCommand)Activator.CreateInstance(Assembly.LoadFrom(commandId.AssemblyPath).GetType(commandId.FullClassName, true), true);
            string message = string.Empty;
            Result result = command.Execute(new ExternalCommandData(this), ref message, new ElementSet());
            Console.WriteLine($"[PostCommand] {commandId.FullClassName}: {result}{(string.IsNullOrEmpty(message) ? "" : " - " + message)}");
        }

        public DockablePane GetDockablePane(DockablePaneId id) => DockablePane.Get(id);
    }

    /// <summary>What an add-in's OnStartup and OnShutdown get: the ribbon, events, bindings and panes.</summary>
    public class UIControlledApplication
    {
        private readonly UIApplication uiApplication;
        private static readonly Dictionary<string, AddInCommandBinding> bindings = new Dictionary<string, AddInCommandBinding>();

        /// <summary>Host-facing: one per loaded add-in, over the host's UIApplication.</summary>
        public UIControlledApplication(UIApplication uiApplication, AddInId activeAddInId)
        {
            this.uiApplication = uiApplication;
            ActiveAddInId = activeAddInId;
            ControlledApplication = new ControlledApplication(uiApplication.Application);
        }

        public ControlledApplication ControlledApplication { get; }

        public AddInId ActiveAddInId { get; }

        public event EventHandler<IdlingEventArgs> Idling
        {
            add => uiApplication.Idling += value;
            remove => uiApplication.Idling -= value;
        }

        public void CreateRibbonTab(string tabName) => RibbonPanel.CreateTab(tabName);

        public RibbonPanel CreateRibbonPanel(string panelName) => CreateRibbonPanel(RibbonPanel.AddInsTab, panelName);

        public RibbonPanel CreateRibbonPanel(string tabName, string panelName) => RibbonPanel.Create(tabName, panelName);

        public List<RibbonPanel> GetRibbonPanels() => GetRibbonPanels(RibbonPanel.AddInsTab);

        public List<RibbonPanel> GetRibbonPanels(string tabName) => RibbonPanel.All.Where(p => p.TabName == tabName).ToList();

        /// <summary>Revit lets one add-in bind a command; a second binding of the same command throws.</summary>
        public AddInCommandBinding CreateAddInCommandBinding(RevitCommandId revitCommandId)
        {
            if (bindings.ContainsKey(revitCommandId.Name))
                throw new Autodesk.Revit.Exceptions.InvalidOperationException("The command " + revitCommandId.Name + " is already bound.");
            return bindings[revitCommandId.Name] = new AddInCommandBinding(revitCommandId);
        }

        public void RegisterDockablePane(DockablePaneId id, string title, IDockablePaneProvider provider) => DockablePane.Register(id, title, provider);

        public DockablePane GetDockablePane(DockablePaneId id) => DockablePane.Get(id);
    }
}
