/*
 * Chooses a hanger assembly for the MEP runs held by one hanger definition in a Revit document and
 * records the parts picked for it. Three builders cover a single rod or strap, one hanger held by
 * two supports, and a multi-tier trapeze. Each one computes tier gravity loads from the runs,
 * traces a ray upward to find the structure and anchor elevation, and gets one candidate assembly
 * per seismic support configuration from the engineering calculations. It then walks those
 * candidates in order, sizes anchors and supports, adds seismic supports, and keeps the first
 * candidate that passes. The builders write support sizes, span and offsets back onto the shared
 * HangerDefinition, and the gravity-load calculation stores its result there as well, so these
 * calls change their input even when they return null.
 */
using Autodesk.Revit.DB;
using ObroLix.Hangers;
using BradeLia;
using BradeLia.Common.Enumerations;
using BradeLia.Logging;
using SydeNor.Data;
using SydeNor.MepSystems.Model;
using MelleVik.Commands;
using MelleVik.Common;
using MelleVik.HELPERS;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using MelleVik.MepSystems;
using static MelleVik.MepSystems.SeismicSupport;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.HELPERS.Models
{
    public static class HangerFamilyDetailsHelpers
    {
        /// <summary>
        /// Passed unchanged to both load calculations and to seismic support creation. It is a
        /// mutable static field, so changing it affects every later call in the process.
        /// </summary>
        private static double VerticalAngle = 45.0;

        /// <summary>
        /// Returns null when there is no connectable, when the system type is unknown, or when a
        /// duct is not round. Otherwise it sums the tier 1 gravity load, picks strap or rod, and
        /// locates the structure above. For each configuration it sizes anchor, support and
        /// attachment, then keeps the first configuration whose seismic supports can be added.
        /// hangerFamilyDetails is only filled when an assembly is returned.
        /// </summary>
        internal static HangerAssembly GetSingleHangerAssembly(Document document, ProjectSettings projectSettings, HangerDefinition hangerDefinition, IEnumerable<HangerDefinition> hangerDefinitions, SystemGraphCollection systemGraphCollection, RayTracer rayTracer, out HangerFamilyDetails hangerFamilyDetails)
        {
            hangerFamilyDetails = null;
            Element cutoffElevationElement = null;
            double gravityLoad = 0.0;
            // Each sizing call in the loop overwrites this and the other out locals. The loop
            // breaks on the accepted configuration, so the details get that configuration's
            // values.
            bool isHangerOverloaded = true;
            double seismicLongitudinalLoad = 0.0;
            double seismicTransverseLoad = 0.0;
            HangerComponent anchorComponent = null;
            HangerComponent attachmentComponent = null;
            HangerComponent supportComponent = null;
            AnchorInfoBase anchor1Info = null;
            AttachmentInfo attachmentInfo = null;
            SupportInfo support1Info = null;
            HangerComponentType hangerComponentType = HangerComponentType.Unknown;
            HangerAssembly hangerAssembly = null;
            List<double> enabledRodDiameters = Standards.GetEnabledRodDiameters(document);
            double rodRecess = 0.0;
            double attachmentElevationToClampTop = 0.0;
            // Only the first connectable, in the dictionary's enumeration order, drives the
            // system-type checks and the strap rules. All connectables are still passed to the
            // load calculation below.
            ConnectableBase connectableBase = hangerDefinition.ConnectablesByTierDict.Values.SelectMany((List<IConnectable> c) => c).Cast<ConnectableBase>().FirstOrDefault();
            if (connectableBase == null)
            {
                return null;
            }
            // Any known system type passes except a duct that is not round. The direct cast
            // assumes that a duct-typed connectable is a DuctConnectable.
            if (connectableBase.SystemType == SystemType.Unknown || (connectableBase.SystemType == SystemType.Duct && ((DuctConnectable)connectableBase).DuctShape != DuctShape.Round))
            {
                return null;
            }
            // The single-support family is loaded before any sizing, so it is loaded even when no
            // configuration is accepted later.
            FamilyHelper.Load(document, "BRATERIO SVS", GlobalSettings.Instance.GetFamilyFileLocalPath(FamilyFileType.SingleSupportHanger), false);
            // A span of 0 puts the left rod point at the hanger location, so every point load
            // offset here is measured from the hanger itself.
            Dictionary<int, List<PointLoad>> pointLoadsByTierDict = CalculateHangerGravityLoads(document, projectSettings, hangerDefinition, hangerDefinitions, systemGraphCollection, 0.0);
            // Only tier 1 counts toward the hanger's gravity load, and a missing or empty tier 1
            // leaves it at 0. For example, tier 1 loads of 12.5 and 7.5 give 20.
            if (pointLoadsByTierDict.ContainsKey(1) && pointLoadsByTierDict[1].Any())
            {
                gravityLoad = pointLoadsByTierDict[1].Sum((PointLoad l) => l.Load);
            }
            HangerComponentType supportComponentType = HangerComponentType.Unknown;
            bool useStrap = projectSettings.SystemComponentRules.UseStrap(connectableBase);
            // -1 marks that no strap size applies. It is what the sizing calls receive when a rod
            // is used.
            double acceptableStrapWidth = -1.0;
            double acceptableStrapThickness = -1.0;
            if (useStrap)
            {
                supportComponentType = HangerComponentType.Strap;
                projectSettings.SystemComponentRules.GetAcceptableStrapProperties(connectableBase, out acceptableStrapWidth, out acceptableStrapThickness);
                // The strap width comes from the connectable's width. The helper also replaces
                // TierList with tiers lowered to the underside of the connectables.
                hangerDefinition.Width = adjustWidthAndElevationForStrap(hangerDefinition, connectableBase);
                // The location is moved down to the start of the first lowered tier, so the ray
                // trace below starts from that point. If there is no tier, the old Z is kept.
                hangerDefinition.Location = new XYZ(hangerDefinition.Location.X, hangerDefinition.Location.Y, hangerDefinition.TierList.FirstOrDefault()?.GetEndPoint(0)?.Z ?? hangerDefinition.Location.Z);
            }
            else
            {
                supportComponentType = HangerComponentType.Rod;
            }
            double maxRadius = 1.0 / 12.0;
            double maxDistance = 15.0;
            // Looks upward from the hanger location within the given radius and distance. A null
            // result, or a result with no element or point, makes GetLevelAndDeck fall back to the
            // deck cutoff or a fixed height above the location.
            RayTracerResult rayTracerResult = rayTracer.FindNearestPointOnElementAbovePoint(hangerDefinition.Location, maxRadius, maxDistance);
            double anchorElevation;
            Deck deck;
            Level levelAbove;
            GetLevelAndDeck(document, hangerDefinition, rayTracerResult?.NearestElement, rayTracerResult?.NearestPoint, out anchorElevation, out deck, out levelAbove);
            // The height ratio is anchorElevation divided by BuildingHeight. For example, an
            // anchor at 30 in a building 120 high gives 0.25. The seismic loads come back as out
            // values once, before the loop. The candidates are tried in the order the returned
            // collection enumerates them.
            foreach (KeyValuePair<SupportConfigs, HangerAssembly> item in EngineeringCalculations.GetLoadsForSingleHanger(hangerDefinition, hangerDefinitions, systemGraphCollection, 1.0, hangerDefinition.ConnectablesByTierDict.Values.SelectMany((List<IConnectable> c) => c).Cast<ConnectableBase>(), gravityLoad, projectSettings.IsEnableSeismicCalculations, anchorElevation / projectSettings.BuildingHeight, projectSettings.PreferCableSeismicSupports, projectSettings.SpectralAcceleration, VerticalAngle, out seismicLongitudinalLoad, out seismicTransverseLoad))
            {
                double fastenerRodRecess = 0.0;
                // The indexer requires these keys in HangerLoadsMap. A missing key throws rather
                // than skipping the configuration.
                double seismicAnchorTension = item.Value.HangerLoadsMap["Hanger Anchor Tension"];
                double supportTension = item.Value.HangerLoadsMap["Hanger Support Tension"];
                double rodZoneOfInfluenceRadius = 0.0;
                ElementId anchorId = ElementId.InvalidElementId;
                ElementId supportId = ElementId.InvalidElementId;
                ElementId attachmentId = ElementId.InvalidElementId;
                // For cable configurations this restricts enabledRodDiameters in place to catalog
                // rod sizes. The list is shared, so sizes removed for one configuration stay
                // removed for the later ones.
                FilterRodDiameters(document, enabledRodDiameters, item.Key, item.Value);
                // The steel path is taken only when the ray hit structural steel. Every other
                // case, including a null ray result, uses the concrete deck path, where the deck
                // may be null.
                if (rayTracerResult != null && rayTracerResult.IsStructuralSteel)
                {
                    // Compression is passed as its absolute value. gravityLoad goes by ref and is
                    // not reset per configuration, so any change the callee makes carries into the
                    // next configuration tried.
                    SupportFamilyDetails.GetSingleHangerInfoForStructuralSteel(projectSettings, document, hangerDefinition.TierList, hangerDefinition.Location, rayTracerResult, Math.Abs(item.Value.HangerLoadsMap["Hanger Support Compression"]), seismicAnchorTension, supportTension, connectableBase, anchorElevation, ref gravityLoad, out cutoffElevationElement, out fastenerRodRecess, out isHangerOverloaded, out rodZoneOfInfluenceRadius, out anchorComponent, out anchorId, out supportComponent, out supportId, out attachmentComponent, out attachmentId, out anchor1Info, out support1Info, out attachmentInfo, out rodRecess, out attachmentElevationToClampTop, out hangerComponentType, supportComponentType, acceptableStrapWidth, acceptableStrapThickness);
                }
                else
                {
                    SupportFamilyDetails.GetSingleHangerInfoForConcreteDeck(projectSettings, document, deck, hangerDefinition.TierList, hangerDefinition.Location, hangerDefinition.IsSeismic, levelAbove, Math.Abs(item.Value.HangerLoadsMap["Hanger Support Compression"]), seismicAnchorTension, supportTension, connectableBase, anchorElevation, ref gravityLoad, out cutoffElevationElement, out fastenerRodRecess, out isHangerOverloaded, out rodZoneOfInfluenceRadius, out anchorComponent, out anchorId, out supportComponent, out supportId, out attachmentComponent, out attachmentId, out anchor1Info, out support1Info, out attachmentInfo, out rodRecess, out attachmentElevationToClampTop, out hangerComponentType, supportComponentType, acceptableStrapWidth, acceptableStrapThickness);
                }
                // When no support was found, the definition keeps its earlier values, but the
                // symbol is still requested and the seismic check still runs.
                if (supportComponent != null)
                {
                    hangerDefinition.IsSingleHanger = true;
                    hangerDefinition.SupportDiameter1 = supportComponent.GetPropertyAsDouble(PropertyNameType.Diameter) / 12.0;
                    // addSeismicSupports reads SupportElevationOffset and SupportDiameter1 from
                    // the definition, so these must be set before that call.
                    hangerDefinition.SupportElevationOffset = attachmentElevationToClampTop;
                }
                // The symbol is stored on the candidate before the seismic check, so a rejected
                // candidate keeps the symbol built for it.
                item.Value.HangerSymbol = Standards.GetSingleHangerSymbol(document, projectSettings, hangerComponentType, anchorId, supportId, attachmentId, fastenerRodRecess, rodRecess, attachmentElevationToClampTop, rodZoneOfInfluenceRadius);
                // If no configuration passes, the method returns null, but the definition still
                // carries the last values written above.
                if (addSeismicSupports(document, projectSettings, item.Key, hangerDefinition, item.Value))
                {
                    hangerAssembly = item.Value;
                    break;
                }
            }
            if (hangerAssembly != null)
            {
                // The details capture the loads and parts from the accepted iteration, together
                // with the anchor elevation found before the loop.
                hangerFamilyDetails = new HangerFamilyDetails(HangerFamilyDetailsType.SingleHanger)
                {
                    cutoffElevationElement1 = cutoffElevationElement,
                    gravityLoad1 = gravityLoad,
                    isHangerOverloaded = isHangerOverloaded,
                    seismicLongitudinalLoad = seismicLongitudinalLoad,
                    seismicTransverseLoad = seismicTransverseLoad,
                    anchorComponent1 = anchorComponent,
                    attachmentComponent = attachmentComponent,
                    supportComponent1 = supportComponent,
                    anchor1Info = anchor1Info,
                    attachmentInfo = attachmentInfo,
                    support1Info = support1Info,
                    anchorElevation1 = anchorElevation
                };
            }
            return hangerAssembly;
        }

        /// <summary>
        /// Builds a hanger whose load hangs from two supports, one on each side. A round duct that
        /// allows a two-piece clamp gets the rod family with a lower attachment. Any other accepted
        /// system needs a strap, or the method returns null. The tier 1 load is split evenly
        /// between the sides. Each side is traced, sized and anchored on its own, and the first
        /// configuration that passes the seismic step is kept.
        /// </summary>
        internal static HangerAssembly GetSingleHangerDoubleSupportAssembly(Document document, ProjectSettings projectSettings, HangerDefinition hangerDefinition, IEnumerable<HangerDefinition> hangerDefinitions, SystemGraphCollection systemGraphCollection, RayTracer rayTracer, out HangerFamilyDetails hangerFamilyDetails)
        {
            hangerFamilyDetails = null;
            double gravityLoad = 0.0;
            double gravityLoad2 = 0.0;
            double seismicLongitudinalLoad = 0.0;
            double seismicTransverseLoad = 0.0;
            double anchorElevation = 0.0;
            double anchorElevation2 = 0.0;
            Element cutoffElevationElement = null;
            Element cutoffElevationElement2 = null;
            double rodSpan = 0.0;
            HangerComponent anchorComponent = null;
            HangerComponent anchorComponent2 = null;
            HangerComponent supportComponent = null;
            HangerComponent supportComponent2 = null;
            bool isHangerOverloaded = true;
            AnchorInfoBase anchor1Info = null;
            AnchorInfoBase anchor2Info = null;
            SupportInfo support1Info = null;
            SupportInfo support2Info = null;
            HangerComponent attachmentComponent = null;
            AttachmentInfo attachmentInfo = null;
            HangerAssembly hangerAssembly = null;
            ConnectableBase connectableBase = hangerDefinition.ConnectablesByTierDict.Values.SelectMany((List<IConnectable> c) => c).Cast<ConnectableBase>().FirstOrDefault();
            if (connectableBase == null)
            {
                return null;
            }
            // Unlike the single hanger, this also rejects conduit, and among ducts it rejects only
            // oval shapes. Rectangular ducts pass here and must then qualify for a strap.
            if (connectableBase.SystemType == SystemType.Unknown || connectableBase.SystemType == SystemType.Conduit || (connectableBase.SystemType == SystemType.Duct && (connectableBase as DuctConnectable).DuctShape.Equals(DuctShape.Oval)))
            {
                return null;
            }
            Dictionary<int, List<PointLoad>> pointLoadsByTierDict = CalculateHangerGravityLoads(document, projectSettings, hangerDefinition, hangerDefinitions, systemGraphCollection, 0.0);
            double totalGravityLoad = 0.0;
            // Only tier 1 is used, as in the single hanger. The attachment lookup below may still
            // change totalGravityLoad through ref.
            if (pointLoadsByTierDict.ContainsKey(1) && pointLoadsByTierDict[1].Any())
            {
                totalGravityLoad = pointLoadsByTierDict[1].Sum((PointLoad l) => l.Load);
            }
            List<double> acceptableRodDiameterListForAllTiers = new List<double>();
            ElementId lowerAttachmentId = ElementId.InvalidElementId;
            string familyName = string.Empty;
            HangerComponentType hangerComponentType = HangerComponentType.Unknown;
            // This rod branch needs all three conditions: a duct, a round shape, and TwoPieceClamp
            // among the component types the rules allow for this connectable.
            if (connectableBase.SystemType == SystemType.Duct && (connectableBase as DuctConnectable).DuctShape.Equals(DuctShape.Round) && projectSettings.SystemComponentRules.DetermineSingleHangerDoubleSupportHangerComponentTypes(connectableBase).Contains(HangerComponentType.TwoPieceClamp))
            {
                familyName = "BRATERIO DVS";
                hangerComponentType = HangerComponentType.Rod;
                FamilyHelper.Load(document, familyName, GlobalSettings.Instance.GetFamilyFileLocalPath(FamilyFileType.DoubleSupportHanger), false);
                double rodRecess = 0.0;
                HangerComponentType attachmentComponentType = HangerComponentType.Unknown;
                // The attachment lookup also fills the acceptable rod diameters, the attachment
                // part and rodSpan, and it may change totalGravityLoad. An invalid id means no
                // attachment fits, and the method stops with null.
                lowerAttachmentId = Standards.GetSingleHangerDoubleSupportLowerAttachmentElementId(document, projectSettings, hangerDefinition.ConnectablesByTierDict, ref totalGravityLoad, out acceptableRodDiameterListForAllTiers, out attachmentComponentType, out attachmentComponent, out rodRecess, out rodSpan, out attachmentInfo);
                if (lowerAttachmentId == ElementId.InvalidElementId)
                {
                    return null;
                }
            }
            else
            {
                // In the strap branch the acceptable rod diameter list stays empty. rodSpan is the
                // connectable's width, and the tiers are lowered by the helper. The hanger
                // location is not moved, unlike in the single hanger.
                if (!projectSettings.SystemComponentRules.UseStrap(connectableBase))
                {
                    return null;
                }
                familyName = "BRATERIO DST";
                hangerComponentType = HangerComponentType.Strap;
                FamilyHelper.Load(document, familyName, GlobalSettings.Instance.GetFamilyFileLocalPath(FamilyFileType.DoubleStrapHanger), false);
                rodSpan = adjustWidthAndElevationForStrap(hangerDefinition, connectableBase);
            }
            // Each side carries half the load. For example, a total of 40 gives 20 per side. Both
            // values are passed by ref below, so each side's callee can change its own half.
            gravityLoad = gravityLoad2 = totalGravityLoad / 2.0;
            double minimumRodExtension = projectSettings.MinimumRodExtension;
            double maxRadius = 1.0 / 12.0;
            double maxDistance = 15.0;
            // The left trace starts half the span from the location, along the horizontal vector
            // perpendicular to the run direction. With rodSpan 2, each side starts 1 away from the
            // location.
            RayTracerResult rayTracerResult = rayTracer.FindNearestPointOnElementAbovePoint(hangerDefinition.Location - XYZExtensions_Deprecated.PerpVector(hangerDefinition.Direction, XYZ.BasisZ) * (rodSpan / 2.0), maxRadius, maxDistance);
            Deck deck;
            Level levelAbove;
            GetLevelAndDeck(document, hangerDefinition, rayTracerResult?.NearestElement, rayTracerResult?.NearestPoint, out anchorElevation, out deck, out levelAbove);
            maxRadius = 1.0 / 12.0;
            maxDistance = 15.0;
            RayTracerResult rayTracerResult2 = rayTracer.FindNearestPointOnElementAbovePoint(hangerDefinition.Location + XYZExtensions_Deprecated.PerpVector(hangerDefinition.Direction, XYZ.BasisZ) * (rodSpan / 2.0), maxRadius, maxDistance);
            Deck deck2;
            Level levelAbove2;
            GetLevelAndDeck(document, hangerDefinition, rayTracerResult2?.NearestElement, rayTracerResult2?.NearestPoint, out anchorElevation2, out deck2, out levelAbove2);
            // Both maps have only the tier 1 key, with equal halves at this point. The height
            // ratio uses the higher of the two anchor elevations. For example, 28 and 30 give 30
            // divided by BuildingHeight.
            Dictionary<SupportConfigs, HangerAssembly> hangerAssembliesByConfig = EngineeringCalculations.GetLoadsForTrapezeHanger(hangerDefinition, hangerDefinitions, systemGraphCollection, 1.0, hangerDefinition.ConnectablesByTierDict.Values.SelectMany((List<IConnectable> c) => c).Cast<ConnectableBase>(), new Dictionary<int, double>
            {
                { 1, gravityLoad2 }
            }, new Dictionary<int, double>
            {
                { 1, gravityLoad }
            }, projectSettings.IsEnableSeismicCalculations, ((anchorElevation > anchorElevation2) ? anchorElevation : anchorElevation2) / projectSettings.BuildingHeight, projectSettings.PreferCableSeismicSupports, projectSettings.SpectralAcceleration, VerticalAngle, out seismicLongitudinalLoad, out seismicTransverseLoad);
            double acceptableStrapThickness;
            double acceptableStrapWidth;
            // The strap limits are fetched for both families and passed to every sizing call. The
            // rod family passes them as well.
            projectSettings.SystemComponentRules.GetAcceptableStrapProperties(connectableBase, out acceptableStrapWidth, out acceptableStrapThickness);
            foreach (KeyValuePair<SupportConfigs, HangerAssembly> item in hangerAssembliesByConfig)
            {
                double fastenerRodRecess = 0.0;
                // The left side reads the Left keys of HangerLoadsMap. A missing key throws.
                double seismicAnchorTension = item.Value.HangerLoadsMap["Left Hanger Anchor Tension"];
                double supportTension = item.Value.HangerLoadsMap["Left Hanger Support Tension"];
                bool isOverloaded = true;
                double rodZoneOfInfluenceRadius = 0.0;
                ElementId anchorId = ElementId.InvalidElementId;
                ElementId supportId = ElementId.InvalidElementId;
                // Only the left side filters the shared rod list. The right side reuses the same
                // list, including any cable-rod restriction made here.
                FilterRodDiameters(document, acceptableRodDiameterListForAllTiers, item.Key, item.Value);
                if (rayTracerResult != null && rayTracerResult.IsStructuralSteel)
                {
                    // anchorElevation and gravityLoad go by ref, so changes made for one
                    // configuration stay in place for the next one and for the details.
                    SupportFamilyDetails.GetSupportAndAnchorElementIdsForStructuralSteel(document, projectSettings, minimumRodExtension, 0.0, hangerDefinition.TierList, hangerDefinition.Location, rayTracerResult, acceptableRodDiameterListForAllTiers, Math.Abs(item.Value.HangerLoadsMap["Left Hanger Support Compression"]), seismicAnchorTension, supportTension, null, ref gravityLoad, ref anchorElevation, out cutoffElevationElement, out fastenerRodRecess, out isOverloaded, out rodZoneOfInfluenceRadius, out anchorComponent, out anchorId, out supportComponent, out supportId, out anchor1Info, out support1Info, false, hangerComponentType, acceptableStrapThickness, acceptableStrapWidth);
                }
                else
                {
                    SupportFamilyDetails.GetSupportAndAnchorElementIdsForConcreteDeck(document, projectSettings, minimumRodExtension, 0.0, deck, hangerDefinition.TierList, hangerDefinition.Location, hangerDefinition.IsSeismic, levelAbove, acceptableRodDiameterListForAllTiers, Math.Abs(item.Value.HangerLoadsMap["Left Hanger Support Compression"]), seismicAnchorTension, supportTension, null, ref gravityLoad, ref anchorElevation, out cutoffElevationElement, out fastenerRodRecess, out isOverloaded, out rodZoneOfInfluenceRadius, out anchorComponent, out anchorId, out supportComponent, out supportId, out anchor1Info, out support1Info, false, hangerComponentType, acceptableStrapThickness, acceptableStrapWidth);
                }
                double tradeSize = 0.0;
                // Setting this false before the seismic step makes addSeismicSupports read the
                // Left/Right longitudinal keys instead of the Back/Front single-hanger keys.
                hangerDefinition.IsSingleHanger = false;
                if (supportComponent != null)
                {
                    // A rod exposes Diameter, and a strap may expose MaterialThickness instead.
                    // Either value is stored in SupportDiameter1, which seismic support creation
                    // reads later.
                    if (supportComponent.DoesPropertyExist(PropertyNameType.Diameter))
                    {
                        hangerDefinition.SupportDiameter1 = supportComponent.GetPropertyAsDouble(PropertyNameType.Diameter) / 12.0;
                    }
                    else if (supportComponent.DoesPropertyExist(PropertyNameType.MaterialThickness))
                    {
                        hangerDefinition.SupportDiameter1 = supportComponent.GetPropertyAsDouble(PropertyNameType.MaterialThickness) / 12.0;
                    }
                }
                hangerDefinition.SupportSpan = rodSpan;
                hangerDefinition.SupportElevationOffset = 0.0;
                // For the rod family, the support offset is half the attachment's trade size after
                // dividing by 12. For example, a trade size of 6 gives 0.5 and an offset of 0.25.
                // For the strap family, tradeSize and the offset stay 0.
                if (familyName.Equals("BRATERIO DVS"))
                {
                    tradeSize = attachmentComponent.GetPropertyAsDouble(PropertyNameType.TradeSize) / 12.0;
                    hangerDefinition.SupportElevationOffset = tradeSize / 2.0;
                }
                double fastenerRodRecess2 = 0.0;
                // The right side repeats the left-side steps with its own loads, deck, level and
                // ray result. It is sized from the same rod diameter list.
                double seismicAnchorTension2 = item.Value.HangerLoadsMap["Right Hanger Anchor Tension"];
                double supportTension2 = item.Value.HangerLoadsMap["Right Hanger Support Tension"];
                bool isOverloaded2 = true;
                double rodZoneOfInfluenceRadius2 = 0.0;
                ElementId anchorId2 = ElementId.InvalidElementId;
                ElementId supportId2 = ElementId.InvalidElementId;
                if (rayTracerResult2 != null && rayTracerResult2.IsStructuralSteel)
                {
                    SupportFamilyDetails.GetSupportAndAnchorElementIdsForStructuralSteel(document, projectSettings, minimumRodExtension, 0.0, hangerDefinition.TierList, hangerDefinition.Location, rayTracerResult2, acceptableRodDiameterListForAllTiers, Math.Abs(item.Value.HangerLoadsMap["Right Hanger Support Compression"]), seismicAnchorTension2, supportTension2, null, ref gravityLoad2, ref anchorElevation2, out cutoffElevationElement2, out fastenerRodRecess2, out isOverloaded2, out rodZoneOfInfluenceRadius2, out anchorComponent2, out anchorId2, out supportComponent2, out supportId2, out anchor2Info, out support2Info, false, hangerComponentType, acceptableStrapThickness, acceptableStrapWidth);
                }
                else
                {
                    SupportFamilyDetails.GetSupportAndAnchorElementIdsForConcreteDeck(document, projectSettings, minimumRodExtension, 0.0, deck2, hangerDefinition.TierList, hangerDefinition.Location, hangerDefinition.IsSeismic, levelAbove2, acceptableRodDiameterListForAllTiers, Math.Abs(item.Value.HangerLoadsMap["Right Hanger Support Compression"]), seismicAnchorTension2, supportTension2, null, ref gravityLoad2, ref anchorElevation2, out cutoffElevationElement2, out fastenerRodRecess2, out isOverloaded2, out rodZoneOfInfluenceRadius2, out anchorComponent2, out anchorId2, out supportComponent2, out supportId2, out anchor2Info, out support2Info, false, hangerComponentType, acceptableStrapThickness, acceptableStrapWidth);
                }
                if (supportComponent2 != null)
                {
                    hangerDefinition.SupportDiameter2 = supportComponent2.GetPropertyAsDouble(PropertyNameType.Diameter) / 12.0;
                }
                // isHangerOverloaded starts true and stays true across configurations. It becomes false once
                // any configuration has both sides not overloaded.
                if (!isOverloaded && !isOverloaded2)
                {
                    isHangerOverloaded = false;
                }
                // The symbol combines both anchors, both supports, the lower attachment, rodSpan
                // and tradeSize. The family name chooses which family it is built from.
                item.Value.HangerSymbol = Standards.GetSingleHangerDoubleSupportSymbol(document, projectSettings, anchorId, anchorId2, supportId, supportId2, lowerAttachmentId, fastenerRodRecess, fastenerRodRecess2, minimumRodExtension, rodZoneOfInfluenceRadius, rodZoneOfInfluenceRadius2, rodSpan, tradeSize, familyName);
                if (addSeismicSupports(document, projectSettings, item.Key, hangerDefinition, item.Value))
                {
                    // For the strap family, a passing configuration is kept only when its
                    // TierInfoMap has no entries; otherwise the loop moves on to the next one. The
                    // rod family takes the first configuration that passes.
                    if (familyName.Equals("BRATERIO DST") || familyName.Equals("BRATERIO SST"))
                    {
                        if (!familyName.Equals("BRATERIO DST") && !familyName.Equals("BRATERIO SST"))
                        {
                            continue;
                        }
                        if (!item.Value.TierInfoMap.Count.Equals(0))
                        {
                            continue;
                        }
                    }
                    hangerAssembly = item.Value;
                    break;
                }
            }
            if (hangerAssembly != null)
            {
                // The details are built only for the accepted configuration and hold both sides'
                // loads, elevations and parts.
                hangerFamilyDetails = new HangerFamilyDetails(HangerFamilyDetailsType.SingleHangerDoubleSupport)
                {
                    gravityLoad1 = gravityLoad,
                    gravityLoad2 = gravityLoad2,
                    seismicLongitudinalLoad = seismicLongitudinalLoad,
                    seismicTransverseLoad = seismicTransverseLoad,
                    anchorElevation1 = anchorElevation,
                    anchorElevation2 = anchorElevation2,
                    cutoffElevationElement1 = cutoffElevationElement,
                    cutoffElevationElement2 = cutoffElevationElement2,
                    rodSpan = rodSpan,
                    anchorComponent1 = anchorComponent,
                    anchorComponent2 = anchorComponent2,
                    supportComponent1 = supportComponent,
                    supportComponent2 = supportComponent2,
                    isHangerOverloaded = isHangerOverloaded,
                    anchor1Info = anchor1Info,
                    anchor2Info = anchor2Info,
                    support1Info = support1Info,
                    support2Info = support2Info,
                    attachmentComponent = attachmentComponent,
                    attachmentInfo = attachmentInfo
                };
            }
            return hangerAssembly;
        }

        /// <summary>
        /// Returns the connectable's width unchanged. As a side effect it replaces TierList: each
        /// tier keeps its end X and Y but drops each end to the lowest outer point of that tier's
        /// elements at that end. Every tier needs an entry in ConnectablesByTierDict at its 1-based
        /// position.
        /// </summary>
        private static double adjustWidthAndElevationForStrap(HangerDefinition hangerDefinition, ConnectableBase connectable)
        {
            double displayedStrapWidth = connectable.Width;
            List<Line> loweredTierList = new List<Line>();
            foreach (Line tier in hangerDefinition.TierList)
            {
                // Tier keys are 1-based positions in TierList, which is how ConnectablesByTierDict
                // is keyed.
                int tierKey = hangerDefinition.TierList.IndexOf(tier) + 1;
                List<Element> elements = hangerDefinition.ConnectablesByTierDict[tierKey].ToList().OfType<ConnectableBase>().ToList()
                    .Select((ConnectableBase p) => p.Element)
                    .ToList();
                XYZ startPoint = tier.GetEndPoint(0);
                XYZ endPoint = tier.GetEndPoint(1);
                // This takes the lowest of the height outer points at the start end. For example,
                // outer Z values of 10.2 and 9.8 give 9.8.
                double lowestStartZ = ObroLix.Hangers.HangerHelpers.GetOuterPoints(elements, startPoint, OuterPointsCalcOption.Height, false).OrderBy((XYZ p) => p.Z).FirstOrDefault().Z;
                double lowestEndZ = ObroLix.Hangers.HangerHelpers.GetOuterPoints(elements, endPoint, OuterPointsCalcOption.Height, false).OrderBy((XYZ p) => p.Z).FirstOrDefault().Z;
                XYZ lowestStartPoint = new XYZ(startPoint.X, startPoint.Y, lowestStartZ);
                XYZ lowestEndPoint = new XYZ(endPoint.X, endPoint.Y, lowestEndZ);
                loweredTierList.Add(Line.CreateBound(lowestStartPoint, lowestEndPoint));
            }
            // The lowered tiers replace the definition's list, so later load and seismic steps
            // measure attachment elevations from the lowered ends.
            hangerDefinition.TierList = loweredTierList;
            return displayedStrapWidth;
        }

        /// <summary>
        /// Builds a multi-tier trapeze. It fixes a rod span, has a minimum-cost strategy pick a
        /// strut per tier, and adds half of each strut's weight to each rod. It then traces upward
        /// at both rods and sizes both anchors and supports together for each configuration,
        /// optionally forcing equal rods. The first configuration that passes the seismic step is
        /// kept. The method returns null when the strategy finds no strut or a strut has no lower
        /// attachment.
        /// </summary>
        internal static HangerAssembly GetTrapezeHangerAssembly(Document document, ProjectSettings projectSettings, HangerDefinition hangerDefinition, IEnumerable<HangerDefinition> hangerDefinitions, SystemGraphCollection systemGraphCollection, RayTracer rayTracer, out HangerFamilyDetails hangerFamilyDetails)
        {
            hangerFamilyDetails = null;
            double rodSpan = 0.0;
            double anchorElevation = 0.0;
            double anchorElevation2 = 0.0;
            Element cutoffElevationElement = null;
            Element cutoffElevationElement2 = null;
            HangerComponent anchorComponent = null;
            HangerComponent anchorComponent2 = null;
            HangerComponent supportComponent = null;
            HangerComponent supportComponent2 = null;
            List<HangerComponent> lowerAttachmentComponents = new List<HangerComponent>();
            bool isLowerAttachmentOverloaded = true;
            bool isHangerOverloaded = true;
            double gravityLoad = 0.0;
            double gravityLoad2 = 0.0;
            double seismicLongitudinalLoad = 0.0;
            double seismicTransverseLoad = 0.0;
            double strutExtension = 0.0;
            AnchorInfoBase anchor1Info = null;
            AnchorInfoBase anchor2Info = null;
            SupportInfo support1Info = null;
            SupportInfo support2Info = null;
            IDictionary<int, StrutInfo> strutInfoDict = null;
            HangerAssembly hangerAssembly = null;
            // The sum of width, two rod gaps and two strut extensions is rounded to the cut
            // precision divided by 12, and then both extensions are taken off again. For example,
            // width 1.5, gap 0.125 and extension 0.25 sum to 2.25. A rounded value of 2.5 yields
            // rodSpan 2.0.
            rodSpan = ItemRecord.RoundUpToNearest(hangerDefinition.Width + 2.0 * projectSettings.MinimumRodGap + 2.0 * projectSettings.MinimumStrutExtension, projectSettings.StrutCutLengthPrecision / 12.0) - 2.0 * projectSettings.MinimumStrutExtension;
            // With a nonzero span, point load offsets are measured from the left rod point instead
            // of the hanger location.
            Dictionary<int, List<PointLoad>> pointLoadsByTierDict = CalculateHangerGravityLoads(document, projectSettings, hangerDefinition, hangerDefinitions, systemGraphCollection, rodSpan);
            string hangerFamilyName = string.Empty;
            Dictionary<string, FamilySymbolData> familySymbolDataDict = null;
            // The family is chosen by the number of loaded tiers, which is the count of the tier
            // dictionary.
            Standards.GetMultipleHangerFamilyInfo(document, pointLoadsByTierDict.Count, out hangerFamilyName, out familySymbolDataDict);
            MinimumCostSizingStrategy minimumCostSizingStrategy = new MinimumCostSizingStrategy(document);
            // The strategy can recompute loads for other spans through this function. Each call
            // also overwrites the definition's PointLoadsByTierDict.
            Func<double, Dictionary<int, List<PointLoad>>> calculateHangerGravityLoadsFunction = (double span) => CalculateHangerGravityLoads(document, projectSettings, hangerDefinition, hangerDefinitions, systemGraphCollection, span);
            // Keys run from 1 to the tier count, and every tier starts with single and double
            // struts both allowed.
            Dictionary<int, bool> onlyConsiderDoubleStrutByTierDict = new Dictionary<int, bool>();
            for (int i = 1; i <= pointLoadsByTierDict.Count; i++)
            {
                onlyConsiderDoubleStrutByTierDict.Add(i, value: false);
            }
            List<double> acceptableRodDiameterListForAllTiers = Standards.GetAcceptableRodDiameterListForAllTiers(document, projectSettings, hangerDefinition.ConnectablesByTierDict);
            // The strategy may change pointLoadsByTierDict and rodSpan through ref. An empty
            // result means no strut works for some tier, and the method returns null.
            Dictionary<int, MinimumCostSizingStrategy.StrutSelectionCriteria> optimalStrutCriteria = minimumCostSizingStrategy.GetOptimalStrutCriteriaForHangerLoads(calculateHangerGravityLoadsFunction, ref pointLoadsByTierDict, ref rodSpan, onlyConsiderDoubleStrutByTierDict, acceptableRodDiameterListForAllTiers);
            if (!optimalStrutCriteria.Any())
            {
                return null;
            }
            // The lower attachment is flagged as overloaded when any tier's chosen strut is
            // overloaded.
            isLowerAttachmentOverloaded = optimalStrutCriteria.Values.Any((MinimumCostSizingStrategy.StrutSelectionCriteria x) => x.IsOverloaded);
            List<ElementId> lowerAttachmentIds = new List<ElementId>();
            anchorElevation = 0.0;
            anchorElevation2 = 0.0;
            cutoffElevationElement = null;
            cutoffElevationElement2 = null;
            anchorComponent = null;
            anchorComponent2 = null;
            supportComponent = null;
            supportComponent2 = null;
            double lowerHalfSideLength = 0.0;
            // The extension is shared by all tiers and comes from the largest hole spacing among
            // the chosen struts.
            strutExtension = calculateStrutExtension(projectSettings, rodSpan, optimalStrutCriteria, document);
            Dictionary<int, double> gravityLoad1ByTierMap = new Dictionary<int, double>();
            Dictionary<int, double> gravityLoad2ByTierMap = new Dictionary<int, double>();
            strutInfoDict = new Dictionary<int, StrutInfo>();
            // For each tier this finds the lower attachment for its strut and adds half the
            // strut's weight over the full strut length to each rod's tier load.
            // lowerHalfSideLength is overwritten on each tier, so the last tier visited sets the
            // value used below.
            foreach (int key in optimalStrutCriteria.Keys)
            {
                double tierGravityLoad1 = optimalStrutCriteria[key].GravityLoad1;
                double tierGravityLoad2 = optimalStrutCriteria[key].GravityLoad2;
                HangerComponent strut = optimalStrutCriteria[key].Strut;
                ElementId multipleHangerLowerAttachmentElementId = Standards.GetMultipleHangerLowerAttachmentElementId(document, strut, out lowerHalfSideLength);
                if (multipleHangerLowerAttachmentElementId == ElementId.InvalidElementId)
                {
                    return null;
                }
                // The full strut length is the rod span plus an extension at each end. For
                // example, a span of 2.0 and an extension of 0.25 give 2.5, and a weight of 1.9
                // per unit then puts 2.375 on each rod.
                double span = strutExtension * 2.0 + rodSpan;
                double strutWeightPerRod = optimalStrutCriteria[key].Strut.Weight * span / 2.0;
                lowerAttachmentIds.Add(multipleHangerLowerAttachmentElementId);
                gravityLoad1ByTierMap.Add(key, tierGravityLoad1 + strutWeightPerRod);
                gravityLoad2ByTierMap.Add(key, tierGravityLoad2 + strutWeightPerRod);
                lowerAttachmentComponents.Add(strut);
                strutInfoDict.Add(key, optimalStrutCriteria[key].StrutInfo);
            }
            gravityLoad = gravityLoad1ByTierMap.Sum((KeyValuePair<int, double> l) => l.Value);
            gravityLoad2 = gravityLoad2ByTierMap.Sum((KeyValuePair<int, double> l) => l.Value);
            // The rod below the strut extends by the last tier's half side length plus the project
            // minimum.
            double rodExtension = lowerHalfSideLength + projectSettings.MinimumRodExtension;
            double maxRadius = 1.0 / 12.0;
            double maxDistance = 15.0;
            RayTracerResult rayTracerResult = rayTracer.FindNearestPointOnElementAbovePoint(hangerDefinition.Location - XYZExtensions_Deprecated.PerpVector(hangerDefinition.Direction, XYZ.BasisZ) * (rodSpan / 2.0), maxRadius, maxDistance);
            Deck deck;
            Level levelAbove;
            GetLevelAndDeck(document, hangerDefinition, rayTracerResult?.NearestElement, rayTracerResult?.NearestPoint, out anchorElevation, out deck, out levelAbove);
            maxRadius = 1.0 / 12.0;
            maxDistance = 15.0;
            RayTracerResult rayTracerResult2 = rayTracer.FindNearestPointOnElementAbovePoint(hangerDefinition.Location + XYZExtensions_Deprecated.PerpVector(hangerDefinition.Direction, XYZ.BasisZ) * (rodSpan / 2.0), maxRadius, maxDistance);
            Deck deck2;
            Level levelAbove2;
            GetLevelAndDeck(document, hangerDefinition, rayTracerResult2?.NearestElement, rayTracerResult2?.NearestPoint, out anchorElevation2, out deck2, out levelAbove2);
            // Unlike the two-support hanger, the per-tier maps here carry every tier's load plus
            // its strut weight.
            Dictionary<SupportConfigs, HangerAssembly> hangerAssembliesByConfig = EngineeringCalculations.GetLoadsForTrapezeHanger(hangerDefinition, hangerDefinitions, systemGraphCollection, 1.0, hangerDefinition.ConnectablesByTierDict.Values.SelectMany((List<IConnectable> c) => c).Cast<ConnectableBase>(), gravityLoad1ByTierMap, gravityLoad2ByTierMap, projectSettings.IsEnableSeismicCalculations, ((anchorElevation > anchorElevation2) ? anchorElevation : anchorElevation2) / projectSettings.BuildingHeight, projectSettings.PreferCableSeismicSupports, projectSettings.SpectralAcceleration, VerticalAngle, out seismicLongitudinalLoad, out seismicTransverseLoad);
            foreach (KeyValuePair<SupportConfigs, HangerAssembly> item in hangerAssembliesByConfig)
            {
                double fastenerRodRecess = 0.0;
                double rodZoneOfInfluenceRadius = 0.0;
                ElementId anchorId = ElementId.InvalidElementId;
                ElementId supportId = ElementId.InvalidElementId;
                // Cable configurations may narrow the shared rod list here. That narrowing, and
                // the clearing below, carry into later configurations.
                FilterRodDiameters(document, acceptableRodDiameterListForAllTiers, item.Key, item.Value);
                ElementId anchorId2;
                ElementId supportId2;
                double fastenerRodRecess2;
                double rodZoneOfInfluenceRadius2;
                // One call sizes both sides. isHangerOverloaded, both anchor elevations and both
                // gravity loads go by ref, so their values carry across configurations.
                Standards.GetMultipleHangerAnchorAndSupportComponents(document, projectSettings, hangerDefinition.IsSeismic, item.Value.HangerLoadsMap, deck, deck2, rodExtension, rodSpan, rayTracerResult, rayTracerResult2, levelAbove, levelAbove2, acceptableRodDiameterListForAllTiers, hangerDefinition.TierList, hangerDefinition.Location, null, ref isHangerOverloaded, ref anchorElevation, ref anchorElevation2, ref gravityLoad, ref gravityLoad2, out anchor1Info, out anchor2Info, out fastenerRodRecess, out fastenerRodRecess2, out rodZoneOfInfluenceRadius, out rodZoneOfInfluenceRadius2, out cutoffElevationElement, out cutoffElevationElement2, out anchorId, out anchorId2, out supportId, out supportId2, out anchorComponent, out anchorComponent2, out supportComponent, out supportComponent2, out support1Info, out support2Info);
                double rodDiameter = 0.0;
                double rodDiameter2 = 0.0;
                string rodSteelType = null;
                string rodSteelType2 = null;
                // Diameters and steel types are read only when both supports exist. Otherwise they
                // stay 0 and null, and the equal-rod rule below is skipped.
                if (supportComponent != null && supportComponent2 != null)
                {
                    rodDiameter = supportComponent.GetPropertyAsDouble(PropertyNameType.Diameter);
                    rodDiameter2 = supportComponent2.GetPropertyAsDouble(PropertyNameType.Diameter);
                    rodSteelType = supportComponent.GetPropertyAsString(PropertyNameType.SteelType);
                    rodSteelType2 = supportComponent2.GetPropertyAsString(PropertyNameType.SteelType);
                }
                // When rods must match and differ in size or steel, the side with the higher yield
                // strength wins, and a tie goes to the left side. For example, left 0.375 at 36
                // and right 0.5 at 50 limit the list to 0.5 with the right side's steel, and both
                // sides are sized again.
                if (projectSettings.TrapezeRodsSizeSame && supportComponent != null && supportComponent2 != null && (rodDiameter != rodDiameter2 || rodSteelType != rodSteelType2))
                {
                    double chosenRodDiameter = 0.0;
                    string steelType = null;
                    double yieldStrength = supportComponent.GetPropertyAsDouble(PropertyNameType.YieldStrength);
                    double yieldStrength2 = supportComponent2.GetPropertyAsDouble(PropertyNameType.YieldStrength);
                    chosenRodDiameter = rodDiameter;
                    steelType = rodSteelType;
                    if (yieldStrength2 > yieldStrength)
                    {
                        chosenRodDiameter = rodDiameter2;
                        steelType = rodSteelType2;
                    }
                    acceptableRodDiameterListForAllTiers.Clear();
                    acceptableRodDiameterListForAllTiers.Add(chosenRodDiameter);
                    Standards.GetMultipleHangerAnchorAndSupportComponents(document, projectSettings, hangerDefinition.IsSeismic, item.Value.HangerLoadsMap, deck, deck2, rodExtension, rodSpan, rayTracerResult, rayTracerResult2, levelAbove, levelAbove2, acceptableRodDiameterListForAllTiers, hangerDefinition.TierList, hangerDefinition.Location, steelType, ref isHangerOverloaded, ref anchorElevation, ref anchorElevation2, ref gravityLoad, ref gravityLoad2, out anchor1Info, out anchor2Info, out fastenerRodRecess, out fastenerRodRecess2, out rodZoneOfInfluenceRadius, out rodZoneOfInfluenceRadius2, out cutoffElevationElement, out cutoffElevationElement2, out anchorId, out anchorId2, out supportId, out supportId2, out anchorComponent, out anchorComponent2, out supportComponent, out supportComponent2, out support1Info, out support2Info);
                }
                // Each side writes its own diameter. Span, offset and the single-hanger flag are
                // written by whichever support exists.
                if (supportComponent != null)
                {
                    hangerDefinition.IsSingleHanger = false;
                    hangerDefinition.SupportDiameter1 = supportComponent.GetPropertyAsDouble(PropertyNameType.Diameter) / 12.0;
                    hangerDefinition.SupportElevationOffset = 0.0;
                    hangerDefinition.SupportSpan = rodSpan;
                }
                if (supportComponent2 != null)
                {
                    hangerDefinition.IsSingleHanger = false;
                    hangerDefinition.SupportDiameter2 = supportComponent2.GetPropertyAsDouble(PropertyNameType.Diameter) / 12.0;
                    hangerDefinition.SupportElevationOffset = 0.0;
                    hangerDefinition.SupportSpan = rodSpan;
                }
                double largerRodDiameter = Math.Max(rodDiameter, rodDiameter2) / 12.0;
                // The last argument is the last tier's lower half side length plus the larger rod
                // diameter read at the start of this iteration, divided by 12.
                item.Value.HangerSymbol = Standards.GetMultipleHangerSymbol(document, projectSettings, anchorId, anchorId2, supportId, supportId2, lowerAttachmentIds, familySymbolDataDict, hangerFamilyName, fastenerRodRecess, fastenerRodRecess2, rodExtension, rodZoneOfInfluenceRadius, rodZoneOfInfluenceRadius2, lowerHalfSideLength + largerRodDiameter);
                if (addSeismicSupports(document, projectSettings, item.Key, hangerDefinition, item.Value))
                {
                    hangerAssembly = item.Value;
                    break;
                }
            }
            if (hangerAssembly != null)
            {
                // Besides the shared load and part fields, the details keep the strut extension,
                // per-tier strut info and the struts chosen for each tier.
                hangerFamilyDetails = new HangerFamilyDetails(HangerFamilyDetailsType.TrapezeHanger)
                {
                    rodSpan = rodSpan,
                    anchorElevation1 = anchorElevation,
                    anchorElevation2 = anchorElevation2,
                    cutoffElevationElement1 = cutoffElevationElement,
                    cutoffElevationElement2 = cutoffElevationElement2,
                    anchorComponent1 = anchorComponent,
                    anchorComponent2 = anchorComponent2,
                    supportComponent1 = supportComponent,
                    supportComponent2 = supportComponent2,
                    isLowerAttachmentOverloaded = isLowerAttachmentOverloaded,
                    isHangerOverloaded = isHangerOverloaded,
                    gravityLoad1 = gravityLoad,
                    gravityLoad2 = gravityLoad2,
                    seismicLongitudinalLoad = seismicLongitudinalLoad,
                    seismicTransverseLoad = seismicTransverseLoad,
                    strutExtension = strutExtension,
                    anchor1Info = anchor1Info,
                    anchor2Info = anchor2Info,
                    support1Info = support1Info,
                    support2Info = support2Info,
                    strutInfoDict = strutInfoDict,
                    lowerAttachmentComponents = lowerAttachmentComponents
                };
            }
            return hangerAssembly;
        }

        /// <summary>
        /// Finds the level for the hit element: first the element's own level, then its reference
        /// level parameter, then the level above the hanger location. An exception is logged, and
        /// the level keeps whatever was assigned before it. The deck and anchor elevation then come
        /// from the other overload.
        /// </summary>
        internal static void GetLevelAndDeck(Document document, HangerDefinition hangerDefinition, Element nearestElement, XYZ nearestPoint, out double anchorElevation, out Deck deck, out Level levelAbove)
        {
            ProjectSettings projectSettings = ProjectSettings.Instance(document);
            bool hasHit = nearestElement != null && nearestPoint != null;
            levelAbove = null;
            try
            {
                // A level is taken from the element only when the trace hit both an element and a
                // point, and the element has a valid LevelId.
                levelAbove = ((!hasHit || !(nearestElement.LevelId != ElementId.InvalidElementId)) ? null : (document.GetElement(nearestElement.LevelId) as Level));
                if (levelAbove == null && hasHit && nearestElement.LevelId == ElementId.InvalidElementId)
                {
                    ElementId referenceLevelId = nearestElement?.get_Parameter(BuiltInParameter.INSTANCE_REFERENCE_LEVEL_PARAM)?.AsElementId();
                    if (referenceLevelId != null && referenceLevelId != ElementId.InvalidElementId)
                    {
                        levelAbove = document.GetElement(referenceLevelId) as Level;
                    }
                }
                if (levelAbove == null)
                {
                    levelAbove = new LevelHelper(document, projectSettings)?.GetLevelAbove(hangerDefinition.Location.Z);
                }
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
            }
            GetLevelAndDeck(document, hangerDefinition.Location, levelAbove, nearestElement, nearestPoint, out anchorElevation, out deck);
        }

        /// <summary>
        /// The anchor elevation is the hit point's Z when there is a hit. Otherwise it is the
        /// deck's cutoff elevation, or the location's Z plus 6.0 when there is no deck. For
        /// example, no hit and no deck at Z 10 gives 16. The deck is looked up even when there is a
        /// hit.
        /// </summary>
        internal static void GetLevelAndDeck(Document document, XYZ location, Level levelAbove, Element nearestElement, XYZ nearestPoint, out double anchorElevation, out Deck deck)
        {
            ProjectSettings projectSettings = ProjectSettings.Instance(document);
            bool hasHit = nearestElement != null && nearestPoint != null;
            deck = projectSettings.GetDeck(levelAbove, true);
            anchorElevation = ((!hasHit) ? ((deck != null) ? deck.CutoffProjectElevation : (location.Z + 6.0)) : nearestPoint.Z);
        }

        /// <summary>
        /// Adds seismic support info to each tier of the candidate for the given configuration and
        /// reports whether every attempted creation succeeded. Missing load keys skip that support,
        /// or the rest of that tier, without failing. It returns false when there is no level below
        /// or when a creation returns null. Configurations without a case add nothing and return
        /// true.
        /// </summary>
        private static bool addSeismicSupports(Document document, ProjectSettings projectSettings, SupportConfigs supportConfig, HangerDefinition hangerDefinition, HangerAssembly hangerAssembly)
        {
            LevelHelper levelHelper = new LevelHelper(document, projectSettings);
            // The anchor elevation here comes from the level above and its deck, not from the ray
            // trace. The fallback is the location plus 6.0.
            double anchorElevation = hangerDefinition.Location.Z + 6.0;
            Level levelAbove = levelHelper.GetLevelAbove(hangerDefinition.Location.Z);
            if (levelAbove != null)
            {
                Deck deck = projectSettings.GetDeck(levelAbove, true);
                if (deck != null)
                {
                    anchorElevation = deck.CutoffProjectElevation;
                }
            }
            Level levelBelow = levelHelper.GetLevelBelow(hangerDefinition.Location.Z);
            if (levelBelow == null)
            {
                return false;
            }
            // Elevations passed on are relative to the level below. For example, a deck cutoff at
            // 24 over a level at 12 gives 12.
            anchorElevation -= levelBelow.ProjectElevation;
            Reference planeReference = levelBelow.GetPlaneReference();
            // Creates one support info from the tier's loads and stores it under the given support
            // type, replacing any earlier entry. It reads SupportDiameter1 from the definition, so
            // the builders set that first. A null result makes it return false.
            Func<int, double, double, double, double, double, SupportTypes, bool> _addSeismicSupportInfo = delegate (int tierId, double attachmentElevation, double anchorShear, double anchorTension, double supportCompression, double supportTension, SupportTypes supportType)
            {
                SeismicSupportInfo seismicSupportInfo = SeismicSupportInfo.Create(projectSettings, document, hangerDefinition, anchorShear, anchorTension, hangerDefinition.Location.Z, hangerDefinition.SupportDiameter1, supportCompression, supportTension, anchorElevation, attachmentElevation, planeReference, VerticalAngle);
                if (seismicSupportInfo == null)
                {
                    return false;
                }
                hangerAssembly.TierInfoMap[tierId].SeismicSupportInfoMap[supportType] = seismicSupportInfo;
                return true;
            };
            switch (supportConfig)
            {
                case SupportConfigs.PerpendicularCable:
                    {
                        // The loop runs over as many tiers as TierInfoMap holds and indexes
                        // TierList by position, so TierList needs at least that many entries.
                        for (int i = 0; i < hangerAssembly.TierInfoMap.Values.Count; i++)
                        {
                            int tierId = i + 1;
                            double attachmentElevation = hangerDefinition.TierList[i].GetEndPoint(0).Z;
                            // The attachment elevation is the tier start Z plus the support
                            // offset, relative to the level below. For example, Z 14, offset 0.25
                            // and level 12 give 2.25.
                            attachmentElevation += hangerDefinition.SupportElevationOffset - levelBelow.ProjectElevation;
                            double anchorShear = 0.0;
                            double anchorTension = 0.0;
                            double supportCompression = 0.0;
                            double supportTension = 0.0;
                            // Transverse supports are added only for a positive transverse load. A
                            // missing Left or Right key makes continue skip the rest of the tier,
                            // longitudinal included.
                            if (hangerAssembly.SeismicTransverseLoad > 0.0)
                            {
                                if (!hangerAssembly.TierInfoMap.ContainsKey(tierId) || !hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Left Transverse Seismic Anchor Shear") || !hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Left Transverse Seismic Anchor Tension") || !hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Left Transverse Seismic Support Compression") || !hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Left Transverse Seismic Support Tension"))
                                {
                                    continue;
                                }
                                anchorShear = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Left Transverse Seismic Anchor Shear"];
                                anchorTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Left Transverse Seismic Anchor Tension"];
                                supportCompression = Math.Abs(hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Left Transverse Seismic Support Compression"]);
                                supportTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Left Transverse Seismic Support Tension"];
                                if (!_addSeismicSupportInfo(tierId, attachmentElevation, anchorShear, anchorTension, supportCompression, supportTension, SupportTypes.LeftTransverse))
                                {
                                    return false;
                                }
                                if (!hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Right Transverse Seismic Anchor Shear") || !hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Right Transverse Seismic Anchor Tension") || !hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Right Transverse Seismic Support Compression") || !hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Right Transverse Seismic Support Tension"))
                                {
                                    continue;
                                }
                                anchorShear = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Right Transverse Seismic Anchor Shear"];
                                anchorTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Right Transverse Seismic Anchor Tension"];
                                supportCompression = Math.Abs(hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Right Transverse Seismic Support Compression"]);
                                supportTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Right Transverse Seismic Support Tension"];
                                if (!_addSeismicSupportInfo(tierId, attachmentElevation, anchorShear, anchorTension, supportCompression, supportTension, SupportTypes.RightTransverse))
                                {
                                    return false;
                                }
                            }
                            // Longitudinal supports need a positive longitudinal load. A single
                            // hanger reads Back and then Front keys. Other hangers read Back Left,
                            // Back Right, Front Left and Front Right, each only when the one
                            // before it had all four keys.
                            if (hangerAssembly.SeismicLongitudinalLoad > 0.0)
                            {
                                if (hangerDefinition.IsSingleHanger)
                                {
                                    if (hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Longitudinal Seismic Anchor Shear") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Longitudinal Seismic Anchor Tension") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Longitudinal Seismic Support Compression") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Longitudinal Seismic Support Tension"))
                                    {
                                        anchorShear = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Longitudinal Seismic Anchor Shear"];
                                        anchorTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Longitudinal Seismic Anchor Tension"];
                                        supportCompression = Math.Abs(hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Longitudinal Seismic Support Compression"]);
                                        supportTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Longitudinal Seismic Support Tension"];
                                        if (!_addSeismicSupportInfo(tierId, attachmentElevation, anchorShear, anchorTension, supportCompression, supportTension, SupportTypes.BackLongitudinal))
                                        {
                                            return false;
                                        }
                                        if (hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Longitudinal Seismic Anchor Shear") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Longitudinal Seismic Anchor Tension") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Longitudinal Seismic Support Compression") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Longitudinal Seismic Support Tension"))
                                        {
                                            anchorShear = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Longitudinal Seismic Anchor Shear"];
                                            anchorTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Longitudinal Seismic Anchor Tension"];
                                            supportCompression = Math.Abs(hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Longitudinal Seismic Support Compression"]);
                                            supportTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Longitudinal Seismic Support Tension"];
                                            if (!_addSeismicSupportInfo(tierId, attachmentElevation, anchorShear, anchorTension, supportCompression, supportTension, SupportTypes.FrontLongitudinal))
                                            {
                                                return false;
                                            }
                                        }
                                    }
                                }
                                else if (hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Left Longitudinal Seismic Anchor Shear") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Left Longitudinal Seismic Anchor Tension") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Left Longitudinal Seismic Support Compression") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Left Longitudinal Seismic Support Tension"))
                                {
                                    anchorShear = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Left Longitudinal Seismic Anchor Shear"];
                                    anchorTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Left Longitudinal Seismic Anchor Tension"];
                                    supportCompression = Math.Abs(hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Left Longitudinal Seismic Support Compression"]);
                                    supportTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Left Longitudinal Seismic Support Tension"];
                                    if (!_addSeismicSupportInfo(tierId, attachmentElevation, anchorShear, anchorTension, supportCompression, supportTension, SupportTypes.BackLeftLongitudinal))
                                    {
                                        return false;
                                    }
                                    if (hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Right Longitudinal Seismic Anchor Shear") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Right Longitudinal Seismic Anchor Tension") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Right Longitudinal Seismic Support Compression") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Right Longitudinal Seismic Support Tension"))
                                    {
                                        anchorShear = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Right Longitudinal Seismic Anchor Shear"];
                                        anchorTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Right Longitudinal Seismic Anchor Tension"];
                                        supportCompression = Math.Abs(hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Right Longitudinal Seismic Support Compression"]);
                                        supportTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Right Longitudinal Seismic Support Tension"];
                                        if (!_addSeismicSupportInfo(tierId, attachmentElevation, anchorShear, anchorTension, supportCompression, supportTension, SupportTypes.BackRightLongitudinal))
                                        {
                                            return false;
                                        }
                                        if (hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Left Longitudinal Seismic Anchor Shear") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Left Longitudinal Seismic Anchor Tension") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Left Longitudinal Seismic Support Compression") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Left Longitudinal Seismic Support Tension"))
                                        {
                                            anchorShear = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Left Longitudinal Seismic Anchor Shear"];
                                            anchorTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Left Longitudinal Seismic Anchor Tension"];
                                            supportCompression = Math.Abs(hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Left Longitudinal Seismic Support Compression"]);
                                            supportTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Left Longitudinal Seismic Support Tension"];
                                            if (!_addSeismicSupportInfo(tierId, attachmentElevation, anchorShear, anchorTension, supportCompression, supportTension, SupportTypes.FrontLeftLongitudinal))
                                            {
                                                return false;
                                            }
                                            if (hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Right Longitudinal Seismic Anchor Shear") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Right Longitudinal Seismic Anchor Tension") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Right Longitudinal Seismic Support Compression") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Right Longitudinal Seismic Support Tension"))
                                            {
                                                anchorShear = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Right Longitudinal Seismic Anchor Shear"];
                                                anchorTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Right Longitudinal Seismic Anchor Tension"];
                                                supportCompression = Math.Abs(hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Right Longitudinal Seismic Support Compression"]);
                                                supportTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Right Longitudinal Seismic Support Tension"];
                                                if (!_addSeismicSupportInfo(tierId, attachmentElevation, anchorShear, anchorTension, supportCompression, supportTension, SupportTypes.FrontRightLongitudinal))
                                                {
                                                    return false;
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                // The perpendicular strut case adds only the left transverse support. For
                // longitudinal loads it adds only the back supports, never a front one.
                case SupportConfigs.PerpendicularStrut:
                    {
                        for (int k = 0; k < hangerAssembly.TierInfoMap.Values.Count; k++)
                        {
                            int tierId = k + 1;
                            double attachmentElevation = hangerDefinition.TierList[k].GetEndPoint(0).Z;
                            attachmentElevation += hangerDefinition.SupportElevationOffset - levelBelow.ProjectElevation;
                            double anchorShear = 0.0;
                            double anchorTension = 0.0;
                            double supportCompression = 0.0;
                            double supportTension = 0.0;
                            if (hangerAssembly.SeismicTransverseLoad > 0.0)
                            {
                                if (!hangerAssembly.TierInfoMap.ContainsKey(tierId) || !hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Left Transverse Seismic Anchor Shear") || !hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Left Transverse Seismic Anchor Tension") || !hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Left Transverse Seismic Support Compression") || !hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Left Transverse Seismic Support Tension"))
                                {
                                    continue;
                                }
                                anchorShear = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Left Transverse Seismic Anchor Shear"];
                                anchorTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Left Transverse Seismic Anchor Tension"];
                                supportCompression = Math.Abs(hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Left Transverse Seismic Support Compression"]);
                                supportTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Left Transverse Seismic Support Tension"];
                                if (!_addSeismicSupportInfo(tierId, attachmentElevation, anchorShear, anchorTension, supportCompression, supportTension, SupportTypes.LeftTransverse))
                                {
                                    return false;
                                }
                            }
                            if (hangerAssembly.SeismicLongitudinalLoad > 0.0)
                            {
                                if (hangerDefinition.IsSingleHanger)
                                {
                                    if (hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Longitudinal Seismic Anchor Shear") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Longitudinal Seismic Anchor Tension") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Longitudinal Seismic Support Compression") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Longitudinal Seismic Support Tension"))
                                    {
                                        anchorShear = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Longitudinal Seismic Anchor Shear"];
                                        anchorTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Longitudinal Seismic Anchor Tension"];
                                        supportCompression = Math.Abs(hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Longitudinal Seismic Support Compression"]);
                                        supportTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Longitudinal Seismic Support Tension"];
                                        if (!_addSeismicSupportInfo(tierId, attachmentElevation, anchorShear, anchorTension, supportCompression, supportTension, SupportTypes.BackLongitudinal))
                                        {
                                            return false;
                                        }
                                    }
                                }
                                else if (hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Left Longitudinal Seismic Anchor Shear") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Left Longitudinal Seismic Anchor Tension") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Left Longitudinal Seismic Support Compression") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Left Longitudinal Seismic Support Tension"))
                                {
                                    anchorShear = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Left Longitudinal Seismic Anchor Shear"];
                                    anchorTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Left Longitudinal Seismic Anchor Tension"];
                                    supportCompression = Math.Abs(hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Left Longitudinal Seismic Support Compression"]);
                                    supportTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Left Longitudinal Seismic Support Tension"];
                                    if (!_addSeismicSupportInfo(tierId, attachmentElevation, anchorShear, anchorTension, supportCompression, supportTension, SupportTypes.BackLeftLongitudinal))
                                    {
                                        return false;
                                    }
                                    if (hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Right Longitudinal Seismic Anchor Shear") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Right Longitudinal Seismic Anchor Tension") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Right Longitudinal Seismic Support Compression") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Right Longitudinal Seismic Support Tension"))
                                    {
                                        anchorShear = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Right Longitudinal Seismic Anchor Shear"];
                                        anchorTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Right Longitudinal Seismic Anchor Tension"];
                                        supportCompression = Math.Abs(hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Right Longitudinal Seismic Support Compression"]);
                                        supportTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Right Longitudinal Seismic Support Tension"];
                                        if (!_addSeismicSupportInfo(tierId, attachmentElevation, anchorShear, anchorTension, supportCompression, supportTension, SupportTypes.BackRightLongitudinal))
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
                case SupportConfigs.SplayedCable:
                case SupportConfigs.SplayedStrut:
                    {
                        // Splayed cases ignore the load signs and chain the diagonal keys from
                        // back-left to back-right to front-left to front-right. Each one is tried
                        // only when the one before it exists.
                        for (int m = 0; m < hangerAssembly.TierInfoMap.Values.Count; m++)
                        {
                            int tierId = m + 1;
                            double attachmentElevation = hangerDefinition.TierList[m].GetEndPoint(0).Z;
                            attachmentElevation += hangerDefinition.SupportElevationOffset - levelBelow.ProjectElevation;
                            double anchorShear = 0.0;
                            double anchorTension = 0.0;
                            double supportCompression = 0.0;
                            double supportTension = 0.0;
                            if (hangerAssembly.TierInfoMap.ContainsKey(tierId) && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Left Diagonal Seismic Anchor Shear") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Left Diagonal Seismic Anchor Tension") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Left Diagonal Seismic Support Compression") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Left Diagonal Seismic Support Tension"))
                            {
                                anchorShear = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Left Diagonal Seismic Anchor Shear"];
                                anchorTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Left Diagonal Seismic Anchor Tension"];
                                supportCompression = Math.Abs(hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Left Diagonal Seismic Support Compression"]);
                                supportTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Left Diagonal Seismic Support Tension"];
                                if (!_addSeismicSupportInfo(tierId, attachmentElevation, anchorShear, anchorTension, supportCompression, supportTension, SupportTypes.BackLeftDiagonal))
                                {
                                    return false;
                                }
                                if (hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Right Diagonal Seismic Anchor Shear") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Right Diagonal Seismic Anchor Tension") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Right Diagonal Seismic Support Compression") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Back Right Diagonal Seismic Support Tension"))
                                {
                                    anchorShear = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Right Diagonal Seismic Anchor Shear"];
                                    anchorTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Right Diagonal Seismic Anchor Tension"];
                                    supportCompression = Math.Abs(hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Right Diagonal Seismic Support Compression"]);
                                    supportTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Back Right Diagonal Seismic Support Tension"];
                                    if (!_addSeismicSupportInfo(tierId, attachmentElevation, anchorShear, anchorTension, supportCompression, supportTension, SupportTypes.BackRightDiagonal))
                                    {
                                        return false;
                                    }
                                    if (hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Left Diagonal Seismic Anchor Shear") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Left Diagonal Seismic Anchor Tension") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Left Diagonal Seismic Support Compression") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Left Diagonal Seismic Support Tension"))
                                    {
                                        anchorShear = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Left Diagonal Seismic Anchor Shear"];
                                        anchorTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Left Diagonal Seismic Anchor Tension"];
                                        supportCompression = Math.Abs(hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Left Diagonal Seismic Support Compression"]);
                                        supportTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Left Diagonal Seismic Support Tension"];
                                        if (!_addSeismicSupportInfo(tierId, attachmentElevation, anchorShear, anchorTension, supportCompression, supportTension, SupportTypes.FrontLeftDiagonal))
                                        {
                                            return false;
                                        }
                                        if (hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Right Diagonal Seismic Anchor Shear") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Right Diagonal Seismic Anchor Tension") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Right Diagonal Seismic Support Compression") && hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap.ContainsKey("Front Right Diagonal Seismic Support Tension"))
                                        {
                                            anchorShear = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Right Diagonal Seismic Anchor Shear"];
                                            anchorTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Right Diagonal Seismic Anchor Tension"];
                                            supportCompression = Math.Abs(hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Right Diagonal Seismic Support Compression"]);
                                            supportTension = hangerAssembly.TierInfoMap[tierId].SeismicLoadsMap["Front Right Diagonal Seismic Support Tension"];
                                            if (!_addSeismicSupportInfo(tierId, attachmentElevation, anchorShear, anchorTension, supportCompression, supportTension, SupportTypes.FrontRightDiagonal))
                                            {
                                                return false;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        break;
                    }
            }
            // Reached when no creation failed, including when some supports were skipped for
            // missing keys.
            return true;
        }

        /// <summary>
        /// Rebuilds a hanger definition from a placed hanger element and computes its tier loads.
        /// The connectables come from a fresh ConnectableHelper, and the direction is the
        /// instance's facing orientation. The only neighbor list is the definition itself, so any
        /// neighbor match can only be this hanger.
        /// </summary>
        internal static Dictionary<int, List<PointLoad>> CalculateHangerGravityLoads(this Element hangerElement, RayTracer rayTracer, double rodSpan = 0.0)
        {
            Document document = hangerElement.Document;
            ConnectableHelper connectableHelper = new ConnectableHelper(document, new List<Element>(), rayTracer);
            List<ConnectableBase> connectables = connectableHelper.systemGraphCollection.AllConnectableLists.SelectMany((List<ConnectableBase> p) => p).ToList();
            FamilyInstance familyInstance = hangerElement as FamilyInstance;
            XYZ direction = ((hangerElement is FamilyInstance familyInstance2) ? familyInstance2.FacingOrientation : null);
            XYZ location = (familyInstance.Location as LocationPoint)?.Point;
            XYZ coordForHanger = PlaceHanger.GetCoordForHanger(connectables, location, document);
            // A single connectable uses the single-connectable overload; zero or several use the
            // list overload.
            HangerDefinition hangerDefinition = ((connectables.Count != 1) ? PlaceHanger.GetHangerDefinition(connectableHelper, connectables, direction, coordForHanger) : PlaceHanger.GetHangerDefinition(connectableHelper, connectables.FirstOrDefault(), direction, coordForHanger));
            List<HangerDefinition> hangerDefinitions = new List<HangerDefinition> { hangerDefinition };
            return CalculateHangerGravityLoads(document, ProjectSettings.Instance(document), hangerDefinition, hangerDefinitions, connectableHelper.systemGraphCollection, rodSpan);
        }

        /// <summary>
        /// Computes the point loads for each tier by tributary weight along each connectable's run.
        /// The weight toward each neighboring hanger is halved, and it is counted whole when there
        /// is no neighbor on that side. Each load is placed at its offset along the tier from the
        /// left rod point. Processing stops at the first tier without connectables, and the result
        /// is also stored on the definition.
        /// </summary>
        internal static Dictionary<int, List<PointLoad>> CalculateHangerGravityLoads(Document document, ProjectSettings projectSettings, HangerDefinition hangerDefinition, IEnumerable<HangerDefinition> hangerDefinitions, SystemGraphCollection systemGraphCollection, double rodSpan)
        {
            Dictionary<int, List<PointLoad>> pointLoadsByTierDict = new Dictionary<int, List<PointLoad>>();
            for (int i = 0; i < hangerDefinition.TierList.Count; i++)
            {
                List<PointLoad> pointLoads = new List<PointLoad>();
                // The tier's unit direction, from its start point to its end point, is the axis
                // that offsets are measured on.
                XYZ tierDirection = (hangerDefinition.TierList[i].GetEndPoint(1) - hangerDefinition.TierList[i].GetEndPoint(0)).Normalize();
                // With rodSpan 0 this point is the hanger location itself.
                XYZ leftRodPoint = hangerDefinition.Location - rodSpan / 2.0 * tierDirection;
                // break, not continue: tiers after the first missing key get no entry, so the
                // result may have fewer tiers than TierList.
                if (!hangerDefinition.ConnectablesByTierDict.ContainsKey(i + 1))
                {
                    break;
                }
                foreach (ConnectableBase hangerConnectable in hangerDefinition.ConnectablesByTierDict[i + 1])
                {
                    // Finds the run that contains this connectable by UniqueId, and its index
                    // within that run.
                    List<ConnectableBase> connectables = systemGraphCollection.AllConnectableLists.FirstOrDefault((List<ConnectableBase> l) => l.Any((ConnectableBase c) => c.UniqueId == hangerConnectable.UniqueId));
                    int idx = connectables.FindIndex((ConnectableBase c) => c.UniqueId == hangerConnectable.UniqueId);
                    int previousIdx = -1;
                    XYZ startPoint = XYZ.Zero;
                    XYZ endPoint = XYZ.Zero;
                    XYZ segmentVector = XYZ.Zero;
                    XYZ partVector = XYZ.Zero;
                    double partFraction = 0.0;
                    double connectableLoad = 0.0;
                    double sideWeight = 0.0;
                    // A positive quarter-point offset later splits the connectable's load into two
                    // point loads.
                    double quarterPointOffsetForConnectable = Standards.GetQuarterPointOffsetForConnectable(hangerConnectable);
                    startPoint = connectables[idx].ConnectionStartPoint;
                    endPoint = connectables[idx].ConnectionEndPoint;
                    HangerDefinition previousHangerDefinition = Standards.GetPreviousHangerDefinition(hangerDefinition, hangerDefinitions, connectables, idx, startPoint, out previousIdx, Standards.LoadType.Gravity);
                    // When the previous hanger is on this same connectable, the side weight is the
                    // part of its weight between the two hangers. The fraction is the distance
                    // between them along the segment over the segment's length. For example, 4
                    // along a segment of length 10 gives 0.4.
                    if (previousHangerDefinition != null && idx == previousIdx)
                    {
                        startPoint = connectables[previousIdx].ConnectionStartPoint;
                        endPoint = connectables[previousIdx].ConnectionEndPoint;
                        segmentVector = startPoint - endPoint;
                        partVector = previousHangerDefinition.Location - hangerDefinition.Location;
                        partFraction = Math.Abs(segmentVector.Normalize().DotProduct(partVector) / segmentVector.GetLength());
                        sideWeight += connectables[previousIdx].GetTotalWeight() * partFraction;
                    }
                    else
                    {
                        // A previous hanger on an earlier connectable contributes the part of that
                        // connectable from the hanger to its end point.
                        if (previousHangerDefinition != null)
                        {
                            XYZ previousStartPoint = connectables[previousIdx].ConnectionStartPoint;
                            XYZ previousEndPoint = connectables[previousIdx].ConnectionEndPoint;
                            segmentVector = previousStartPoint - previousEndPoint;
                            partVector = previousHangerDefinition.Location - previousEndPoint;
                            partFraction = Math.Abs(segmentVector.Normalize().DotProduct(partVector) / segmentVector.GetLength());
                            sideWeight += connectables[previousIdx].GetTotalWeight() * partFraction;
                        }
                        else if (connectables[idx].Connections.Count > 0)
                        {
                            Connection connection = (from c in connectables[idx].Connections
                                where c.Point.ToPoint().DistanceTo(startPoint) <= 0.0001
                                select c).FirstOrDefault();
                            if (connection != null)
                            {
                                ConnectableBase branchConnectable = systemGraphCollection.BranchConnectableDict.Values.FirstOrDefault((ConnectableBase c) => c.UniqueId.Equals(connection.Connectable2.UniqueId));
                                if (branchConnectable != null)
                                {
                                    sideWeight += branchConnectable.GetTotalWeight() / branchConnectable.GetConnectionPoints().Count;
                                }
                            }
                        }
                        // Connectables that lie wholly between the previous hanger's connectable
                        // and this one count in full. With previousIdx at -1 this starts at the
                        // run's first connectable.
                        for (int j = previousIdx + 1; j < idx; j++)
                        {
                            sideWeight += connectables[j].GetTotalWeight();
                        }
                        // This adds the part of this connectable from its start point to the
                        // hanger.
                        segmentVector = endPoint - startPoint;
                        partVector = hangerDefinition.Location - startPoint;
                        partFraction = Math.Abs(segmentVector.Normalize().DotProduct(partVector) / segmentVector.GetLength());
                        sideWeight += connectables[idx].GetTotalWeight() * partFraction;
                    }
                    // A side shared with a previous hanger is halved. For example, 20 becomes 10.
                    // With no previous hanger the whole side counts.
                    if (previousIdx == -1)
                    {
                        connectableLoad += sideWeight;
                    }
                    else
                    {
                        connectableLoad += sideWeight / 2.0;
                    }
                    // The same steps are repeated toward the next hanger. nextIdx stays at
                    // connectables.Count when there is none.
                    sideWeight = 0.0;
                    int nextIdx = connectables.Count;
                    startPoint = connectables[idx].ConnectionStartPoint;
                    endPoint = connectables[idx].ConnectionEndPoint;
                    HangerDefinition nextHangerDefinition = Standards.GetNextHangerDefinition(hangerDefinition, hangerDefinitions, connectables, idx, startPoint, out nextIdx, Standards.LoadType.Gravity);
                    // This mirrors the previous-side case. When both hangers sit on this
                    // connectable, it takes the fraction between them.
                    if (nextHangerDefinition != null && idx == nextIdx)
                    {
                        startPoint = connectables[nextIdx].ConnectionStartPoint;
                        endPoint = connectables[nextIdx].ConnectionEndPoint;
                        segmentVector = startPoint - endPoint;
                        partVector = hangerDefinition.Location - nextHangerDefinition.Location;
                        partFraction = Math.Abs(segmentVector.Normalize().DotProduct(partVector) / segmentVector.GetLength());
                        sideWeight += connectables[nextIdx].GetTotalWeight() * partFraction;
                    }
                    else
                    {
                        // A next hanger on a later connectable contributes the part of that
                        // connectable from its start point to the hanger.
                        if (nextHangerDefinition != null)
                        {
                            XYZ nextStartPoint = connectables[nextIdx].ConnectionStartPoint;
                            segmentVector = connectables[nextIdx].ConnectionEndPoint - nextStartPoint;
                            partVector = nextHangerDefinition.Location - nextStartPoint;
                            partFraction = Math.Abs(segmentVector.Normalize().DotProduct(partVector) / segmentVector.GetLength());
                            sideWeight += connectables[nextIdx].GetTotalWeight() * partFraction;
                        }
                        else if (connectables[idx].Connections.Count > 0)
                        {
                            Connection connection = (from c in connectables[idx].Connections
                                where c.Point.ToPoint().DistanceTo(endPoint) <= 0.0001
                                select c).FirstOrDefault();
                            if (connection != null)
                            {
                                ConnectableBase branchConnectable = systemGraphCollection.BranchConnectableDict.Values.FirstOrDefault((ConnectableBase c) => c.UniqueId.Equals(connection.Connectable2.UniqueId));
                                if (branchConnectable != null)
                                {
                                    sideWeight += branchConnectable.GetTotalWeight() / branchConnectable.GetConnectionPoints().Count;
                                }
                            }
                        }
                        // Connectables between this one and the next hanger's count in full, up to
                        // the run's end when there is no next hanger.
                        for (int j = idx + 1; j < nextIdx; j++)
                        {
                            sideWeight += connectables[j].GetTotalWeight();
                        }
                        // This adds the part of this connectable from the hanger to its end point.
                        segmentVector = startPoint - endPoint;
                        partVector = hangerDefinition.Location - endPoint;
                        partFraction = Math.Abs(segmentVector.Normalize().DotProduct(partVector) / segmentVector.GetLength());
                        sideWeight += connectables[idx].GetTotalWeight() * partFraction;
                    }
                    if (nextIdx == connectables.Count)
                    {
                        connectableLoad += sideWeight;
                    }
                    else
                    {
                        connectableLoad += sideWeight / 2.0;
                    }
                    // The offset is the projection of the connectable's start point on the tier
                    // axis, measured from the left rod point. For example, with the axis along X,
                    // a rod point at x 4 and a start at x 5.5 give 1.5.
                    double offset = tierDirection.DotProduct(startPoint - leftRodPoint);
                    // The load is split in half on either side of the offset. For example, 40 at
                    // 1.5 with a quarter offset of 0.5 gives 20 at 1.0 and 20 at 2.0.
                    if (quarterPointOffsetForConnectable > 0.0)
                    {
                        pointLoads.Add(new PointLoad(true, connectableLoad / 2.0, offset - quarterPointOffsetForConnectable));
                        pointLoads.Add(new PointLoad(true, connectableLoad / 2.0, offset + quarterPointOffsetForConnectable));
                        continue;
                    }
                    pointLoads.Add(new PointLoad(true, connectableLoad, offset));
                }
                // Each tier's loads are sorted by offset, so they run from the left rod toward the
                // right.
                pointLoadsByTierDict.Add(i + 1, pointLoads.OrderBy((PointLoad l) => l.Offset).ToList());
            }
            // The result overwrites the definition's loads on every call, so the most recent span
            // computed is the one that stays.
            hangerDefinition.PointLoadsByTierDict = pointLoadsByTierDict;
            return pointLoadsByTierDict;
        }

        /// <summary>
        /// For cable configurations only, this keeps only the rod sizes that match enabled Gripple
        /// seismic supports whose capacity covers the largest seismic support tension. The caller's
        /// list is changed in place.
        /// </summary>
        private static void FilterRodDiameters(Document document, List<double> acceptableRodDiameters, SupportConfigs supportConfig, HangerAssembly hangerAssembly)
        {
            if (supportConfig == SupportConfigs.SplayedCable || supportConfig == SupportConfigs.PerpendicularCable)
            {
                // Without tiers the largest tension is 0. A tier with none of the tension keys
                // gives -1. In both cases every enabled support in the matching catalog qualifies.
                double maxSupportTension = ((hangerAssembly.TierInfoMap == null || hangerAssembly.TierInfoMap.Count == 0) ? 0.0 : hangerAssembly.TierInfoMap.Values.Max((TierInfo t) => MaxSeismicSupportTensionOnTier(t)));
                SortedSet<double> catalogRodDiameters = new SortedSet<double>();
                foreach (HangerComponent seismicSupport in HangerComponentCatalogManager.Instance.GetEnabledComponentsWithOverridesAppliedOfType(document, new HangerComponentType[] { HangerComponentType.SeismicSupport }))
                {
                    // Only components whose catalog name matches exactly and whose capacity is at
                    // least the largest tension supply a rod size.
                    if (seismicSupport.Sheet.Catalog.Name == "Gripple" && seismicSupport.GetPropertyAsDouble(PropertyNameType.Capacity) >= maxSupportTension)
                    {
                        // The sorted set drops duplicate sizes and keeps them ascending.
                        catalogRodDiameters.Add(seismicSupport.GetPropertyAsDouble(PropertyNameType.RodDiameter));
                    }
                }
                // The intersection keeps only the original sizes that match a catalog size, in
                // ascending order. An empty list accepts every size, so it takes the catalog sizes,
                // and it is left as is when no size matches.
                List<double> keptRodDiameters = acceptableRodDiameters.Count == 0 ? catalogRodDiameters.ToList() : catalogRodDiameters.Intersect(acceptableRodDiameters).ToList();
                if (keptRodDiameters.Count > 0)
                {
                    acceptableRodDiameters.Clear();
                    acceptableRodDiameters.AddRange(keptRodDiameters);
                }
            }
        }

        /// <summary>
        /// Returns the largest of the twelve seismic support tension entries on the tier, counting
        /// a missing key as -1. A tier with none of the keys gives -1.
        /// </summary>
        private static double MaxSeismicSupportTensionOnTier(TierInfo tierInfo)
        {
            Func<Dictionary<string, double>, string, double> getTension = delegate (Dictionary<string, double> dict, string propertyName)
            {
                return dict.ContainsKey(propertyName) ? dict[propertyName] : (-1.0);
            };
            return Math.Max(getTension(tierInfo.SeismicLoadsMap, "Back Left Diagonal Seismic Support Tension"), Math.Max(getTension(tierInfo.SeismicLoadsMap, "Back Left Longitudinal Seismic Support Tension"), Math.Max(getTension(tierInfo.SeismicLoadsMap, "Back Longitudinal Seismic Support Tension"), Math.Max(getTension(tierInfo.SeismicLoadsMap, "Back Right Diagonal Seismic Support Tension"), Math.Max(getTension(tierInfo.SeismicLoadsMap, "Back Right Longitudinal Seismic Support Tension"), Math.Max(getTension(tierInfo.SeismicLoadsMap, "Front Left Diagonal Seismic Support Tension"), Math.Max(getTension(tierInfo.SeismicLoadsMap, "Front Left Longitudinal Seismic Support Tension"), Math.Max(getTension(tierInfo.SeismicLoadsMap, "Front Longitudinal Seismic Support Tension"), Math.Max(getTension(tierInfo.SeismicLoadsMap, "Front Right Diagonal Seismic Support Tension"), Math.Max(getTension(tierInfo.SeismicLoadsMap, "Front Right Longitudinal Seismic Support Tension"), Math.Max(getTension(tierInfo.SeismicLoadsMap, "Left Transverse Seismic Support Tension"), getTension(tierInfo.SeismicLoadsMap, "Right Transverse Seismic Support Tension"))))))))))));
        }

        /// <summary>
        /// Finds the strut overhang at each end. With a positive hole spacing, the span plus two
        /// minimum extensions is rounded to that spacing, and the excess over the span is split
        /// evenly. For example, span 2.0 and minimum 0.25 give 2.5. If that rounds to 3.0, the
        /// extension is 0.5.
        /// </summary>
        private static double calculateStrutExtension(ProjectSettings projectSettings, double rodSpan, Dictionary<int, MinimumCostSizingStrategy.StrutSelectionCriteria> optimalStrutCriteria, Document document)
        {
            double minimumStrutExtension = projectSettings.MinimumStrutExtension;
            if (optimalStrutCriteria.Values.Count > 0)
            {
                // The largest hole spacing among the chosen struts, divided by 12, sets the step.
                // With zero spacing or no struts the project minimum is returned.
                double holeSpacing = optimalStrutCriteria.Values.Max((MinimumCostSizingStrategy.StrutSelectionCriteria x) => x.HoleSpacing) / 12.0;
                if (holeSpacing > 0.0)
                {
                    return (Tolerance.RoundUpToNearest(rodSpan + 2.0 * minimumStrutExtension, holeSpacing) - rodSpan) / 2.0;
                }
            }
            return minimumStrutExtension;
        }
    }
}
