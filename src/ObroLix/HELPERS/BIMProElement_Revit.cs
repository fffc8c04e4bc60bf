using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Common.Interfaces;
using BradeLia.Data;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using Elements;
using static BradeLia.Revit.Traversal.Selections;

namespace ObroLix.HELPERS
{
    /// <summary>
    /// A BIMProElement read from a Revit element: what the element is (Revit, form and MEP type),
    /// its connectors (linked through the element pool it was made in), bounds and geometry.
    /// </summary>
    public class BIMProElement_Revit : BIMProElement, ITraversable_Revit
    {
        public Element Element { get; }

        public RevitElementType RevitElementType { get; }

        public BoundingBoxXYZ Bounds => Element.IsValidObject ? Element.get_BoundingBox(null) : null;

        /// <summary> The element's solids, curves and meshes, with nested family geometry in model coordinates. </summary>
        public List<GeometryObject> Geometry => flatten(Element.get_Geometry(new Options { ComputeReferences = true })).ToList();

        /// <summary> The references dimensions can be drawn to; set by the dimension engine. </summary>
        public List<IDimensionableReference> DimensionableReferences { get; set; } = new List<IDimensionableReference>();

        private BIMProElement_Revit(Element element)
        {
            Element = element;
            Id = element.Id.ToString();
            UniqueId = element.UniqueId;
            AssemblyInstanceId = element.AssemblyInstanceId.ToString();
            CategoryName = element.Category == null || element.Category.Id == ElementId.InvalidElementId || element.Category.Id.IntegerValue == -1
                ? string.Empty : ((BuiltInCategory)element.Category.Id.IntegerValue).ToString();
            RevitElementType = GetRevitElementType(element);
            FormType = ElementIdentification.GetFormType(element, RevitElementType, false);
            MepType = GetMepType(FormType, CategoryName);
        }

        /// <summary>
        /// The element as a BIMProElement, its connectors linked to the elements of pool; null for
        /// no element or one that can't be read (the failure is logged).
        /// </summary>
        public static BIMProElement_Revit Create(Element element, global::Creation.ObjectPool<ITraversable> pool)
        {
            if (element == null || !element.IsValidObject)
                return null;
            try
            {
                var bimProElement = new BIMProElement_Revit(element);
                bimProElement.ConnectorDatas = bimProElement.GetConnectionData_Unsorted(pool);
                return bimProElement;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return null;
            }
        }

        public static RevitElementType GetRevitElementType(Element element)
        {
            return ElementIdentification.GetRevitElementType(element);
        }

        public override CoordinateModel GetCenter()
        {
            XYZ center = (Element.Location as LocationPoint)?.Point
                ?? (Element.Location as LocationCurve)?.Curve.Evaluate(0.5, true);
            BoundingBoxXYZ bounds = Bounds;
            if (center == null && bounds != null)
                center = (bounds.Min + bounds.Max) / 2;
            return center == null ? new CoordinateModel() : new CoordinateModel { X = center.X, Y = center.Y, Z = center.Z };
        }

        private static IEnumerable<GeometryObject> flatten(IEnumerable<GeometryObject> geometry)
        {
            foreach (GeometryObject geometryObject in geometry ?? Enumerable.Empty<GeometryObject>())
            {
                if (geometryObject is GeometryInstance instance)
                {
                    foreach (GeometryObject nested in flatten(instance.GetInstanceGeometry()))
                        yield return nested;
                }
                else
                {
                    yield return geometryObject;
                }
            }
        }
    }
}
