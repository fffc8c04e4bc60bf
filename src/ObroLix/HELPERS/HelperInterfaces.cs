/*
 * Three internal contracts: an updater action reporting added, deleted and modified ids for a
 * Document, a transaction manager with commit, rollback and restart steps, and a unit formatter.
 */
using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ObroLix.HELPERS
{
    internal interface IBIMProUpdaterAction
    {
        Document Doc { get; }
        ICollection<ElementId> AddedIds { get; }
        ICollection<ElementId> DeletedIds { get; }
        ICollection<ElementId> ModifiedIds { get; }
        string Name { get; }
        bool isUpdateNeeded();
        void performUpdate(Document doc);
    }

    internal interface ITransactionManager
    {
        bool ManageTransactions { get; }
        void CommitAndStartNewTransation();
        void RollbackAndStartNewTransaction();
        void Initialize();
        void CommitAll();
        void RollBack();
    }

    /// <summary>
    /// Display and ReadVal take the same UnitType, so text produced for a quantity can be parsed
    /// back using that kind.
    /// </summary>
    internal interface IUnitFormatter
    {
        bool IsMetric();
        string Display(double value, UnitType uUnits);
        double ReadVal(string value, UnitType uUnits);
    }
}
