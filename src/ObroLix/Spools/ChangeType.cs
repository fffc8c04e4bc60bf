/*
 * Internal kinds of spool sheet change, such as creating or deleting sheets and refreshing tables
 * or dimensions; Default is zero.
 */
namespace ObroLix.Spools
{
    internal enum ChangeType
    {
        Default,
        CreateSheet,
        DeleteSheet,
        NameChange,
        PrintViews,
        RefreshBom,
        RefreshCutList,
        RefreshJointTracking,
        RefreshWeldTracking,
        RefreshDimensions,
        RefreshDimensionsAllViews,
        RefreshDimensionToGrids
    }
}
