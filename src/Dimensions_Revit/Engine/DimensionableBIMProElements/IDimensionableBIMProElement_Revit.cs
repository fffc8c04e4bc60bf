/*
 * Wraps a BIMProElement for Revit dimensioning: references come from GetDimensionReferences as a
 * List and from a read-only collection property, alongside existing reference point
 * FamilyInstances keyed by string and a flag about adding points.
 */
using System.Collections.Generic;
using Dimensions;
using Dimensions.Common.Enumerations;
using Dimensions.Common.Interfaces;
using Elements;
using BradeLia.Geometry;
using BradeLia.Common.Interfaces;
using Autodesk.Revit.DB;

namespace  Dimensions_Revit.Engine.DimensionableBIMProElements
{
    internal interface IDimensionableBIMProElement_Revit 
    {
        BIMProElement BIMProElement { get; set; }
        List<IDimensionableReference> GetDimensionReferences();
        IReadOnlyCollection<IDimensionableReference> DimensionReferences { get; }
        Dictionary<string, FamilyInstance> ExistingReferencePoints { get; }
        bool AddReferencePointsIfNeeded { get; }
    }
}
