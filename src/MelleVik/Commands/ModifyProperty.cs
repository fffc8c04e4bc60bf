/*
 * Ribbon command whose only work is passing the active UI application to
 * FabPro1._ModifyDockableView.RequestApplyPropertyChanges.
 */
using Autodesk.Revit;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using Autodesk.Revit.UI.Events;
using BradeLia.Logging;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;
using System;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Application;

namespace MelleVik.Commands
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class ModifyProperty : IHangerWorksCommand
    {
        internal override BradeLiaButton Button => Resources.Ribbon.Buttons.ModifyProperty;

        private protected override Result RunMethod()
        {
            try{
                FabPro1.
                _ModifyDockableView.RequestApplyPropertyChanges(ActiveUIDoc.Application);
            }
            catch(Exception e)
            {
                Log.Instance.Error(e);
                Log.Instance.Error(e, "Error in CommandModifyProperty");
            }
            // Succeeded is returned even when the request throws; the error is only written to the
            // log, and the user sees no message.
            return Result.Succeeded;
        }
    }
}
