/*
 * Commits a Revit transaction and logs an error with the transaction's name and status when the
 * status is anything but Committed; the status is returned either way, and the name is read before
 * committing.
 */
using Autodesk.Revit.DB;
using BradeLia.Logging;

namespace MelleVik.HELPERS.Extensions
{
    public static class TransactionExtension
    {
        public static TransactionStatus CommitAndLog(this Transaction trans)
        {
            string sCommitting = trans.GetName();
            TransactionStatus sRes = trans.Commit();
            if(sRes != TransactionStatus.Committed)
            {
                Log.Instance.Error(string.Format("Transaction '{0}' was not committed. The resulting status was: {1}.", sCommitting, sRes));
            }
            return sRes;
        }
    }
}
