// Stand-in for the host's API (Revit): the host's own commands by id, and an add-in's binding to one.
using System;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public class RevitCommandId
    {
        private RevitCommandId(string name) { Name = name; }

        public string Name { get; }

        /// <summary>Ids are named as the host names them ("ID_BUTTON_DELETE"); a blank name is no command.</summary>
        public static RevitCommandId LookupCommandId(string name) => string.IsNullOrWhiteSpace(name) ? null : new RevitCommandId(name);
    }

    /// <summary>The host's own commands don't run here, so BeforeExecuted is never raised.</summary>
    public class AddInCommandBinding
    {
        internal AddInCommandBinding(RevitCommandId commandId) { RevitCommandId = commandId; }

        public RevitCommandId RevitCommandId { get; }

        public event EventHandler<BeforeExecutedEventArgs> BeforeExecuted;
    }
}

namespace Autodesk.Revit.UI.Events
{
    public class IdlingEventArgs : EventArgs { }

    public class BeforeExecutedEventArgs : EventArgs
    {
        public RevitCommandId CommandId { get; internal set; }
        public Document ActiveDocument { get; internal set; }
        public bool Cancel { get; set; }
    }
}
