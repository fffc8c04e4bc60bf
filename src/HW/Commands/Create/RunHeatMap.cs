/*
 * Adds the Heat Map button, ninth and highest by Order among these Create-group commands, which
 * runs a new HeatMap routine with both the document and the active UI document. Visibility follows
 * RibbonBuilder.VisibilityDefault, read whenever the predicate is evaluated.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Fab.Authentication;
using SolmeRia.Revit;
using MelleVik.Commands;
using System;

namespace HW.Commands.Create
{
    /// <summary>
    /// Manual transaction mode leaves any model edits to transactions that the HeatMap routine
    /// opens itself.
    /// </summary>
    [Transaction(TransactionMode.Manual),
        Regeneration(RegenerationOption.Manual)]
    public class RunHeatMap : IHangerWorksCommand
    {
        #region Tab Properties

        internal static string ToolTipDes = "Launches the BRATERIO HangerWorks - Export Heat Map Command";

        /// <summary>
        /// Returns the Ribbon Data for the button
        /// </summary>
        internal override BradeLia.Revit.Ribbon.BradeLiaButton Button =>
           new BradeLia.Revit.Ribbon.BradeLiaButton()
           {
               ButtonName = "Heat Map",
               Order = 9,
               GroupName = "Create",
               SmallIcon = BradeLia.UI.Extensions.EmbeddedResource.HeatMap_32.IntPtr,
               LargeIcon = BradeLia.UI.Extensions.EmbeddedResource.HeatMap_32.IntPtr,
               ToolTip = ToolTipDes,
               VisibilityPredicate = () => BradeLia.Revit.Ribbon.RibbonBuilder.VisibilityDefault(),
           };

        /// <summary>
        /// Run the Command
        /// </summary>
        /// <returns>Result</returns>
        private protected override Result RunMethod()
        {
            // ActiveUIDoc is passed alongside Doc, unlike the document-only Schedules and Sheets
            // commands.
            return new HeatMap().Run(Doc, ActiveUIDoc);
        }

        #endregion Tab Properties
    }
}
