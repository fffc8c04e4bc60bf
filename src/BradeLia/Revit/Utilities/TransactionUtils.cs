using System;
using Autodesk.Revit.DB;
using BradeLia.Logging;

namespace BradeLia.Revit.Utilities
{
    /// <summary> Running model changes in a transaction of their own. </summary>
    public static class TransactionUtils
    {
        /// <summary>
        /// Runs action in a transaction named transationName and commits it; when action throws,
        /// the transaction is rolled back and the error logged (not passed on). Inside an open
        /// transaction, action just runs.
        /// </summary>
        public static void WrapInTransaction(this Document doc, Action action, string transationName = "BRADELIA")
        {
            try
            {
                doc.WrapInTransaction_NoErrorCatching(action, transationName);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, transationName);
            }
        }

        /// <summary> Like WrapInTransaction, but an error is passed on after the rollback. </summary>
        public static void WrapInTransaction_NoErrorCatching(this Document doc, Action action, string transationName = "BRADELIA")
        {
            if (doc.IsModifiable)
            {
                action();
                return;
            }
            using (var transaction = new Transaction(doc, transationName))
            {
                transaction.Start();
                try
                {
                    action();
                    transaction.Commit();
                }
                catch
                {
                    if (transaction.HasStarted() && !transaction.HasEnded())
                        transaction.RollBack();
                    throw;
                }
            }
        }

        /// <summary> Runs action (which makes transactions of its own) in a transaction group, assimilated into one undo step; rolled back when it throws. </summary>
        public static void WrapInTransactionGroup(this Document doc, Action action, string groupName = "BRADELIA")
        {
            using (var group = new TransactionGroup(doc, groupName))
            {
                group.Start();
                try
                {
                    action();
                    group.Assimilate();
                }
                catch (Exception ex)
                {
                    if (group.HasStarted() && !group.HasEnded())
                        group.RollBack();
                    Log.Instance.Error(ex, groupName);
                }
            }
        }
    }
}
