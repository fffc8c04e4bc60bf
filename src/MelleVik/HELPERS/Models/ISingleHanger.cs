/*
 * Describes a hanger with one anchor, one support and one attachment as read-write state: loads,
 * an anchor elevation, an overload flag, a Revit Element for the cutoff elevation, and for each
 * part a component record paired with its engineering info.
 */
using Autodesk.Revit.DB;

namespace MelleVik.HELPERS.Models
{
    internal interface ISingleHanger
    {
        bool isHangerOverloaded { get; set; }
        double anchorElevation1 { get; set; }
        double gravityLoad1 { get; set; }
        double seismicLongitudinalLoad { get; set; }
        double seismicTransverseLoad { get; set; }
        Element cutoffElevationElement1 { get; set; }
        MelleVik.HELPERS.Reports.Models.HangerComponent anchorComponent1 { get; set; }
        MelleVik.HELPERS.Reports.Models.HangerComponent supportComponent1 { get; set; }
        MelleVik.HELPERS.Reports.Models.HangerComponent attachmentComponent { get; set; }
        Reports.Models.EngineeringInfo.AnchorInfoBase anchor1Info { get; set; }
        Reports.Models.EngineeringInfo.SupportInfo support1Info { get; set; }
        Reports.Models.EngineeringInfo.AttachmentInfo attachmentInfo { get; set; }
    }
}
