/*
 * Carries the same two-sided anchor, support, load and elevation state as
 * ISingleHangerDoubleSupport, member for member, and adds a strut extension, a list of lower
 * attachment components and a dictionary of StrutInfo keyed by int.
 */
using Autodesk.Revit.DB;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using System.Collections.Generic;

namespace MelleVik.HELPERS.Models
{
    internal interface ITrapezeHanger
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
        double strutExtension { get; set; }
        Element cutoffElevationElement1 { get; set; }
        Element cutoffElevationElement2 { get; set; }
        MelleVik.HELPERS.Reports.Models.HangerComponent supportComponent1 { get; set; }
        MelleVik.HELPERS.Reports.Models.HangerComponent supportComponent2 { get; set; }
        MelleVik.HELPERS.Reports.Models.HangerComponent anchorComponent1 { get; set; }
        MelleVik.HELPERS.Reports.Models.HangerComponent anchorComponent2 { get; set; }
        MelleVik.HELPERS.Reports.Models.HangerComponent attachmentComponent { get; set; }
        /// <summary>
        /// A list, unlike the single attachmentComponent, so a trapeze can hold any number of lower
        /// attachment components, including none.
        /// </summary>
        List<HangerComponent> lowerAttachmentComponents { get; set; }
        Reports.Models.EngineeringInfo.AnchorInfoBase anchor1Info { get; set; }
        Reports.Models.EngineeringInfo.AnchorInfoBase anchor2Info { get; set; }
        Reports.Models.EngineeringInfo.SupportInfo support1Info { get; set; }
        Reports.Models.EngineeringInfo.SupportInfo support2Info { get; set; }
        Reports.Models.EngineeringInfo.AttachmentInfo attachmentInfo { get; set; }
        /// <summary>
        /// Declared as IDictionary rather than Dictionary, so any dictionary implementation can be
        /// assigned, and the setter lets the whole map be replaced.
        /// </summary>
        IDictionary<int, StrutInfo> strutInfoDict { get; set; }
    }
}
