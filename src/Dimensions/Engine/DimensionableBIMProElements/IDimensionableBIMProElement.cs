using System.Collections.Generic;
using BradeLia.Common.Interfaces;
using Elements;

namespace Dimensions.Engine.DimensionableBIMProElements
{
    /// <summary>
    /// An element seen as the references a dimension can be drawn to (its ends, centre lines, points).
    /// </summary>
    public interface IDimensionableBIMProElement
    {
        BIMProElement BIMProElement { get; }
        List<IDimensionableReference> GetDimensionReferences();
    }
}
