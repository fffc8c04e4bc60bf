/*
 * Adds a Seismic Braces split-button entry that places a lateral cable brace. It runs
 * PlaceSeismicBrace_LateralCable with the current document and active UI document and returns that
 * Result unchanged.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using MelleVik.Commands;

namespace HW.Commands.SeismicBraces {

    /// <summary>
    /// With TransactionMode.Manual, Revit opens no transaction for the command. Any model change
    /// must therefore come from a transaction that PlaceSeismicBrace_LateralCable starts itself.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunPlaceSeismicBrace_LateralCable : IHangerWorksCommand {

        #region Overrides of IHangerWorksCommand

        /// <summary>
        /// RunPlaceSeismicBrace_LateralRigid uses the same SplitName "Lateral\nCable". Order 11.1
        /// comes just before that command's 11.2, and the \n puts the label on two lines.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaSplitButton
        {
            ButtonName = "Lateral\nCable",
            ButtonID = Name,
            Order = 11.1,
            GroupName = "Seismic Braces",
            SplitName = "Lateral\nCable",
            SmallIcon = EmbeddedResource.LateralRigidBrace_32.IntPtr,
            LargeIcon = EmbeddedResource.LateralRigidBrace_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };

        internal static string ToolTipDes =
            "Places Lateral Cable Seismic Brace on the selected hanger.";

        private protected override Result RunMethod() {
            var lb = new PlaceSeismicBrace_LateralCable();
            // The selected hanger is not read here; only Doc and ActiveUIDoc are handed to the
            // brace class.
            return lb.Run(Doc, ActiveUIDoc);
        }
        #endregion Overrides of IHangerWorksCommand
        
    }
}
