/*
 * Holds the full manifest resource names of four embedded calculation workbooks as constants.
 * Callers can then look them up by exact name; any change to the embedded file names must be
 * mirrored in these strings.
 */
namespace SydeNor.Data
{
    public class Spreadsheet
    {
        #region Public Resources

        public const string ConcreteCalculationsResource =
            "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.RevitPluginSingleAnchorCalcWorksheet_10.24.2017.xlsx";

        public const string HangerCalculationsResource =
            "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.PDARevitDemandCalculations_rev28.xlsx";

        public const string AnchorInteractionCalculationsResource =
            "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Anchor_Interaction_V1.xlsx";

        public const string GrippleCalculationsResource =
            "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Gripple_Calculations_V1.xlsx";

        #endregion
    }
}
