// Stand-in for the host's API (Revit): transactions that keep their status and undo on roll-back.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Autodesk.Revit.DB
{
    public enum TransactionStatus { Uninitialized, Started, RolledBack, Committed, Pending, Error, Proceed }

    public class Transaction : IDisposable
    {
        readonly Document doc;
        string name;
        int mark;
        FailureHandlingOptions failureOptions = new FailureHandlingOptions();
        TransactionStatus status = TransactionStatus.Uninitialized;

        public Transaction(Document document) : this(document, null) { }
        public Transaction(Document document, string name) { doc = document ?? throw new Autodesk.Revit.Exceptions.ArgumentNullException(nameof(document)); this.name = name; }
        public bool IsValidObject => doc.IsValidObject;
        public string GetName() => name;
        public void SetName(string n) => name = n;
        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status != TransactionStatus.Uninitialized;
        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;
        public FailureHandlingOptions GetFailureHandlingOptions() => failureOptions;
        public void SetFailureHandlingOptions(FailureHandlingOptions o) => failureOptions = o;

        public TransactionStatus Start(string transactionName) { name = transactionName; return Start(); }
        public TransactionStatus Start()
        {
            if (status != TransactionStatus.Uninitialized) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has already been started.");
            if (string.IsNullOrEmpty(name)) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction's name must not be empty.");
            if (doc.openTransaction != null) throw new Autodesk.Revit.Exceptions.InvalidOperationException("Starting a new transaction is not permitted. It could be because another transaction already started and has not been completed yet.");
            doc.openTransaction = this;
            mark = doc.undoLog.Count;
            doc.added.Clear(); doc.modified.Clear(); doc.deleted.Clear(); doc.postedFailures.Clear();
            return status = TransactionStatus.Started;
        }

        public TransactionStatus Commit() => Commit(failureOptions);
        /// <summary>
        /// Only the options' preprocessor is used; the other failure-handling settings have no
        /// effect here, unlike in Revit.
        /// </summary>
        public TransactionStatus Commit(FailureHandlingOptions options)
        {
            CheckOpen();
            if (doc.openSubTransactions.Count > 0) throw new Autodesk.Revit.Exceptions.InvalidOperationException("A sub-transaction is still open.");
            UpdaterRegistry.RunUpdaters(doc);
            doc.PostDuplicateMarks();
            var pre = options?.Preprocessor;
            if (doc.postedFailures.Count > 0 || pre != null)
            {
                var accessor = new FailuresAccessor(doc, doc.postedFailures, name);
                var result = pre?.PreprocessFailures(accessor) ?? FailureProcessingResult.Continue;
                if (doc.postedFailures.Count > 0) doc.Application?.RaiseFailuresProcessing(accessor);
                if (result == FailureProcessingResult.ProceedWithRollBack || accessor.GetFailureMessages().Any(f => f.GetSeverity() == FailureSeverity.Error && !f.resolved))
                {
                    RollBack();
                    return status;
                }
            }
            doc.openTransaction = null;
            status = TransactionStatus.Committed;
            if (doc.openGroups.Count == 0) doc.undoLog.Clear();
            var args = new Events.DocumentChangedEventArgs(doc, name, doc.added.ToList(), doc.modified.ToList(), doc.deleted.ToList());
            doc.Application?.RaiseDocumentChanged(args);
            return status;
        }

        public TransactionStatus RollBack() => RollBack(failureOptions);
        /// <summary>
        /// The options are ignored here, unlike in Revit, where they control how failures are
        /// handled on roll-back.
        /// </summary>
        public TransactionStatus RollBack(FailureHandlingOptions options)
        {
            CheckOpen();
            foreach (var s in doc.openSubTransactions.ToList()) s.RollBack();
            doc.UndoTo(mark);
            doc.openTransaction = null;
            doc.added.Clear(); doc.modified.Clear(); doc.deleted.Clear();
            return status = TransactionStatus.RolledBack;
        }

        void CheckOpen()
        {
            if (status != TransactionStatus.Started) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction has not been started or has already ended.");
        }
        public void Dispose() { if (status == TransactionStatus.Started) RollBack(); }
    }

    public class SubTransaction : IDisposable
    {
        readonly Document doc;
        int mark;
        TransactionStatus status = TransactionStatus.Uninitialized;
        public SubTransaction(Document document) { doc = document; }
        public bool IsValidObject => doc.IsValidObject;
        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status != TransactionStatus.Uninitialized;
        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;
        public TransactionStatus Start()
        {
            if (doc.openTransaction == null) throw new Autodesk.Revit.Exceptions.InvalidOperationException("A sub-transaction can only be started inside an open transaction.");
            if (status != TransactionStatus.Uninitialized) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The sub-transaction has already been started.");
            mark = doc.undoLog.Count; doc.openSubTransactions.Add(this);
            return status = TransactionStatus.Started;
        }
        public TransactionStatus Commit()
        {
            if (status != TransactionStatus.Started) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The sub-transaction is not open.");
            doc.openSubTransactions.Remove(this);
            return status = TransactionStatus.Committed;
        }
        public TransactionStatus RollBack()
        {
            if (status != TransactionStatus.Started) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The sub-transaction is not open.");
            doc.UndoTo(mark); doc.openSubTransactions.Remove(this);
            return status = TransactionStatus.RolledBack;
        }
        public void Dispose() { if (status == TransactionStatus.Started) RollBack(); }
    }

    public class TransactionGroup : IDisposable
    {
        readonly Document doc;
        string name;
        int mark;
        TransactionStatus status = TransactionStatus.Uninitialized;
        public TransactionGroup(Document document) : this(document, null) { }
        public TransactionGroup(Document document, string name) { doc = document; this.name = name; }
        public bool IsValidObject => doc.IsValidObject;
        /// <summary>
        /// Stored but read nowhere here; in Revit it makes failure handling inside the group modal.
        /// </summary>
        public bool IsFailureHandlingForcedModal { get; set; }
        public string GetName() => name;
        public void SetName(string n) => name = n;
        public TransactionStatus GetStatus() => status;
        public bool HasStarted() => status != TransactionStatus.Uninitialized;
        public bool HasEnded() => status == TransactionStatus.Committed || status == TransactionStatus.RolledBack;
        public TransactionStatus Start(string groupName) { name = groupName; return Start(); }
        public TransactionStatus Start()
        {
            if (status != TransactionStatus.Uninitialized) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction group has already been started.");
            if (doc.openTransaction != null) throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction group cannot be started while a transaction is open.");
            mark = doc.undoLog.Count; doc.openGroups.Add(this);
            return status = TransactionStatus.Started;
        }
        TransactionStatus End(TransactionStatus s)
        {
            if (status != TransactionStatus.Started) throw new Autodesk.Revit.Exceptions.InvalidOperationException("The transaction group is not open.");
            if (doc.openTransaction != null) throw new Autodesk.Revit.Exceptions.InvalidOperationException("A transaction inside the group is still open.");
            if (s == TransactionStatus.RolledBack) doc.UndoTo(mark);
            doc.openGroups.Remove(this);
            if (doc.openGroups.Count == 0) doc.undoLog.Clear();
            return status = s;
        }
        public TransactionStatus Commit() => End(TransactionStatus.Committed);
        /// <summary>
        /// Same as Commit here; Revit also merges the group's transactions into one undo entry
        /// under the group's name.
        /// </summary>
        public TransactionStatus Assimilate() => End(TransactionStatus.Committed);
        public TransactionStatus RollBack() => End(TransactionStatus.RolledBack);
        public void Dispose() { if (status == TransactionStatus.Started) RollBack(); }
    }
}
