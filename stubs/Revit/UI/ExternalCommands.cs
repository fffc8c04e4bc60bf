// Stand-in for the host's API (Revit): external applications, commands and events.
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public enum Result { Failed = -1, Succeeded = 0, Cancelled = 1 }

    public interface IExternalApplication
    {
        Result OnStartup(UIControlledApplication application);
        Result OnShutdown(UIControlledApplication application);
    }

    public interface IExternalCommand
    {
        Result Execute(ExternalCommandData commandData, ref string message, ElementSet elements);
    }

    /// <summary>What the host hands a command when its button is clicked.</summary>
    public class ExternalCommandData
    {
        /// <summary>Host-facing: the host creates it for a click.</summary>
        public ExternalCommandData(UIApplication application) { Application = application; }
        public UIApplication Application { get; }
        public IDictionary<string, string> JournalData { get; set; } = new Dictionary<string, string>();
        public View View => Application?.ActiveUIDocument?.ActiveView;
    }

    public interface IExternalEventHandler
    {
        void Execute(UIApplication app);
        string GetName();
    }

    /// <summary>A raised event runs its handler on the host's next Idling (UIApplication.RaiseIdling).</summary>
    public class ExternalEvent
    {
        internal static readonly List<ExternalEvent> Pending = new List<ExternalEvent>();
        private readonly IExternalEventHandler handler;

        private ExternalEvent(IExternalEventHandler handler) { this.handler = handler; }

        public static ExternalEvent Create(IExternalEventHandler handler) => new ExternalEvent(handler);

        public bool IsPending => Pending.Contains(this);

        public void Raise()
        {
            if (!IsPending) Pending.Add(this);
        }

        internal static void RunPending(UIApplication app)
        {
            var raised = Pending.ToArray();
            Pending.Clear();
            foreach (var e in raised) e.handler.Execute(app);
        }
    }
}
