/*
 * Names a pair of functions: one narrows a set of BIMProElement objects, the other turns a single
 * element into an IDimensionableBIMProElement.
 */
using Dimensions.Engine.DimensionableBIMProElements;
using Elements;
using System;
using System.Collections.Generic;

namespace Dimensions.Engine
{
    public class DimensionableReferenceCriteria
    {
        internal Func<IEnumerable<BIMProElement>, IEnumerable<BIMProElement>> GetSelection { get; set; }
        internal Func<BIMProElement, IDimensionableBIMProElement> GetIDimensionableBIMProElement { get; set; }

        internal String Name { get; set; }
    }
}
