/*
 * Groups the hanger components chosen for one support with their engineering info for reporting.
 * The base class pairs an anchor component and a support component, each with its info object,
 * plus the offset between them and a support length. The single-hanger subclass adds a lower
 * attachment. The two seismic classes each hold one component with its info.
 */
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using MelleVik.MepSystems;
using System.Linq;
using Plane = Autodesk.Revit.DB.Plane;
using Plumbing = Autodesk.Revit.DB.Plumbing;
using HangerWorks_OLD;
using HangerWorks_OLD.ObroLix_Code;
using Autodesk.Revit.UI;
using SydeNor.MepSystems;

namespace MelleVik.HELPERS.Reports.Models
{
    internal class HangerAttachmentCollection
    {
        public HangerComponent AnchorComponent { get; set; }
        public EngineeringInfo.AnchorInfoBase AnchorInfo { get; set; }
        public double AnchorSupportOffset { get; set; } // the sloped distance from the anchored component to the support component
        public HangerComponent SupportComponent { get; set; } // upper attachment or hanger component
        public SupportInfo SupportInfo { get; set; }
        public double SupportLength { get; set; }

    }
    /// <summary>
    /// Adds the lower attachment, its info and its elevation to the clamp top, so all three pieces
    /// of a single hanger travel together.
    /// </summary>
    internal class SingleHangerAttachmentCollection : HangerAttachmentCollection
    {
        public HangerComponent AttachmentComponent { get; set; } // lower attachment
        public double AttachmentElevationToClampTop { get; set; }
        public AttachmentInfo AttachmentInfo { get; set; }

    }

    /// <summary>
    /// Pairs one seismic support component with its support info, without the anchor data the
    /// attachment collections carry.
    /// </summary>
    internal class SeismicSupportCollection
    {
        public HangerComponent Support { get; set; }
        public EngineeringInfo.SupportInfo SupportInfo { get; set; }

    }

    internal class SeismicAnchorCollection
    {
        public HangerComponent Anchor { get; set; }
        public AnchorInfoBase AnchorInfo { get; set; }
    }
}
