/*
 * A straight set extended with its spaceable run elements and its start and end coordinates.
 */
using System.Numerics;
using HangerWorksPro.Spacing;

namespace HangerWorksPro.RunSplitting
{
    internal interface IHangerRun : IStraightSet
    {
        System.Collections.Generic.List<IHangerSpaceable> RunElements { get; }

        Vector3 StartCoord { get; }

        Vector3 EndCoord { get; }
    }
}
