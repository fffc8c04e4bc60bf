/*
 * Limits for grouping parallel runs: horizontal, vertical and overall width offsets, a slope
 * tolerance angle, a minimum run count and a split type.
 */
using BradeLia.Common.Enumerations;
using BradeLia.Maths.Units;

namespace HangerWorksPro.RunSplitting
{
    internal interface IParallelRunGroupingRule
    {
        Length MaxHorizontalOffset { get; }

        Length MaxVerticalOffset { get; }

        Length MaxOverallWidth { get; }

        Angle SlopeTolerance { get; }

        int MinNumberOfRun { get; }

        ParallelRunGrouping_SplitType ParallelRunsSplitType { get; }
    }
}
