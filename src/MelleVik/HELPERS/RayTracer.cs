/*
 * Casts a ray straight up from a point against concrete and structural steel in the hanger 3D
 * view, including elements in linked models. It reports the nearest hit point, whether that hit
 * counts as structural steel, and the hit element when the hit lies within a given horizontal
 * radius and vertical offset. The constructor builds one ReferenceIntersector per material group,
 * and FindNearestPointOnElementAbovePoint queries both and keeps the closer hit. The static
 * helpers collect non-type elements that have a category and pass a filter, optionally limited to
 * one view, and summarize them as counts per category.
 */
using Autodesk.Revit.DB;
using System.Linq;
using BradeLia.Net.Extensions.Primitives;
using System;
using System.Collections.Generic;

namespace MelleVik.HELPERS;

public class RayTracer
{
    private Document _doc;
    private View3D _view;
    private ReferenceIntersector _concreteRefIntersector;
    private ReferenceIntersector _structuralSteelRefIntersector;

    public RayTracer(Document document)
    {
        _doc = document;
        // When no hanger view is available, no intersector is made, and
        // FindNearestPointOnElementAbovePoint always returns null.
        _view = BradeLia.Revit.Utilities.ViewUtils.GetHangerView(document);
        if (_view == null)
            return;

        var concreteFilter = new ElementMulticategoryFilter(Hangers_Revit.LegacyCode.BuiltInCategoryGroupings.GetFilterCategoriesForConcrete().ToList());
        // FindReferenceTarget.All lets any kind of geometry reference count as a hit, and
        // FindReferencesInRevitLinks lets the ray hit elements in linked models.
        _concreteRefIntersector = new ReferenceIntersector(concreteFilter, FindReferenceTarget.All, _view)
        {
            FindReferencesInRevitLinks = true,
        };


        var structuralSteelFilter = new ElementMulticategoryFilter(Hangers_Revit.LegacyCode.BuiltInCategoryGroupings.GetFilterCategoriesForStructuralSteel().ToList());
        
        _structuralSteelRefIntersector = new ReferenceIntersector(structuralSteelFilter, FindReferenceTarget.All, _view)
        {
            FindReferencesInRevitLinks = true
        };        
    }

    internal RayTracerResult FindNearestPointOnElementAbovePoint(XYZ location, double maximumRadius, double maximumZOffset)
    {
        RayTracerResult rayTracerResult = new RayTracerResult();
        if (_view == null)
            return null;

        // Both rays start at location and point along +Z; Proximity on each hit is its distance
        // from that start point.
        ReferenceWithContext steelHit = _structuralSteelRefIntersector.FindNearest(location, XYZ.BasisZ);
        ReferenceWithContext concreteHit = _concreteRefIntersector.FindNearest(location, XYZ.BasisZ);
        ReferenceWithContext nearestHit;
        // The closer hit wins: steel at Proximity 3.0 and concrete at 1.5 pick the concrete hit.
        if (steelHit == null && concreteHit == null)
            nearestHit = null;
        else
            nearestHit = steelHit == null ? concreteHit : (concreteHit == null ? steelHit : new List<ReferenceWithContext> { steelHit, concreteHit }.OrderBy(p => p.Proximity).FirstOrDefault());

        if (nearestHit == null)
            return null;

        var reference = nearestHit.GetReference();
        var element = _doc.GetElement(reference);
        // For a hit in a link, the reference belongs to the link instance, and the real element
        // must be read from the link's document through LinkedElementId; a hit in this model is
        // the element itself.
        var document = element is RevitLinkInstance ? ((RevitLinkInstance)element).GetLinkDocument() : _doc;
        var linkedElement = element is RevitLinkInstance ? document.GetElement(reference.LinkedElementId) : element;

        // So far, we have the nearest point on the face, now we need to check if it is within the maximum radius and offset
        XYZ globalPoint = reference?.GlobalPoint;
        // The radius is measured in plan by moving the hit to the start point's height. For
        // example, start (0,0,10) and hit (0.3,0.4,12) give a horizontal distance of 0.5 and a
        // rise of 2. That passes when maximumRadius is above 0.5 and maximumZOffset is at least 2.
        // If the check fails, NearestElement stays null.
        if ((new XYZ(globalPoint.X, globalPoint.Y, location.Z) - location).GetLength() < maximumRadius && globalPoint.Z - location.Z <= maximumZOffset)
        {
            // For a linked hit this is the RevitLinkInstance in the host model, not the element
            // inside the link.
            rayTracerResult.NearestElement = element;
        }


        ElementId id = linkedElement?.GetTypeId();
        Element linkedElementType = ((id != null) ? document.GetElement(id) : null);
        // The instance's material is read first, and the type's material is used when it is blank
        // or shows "<By Category>"; if both are missing, the name is an empty string.
        string materialName = linkedElement?.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM)?.AsValueString();
        if (string.IsNullOrWhiteSpace(materialName) || materialName == "<By Category>")
            materialName = linkedElementType?.get_Parameter(BuiltInParameter.MATERIAL_ID_PARAM)?.AsValueString() ?? string.Empty;
        // When both rays hit, steel must be strictly closer, so a tie counts as concrete; when
        // only one ray hits, the value is true exactly when that hit is steel.
        bool steelIsNearest = ((steelHit != null && concreteHit != null) ? steelHit.Proximity < concreteHit.Proximity : steelHit != null || (concreteHit == null && false));
        bool materialIsConcrete = materialName.Contains("concrete", StringComparison.InvariantCultureIgnoreCase);
        // A steel hit whose material name contains "concrete" in any letter case is not reported
        // as structural steel.
        rayTracerResult.IsStructuralSteel = steelIsNearest && !materialIsConcrete;
        // Set whether or not the radius and offset check passed, so callers can read the hit point
        // even when NearestElement is null.
        rayTracerResult.NearestPoint = nearestHit.GetReference().GlobalPoint;
         
        return rayTracerResult;
    }



    /// <summary>
    /// Calculate the directions to cast rays in a square pattern
    /// </summary>
    private List<XYZ> CalculateDirections(double gridSize, double deltaZ, int gridDivisions)
    {
        // Generate a square pattern of directions
        var directions = new List<XYZ>();

        // Points run from -gridSize/2 to +gridSize/2 on both axes, giving (gridDivisions+1)²
        // directions: gridSize 2 with 2 divisions gives step 1 and the nine X,Y combinations of
        // -1, 0 and 1, each at height deltaZ.
        double stepSize = gridSize / gridDivisions;
        double halfGridSize = gridSize / 2.0;

        for (int i = 0; i <= gridDivisions; i++)
        {
            double x = i * stepSize;
            double y = 0;
            directions.Add(new XYZ(x - halfGridSize, y - halfGridSize, deltaZ));

            for (int j = 1; j <= gridDivisions; j++)
            {
                y = j * stepSize;
                directions.Add(new XYZ(x - halfGridSize, y - halfGridSize, deltaZ));
            }
        }

        return directions;
    }

    /// <summary>
    /// Returns an empty list for a null document or filter; a view limits the search to elements
    /// visible in it, and dropping elements without a category keeps Category.Name usable in the
    /// summary below.
    /// </summary>
    internal static IEnumerable<Element> GetElementsPassingFilter(Document doc, ElementFilter filter, Autodesk.Revit.DB.View? view = null)
    {
        if (doc == null || filter == null)
            return new List<Element>();

        var collector = view == null
                            ? new FilteredElementCollector(doc)
                            : new FilteredElementCollector(doc, view.Id);

        return collector.WhereElementIsNotElementType()
                        .WhereElementIsViewIndependent()
                        .WherePasses(filter)
                        .ToElements()
                        .Where(p => p.Category != null);
    }

    internal static System.Collections.Generic.List<string> GetCategoryCountSummaries(Document doc, ElementFilter filter, Autodesk.Revit.DB.View? view = null)
    {
        if (doc == null || filter == null)
            return new List<string>();

        // Groups by category name with the largest count first, so 3 walls and 1 floor give "3
        // Walls in <title>" followed by "1 Floors in <title>".
        return GetElementsPassingFilter(doc, filter, view).Select(p => p.Category.Name)
                                     .GroupBy(p => p)
                                     .OrderByDescending(p => p.Count())
                                     .Select(p => $"{p.Count()} {p.Key} in {doc.Title}")
                                     .ToList();
    }
}

internal class RayTracerResult
{
    internal bool IsStructuralSteel { get; set; }
    internal XYZ NearestPoint { get; set; }
    internal Element NearestElement { get; set; }
}
