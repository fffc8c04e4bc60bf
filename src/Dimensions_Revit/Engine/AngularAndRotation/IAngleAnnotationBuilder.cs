/*
 * Two builder contracts with identical members: each exposes the object to annotate and places an
 * annotation in a Revit View, returning an Element.
 */
using Autodesk.Revit.DB;
using Dimensions.Common.Interfaces;
using BradeLia.Geometry;

namespace Dimensions_Revit.Engine.AngularAndRotation
{
	interface IAngleAnnotationBuilder
    {
        IAngularAnnotation_Object ElementToAnnotate { get; }
        Element PlaceAnnotation(View view);
    }
    interface IAngleAnnotationBuilder_4_4_2_2
    {
        IAngularAnnotation_Object ElementToAnnotate { get; }
        Element PlaceAnnotation(View view);
    }
}
