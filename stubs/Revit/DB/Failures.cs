// Stand-in for the host's API (Revit): failures posted in a transaction, and updaters run when one commits.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum FailureSeverity { None, Warning, Error, DocumentCorruption }
    public enum FailureResolutionType { Invalid, Default, MoveElements, DeleteElements, SkipElements, UnlockConstraints, DetachElements, QuitEditMode, UnlockLevels, SetValue, SaveDocument, ShowElements, Others }
    public enum FailureProcessingResult { Continue, ProceedWithRollBack, ProceedWithCommit, WaitForUserInput }

    public class FailureDefinitionId : APIObject
    {
        public FailureDefinitionId(Guid guid) { Guid = guid; }
        public Guid Guid { get; }
        public override bool Equals(object o) => o is FailureDefinitionId f && f.Guid == Guid;
        public override int GetHashCode() => Guid.GetHashCode();
        public static bool operator ==(FailureDefinitionId a, FailureDefinitionId b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(FailureDefinitionId a, FailureDefinitionId b) => !(a == b);
    }

    /// <summary>The host's own failures that the add-in looks for.</summary>
    public static class BuiltInFailures
    {
        public static class GeneralFailures
        {
            public static FailureDefinitionId DuplicateValue { get; } = FailureDefinition.CreateFailureDefinition(
                new FailureDefinitionId(new Guid("5d3b9b0e-2c61-4f43-9a57-0f6b8e1d2a41")), FailureSeverity.Warning, "Elements have duplicate 'Mark' values.").Id;
        }
    }

    public partial class Document
    {
        /// <summary>On commit, an added or changed element whose Mark another element of its category has gets a DuplicateValue warning.</summary>
        internal void PostDuplicateMarks()
        {
            string Mark(Element e) => e.AllParameters().FirstOrDefault(p => p.BuiltIn == BuiltInParameter.ALL_MODEL_MARK)?.AsString();
            foreach (var e in added.Concat(modified).Select(GetElement).Where(x => !string.IsNullOrEmpty(x == null ? null : Mark(x))).ToList())
            {
                var same = elements.Values.Where(o => o.Id != e.Id && o.Category?.Id == e.Category?.Id && Mark(o) == Mark(e)).Select(o => o.Id).ToList();
                if (same.Count > 0) postedFailures.Add(new FailureMessage(BuiltInFailures.GeneralFailures.DuplicateValue).SetFailingElements(same.Prepend(e.Id).ToList()));
            }
        }
    }

    public abstract class FailureResolution : APIObject { }
    public class DeleteElements : FailureResolution { }

    public class FailureDefinition : APIObject
    {
        readonly Dictionary<FailureResolutionType, string> resolutions = new Dictionary<FailureResolutionType, string>();
        FailureDefinition(FailureDefinitionId id, FailureSeverity severity, string description) { Id = id; Severity = severity; Description = description; }
        public FailureDefinitionId Id { get; }
        public FailureSeverity Severity { get; }
        public string Description { get; }
        public FailureResolutionType DefaultResolutionType { get; private set; }
        public static FailureDefinition CreateFailureDefinition(FailureDefinitionId id, FailureSeverity severity, string messageString)
        {
            if (FailureDefinitionRegistry.Instance.FindFailureDefinition(id) != null) throw new Autodesk.Revit.Exceptions.ArgumentException("A failure definition with this id is already registered.");
            var d = new FailureDefinition(id, severity, messageString);
            FailureDefinitionRegistry.Instance.Add(d);
            return d;
        }
        public FailureDefinition AddResolutionType(FailureResolutionType type, string caption, Type resolutionClass) { resolutions[type] = caption; return this; }
        public FailureDefinition SetDefaultResolutionType(FailureResolutionType type)
        {
            if (!resolutions.ContainsKey(type)) throw new Autodesk.Revit.Exceptions.ArgumentException("The resolution type has not been added.");
            DefaultResolutionType = type; return this;
        }
        public bool HasResolutions() => resolutions.Count > 0;
        public string GetDescriptionText() => Description;
    }

    public class FailureDefinitionRegistry : APIObject
    {
        internal static readonly FailureDefinitionRegistry Instance = new FailureDefinitionRegistry();
        readonly List<FailureDefinition> items = new List<FailureDefinition>();
        internal void Add(FailureDefinition d) => items.Add(d);
        public FailureDefinition FindFailureDefinition(FailureDefinitionId id) => items.FirstOrDefault(d => d.Id.Equals(id));
    }

    public class FailureMessage : APIObject
    {
        internal readonly List<ElementId> failing = new List<ElementId>();
        public FailureMessage(FailureDefinitionId id) { FailureDefinitionId = id; }
        public FailureDefinitionId FailureDefinitionId { get; }
        public FailureMessage SetFailingElement(ElementId id) { failing.Clear(); failing.Add(id); return this; }
        public FailureMessage SetFailingElements(ICollection<ElementId> ids) { failing.Clear(); failing.AddRange(ids); return this; }
        public FailureMessage SetAdditionalElements(ICollection<ElementId> ids) => this;
        internal FailureSeverity Severity => FailureDefinitionRegistry.Instance.FindFailureDefinition(FailureDefinitionId)?.Severity ?? FailureSeverity.Warning;
        internal string Description => FailureDefinitionRegistry.Instance.FindFailureDefinition(FailureDefinitionId)?.Description ?? "";
    }

    public class FailureMessageKey : APIObject { internal FailureMessageKey(int n) { } }

    public class FailureMessageAccessor : APIObject
    {
        internal readonly FailureMessage message;
        internal bool resolved;
        internal FailureMessageAccessor(FailureMessage m) { message = m; }
        public FailureDefinitionId GetFailureDefinitionId() => message.FailureDefinitionId;
        public FailureSeverity GetSeverity() => message.Severity;
        public string GetDescriptionText() => message.Description;
        public ICollection<ElementId> GetFailingElementIds() => message.failing.ToList();
        public bool HasResolutions() => FailureDefinitionRegistry.Instance.FindFailureDefinition(message.FailureDefinitionId)?.HasResolutions() ?? false;
        public FailureResolutionType GetCurrentResolutionType() => FailureDefinitionRegistry.Instance.FindFailureDefinition(message.FailureDefinitionId)?.DefaultResolutionType ?? FailureResolutionType.Invalid;
        public void SetCurrentResolutionType(FailureResolutionType t) { }
    }

    public class FailuresAccessor : APIObject
    {
        readonly Document doc;
        readonly List<FailureMessageAccessor> messages;
        readonly List<FailureMessage> posted;
        readonly string transactionName;
        internal FailuresAccessor(Document doc, List<FailureMessage> posted, string transactionName)
        {
            this.doc = doc; this.posted = posted; this.transactionName = transactionName;
            messages = posted.Select(m => new FailureMessageAccessor(m)).ToList();
        }
        public Document GetDocument() => doc;
        public string GetTransactionName() => transactionName;
        public IList<FailureMessageAccessor> GetFailureMessages() => messages.ToList();
        public IList<FailureMessageAccessor> GetFailureMessages(FailureSeverity s) => messages.Where(m => m.GetSeverity() == s).ToList();
        public FailureSeverity GetSeverity() => messages.Count == 0 ? FailureSeverity.None : messages.Max(m => m.GetSeverity());
        public FailureMessageKey PostFailure(FailureMessage m) { posted.Add(m); messages.Add(new FailureMessageAccessor(m)); return new FailureMessageKey(posted.Count); }
        public void DeleteWarning(FailureMessageAccessor m) { if (m.GetSeverity() == FailureSeverity.Warning) { messages.Remove(m); posted.Remove(m.message); } }
        public void DeleteAllWarnings() { foreach (var m in messages.Where(x => x.GetSeverity() == FailureSeverity.Warning).ToList()) DeleteWarning(m); }
        public void ResolveFailure(FailureMessageAccessor m) { m.resolved = true; if (m.GetCurrentResolutionType() == FailureResolutionType.DeleteElements) foreach (var id in m.GetFailingElementIds().Where(i => doc.GetElement(i) != null)) doc.Delete(id); }
        public void ResolveFailures(IList<FailureMessageAccessor> ms) { foreach (var m in ms) ResolveFailure(m); }
        public bool IsTransactionBeingCommitted() => true;
        public FailureHandlingOptions GetFailureHandlingOptions() => new FailureHandlingOptions();
        public void SetFailureHandlingOptions(FailureHandlingOptions o) { }
    }

    public interface IFailuresPreprocessor
    {
        FailureProcessingResult PreprocessFailures(FailuresAccessor failuresAccessor);
    }

    public class FailureHandlingOptions : APIObject
    {
        internal IFailuresPreprocessor Preprocessor { get; private set; }
        public FailureHandlingOptions SetFailuresPreprocessor(IFailuresPreprocessor p) { Preprocessor = p; return this; }
        public IFailuresPreprocessor GetFailuresPreprocessor() => Preprocessor;
        public FailureHandlingOptions SetClearAfterRollback(bool v) => this;
        public FailureHandlingOptions SetDelayedMiniWarnings(bool v) => this;
        public FailureHandlingOptions SetForcedModalHandling(bool v) => this;
        public bool GetClearAfterRollback() => true;
    }

    // ---- updaters ----

    public class AddInId : APIObject
    {
        public AddInId(Guid guid) { Guid = guid; }
        public Guid Guid { get; }
        public Guid GetGUID() => Guid;
        public string GetAddInName() => "";
        public string GetAddInNameFromDocument(Document d) => "";
    }

    public class UpdaterId : APIObject
    {
        public UpdaterId(AddInId addInId, Guid guid) { AddInId = addInId; Guid = guid; }
        public AddInId AddInId { get; }
        public Guid Guid { get; }
        public Guid GetGUID() => Guid;
        public AddInId GetAddInId() => AddInId;
        public override bool Equals(object o) => o is UpdaterId u && u.Guid == Guid;
        public override int GetHashCode() => Guid.GetHashCode();
    }

    public enum ChangePriority { FloorsRoofsStructuralWalls, DoorsOpeningsWindows, FreeStandingComponents, Structure, MEPAccessoriesFittingsSegmentsWires, MEPFixtures, MEPSystems, Views, Annotations, GridsLevelsReferencePlanes, RoomsSpacesZones, Connections }

    public class ChangeType : APIObject
    {
        internal enum Kind { Any, Addition, Deletion, Geometry, Parameter }
        internal Kind kind;
        internal ChangeType(Kind k) { kind = k; }
        public static ChangeType ConcatenateChangeTypes(ChangeType a, ChangeType b) => new ChangeType(a.kind == b.kind ? a.kind : Kind.Any);
        public bool IsEqual(ChangeType o) => o.kind == kind;
    }

    public partial class Element
    {
        public static ChangeType GetChangeTypeAny() => new ChangeType(ChangeType.Kind.Any);
        public static ChangeType GetChangeTypeElementAddition() => new ChangeType(ChangeType.Kind.Addition);
        public static ChangeType GetChangeTypeElementDeletion() => new ChangeType(ChangeType.Kind.Deletion);
        public static ChangeType GetChangeTypeGeometry() => new ChangeType(ChangeType.Kind.Geometry);
        public static ChangeType GetChangeTypeParameter(ElementId parameterId) => new ChangeType(ChangeType.Kind.Parameter);
        public static ChangeType GetChangeTypeParameter(Parameter p) => new ChangeType(ChangeType.Kind.Parameter);
    }

    public interface IUpdater
    {
        void Execute(UpdaterData data);
        string GetAdditionalInformation();
        ChangePriority GetChangePriority();
        UpdaterId GetUpdaterId();
        string GetUpdaterName();
    }

    public class UpdaterData : APIObject
    {
        readonly Document doc;
        readonly ICollection<ElementId> added, modified, deleted;
        internal UpdaterData(Document doc, ICollection<ElementId> added, ICollection<ElementId> modified, ICollection<ElementId> deleted)
        { this.doc = doc; this.added = added; this.modified = modified; this.deleted = deleted; }
        public Document GetDocument() => doc;
        public ICollection<ElementId> GetAddedElementIds() => added;
        public ICollection<ElementId> GetModifiedElementIds() => modified;
        public ICollection<ElementId> GetDeletedElementIds() => deleted;
        public bool IsChangeTriggered(ElementId id, ChangeType type) => type.kind == ChangeType.Kind.Deletion ? deleted.Contains(id) : type.kind == ChangeType.Kind.Addition ? added.Contains(id) : modified.Contains(id) || added.Contains(id);
    }

    /// <summary>Registered updaters; each one whose triggers match the changes runs when a transaction commits.</summary>
    public static class UpdaterRegistry
    {
        class Entry { public IUpdater Updater; public bool Optional; public bool Enabled = true; public List<(ElementFilter filter, ChangeType type)> Triggers = new List<(ElementFilter, ChangeType)>(); }
        static readonly List<Entry> entries = new List<Entry>();
        static Entry Find(UpdaterId id) => entries.FirstOrDefault(e => e.Updater.GetUpdaterId().Equals(id));
        public static void RegisterUpdater(IUpdater updater) => RegisterUpdater(updater, false);
        public static void RegisterUpdater(IUpdater updater, bool isOptional)
        {
            if (Find(updater.GetUpdaterId()) != null) throw new Autodesk.Revit.Exceptions.ArgumentException("The updater is already registered.");
            entries.Add(new Entry { Updater = updater, Optional = isOptional });
        }
        public static void RegisterUpdater(IUpdater updater, Document document, bool isOptional) => RegisterUpdater(updater, isOptional);
        public static bool IsUpdaterRegistered(UpdaterId id) => Find(id) != null;
        public static void UnregisterUpdater(UpdaterId id) => entries.RemoveAll(e => e.Updater.GetUpdaterId().Equals(id));
        public static void UnregisterUpdater(UpdaterId id, Document document) => UnregisterUpdater(id);
        public static void AddTrigger(UpdaterId id, ElementFilter filter, ChangeType change) => Find(id)?.Triggers.Add((filter, change));
        public static void AddTrigger(UpdaterId id, Document document, ElementFilter filter, ChangeType change) => AddTrigger(id, filter, change);
        public static void RemoveAllTriggers(UpdaterId id) => Find(id)?.Triggers.Clear();
        public static void EnableUpdater(UpdaterId id) { var e = Find(id); if (e != null) e.Enabled = true; }
        public static void DisableUpdater(UpdaterId id) { var e = Find(id); if (e != null) e.Enabled = false; }
        public static bool IsUpdaterEnabled(UpdaterId id) => Find(id)?.Enabled ?? false;
        public static bool IsUpdaterOptional(UpdaterId id) => Find(id)?.Optional ?? false;

        internal static void RunUpdaters(Document doc)
        {
            foreach (var e in entries.Where(x => x.Enabled).ToList())
            {
                bool Passes(ElementId id, ElementFilter f, bool gone) => f == null || gone || (doc.GetElement(id) is Element el && f.PassesFilter(el));
                var added = new List<ElementId>(); var modified = new List<ElementId>(); var deleted = new List<ElementId>();
                foreach (var (f, t) in e.Triggers)
                {
                    if (t.kind == ChangeType.Kind.Any || t.kind == ChangeType.Kind.Addition) added.AddRange(doc.added.Where(i => Passes(i, f, false)));
                    if (t.kind != ChangeType.Kind.Addition && t.kind != ChangeType.Kind.Deletion) modified.AddRange(doc.modified.Where(i => Passes(i, f, false)));
                    if (t.kind == ChangeType.Kind.Deletion) deleted.AddRange(doc.deleted);
                }
                if (added.Count + modified.Count + deleted.Count == 0) continue;
                e.Updater.Execute(new UpdaterData(doc, added.Distinct().ToList(), modified.Distinct().ToList(), deleted.Distinct().ToList()));
            }
        }
    }
}
