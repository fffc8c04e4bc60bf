/*
 * Adds a Setup-group command that runs the login flow and then refreshes its own ribbon button
 * through LoginUtils. The button's label and tooltip are not stored here; they are read from
 * LoginUtils at the moment the button is built. So they follow whatever LoginUtils reports at that
 * time.
 */
using System.Collections.Generic;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.Revit.Utilities;
using BradeLia.UI.Extensions;
using CydeVio;


namespace HW.Commands.Setup
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunLogin : IHangerWorksCommand
    {
        internal override bool RequireLogin => false;
        /// <summary>
        /// Both checks are disabled, as in RunBradeLiaUpdates.
        /// </summary>
        internal override bool RequireProductAccess => false;
        internal static string ButtonName => LoginUtils.ButtonName;
        /// <summary>
        /// This is a property rather than a static field like the other commands' ToolTipDes, so
        /// each read goes back to LoginUtils.
        /// </summary>
        internal static string ToolTipDes => LoginUtils.ToolTip;

        internal override BradeLiaButton Button => new BradeLiaStackedButton
        {
            ButtonName = LoginUtils.ButtonName,
            ButtonID = Name,
            GroupName = "Setup",
            Order = 4,
            SmallIcon = EmbeddedResource.Logout_16.IntPtr,
            LargeIcon = EmbeddedResource.Logout_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.Logout_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.Logout_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.AlwaysVisible()
        };

        /// <summary>
        /// The login runs before the button update. Each read of Button in the update call builds a
        /// new button just to supply the group name ("Setup") and this command's ButtonID.
        /// </summary>
        private protected override Result RunMethod()
        {
            // A new LoginDataModel is created on every run, and nothing from it is kept here.
            LoginExtensions.RunLogin(new LoginDataModel());

            // Update Login Info
            LoginUtils.UpdateButtonInfo(new List<string> { Button.GroupName }, Button.ButtonID);

            return Result.Succeeded;
        }
    }
}
