/*
 * Holds one hanger's loads, elevations, components and engineering info as a plain mutable record.
 * One class implements the single-hanger, double-support and trapeze interfaces, so the same
 * object can be passed wherever any of them is expected. Its kind is fixed by Type when it is
 * built.
 */
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using System.Collections.Generic;

namespace MelleVik.HELPERS.Models
{
    internal class HangerFamilyDetails : ISingleHanger, ISingleHangerDoubleSupport, ITrapezeHanger
    {
        /// <summary>
        /// The kind is set only here. The private setter keeps code outside the class from changing
        /// it later.
        /// </summary>
        public HangerFamilyDetails(HangerFamilyDetailsType type)
        {
            Type = type;
        }

        public HangerFamilyDetailsType Type { get; private set; }

        public bool isHangerOverloaded { get; set; }
        public bool isLowerAttachmentOverloaded { get; set; }
        /// <summary>
        /// Members ending in 1 and 2 come in pairs. Any left unset read as zero for doubles and
        /// null for references.
        /// </summary>
        public double anchorElevation1 { get; set; }
        public double anchorElevation2 { get; set; }
        public double gravityLoad1 { get; set; }
        public double gravityLoad2 { get; set; }
        public double rodSpan { get; set; }
        public double seismicLongitudinalLoad { get; set; }
        public double seismicTransverseLoad { get; set; }
        public double strutExtension { get; set; }

        public Autodesk.Revit.DB.Element cutoffElevationElement1 { get; set; }
        public Autodesk.Revit.DB.Element cutoffElevationElement2 { get; set; }

        public HangerComponent anchorComponent1 { get; set; }
        public HangerComponent anchorComponent2 { get; set; }
        public HangerComponent supportComponent1 { get; set; }
        public HangerComponent supportComponent2 { get; set; }
        public HangerComponent attachmentComponent { get; set; }
        /// <summary>
        /// Starts as an empty list, so callers can add to it without a null check. The setter can
        /// still replace it with null.
        /// </summary>
        public List<HangerComponent> lowerAttachmentComponents { get; set; } = new List<HangerComponent>();

        public AnchorInfoBase anchor1Info { get; set; }
        public AnchorInfoBase anchor2Info { get; set; }
        public SupportInfo support1Info { get; set; }
        public SupportInfo support2Info { get; set; }
        /// <summary>
        /// Unlike the list above, this starts as null until something assigns it.
        /// </summary>
        public IDictionary<int, StrutInfo> strutInfoDict { get; set; }
        public AttachmentInfo attachmentInfo { get; set; }
    }
}
