/*
 * Adds a Setup-group command that opens the knowledge-base address from Urls by passing its
 * absolute URI string to Process.Start, then reports success. Process is aliased to
 * System.Diagnostics.Process in the using list, so no other Process type is picked up.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using BradeLia.Common.Constants;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using Process = System.Diagnostics.Process;


namespace HW.Commands.Setup
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    // ReSharper disable once UnusedMember.Global
    public class RunHelp : IHangerWorksCommand
    {
        #region Overrides of IHangerWorksCommand
        /// <summary>
        /// Order 5 puts it after the login button (4) and before updates (7). It uses the "Help"
        /// label, like RunBraterioHelp, but is always visible and does not override RequireLogin.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedButton
        {
            ButtonName = "Help",
            ButtonID = Name,
            Order = 5,
            GroupName = "Setup",
            SmallIcon = EmbeddedResource.Help_16.IntPtr,
            LargeIcon = EmbeddedResource.Help_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.Help_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.Help_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate= () => RibbonBuilder.AlwaysVisible(),
        };
        
        internal static string ToolTipDes =
            "Get assistance with BRADELIA BIM through Help Documents, FAQs, and tutorials.";


        private protected override Result RunMethod()
        {
            // The Process object returned here is ignored. An exception from Process.Start is not
            // caught and leaves RunMethod without returning Succeeded.
            Process.Start(Urls.KnowledgeBase.AbsoluteUri);
            return Result.Succeeded;
        }
        #endregion Overrides of IHangerWorksCommand

    }
}
