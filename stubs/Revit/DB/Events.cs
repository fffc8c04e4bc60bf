// Stand-in for the host's API (Revit): the arguments of the document events that the host raises.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB.Events
{
    public enum RevitAPIEventStatus { Cancelled = -1, Succeeded = 0, Failed = 1 }
    public enum DocumentType { Project, Family, Template, BuildingComponent, IFC, Other }

    public class RevitAPIEventArgs : EventArgs
    {
        /// <summary>
        /// A post-event cannot be cancelled, so only a pre-event reports true here.
        /// </summary>
        public bool IsCancellable => this is RevitAPIPreEventArgs;
    }
    public class RevitAPIPreEventArgs : RevitAPIEventArgs
    {
        internal bool cancelled;
        public void Cancel() => cancelled = true;
        public bool IsCancelled() => cancelled;
    }
    public class RevitAPIPostEventArgs : RevitAPIEventArgs
    {
        public RevitAPIEventStatus Status { get; internal set; } = RevitAPIEventStatus.Succeeded;
    }
    public class RevitAPIPreDocEventArgs : RevitAPIPreEventArgs
    {
        internal RevitAPIPreDocEventArgs(Document doc) { Document = doc; }
        public Document Document { get; }
    }
    public class RevitAPIPostDocEventArgs : RevitAPIPostEventArgs
    {
        internal RevitAPIPostDocEventArgs(Document doc) { Document = doc; }
        public Document Document { get; }
    }

    public class DocumentOpeningEventArgs : RevitAPIPreEventArgs
    {
        internal DocumentOpeningEventArgs(string path) { PathName = path; }
        public string PathName { get; }
        /// <summary>
        /// Always Project in this stub, while Revit reports the actual kind of document being
        /// opened, such as a family or a template.
        /// </summary>
        public DocumentType DocumentType => DocumentType.Project;
    }
    public class DocumentOpenedEventArgs : RevitAPIPostDocEventArgs { internal DocumentOpenedEventArgs(Document d) : base(d) { } }
    public class DocumentClosingEventArgs : RevitAPIPreDocEventArgs { internal DocumentClosingEventArgs(Document d) : base(d) { } }
    public class DocumentClosedEventArgs : RevitAPIPostEventArgs { public int DocumentId { get; internal set; } }
    public class DocumentSavingEventArgs : RevitAPIPreDocEventArgs { internal DocumentSavingEventArgs(Document d) : base(d) { } }
    public class DocumentSavedEventArgs : RevitAPIPostDocEventArgs { internal DocumentSavedEventArgs(Document d) : base(d) { } }
    public class DocumentSavingAsEventArgs : RevitAPIPreDocEventArgs { internal DocumentSavingAsEventArgs(Document d, string path) : base(d) { PathName = path; } public string PathName { get; } }
    public class DocumentSavedAsEventArgs : RevitAPIPostDocEventArgs { internal DocumentSavedAsEventArgs(Document d, string original) : base(d) { OriginalPath = original; } public string OriginalPath { get; } }
    /// <summary>
    /// Always an empty string here; Revit passes the comments the user typed for the
    /// synchronization.
    /// </summary>
    public class DocumentSynchronizingWithCentralEventArgs : RevitAPIPreDocEventArgs { internal DocumentSynchronizingWithCentralEventArgs(Document d) : base(d) { } public string Comments => ""; }
    public class DocumentSynchronizedWithCentralEventArgs : RevitAPIPostDocEventArgs { internal DocumentSynchronizedWithCentralEventArgs(Document d) : base(d) { } }

    public class DocumentChangedEventArgs : RevitAPIPostEventArgs
    {
        readonly Document doc; readonly string name; readonly ICollection<ElementId> added, modified, deleted;
        internal DocumentChangedEventArgs(Document doc, string name, ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted)
        { this.doc = doc; this.name = name; this.added = added; this.modified = modified; this.deleted = deleted; }
        public Document GetDocument() => doc;
        /// <summary>
        /// Always exactly one name in this stub, while Revit can report several transaction names
        /// for one change, as after an undo or redo of grouped transactions.
        /// </summary>
        public IList<string> GetTransactionNames() => new List<string> { name };
        public ICollection<ElementId> GetAddedElementIds() => added.ToList();
        public ICollection<ElementId> GetModifiedElementIds() => modified.ToList();
        public ICollection<ElementId> GetDeletedElementIds() => deleted.ToList();
        public ICollection<ElementId> GetAddedElementIds(ElementFilter f) => added.Where(i => f.PassesFilter(doc, i)).ToList();
        public ICollection<ElementId> GetModifiedElementIds(ElementFilter f) => modified.Where(i => f.PassesFilter(doc, i)).ToList();
        public bool IsChangeTriggered(ElementId id, ChangeType type) => new UpdaterData(doc, added, modified, deleted).IsChangeTriggered(id, type);
    }

    public class FailuresProcessingEventArgs : RevitAPIPreEventArgs
    {
        readonly FailuresAccessor accessor;
        internal FailuresProcessingEventArgs(FailuresAccessor a) { accessor = a; }
        public FailuresAccessor GetFailuresAccessor() => accessor;
        public FailureProcessingResult GetProcessingResult() => result;
        public void SetProcessingResult(FailureProcessingResult r) => result = r;
        FailureProcessingResult result = FailureProcessingResult.Continue;
    }
}
