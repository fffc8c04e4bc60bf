/*
 * Adds a Reference-group command that requires a login and hands off to a Help object's
 * parameterless Run, returning its Result. Order 25 places it before the anchors website (26) and
 * PE contacts (27) buttons.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using MelleVik.Commands;

namespace HW.Commands.Reference
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    // ReSharper disable once UnusedMember.Global
    public class RunBraterioHelp : IHangerWorksCommand
    {
        internal override bool RequireLogin => true;

        #region Overrides of IHangerWorksCommand
        /// <summary>
        /// Its label is "Help", the same as RunHelp in the Setup group. It still has its own
        /// ButtonID (from Name), its own tooltip and icon, and uses VisibilityDefault instead of
        /// AlwaysVisible.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton
        {
            ButtonName = "Help",
            ButtonID = Name,
            Order = 25,
            GroupName = "Reference",
            SmallIcon = EmbeddedResource.Help_32.IntPtr,
            LargeIcon = EmbeddedResource.Help_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate= () => RibbonBuilder.VisibilityDefault(),
        };

        internal static string ToolTipDes =
            "Launches the BRATERIO HangerWorks - Help Command";

        private protected override Result RunMethod()
        {
            var help = new Help();

            
            // No document or UI document is passed, and the Result of Help.Run is returned as is.
            return help.Run();
        }
        #endregion Overrides of IHangerWorksCommand

    }
}
