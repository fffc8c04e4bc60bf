using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ObroLix.HELPERS
{
    /// <summary>
    /// Base of the update actions that BIMProUpdater runs: it holds the ids of one change and the
    /// document they belong to; isUpdateNeeded decides whether performUpdate runs.
    /// </summary>
    internal abstract class IBIMProUpdaterCommand : IBIMProUpdaterAction
    {
        public Document Doc { get; set; }
        public ICollection<ElementId> AddedIds { get; set; } = new List<ElementId>();
        public ICollection<ElementId> DeletedIds { get; set; } = new List<ElementId>();
        public ICollection<ElementId> ModifiedIds { get; set; } = new List<ElementId>();
        public abstract string Name { get; }
        public abstract bool isUpdateNeeded();
        public abstract void performUpdate(Document doc);
    }
}
