/*
 * Adds a Setup-group command that runs MelleVik.Commands.UpdateWeight on the active UI document
 * and passes its Result back unchanged.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;


namespace HW.Commands.Setup
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    // ReSharper disable once UnusedMember.Global
    public class RunUpdateWeight : IHangerWorksCommand
    {
        #region Overrides of IHangerWorksCommand
        /// <summary>
        /// Order 9 follows Settings (8). VisibilityDefault governs its visibility, and both icon
        /// slots use Update_32.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton
        {
            ButtonName = "Update\nSystems",
            ButtonID = Name,
            Order = 9,
            GroupName = "Setup",
            SmallIcon = EmbeddedResource.Update_32.IntPtr,
            LargeIcon = EmbeddedResource.Update_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate= () => RibbonBuilder.VisibilityDefault(),
        };

        internal static string ToolTipDes =
            "Launches the BRATERIO HangerWorks - Update Systems Command";


        private protected override Result RunMethod()
        {
            var weight = new MelleVik.Commands.UpdateWeight();
            // Only ActiveUIDoc is given, not Doc.
            return weight.Run(ActiveUIDoc);
        }
        #endregion Overrides of IHangerWorksCommand

    }
}
