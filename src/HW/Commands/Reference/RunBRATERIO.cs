/*
 * Adds a Reference-group ribbon command that requires a login. It creates a BRATERIO object, calls
 * its parameterless Run and passes that Result straight back. Neither the document nor the UI
 * document is used.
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
    public class RunBRATERIO : IHangerWorksCommand
    {
        /// <summary>
        /// Set to true here, as in the other Reference-group commands.
        /// </summary>
        internal override bool RequireLogin => true;

        #region Overrides of IHangerWorksCommand
        internal override BradeLiaButton Button => new BradeLiaButton
        {
            ButtonName = "Anchors\nWebsite",
            ButtonID = Name,
            Order = 26,
            GroupName = "Reference",
            SmallIcon = EmbeddedResource.Braterio_32.IntPtr,
            LargeIcon = EmbeddedResource.Braterio_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };

        internal static string ToolTipDes = "Open the BRATERIO Anchors Web Site";

        private protected override Result RunMethod()
        {
          // The local variable has the same name as the class BRATERIO. Run takes no inputs from
          // the Revit context.
          var BRATERIO = new BRATERIO();


            return BRATERIO.Run();
        }
        #endregion Overrides of IHangerWorksCommand
    }
}
