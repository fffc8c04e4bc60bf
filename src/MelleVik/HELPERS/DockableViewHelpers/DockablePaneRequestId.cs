/*
 * Lists the requests a dockable pane can raise: apply property changes, update systems, per-tier
 * toggles, tier merges and splits, and a hanger resize.
 */
namespace MelleVik.HELPERS.DockableViewHelpers
{
    public enum DockablePaneRequestId
    {
        /// <summary>
        /// None is declared first, so it is the value zero and the default.
        /// </summary>
        None,
        ApplyPropertyChanges,
        UpdateSystems,
        ToggleTransverseSupportSideTier1,
        ToggleTransverseSupportSideTier2,
        ToggleTransverseSupportSideTier3,
        ToggleTransverseSupportSideTier4,
        ToggleTransverseSupportSideTier5,
        ToggleStrutOrientationTier1,
        ToggleStrutOrientationTier2,
        ToggleStrutOrientationTier3,
        ToggleStrutOrientationTier4,
        ToggleStrutOrientationTier5,
        MergeTier1,
        MergeTier2,
        MergeTier3,
        MergeTier4,
        SplitTier1,
        SplitTier2,
        SplitTier3,
        SplitTier4,
        ResizeHanger,
    }
}
