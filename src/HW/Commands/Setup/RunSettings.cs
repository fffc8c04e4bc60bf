/*
 * Adds a Setup-group command that creates MelleVik.Commands.Settings, runs it with the current
 * document only, and returns its Result unchanged.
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
    public class RunSettings : IHangerWorksCommand
    {
        #region Overrides of IHangerWorksCommand
        /// <summary>
        /// It uses VisibilityDefault, like the brace commands, instead of the AlwaysVisible used by
        /// About, Help and the other stacked Setup buttons. Order 8 follows the updates button (7).
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton
        {
            ButtonName = "Settings",
            ButtonID = Name,
            Order = 8,
            GroupName = "Setup",
            SmallIcon = EmbeddedResource.Settings_32.IntPtr,
            LargeIcon = EmbeddedResource.Settings_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate= () => RibbonBuilder.VisibilityDefault(),
        };

        internal static string ToolTipDes = "Launches the BRATERIO HangerWorks - Settings Command";


        private protected override Result RunMethod()
        {
            //call settings function;
            var setting = new MelleVik.Commands.Settings();
            // Settings is written fully qualified, and only Doc is passed, not ActiveUIDoc.
            return setting.Run(Doc);           
        }
        #endregion Overrides of IHangerWorksCommand

    }
}
