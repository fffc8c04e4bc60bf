/*
 * Adds a Setup-group command, available without a login, that passes the chat address from Urls to
 * Process.Start and then reports success. No Revit document or UI context is used.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using BradeLia.Common.Constants;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using System.Diagnostics;

namespace HW.Commands.Setup
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    // ReSharper disable once UnusedMember.Global
    public class RunLiveChatBradeLia : IHangerWorksCommand
    {
        internal override bool RequireLogin => false;

        #region Overrides of IHangerWorksCommand
        /// <summary>
        /// The \n splits the stacked button's label into two lines. Order 3 sits between feedback
        /// (2) and login (4), and both light and dark icons are given at both sizes.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaStackedButton
        {
            ButtonName = "BRADELIA Support\n (chat)",
            ButtonID = Name,
            Order = 3,
            GroupName = "Setup",
            SmallIcon = EmbeddedResource.LiveChatBradeLia_16.IntPtr,
            LargeIcon = EmbeddedResource.LiveChatBradeLia_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.LiveChatBradeLia_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.LiveChatBradeLia_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.AlwaysVisible(),
        };

        internal static string ToolTipDes =
            "Connect with our support team through live chat or submit a support ticket for assistance.";


        private protected override Result RunMethod()
        {
            // This follows the same pattern as RunHelp but uses Urls.Chat. The returned process is
            // dropped, and any exception from Process.Start is not caught.
            Process.Start(Urls.Chat.AbsoluteUri);
            return Result.Succeeded;
        }
        #endregion Overrides of IHangerWorksCommand

    }
}
