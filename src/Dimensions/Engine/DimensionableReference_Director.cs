/*
 * Base for types that build a list of reference criteria and hold a shared pool of traversable
 * objects.
 */
using System.Collections.Generic;
using Dimensions.Engine.DimensionableBIMProElements;

using BradeLia.Data;
using Elements;
using Creation;

namespace Dimensions.Engine
{
    internal abstract class DimensionableReference_Director
    {
        protected abstract List<DimensionableReferenceCriteria> initialize_ReferenceBuilderMap();

        protected List<DimensionableReferenceCriteria> ReferenceBuilderMap { get; set; }
        internal ObjectPool<ITraversable> ElementPool { get; set; }

        internal DimensionableReference_Director(ObjectPool<ITraversable> elementPool)
        {
            // The abstract builder runs here, before ElementPool is assigned and before subclass
            // constructors run, so overrides must not depend on either.
            ReferenceBuilderMap = initialize_ReferenceBuilderMap();
            ElementPool = elementPool;
        }
    }
}
