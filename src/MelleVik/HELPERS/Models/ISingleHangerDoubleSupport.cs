/*
 * Widens the single-hanger shape to two anchors and two supports that share one attachment: sides
 * 1 and 2 each get an anchor elevation, a gravity load, a cutoff Element, a component and an info
 * object, alongside a rod span and a second overload flag for the lower attachment. It does not
 * inherit ISingleHanger, but a class implementing both can satisfy each same-named, same-typed
 * member with one public property.
 */
using Autodesk.Revit.DB;

namespace MelleVik.HELPERS.Models
{
    internal interface ISingleHangerDoubleSupport
    {
        bool isHangerOverloaded { get; set; }
        bool isLowerAttachmentOverloaded { get; set; }
        double anchorElevation1 { get; set; }
        double anchorElevation2 { get; set; }
        double gravityLoad1 { get; set; }
        double gravityLoad2 { get; set; }
        double rodSpan { get; set; }
        double seismicLongitudinalLoad { get; set; }
        double seismicTransverseLoad { get; set; }
        Element cutoffElevationElement1 { get; set; }
        Element cutoffElevationElement2 { get; set; }
        MelleVik.HELPERS.Reports.Models.HangerComponent supportComponent1 { get; set; }
        MelleVik.HELPERS.Reports.Models.HangerComponent supportComponent2 { get; set; }
        MelleVik.HELPERS.Reports.Models.HangerComponent anchorComponent1 { get; set; }
        MelleVik.HELPERS.Reports.Models.HangerComponent anchorComponent2 { get; set; }
        MelleVik.HELPERS.Reports.Models.HangerComponent attachmentComponent { get; set; }
        Reports.Models.EngineeringInfo.AnchorInfoBase anchor1Info { get; set; }
        Reports.Models.EngineeringInfo.AnchorInfoBase anchor2Info { get; set; }
        Reports.Models.EngineeringInfo.SupportInfo support1Info { get; set; }
        Reports.Models.EngineeringInfo.SupportInfo support2Info { get; set; }
        Reports.Models.EngineeringInfo.AttachmentInfo attachmentInfo { get; set; }
    }
}
