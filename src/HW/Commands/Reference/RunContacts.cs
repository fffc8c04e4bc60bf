/*
 * Adds a Reference-group command, requiring a login, that shows PE contacts by state. It creates a
 * Contacts object and returns the Result of its parameterless Run.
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
    public class RunContacts : IHangerWorksCommand
    {

        internal override bool RequireLogin => true;
        #region Overrides of IHangerWorksCommand
        /// <summary>
        /// Order 27 is the highest of the three Reference-group buttons, which use 25, 26 and 27.
        /// Like the other two, it uses VisibilityDefault.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton
        {
            ButtonName = "PE Contacts",
            ButtonID = Name,
            Order = 27,
            GroupName = "Reference",
            SmallIcon = EmbeddedResource.PeContacts_32.IntPtr,
            LargeIcon = EmbeddedResource.PeContacts_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };

        internal static string ToolTipDes = "View licensed PE Contacts by State";

        private protected override Result RunMethod()
        {
            var contact = new Contacts();


            // Nothing from the Revit document or UI document is passed to Contacts.Run.
            return contact.Run();
        }
        #endregion Overrides of IHangerWorksCommand
    }
}
