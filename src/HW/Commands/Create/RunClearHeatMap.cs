/*
 * Adds a Clear Heat Map button to the ribbon's Create group. When run, RunMethod hands the current
 * document and active UI document to a new ClearHeatMap command and returns its Result unchanged.
 */
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using System;

using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using ObroLix.HELPERS;

using MelleVik.Commands;

namespace HW.Commands.Create
{
    /// <summary>
    /// In manual transaction mode Revit opens no transaction for the command, so any change to the
    /// model has to happen inside a transaction that the called code starts itself.
    /// </summary>
    [Transaction(TransactionMode.Manual), Regeneration(RegenerationOption.Manual)]
    public class RunClearHeatMap : IHangerWorksCommand
    {
        internal override BradeLiaButton Button => new BradeLiaButton()
        {
            ButtonName = "Clear\nHeat Map",
            Order = 10,
            GroupName = "Create",
            SmallIcon = EmbeddedResource.ClearHeatMap_32.IntPtr,
            LargeIcon = EmbeddedResource.ClearHeatMap_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };

        internal static string ToolTipDes = "Launches the BRATERIO HangerWorks - Clear Heat Map Command";

        private protected override Result RunMethod()
        {
            ClearHeatMap command = new ClearHeatMap();
            return command.Run(Doc, ActiveUIDoc);
        }

    }
    
}
