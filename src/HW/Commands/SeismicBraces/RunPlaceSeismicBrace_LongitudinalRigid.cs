/*
 * Adds a Seismic Braces split-button entry that places a longitudinal rigid brace. It runs
 * PlaceSeismicBrace_LongitudinalRigid with the current document and active UI document and passes
 * its Result through unchanged.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using MelleVik.Commands;

namespace HW.Commands.SeismicBraces {

    /// <summary>
    /// In Manual transaction mode Revit supplies no transaction, so model changes have to happen in
    /// one opened by PlaceSeismicBrace_LongitudinalRigid.
    /// </summary>
    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    public class RunPlaceSeismicBrace_LongitudinalRigid : IHangerWorksCommand {

        #region Overrides of IHangerWorksCommand

        /// <summary>
        /// It uses the same SplitName "Longitudinal\nCable" and LongitudinalBrace_32 icon as
        /// RunPlaceSeismicBrace_LongitudinalCable. Order 12.2 puts it just after that command's
        /// 12.1.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaSplitButton
        {
            ButtonName = "Longitudinal\nRigid",
            ButtonID = Name,
            Order = 12.2,
            GroupName = "Seismic Braces",
            SplitName = "Longitudinal\nCable",
            SmallIcon = EmbeddedResource.LongitudinalBrace_32.IntPtr,
            LargeIcon = EmbeddedResource.LongitudinalBrace_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };

        internal static string ToolTipDes =
            "Places Longitudinal Rigid Seismic Brace on the selected hanger.";

        private protected override Result RunMethod() {
            var lb = new PlaceSeismicBrace_LongitudinalRigid();
            // Only the inherited Doc and ActiveUIDoc are passed; the Result comes straight from
            // the brace class.
            return lb.Run(Doc, ActiveUIDoc);
        }
        #endregion Overrides of IHangerWorksCommand
        
    }
}
