/*
 * A set of straight MEP elements with a Guid id and a direction vector.
 */
using System;
using System.Collections.Generic;
using System.Numerics;
using BradeLia.Elements;

namespace HangerWorksPro.RunSplitting
{
    internal interface IStraightSet
    {
        Guid Id { get; }
        Vector3 Direction { get; }

        List<IElement_MEP> Straights { get; }
    }
}
