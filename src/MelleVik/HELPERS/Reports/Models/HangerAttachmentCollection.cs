using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using MelleVik.HELPERS.Accessories;
using MelleVik.HELPERS.Cables;
using MelleVik.HELPERS.Equipment;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Hangers.InlineDeviceSupports;
using MelleVik.HELPERS.Hangers.InlineDeviceSupports.Models;
using MelleVik.HELPERS.Reports.Models.ApparentTradeSize;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using MelleVik.HELPERS.Trapeze;
using MelleVik.HELPERS.SemError;
using MelleVik.MepSystems;
using MelleVik.SystemMapping;
using System.Linq;
using MelleVik.MepSystems.PropertyModels;
using MelleVik.HELPERS.MepSystems.CalculationSetup;
using MelleVik.HELPERS.MepSystems.CalculationSetup.CalculationSetupCollection;
using static MelleVik.HELPERS.Equipment.CalculationSettings;
using MelleVik.HELPERS.MepSystems.CalculationSetup.CalculationSetupCollection.DuctCalculations;
using MelleVik.HELPERS.Hangers.SingleHanger.CalculationSetup;
using MelleVik.HELPERS.MepSystems.CalculationSetup.RackCalculations;
using MelleVik.HELPERS.MepSystems.CalculationSetup.CalculationSetupCollection.Rack;
using Plane = Autodesk.Revit.DB.Plane;
using MelleVik.HELPERS.Hangers.SingleHanger.Model;
using MelleVik.HELPERS.MepSystems.Model.RoundDuct;
using MelleVik.MepSystems.Tag;
using MelleVik.HELPERS.MepSystems.CalculationSetup.RecTriDuctCalculations.CalculationSteps;
using WireRope = MelleVik.HELPERS.Cables.WireRope;
using MelleVik.HELPERS.MepSystems.CalculationSetup.DuctCalculations;
using MelleVik.HELPERS.MepSystems.CalculationSetup.Duct;
using MelleVik.HELPERS.MepSystems.CalculationSetup.RackCalculations.CalculationSteps;
using MelleVik.HELPERS.FabricationParts;
using MelleVik.HELPERS.Parameters;
using Plumbing = Autodesk.Revit.DB.Plumbing;
using MelleVik.HELPERS.Hangers.Substitutions;
using HangerWorks_OLD;
using HangerWorks_OLD.ObroLix_Code;
using Autodesk.Revit.UI;
using MelleVik.HELPERS.UIManagers.DrataZo;
using SydeNor.MepSystems;
using MelleVik.HELPERS.Hangers.SingleHanger.Calculations;
using SydeNor.ApplicationEntities.CalculationSettings;
using SydeNor.Factories.Strategy;
using HangerWorks_OLD.HangerAttachmentEngine.Calculations;
using MelleVik.HELPERS.Hangers.Attachments;
using MelleVik.HELPERS.Hangers.SingleHanger.Calculations.Models;

namespace MelleVik.HELPERS.Reports.Models
{
    /// <summary>
    /// Groups the upper chain of a hanger: anchor, the sloped offset to the support component, and
    /// the support itself.
    /// </summary>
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
    /// Adds the lower attachment that wraps the component, plus its elevation to the clamp top.
    /// </summary>
    internal class SingleHangerAttachmentCollection : HangerAttachmentCollection
    {
        public HangerComponent AttachmentComponent { get; set; } // lower attachment
        public double AttachmentElevationToClampTop { get; set; }
        public AttachmentInfo AttachmentInfo { get; set; }

    }

    /// <summary>
    /// Pairs a seismic support component with its engineering data.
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
