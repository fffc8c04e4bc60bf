// Stand-in for the host's API (Revit): the host's own commands and the add-ins' manifest commands by id, and an
// add-in's binding to one.
using System;
using System.Collections.Generic;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI.Events;

namespace Autodesk.Revit.UI
{
    public class RevitCommandId
    {
        private static readonly Dictionary<Guid, RevitCommandId> addInCommands = new Dictionary<Guid, RevitCommandId>();

        private RevitCommandId(string name) { Name = name; }

        public string Name { get; }

        /// <summary>An add-in command's assembly and class; null for the host's own commands.</summary>
        internal string AssemblyPath { get; private set; }
        internal string FullClassName { get; private set; }

        /// <summary>
        /// The host's own ids are named as it names them ("ID_BUTTON_DELETE"); an add-in command's id is its
        /// manifest ClientId, in any case. A blank name, or a ClientId that no manifest registered, is no command.
        /// </summary>
        public static RevitCommandId LookupCommandId(string name) =>
            string.IsNullOrWhiteSpace(name) ? null
            : Guid.TryParse(name, out Guid clientId) ? (addInCommands.TryGetValue(clientId, out RevitCommandId id) ? id : null)
            : new RevitCommandId(name);

        /// <summary>Host-facing: registers a Command entry of an add-in manifest under its ClientId.</summary>
        public static RevitCommandId RegisterAddInCommand(Guid clientId, string assemblyPath, string fullClassName) =>
            addInCommands[clientId] = new RevitCommandId(clientId.ToString()) { AssemblyPath = assemblyPath, FullClassName = fullClassName };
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
