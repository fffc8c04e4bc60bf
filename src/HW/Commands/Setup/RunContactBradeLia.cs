/*
 * Adds a Setup-group stacked button that contacts support by constructing ContactBradeLia and then
 * reports success. No login is required, and no Revit document or UI context is used. Order 1
 * places it right after About (0), with light and dark icon variants at both sizes.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using ZalraVel.Utilities;

namespace HW.Commands.Setup
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    // ReSharper disable once UnusedMember.Global
    public class RunContactBradeLia : IHangerWorksCommand
    {
        /// <summary>
        /// Login is not required for this command.
        /// </summary>
        internal override bool RequireLogin => false;
        #region Overrides of IHangerWorksCommand
        internal override BradeLiaButton Button => new BradeLiaStackedButton
        {
            ButtonName = "Contact BradeLia",
            ButtonID = Name,
            Order = 1,
            GroupName = "Setup",
            SmallIcon = EmbeddedResource.ContactBradeLia_16.IntPtr,
            LargeIcon = EmbeddedResource.ContactBradeLia_32.IntPtr,
            LargeDarkIcon = EmbeddedResource.ContactBradeLia_32_Dark.IntPtr,
            SmallDarkIcon = EmbeddedResource.ContactBradeLia_16_Dark.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.AlwaysVisible(),
        };

        internal static string ToolTipDes =
            "Reach out to our support team via email for any assistance or inquiries.";

        private protected override Result RunMethod()
        {
            // The ContactBradeLia constructor does all the work; the instance itself is thrown
            // away.
            var _  = new ContactBradeLia();
            // Succeeded is returned whatever the constructor did. Only an exception from
            // ContactBradeLia, which is not caught here, changes the outcome.
            return Result.Succeeded;
        }
        #endregion Overrides of IHangerWorksCommand


    }
}
