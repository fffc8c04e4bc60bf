/*
 * Adds a Setup-group command that shows a modal feedback dialog centred on its owner and reports
 * success when the dialog closes. It overrides neither RequireLogin nor RequireProductAccess, so
 * both come from the base command. Order 2 sits between Contact (1) and live chat (3).
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using ObroLix.BRADELIA.WPF.Controls;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;

namespace HW.Commands.Setup
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    // ReSharper disable once UnusedMember.Global
    public class RunFeedback : IHangerWorksCommand
    {
        #region Overrides of IHangerWorksCommand
        internal override BradeLiaButton Button => new BradeLiaStackedButton
        {
            ButtonName = "Give Feedback",
            ButtonID = Name,
            Order = 2,
            GroupName = "Setup",
            SmallIcon = EmbeddedResource.FeedbackLike_16.IntPtr,
            LargeIcon = EmbeddedResource.FeedbackLike_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.FeedbackLike_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.FeedbackLike_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.AlwaysVisible(),
        };

        internal static string ToolTipDes =
            "Provide your valuable feedback to help us enhance your user experience and improve our product.";

        private protected override Result RunMethod()
        {
            // The dialog is created with true as its constructor argument and shown at once; no
            // reference to it is kept.
            new FeedBackDlg(true)
            {
                // CenterOwner places the window over its owner window instead of at a default
                // screen position.
                WindowStartupLocation = System.Windows.WindowStartupLocation.CenterOwner
            }.ShowDialog();
            // The ShowDialog result is discarded, so closing or cancelling the dialog still yields
            // Succeeded.
            return Result.Succeeded;
        }
        #endregion Overrides of IHangerWorksCommand
    }
}
