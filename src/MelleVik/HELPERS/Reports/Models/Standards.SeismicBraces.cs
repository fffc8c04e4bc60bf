using Autodesk.Revit.DB;
using BradeLia.Maths.Units;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using MelleVik.MepSystems;
using SydeNor.MepSystems.Model;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.HELPERS.Reports.Models
{
    internal partial class Standards
    {
        /// <summary>
        /// The rod diameters, in inches, of the enabled rods of the catalogs.
        /// </summary>
        internal static List<double> GetEnabledRodDiameters(Document document)
        {
            return HangerComponentCatalogManager.Instance.GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Rod)
                .Select(c => c.GetPropertyAsDouble(PropertyNameType.Diameter)).Distinct().OrderBy(d => d).ToList();
        }

        /// <summary>
        /// The rod diameters that the system component rules fix for the connectables of every
        /// tier of a multiple hanger. An empty list means any rod diameter is accepted.
        /// </summary>
        internal static List<double> GetAcceptableRodDiameterListForAllTiers(Document document, ProjectSettings projectSettings, Dictionary<int, List<IConnectable>> connectablesByTierDict)
        {
            return connectablesByTierDict.Values.SelectMany(c => c).OfType<ConnectableBase>()
                .SelectMany(c => projectSettings.SystemComponentRules.GetAcceptableRodDiameterList(c, true))
                .Distinct().OrderBy(d => d).ToList();
        }

        /// <summary>
        /// A cable kit carries tension only: its capacity comes from the kit workbook in pounds
        /// and is given in kilograms like the demand.
        /// </summary>
        internal static SupportInfo GetGrippleSeismicSupport(double length, double supportTension, string productCode)
        {
            double tensionCapacity = new Weight(EngineeringCalculations.GetGrippleSeismicKitTensionCapacity(productCode), BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);
            return new SupportInfo(-1, -1, -1, 0, 0, 0, 0, -1, -1, -1, -1, -1, -1, true, length, -1, -1, -1, -1, -1, -1, 0, supportTension, tensionCapacity, -1, -1, -1);
        }

        /// <summary>
        /// The kit type made of these parts, taken from the document or created from the kit's
        /// "Default" type. Null when any part is missing.
        /// </summary>
        internal static FamilySymbol GetGrippleSeismicKitSymbol(ProjectSettings projectSettings, Document document, ElementId anchorElementId, ElementId upperHardwareElementId, ElementId supportElementId, ElementId lowerHardwareElementId, string productCode)
        {
            if (anchorElementId == ElementId.InvalidElementId
                || upperHardwareElementId == ElementId.InvalidElementId
                || supportElementId == ElementId.InvalidElementId
                || lowerHardwareElementId == ElementId.InvalidElementId)
            {
                return null;
            }
            HangerFamilySymbolManager manager = HangerFamilySymbolManager.Create(projectSettings, document);
            FamilySymbol symbol = manager.GetExistingGrippleSeismicKitSymbol(anchorElementId, upperHardwareElementId, supportElementId, lowerHardwareElementId, productCode)
                ?? manager.CreateNewGrippleSeismicKitSymbol(anchorElementId, upperHardwareElementId, supportElementId, lowerHardwareElementId, productCode);
            if (symbol != null && !symbol.IsActive)
            {
                symbol.Activate();
            }
            return symbol;
        }

        /// <summary>
        /// Sizes a seismic brace for its loads (anchor, then support for the brace length the
        /// family computes) and returns its type: a BRATERIO support when it takes compression,
        /// a Gripple kit otherwise. Null when any part is not found.
        /// </summary>
        internal static FamilySymbol GetSeismicSupportSymbol(ProjectSettings projectSettings, Document document, double anchorShear, double anchorTension,
            double hangerAttachmentElevation, double hangerRodDiameter, double supportCompression, double supportTension,
            double anchorElevation, double attachmentElevation, Reference planeReference, double verticalSupportAngle,
            out HangerComponent anchorComponent, out HangerComponent upperHardwareComponent, out HangerComponent supportComponent,
            out HangerComponent lowerHardwareComponent, out AnchorInfoBase anchorInfo, out SupportInfo supportInfo)
        {
            upperHardwareComponent = null;
            supportComponent = null;
            lowerHardwareComponent = null;
            supportInfo = null;
            ElementId anchorElementId = GetAnchorElementId(projectSettings, document, anchorShear, anchorTension, hangerAttachmentElevation, hangerRodDiameter, out anchorComponent, out _, out anchorInfo);
            if (anchorElementId == ElementId.InvalidElementId)
            {
                return null;
            }
            double length = GetSeismicSupportLength(document, anchorElevation, attachmentElevation, planeReference, verticalSupportAngle);
            ElementId upperHardwareElementId, supportElementId, lowerHardwareElementId;
            if (supportCompression > 0)
            {
                HangerFamilySymbolManager.GetSeismicSupportElementIds(projectSettings, document, supportCompression, supportTension, length, hangerRodDiameter,
                    out upperHardwareComponent, out supportComponent, out lowerHardwareComponent, out supportInfo, out upperHardwareElementId, out supportElementId, out lowerHardwareElementId);
                return GetSeismicSupportSymbol(projectSettings, document, anchorElementId, upperHardwareElementId, supportElementId, lowerHardwareElementId);
            }
            GetGrippleSeismicSupportElementIds(projectSettings, document, supportTension, length, hangerRodDiameter,
                out upperHardwareComponent, out supportComponent, out lowerHardwareComponent, out supportInfo, out upperHardwareElementId, out supportElementId, out lowerHardwareElementId);
            return GetGrippleSeismicKitSymbol(projectSettings, document, anchorElementId, upperHardwareElementId, supportElementId, lowerHardwareElementId, supportComponent?.Name);
        }

        /// <summary>
        /// Where a brace of this type stands and how far it is turned about Z from the X axis.
        /// Left braces stand on the first rod, half the support span to the left of the hanger
        /// (as the sizing places it), right braces on the second rod; the others at the hanger.
        /// A brace reaches out along its local X: transverse braces away from the run, front and
        /// back braces along and against the run direction, diagonals halfway between.
        /// </summary>
        internal static void GetBracingAngleAndLocation(XYZ direction, XYZ location, SeismicSupport.SupportTypes supportType, double supportSpan, out XYZ braceLocation, out double angle)
        {
            XYZ along = new XYZ(direction.X, direction.Y, 0.0).Normalize();
            XYZ right = XYZExtensions_Deprecated.PerpVector(along, XYZ.BasisZ).Normalize();
            double side = 0.0;
            double forward = 0.0;
            switch (supportType)
            {
                case SeismicSupport.SupportTypes.LeftTransverse: side = -1.0; break;
                case SeismicSupport.SupportTypes.RightTransverse: side = 1.0; break;
                case SeismicSupport.SupportTypes.FrontLongitudinal: forward = 1.0; break;
                case SeismicSupport.SupportTypes.BackLongitudinal: forward = -1.0; break;
                case SeismicSupport.SupportTypes.FrontLeftLongitudinal: side = -1.0; forward = 1.0; break;
                case SeismicSupport.SupportTypes.FrontRightLongitudinal: side = 1.0; forward = 1.0; break;
                case SeismicSupport.SupportTypes.BackLeftLongitudinal: side = -1.0; forward = -1.0; break;
                case SeismicSupport.SupportTypes.BackRightLongitudinal: side = 1.0; forward = -1.0; break;
                case SeismicSupport.SupportTypes.FrontLeftDiagonal: side = -1.0; forward = 1.0; break;
                case SeismicSupport.SupportTypes.FrontRightDiagonal: side = 1.0; forward = 1.0; break;
                case SeismicSupport.SupportTypes.BackLeftDiagonal: side = -1.0; forward = -1.0; break;
                case SeismicSupport.SupportTypes.BackRightDiagonal: side = 1.0; forward = -1.0; break;
            }
            braceLocation = location + right * (side * supportSpan / 2.0);
            XYZ reach;
            switch (supportType)
            {
                case SeismicSupport.SupportTypes.LeftTransverse:
                case SeismicSupport.SupportTypes.RightTransverse:
                    reach = right * side;
                    break;
                case SeismicSupport.SupportTypes.FrontLeftDiagonal:
                case SeismicSupport.SupportTypes.FrontRightDiagonal:
                case SeismicSupport.SupportTypes.BackLeftDiagonal:
                case SeismicSupport.SupportTypes.BackRightDiagonal:
                    reach = (along * forward + right * side).Normalize();
                    break;
                default:
                    reach = along * forward;
                    break;
            }
            angle = XYZ.BasisX.AngleOnPlaneTo(reach, XYZ.BasisZ);
        }

        /// <summary>
        /// A transverse brace that stands off the hanger's centre (on a rod of a trapeze) must
        /// reach away from the hanger, not across the supported elements.
        /// </summary>
        private static bool ShouldTransverseBraceBeFlippedToOtherSide(HangerAttachment hangerAttachment, XYZ braceLocation, Transform familyTransform)
        {
            XYZ hangerLocation = hangerAttachment.CurrentLocation.Point;
            XYZ toHanger = new XYZ(hangerLocation.X - braceLocation.X, hangerLocation.Y - braceLocation.Y, 0.0);
            if (toHanger.GetLength() < 1.0 / 12.0)
            {
                return false;
            }
            return new XYZ(familyTransform.BasisX.X, familyTransform.BasisX.Y, 0.0).DotProduct(toHanger) > 0.0;
        }

        /// <summary>
        /// A downward Z basis means the brace hangs from a level plane that faces down.
        /// </summary>
        private static bool IsSeismicSupportUpsideDown(FamilyInstance familyInstance)
        {
            return familyInstance.GetTotalTransform().BasisZ.Z < 0;
        }
    }
}
