/*
 * Adds the "Braces By Rule" button to the Seismic Braces group as a plain button, outside the
 * split buttons of the single-brace commands. It runs PlaceSeismicBraces with the settings folder,
 * model name, document and UI document, and returns that Result.
 */
using Autodesk.Revit.Attributes;
using Autodesk.Revit.UI;
using ObroLix.HELPERS;
using BradeLia.Revit.Ribbon;
using BradeLia.UI.Extensions;
using MelleVik.Commands;

namespace HW.Commands.SeismicBraces {

    [Transaction(TransactionMode.Manual)]
    [Regeneration(RegenerationOption.Manual)]
    // ReSharper disable once UnusedMember.Global
    public class RunPlaceSeismicBraces : IHangerWorksCommand {

        #region Overrides of IHangerWorksCommand

        /// <summary>
        /// Order 13 places it after the lateral (11.1, 11.2) and longitudinal (12.1, 12.2) brace
        /// entries.
        /// </summary>
        internal override BradeLiaButton Button => new BradeLiaButton
        {
            ButtonName = "Braces\nBy Rule",
            ButtonID = Name,
            Order = 13,
            GroupName = "Seismic Braces",
            SmallIcon = EmbeddedResource.BraceByRule_32.IntPtr,
            LargeIcon = EmbeddedResource.BraceByRule_32.IntPtr,
            ToolTip = ToolTipDes,
            VisibilityPredicate = () => RibbonBuilder.VisibilityDefault(),
        };

        internal static string ToolTipDes =
            "Launches the BRATERIO HangerWorks - Place Seismic Bracing Command";

        private protected override Result RunMethod() {
            var braces = new PlaceSeismicBraces();
            // The four inherited values are passed by position in this order. Of the brace
            // commands, only PlaceSeismicBraces also receives SettingsFolderPath and ModelName.
            return braces.Run(SettingsFolderPath, ModelName, Doc, ActiveUIDoc);
        }
        #endregion Overrides of IHangerWorksCommand
        
    }
}
