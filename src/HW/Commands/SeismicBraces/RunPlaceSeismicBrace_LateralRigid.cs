/*
 * Adds a Seismic Braces split-button entry that places a lateral rigid brace. It runs
 * PlaceSeismicBrace_LateralRigid with the current document and active UI document and passes its
 * Result back unchanged.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using MelleVik.Commands;

namespace HW.Commands.SeismicBraces {

    /// <summary>
    /// Manual transaction mode means any model edit needs a transaction opened inside
    /// PlaceSeismicBrace_LateralRigid, not one supplied by Revit.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunPlaceSeismicBrace_LateralRigid : IHangerWorksCommand {

        #region Overrides of IHangerWorksCommand

        /// <summary>
        /// It uses the same SplitName "Lateral\nCable" and the same LateralRigidBrace_32 icon as
        /// RunPlaceSeismicBrace_LateralCable. Its ButtonName, tooltip and Order (11.2 after 11.1)
        /// differ.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaSplitButton
        {
            ButtonName = "Lateral\nRigid",
            ButtonID = Name,
            Order = 11.2,
            GroupName = "Seismic Braces",
            SplitName = "Lateral\nCable",
            SmallIcon = EmbeddedResource.LateralRigidBrace_32.IntPtr,
            LargeIcon = EmbeddedResource.LateralRigidBrace_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };

        internal static string ToolTipDes =
            "Places Lateral Rigid Seismic Brace on the selected hanger.";

        private protected override Result RunMethod() {
            var lb = new PlaceSeismicBrace_LateralRigid();
            // Only the inherited Doc and ActiveUIDoc are passed; the brace class does the
            // placement.
            return lb.Run(Doc, ActiveUIDoc);
        }
        #endregion Overrides of IHangerWorksCommand
        
    }
}
