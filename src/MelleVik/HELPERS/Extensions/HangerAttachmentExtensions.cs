/*
 * Returns a component's height as a fraction of the project's BuildingHeight: the higher of two
 * anchor elevation parameters plus the Z of the attachment's current point, divided by the
 * building height.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using MelleVik.Common;
using MelleVik.MepSystems;

namespace MelleVik.HELPERS.Extensions
{
    internal static class HangerAttachmentExtensions
    {
        public static double GetNormalizedComponentHeight(this HangerAttachment hangerAttachment)
        {
            var element = hangerAttachment.Element;
            var buildingHeight = HELPERS.Reports.Models.ProjectSettings.Instance(element.Document).BuildingHeight;
            var a1Elevation = ParameterHelper.LookupParameter(element, ParameterName.Anchor1Elevation, false);
            var a2Elevation = ParameterHelper.LookupParameter(element, ParameterName.Anchor2Elevation, false);
            var componentElevation = hangerAttachment.CurrentLocation.Point.Z;
            // Example: anchors at 2 and 3, Z of 7 and building height 20 give (3 + 7) / 20 = 0.5.
            // A building height of 0 yields infinity or NaN rather than an exception, because this
            // is double division.
            if (a1Elevation != null && a2Elevation != null)
            {
                return (Math.Max(a1Elevation.AsDouble(), a2Elevation.AsDouble()) + componentElevation) / buildingHeight;
            }
            else
            {
                // This path runs when either anchor parameter is missing and reads whichever anchor is present.
                return (((a1Elevation ?? a2Elevation)?.AsDouble() ?? 0) + componentElevation) / buildingHeight;
            }
        }
    }
}
