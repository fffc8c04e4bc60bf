/*
 * Adds a Modify-group ribbon command that opens the properties window. It creates a ModifyView,
 * runs it with the current document and the active UI document, and returns that Result unchanged.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using MelleVik.Commands;

namespace HW.Commands.Modify
{
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    // ReSharper disable once UnusedMember.Global
    public class RunModifyView : IHangerWorksCommand
    {
        /// <summary>
        /// This property is expression-bodied, so each read builds a new button. It uses
        /// AlwaysVisible where the seismic brace commands use VisibilityDefault, and it does not
        /// override RequireLogin.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton
        {
            ButtonName = "Properties",
            ButtonID = Name,
            Order = 16,
            GroupName = "Modify",
            SmallIcon = EmbeddedResource.Modify_32.IntPtr,
            LargeIcon = EmbeddedResource.Modify_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.AlwaysVisible(),
        };

        internal static string ToolTipDes =
            "Launches the BRATERIO HangerWorks - Properties Window";

        private protected override Result RunMethod()
        {
            var modify = new ModifyView();            
            // Doc and ActiveUIDoc are inherited from the base command.
            return modify.Run(Doc, ActiveUIDoc);
        }
    }
}
