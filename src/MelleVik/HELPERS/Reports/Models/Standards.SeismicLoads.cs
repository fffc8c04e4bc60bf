using MelleVik.Common;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using SydeNor.Excel;
using SydeNor.MepSystems.Model;
using EvteRex.Extensions;

namespace MelleVik.HELPERS.Reports.Models
{
    internal partial class Standards
    {
        private static void GetGrippleSeismicSupportElementIds(
            ProjectSettings projectSettings,
            Document document,
            double supportTension,
            double length,
            double hangerRodDiameter,
            out HangerComponent upperHardwareComponent,
            out HangerComponent supportComponent,
            out HangerComponent lowerHardwareComponent,
            out EngineeringInfo.SupportInfo supportInfo,
            out ElementId upperHardwareElementId,
            out ElementId supportElementId,
            out ElementId lowerHardwareElementId)
        {
            upperHardwareComponent = null;
            supportComponent = null;
            lowerHardwareComponent = null;
            supportInfo = null;
            upperHardwareElementId = ElementId.InvalidElementId;
            supportElementId = ElementId.InvalidElementId;
            lowerHardwareElementId = ElementId.InvalidElementId;

            List<string> acceptableSeismicKits = EngineeringCalculations.GetAcceptableGrippleSeismicKits(
                hangerRodDiameter,
                length,
                supportTension);

            IEnumerable<HangerComponent> supportComponents = HangerComponentCatalogManager.Instance
                .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.SeismicSupport)
                .Where(c => acceptableSeismicKits.Contains(c.Name));

            // The cheapest kit wins. Labor minutes are converted to hours before the hourly rates
            // are applied. For example, cost 40 + 30 min × 60/h + 0 = 70. A tie keeps catalog
            // order.
            supportComponent = supportComponents
                .OrderBy(c => c.Cost + (c.FieldLabor / 60.0) * projectSettings.FieldLaborRate + (c.ShopLabor / 60.0) * projectSettings.ShopLaborRate)
                .FirstOrDefault();

            // With no acceptable enabled kit, every out value keeps the null or InvalidElementId
            // default set above.
            if (supportComponent != null)
            {
                Dictionary<string, HangerComponent> hangerComponentMap;
                Dictionary<string, ElementId> elementIdMap;
                GetNestedComponents(
                    document,
                    supportComponent,
                    out hangerComponentMap,
                    out elementIdMap);

                // All three nested parts must resolve in both maps before any out value is filled.
                // A partial kit leaves everything at its default.
                if (elementIdMap.ContainsKey(ParameterName.UpperHardwareType)
                    && hangerComponentMap.ContainsKey(ParameterName.UpperHardwareType)
                    && elementIdMap.ContainsKey(ParameterName.Support1)
                    && hangerComponentMap.ContainsKey(ParameterName.Support1)
                    && elementIdMap.ContainsKey(ParameterName.LowerHardwareType)
                    && hangerComponentMap.ContainsKey(ParameterName.LowerHardwareType))
                {
                    upperHardwareComponent = hangerComponentMap[ParameterName.UpperHardwareType];
                    upperHardwareElementId = elementIdMap[ParameterName.UpperHardwareType];
                    supportElementId = elementIdMap[ParameterName.Support1];
                    lowerHardwareComponent = hangerComponentMap[ParameterName.LowerHardwareType];
                    lowerHardwareElementId = elementIdMap[ParameterName.LowerHardwareType];

                    supportInfo = GetGrippleSeismicSupport(
                        length,
                        supportTension,
                        supportComponent.Name);
                }
            }
        }

        private static double GetSeismicSupportLength(
            Document document,
            double anchorElevation,
            double attachmentElevation,
            Reference planeReference,
            double verticalSupportAngle)
        {
            // A temporary instance is placed so that the family itself computes the cut length. It
            // is deleted before returning, which means this call must run inside an open
            // transaction.
            FamilySymbol seismicSupportFamilySymbol = FamilyHelper.Activate(document, "BRATERIO Seismic Support", "Default");

            // Create a temporary family instance for calculation purposes.
            FamilyInstance seismicSupportFamilyInstance = document.Create.NewFamilyInstance(
                planeReference,
                 XYZ.Zero,
                  XYZ.BasisX,
                seismicSupportFamilySymbol);

            seismicSupportFamilyInstance.LookupParameterAssert(ParameterName.Anchor1Elevation).SetParameterValueWithRetry(anchorElevation);
            seismicSupportFamilyInstance.LookupParameterAssert(ParameterName.Attachment1Elevation).SetParameterValueWithRetry(attachmentElevation);
            // The family parameter takes radians, while the angle argument is in degrees. For
            // example, 45° becomes about 0.785.
            seismicSupportFamilyInstance.LookupParameterAssert(ParameterName.VerticalSupportAngle).SetParameterValueWithRetry(verticalSupportAngle * (Math.PI / 180.0));
            // Regenerate is needed before reading the cut length, or the value would not yet
            // reflect the parameters just set.
            document.Regenerate();

            double lengthValue = seismicSupportFamilyInstance.LookupParameterAssert(ParameterName.Support1CutLength).AsDouble();

            document.Delete(seismicSupportFamilyInstance.Id);

            return lengthValue;
        }

        /// <summary>
        /// Will return the Height/4 or Width/4 if the connectable is a cable tray or a duct.
        /// Applies to any vertical bends / elbows.  If the connectable is not one of these, we return 0.
        /// This logic is specific to seismic.
        /// </summary>
        /// <param name="connectable">The connectable to check.</param>
        /// <returns>Either connectables (Height | Width)/4 if applicable, 0 otherwise.</returns>
        public static double GetQuarterPointOffsetForConnectable(ConnectableBase connectable)
        {
            // Only cable trays and oval or rectangular ducts get an offset. Round ducts, pipes and
            // unknown types fall through to 0.
            switch (connectable.SystemType)
            {
                case SystemType.CableTray:
                    if (connectable is CableTrayConnectable cableTrayConnectable)
                    {
                        // For example, a 24 in wide tray gives 6 in.
                        return cableTrayConnectable.Width / 4;
                    }
                    break;
                case SystemType.Duct:
                    if (connectable is DuctConnectable ductConnectable)
                    {
                        if (ductConnectable.DuctShape == DuctShape.Oval || ductConnectable.DuctShape == DuctShape.Rectangular)
                        {
                            return ductConnectable.Width / 4;
                        }
                    }
                    break;
                case SystemType.Unknown:
                default:
                    return 0.0;
            }

            return 0.0;
        }

        /// <summary>
        /// This methods returns seismic loads based on the hanger connectables.
        /// This is done by processing all the connectables per hanger, grouping by tier.
        /// </summary>
        /// <param name="hangerDefinition">The hanger definition to calculate on.</param>
        /// <param name="hangerDefinitions">The collection of all hanger definitions.  This is for reach/spanning calculations.</param>
        /// <param name="systemGraphCollection">The SystemGraphCollection object.</param>
        public static void CalculateHangerSeismicLoads(
            HangerDefinition hangerDefinition,
            IEnumerable<HangerDefinition> hangerDefinitions,
            SystemGraphCollection systemGraphCollection,
            out IDictionary<int, double> seismicLongitudinalLoadDict,
            out IDictionary<int, double> seismicTransverseLoadDict)
        {
            seismicLongitudinalLoadDict = new Dictionary<int, double>();
            seismicTransverseLoadDict = new Dictionary<int, double>();

            // Tier keys are 1-based (tierIndex + 1) to match ConnectablesByTierDict. Every tier
            // gets an entry, and it is 0.0 when that direction of bracing is not placed.
            for (int tierIndex = 0; tierIndex < hangerDefinition.TierList.Count; tierIndex++)
            {
                double longitudinalLoad = 0.0;
                if (hangerDefinition.IsPlaceLongitudinalSeismicSupport)
                {
                    longitudinalLoad = CalculateHangerSeismicLoad(
                        hangerDefinition,
                        hangerDefinitions,
                        systemGraphCollection,
                        tierIndex + 1,
                        true);
                }
                // Add throws on a duplicate key. The keys are unique here because each comes from
                // a distinct loop index.
                seismicLongitudinalLoadDict.Add(tierIndex + 1, longitudinalLoad);

                double transverseLoad = 0.0;
                if (hangerDefinition.IsPlaceTransverseSeismicSupport)
                {
                    transverseLoad = CalculateHangerSeismicLoad(
                        hangerDefinition,
                        hangerDefinitions,
                        systemGraphCollection,
                        tierIndex + 1,
                        false);
                }
                seismicTransverseLoadDict.Add(tierIndex + 1, transverseLoad);
            }
        }

        private static double CalculateHangerSeismicLoad(
            HangerDefinition hangerDefinition,
            IEnumerable<HangerDefinition> hangerDefinitions,
            SystemGraphCollection systemGraphCollection,
            int tierId,
            bool isSeismicLongitudinalLoad)
        {
            double totalLoad = 0.0;

            // Each connectable on this tier adds its own share of load. The tier key must exist in
            // ConnectablesByTierDict, or the indexer throws.
            foreach (ConnectableBase hangerConnectable in hangerDefinition.ConnectablesByTierDict[tierId])
            {
                // This tier range.
                List<ConnectableBase> thisTierRangeConnectables = systemGraphCollection
                    .AllConnectableLists
                    .FirstOrDefault(l => l.Any(c => c.UniqueId == hangerConnectable.UniqueId));
                int hangerConnectableIndex = thisTierRangeConnectables
                    .FindIndex(c => c.UniqueId.Equals(hangerConnectable.UniqueId));

                // ELBOW: Get the Tier Range Start Index, i.e. the first index after the elbow or start of range.
                int tierRangeStartIndex = 0;
                // GetRange(0, index) looks only at connectables before the hanger connectable, so
                // an elbow on the hanger connectable itself is never used as the start boundary.
                ConnectableBase startConnectableElbow = thisTierRangeConnectables
                    .GetRange(0, hangerConnectableIndex)
                    .LastOrDefault(c => c.FittingType.Equals(FittingType.Bend) || c.FittingType.Equals(FittingType.Elbow));

                if (startConnectableElbow != null)
                {
                    tierRangeStartIndex = thisTierRangeConnectables.IndexOf(startConnectableElbow) + 1;
                }

                // ELBOW: Get the Tier Range End Index, i.e. the last index before elbow, branch, or end of range.
                int tierRangeEndIndex = thisTierRangeConnectables.Count - 1;
                ConnectableBase relativeDirectionElbowConnectable = thisTierRangeConnectables
                    .GetRange(hangerConnectableIndex + 1, thisTierRangeConnectables.Count - hangerConnectableIndex - 1)
                    .FirstOrDefault(c => c.FittingType.Equals(FittingType.Bend) || c.FittingType.Equals(FittingType.Elbow));


                if (relativeDirectionElbowConnectable != null)
                {
                    tierRangeEndIndex = thisTierRangeConnectables.IndexOf(relativeDirectionElbowConnectable) - 1;
                }

                int previousTierIndex = -1;
                int nextTierIndex = -1;

                XYZ hangerConnectableStartPoint = XYZ.Zero;
                XYZ hangerConnectableEndPoint = XYZ.Zero;

                XYZ directionVector = XYZ.Zero;
                XYZ distanceVector = XYZ.Zero;

                double distanceVectorDotProductDirectionVector = 0.0;
                double load = 0.0;

                // The range runs from just after the last bend or elbow before the hanger
                // connectable to just before the first one after it. Loads therefore never cross a
                // change of direction.
                List<ConnectableBase> thisTierRange =
                    thisTierRangeConnectables.GetRange(tierRangeStartIndex, tierRangeEndIndex - tierRangeStartIndex + 1);
                hangerConnectableIndex = thisTierRange
                    .FindIndex(c => c.UniqueId.Equals(hangerConnectable.UniqueId));

                // Positions are taken inside the trimmed range, so from here on every index refers
                // to thisTierRange, not to the whole connectable list.
                hangerConnectableStartPoint = thisTierRange[hangerConnectableIndex].ConnectionStartPoint;
                hangerConnectableEndPoint = thisTierRange[hangerConnectableIndex].ConnectionEndPoint;

                HangerDefinition previousHangerDefinition = GetPreviousHangerDefinition(
                    hangerDefinition,
                    hangerDefinitions,
                    thisTierRange,
                    hangerConnectableIndex,
                    hangerConnectableStartPoint,
                    out previousTierIndex,
                    isSeismicLongitudinalLoad ? LoadType.LongitudinalSeismic : LoadType.TransverseSeismic);

                // Another primary hanger sits on the same connectable, so only the share of that
                // connectable lying between the two hangers counts. The dot product of the unit
                // direction with the hanger-to-hanger vector, divided by the connectable length,
                // gives that fraction. For example, a 10 ft run with hangers 4 ft apart gives 0.4
                // of its weight.
                if (previousHangerDefinition != null && hangerConnectableIndex == previousTierIndex)
                {
                    hangerConnectableStartPoint = thisTierRange[previousTierIndex].ConnectionStartPoint;
                    hangerConnectableEndPoint = thisTierRange[previousTierIndex].ConnectionEndPoint;
                    directionVector = hangerConnectableStartPoint - hangerConnectableEndPoint;
                    distanceVector = previousHangerDefinition.Location - hangerDefinition.Location;
                    // Math.Abs keeps the fraction positive whichever way the connectable was
                    // drawn. A zero-length connectable would make Normalize and the division
                    // meaningless, so connectables are expected to have distinct start and end
                    // points.
                    distanceVectorDotProductDirectionVector = Math.Abs(directionVector.Normalize().DotProduct(distanceVector) / directionVector.GetLength());

                    load += thisTierRange[previousTierIndex].GetTotalWeight() * distanceVectorDotProductDirectionVector;
                }
                else
                {
                    if (previousHangerDefinition != null)
                    {
                        // If there is another hanger on this connectable just calculate weight from location of hanger until the end or beginning of the connectable.
                        XYZ thisHangerTierConnectableStartPoint = thisTierRange[previousTierIndex].ConnectionStartPoint;
                        XYZ thisHangerTierConnectableEndPoint = thisTierRange[previousTierIndex].ConnectionEndPoint;
                        directionVector = thisHangerTierConnectableStartPoint - thisHangerTierConnectableEndPoint;
                        distanceVector = previousHangerDefinition.Location - thisHangerTierConnectableEndPoint;
                        distanceVectorDotProductDirectionVector = Math.Abs(directionVector.Normalize().DotProduct(distanceVector) / directionVector.GetLength());

                        load += thisTierRange[previousTierIndex].GetTotalWeight() * distanceVectorDotProductDirectionVector;
                    }
                    else
                    {
                        // Since this tier exists as is and does not belong to a range split by an elbow, we are going to add half the weight of the elbow.
                        if (startConnectableElbow != null)
                        {
                            // The elbow bounding the range is shared with the range on its other
                            // side, so each side takes half its weight.
                            load += startConnectableElbow.GetTotalWeight() / 2.0;
                        }

                        // If there are connections to the connectable, check if it is connected to a branch and add its share of the branch weight.
                        if (thisTierRange[hangerConnectableIndex].Connections.Count > 0)
                        {
                            // The connection nearest the connectable start is taken as the branch
                            // point on this side. Only a connectable found in
                            // BranchConnectableDict contributes.
                            Connection startConnection = thisTierRange[hangerConnectableIndex].Connections
                                .OrderBy(c => c.Point.ToPoint().DistanceTo(hangerConnectableStartPoint))
                                .FirstOrDefault();

                            ConnectableBase branchConnectable = systemGraphCollection
                                .BranchConnectableDict
                                .Values
                                .FirstOrDefault(c => c.UniqueId.Equals(startConnection.Connectable2.UniqueId));

                            if (branchConnectable != null)
                            {
                                // A branch's weight is split evenly over its connections. For
                                // example, a 90 lb tee with 3 connections adds 30 lb.
                                load += branchConnectable.GetTotalWeight() / branchConnectable.Connections.Count;
                            }
                        }
                    }
                    // Get the weight of the entire tier range from the defined start to the hanger connectable.
                    for (int i = previousTierIndex + 1; i < hangerConnectableIndex; i++)
                    {
                        load += thisTierRange[i].GetTotalWeight();
                    }

                    // Calculate the load up until the hanger location on the hanger connectable.
                    directionVector = hangerConnectableEndPoint - hangerConnectableStartPoint;
                    distanceVector = hangerDefinition.Location - hangerConnectableStartPoint;
                    distanceVectorDotProductDirectionVector = Math.Abs(directionVector.Normalize().DotProduct(distanceVector) / directionVector.GetLength());

                    load += thisTierRange[hangerConnectableIndex].GetTotalWeight() * distanceVectorDotProductDirectionVector;
                }

                // With no previous hanger (index -1), this hanger carries the whole span back to
                // the range start. When a neighbour exists, the span between them is shared and
                // each hanger takes half.
                if (previousTierIndex == -1)
                {
                    totalLoad += load;
                }
                else
                {
                    // Halving splits the span load evenly between this hanger and the previous
                    // one. For example, 200 lb between them adds 100 lb here.
                    totalLoad += (load / 2.0);
                }

                load = 0.0;
                // This resets to the "no next hanger" sentinel before the search overwrites it.
                nextTierIndex = thisTierRange.Count;

                // The start and end points are restored, because the previous-side branch above
                // may have replaced them with another connectable's points.
                hangerConnectableStartPoint = thisTierRange[hangerConnectableIndex].ConnectionStartPoint;
                hangerConnectableEndPoint = thisTierRange[hangerConnectableIndex].ConnectionEndPoint;

                HangerDefinition nextHangerDefinition = GetNextHangerDefinition(
                    hangerDefinition,
                    hangerDefinitions,
                    thisTierRange,
                    hangerConnectableIndex,
                    hangerConnectableStartPoint,
                    out nextTierIndex,
                    isSeismicLongitudinalLoad ? LoadType.LongitudinalSeismic : LoadType.TransverseSeismic);

                if (nextHangerDefinition != null && hangerConnectableIndex == nextTierIndex)
                {
                    hangerConnectableStartPoint = thisTierRange[nextTierIndex].ConnectionStartPoint;
                    hangerConnectableEndPoint = thisTierRange[nextTierIndex].ConnectionEndPoint;
                    directionVector = hangerConnectableStartPoint - hangerConnectableEndPoint;
                    distanceVector = hangerDefinition.Location - nextHangerDefinition.Location;
                    distanceVectorDotProductDirectionVector = Math.Abs(directionVector.Normalize().DotProduct(distanceVector) / directionVector.GetLength());

                    load += thisTierRange[nextTierIndex].GetTotalWeight() * distanceVectorDotProductDirectionVector;
                }
                else
                {
                    if (nextHangerDefinition != null)
                    {
                        // If there is another hanger on this connectable just calculate weight from location of hanger until the end or beginning of the connectable.
                        ConnectableBase thisHangerTierConnectable = thisTierRange[nextTierIndex];
                        XYZ thisHangerTierConnectableStartPoint = thisHangerTierConnectable.ConnectionStartPoint;
                        directionVector = thisHangerTierConnectable.ConnectionEndPoint - thisHangerTierConnectableStartPoint;
                        distanceVector = nextHangerDefinition.Location - thisHangerTierConnectableStartPoint;
                        distanceVectorDotProductDirectionVector = Math.Abs(directionVector.Normalize().DotProduct(distanceVector) / directionVector.GetLength());

                        load += thisHangerTierConnectable.GetTotalWeight() * distanceVectorDotProductDirectionVector;
                    }
                    else
                    {
                        // Since this tier exists as is and does not belong to a range split by an elbow, we are going to add half the weight of the elbow.
                        if (relativeDirectionElbowConnectable != null)
                        {
                            load += relativeDirectionElbowConnectable.GetTotalWeight() / 2.0;
                        }

                        // If there are connections to the connectable, check if it is connected to a branch and add its share of the branch weight.
                        if (thisTierRange[hangerConnectableIndex].Connections.Count > 0)
                        {
                            Connection endConnection = thisTierRange[hangerConnectableIndex]
                                .Connections
                                .OrderBy(c => c.Point.ToPoint().DistanceTo(hangerConnectableEndPoint))
                                .FirstOrDefault();

                            ConnectableBase branchConnectable = systemGraphCollection
                                .BranchConnectableDict
                                .Values
                                .FirstOrDefault(c => c.UniqueId.Equals(endConnection.Connectable2.UniqueId));

                            if (branchConnectable != null)
                            {
                                load += branchConnectable.GetTotalWeight() / branchConnectable.Connections.Count;
                            }
                        }
                    }
                    // Get the weight of the entire tier range from the defined start to the hanger connectable.
                    for (int i = hangerConnectableIndex + 1; i < nextTierIndex; i++)
                    {
                        load += thisTierRange[i].GetTotalWeight();
                    }

                    // Calculate the load up until the hanger location on the hanger connectable.
                    directionVector = hangerConnectableStartPoint - hangerConnectableEndPoint;
                    distanceVector = hangerDefinition.Location - hangerConnectableEndPoint;
                    distanceVectorDotProductDirectionVector = Math.Abs(directionVector.Normalize().DotProduct(distanceVector) / directionVector.GetLength());
                    load += thisTierRange[hangerConnectableIndex].GetTotalWeight() * distanceVectorDotProductDirectionVector;
                }

                // nextTierIndex keeps its default of thisTierRange.Count only when no next hanger
                // was found. In that case this hanger carries the whole span to the range end;
                // otherwise the span is halved with the next hanger.
                if (nextTierIndex == thisTierRange.Count)
                {
                    totalLoad += load;
                }
                else
                {
                    totalLoad += (load / 2.0);
                }
            }

            return totalLoad;
        }

        /// <summary>
        /// For a given hanger connectable in a tier range, this method will return the nextHangerConnectableIndex.
        /// First if there is another hanger on the tier range, that le us know nextHangerConnectableIndex is == hangerConnectableIndex.
        /// If there are not more hangers on this tier range, the nextHangerConnectableIndex is incremented and we try again.
        /// If ALL connectables are checked, and no hanger is found, we will return connectables.Count as nextHangerConnectableIndex.
        /// </summary>
        /// <param name="hangerDefinition">The current hanger definition.</param>
        /// <param name="hangerDefinitions">The collection of all hanger definitions.</param>
        /// <param name="connectables">The tier range connectables.</param>
        /// <param name="hangerConnectableIndex">The base for the search.</param>
        /// <param name="hangerConnectableStartPoint">The hanger connectable start point.</param>
        /// <param name="nextHangerConnectableIndex">The next hanger connectable index.  // failsafe is connectables.Count</param>
        /// <param name="loadType">The load type, Gravity by default.</param>
        /// <returns>The next hanger definition or null if one cannot be found.</returns>
        internal static HangerDefinition GetNextHangerDefinition(
            HangerDefinition hangerDefinition,
            IEnumerable<HangerDefinition> hangerDefinitions,
            List<ConnectableBase> connectables,
            int hangerConnectableIndex,
            XYZ hangerConnectableStartPoint,
            out int nextHangerConnectableIndex,
            LoadType loadType = LoadType.Gravity)
        {
            nextHangerConnectableIndex = connectables.Count;
            // Hangers in the same group are ordered by distance from this one, and the list is
            // skipped up to the first hanger on the same tier as this connectable.
            // ElementAtOrDefault(1) then takes the second primary hanger, because the first one
            // found is normally this hanger itself, at distance zero.
            HangerDefinition nextHangerDefinition = hangerDefinitions
                .Where(other => hangerDefinition.GroupId.Equals(other.GroupId))
                .OrderBy(other => hangerDefinition.Location.DistanceTo(other.Location))
                .SkipWhile(other => !hangerDefinition.TierDict[hangerConnectableIndex].Equals(other.TierDict[hangerConnectableIndex]))
                .Where(other => other.IsPrimaryHanger(loadType))
                .ElementAtOrDefault(1);

            if (nextHangerDefinition == null)
            {
                // As a fallback, the search walks forward and picks the first connectable whose
                // start point has a primary hanger on it. That index tells the caller where the
                // next hanger's span begins.
                for (int i = hangerConnectableIndex + 1; i < connectables.Count; i++)
                {
                    XYZ startPoint = connectables[i].ConnectionStartPoint;
                    nextHangerDefinition = hangerDefinitions
                        .Where(other => hangerDefinition.GroupId.Equals(other.GroupId))
                        .OrderBy(other => hangerDefinition.Location.DistanceTo(other.Location))
                        .FirstOrDefault(other => other.Location.IsAlmostEqualTo(startPoint) && other.IsPrimaryHanger(loadType));

                    if (nextHangerDefinition != null)
                    {
                        nextHangerConnectableIndex = i;
                        break;
                    }
                }
            }
            else
            {
                // A match from the first query lies on the same connectable, which the caller
                // detects by the index being equal.
                nextHangerConnectableIndex = hangerConnectableIndex;
            }
            return nextHangerDefinition;
        }

        /// <summary>
        /// For a given hanger connectable in a tier range, this method will return the previous hanger connectable index.
        /// First if there is another hanger on the tier range, that le us know previousHangerConnectableIndex is == hangerConnectableIndex.
        /// If there are not more hangers on this tier range, the previousHangerConnectableIndex is decremented and we try again.
        /// If ALL connectables are checked, and no hanger is found, we will return -1 as previousHangerConnectableIndex.
        /// </summary>
        /// <param name="hangerDefinition">The current hanger definition.</param>
        /// <param name="hangerDefinitions">The collection of all hanger definitions.</param>
        /// <param name="connectables">The tier range connectables.</param>
        /// <param name="hangerConnectableIndex">The base for the search.</param>
        /// <param name="hangerConnectableStartPoint">The hanger connectable start point.</param>
        /// <param name="previousHangerConnectableIndex">The previous hanger connectable index.  // failsafe is -1</param>
        /// <param name="loadType">The load type, Gravity by default.</param>
        /// <returns>The previous hanger definition or null if one cannot be found.</returns>
        internal static HangerDefinition GetPreviousHangerDefinition(
            HangerDefinition hangerDefinition,
            IEnumerable<HangerDefinition> hangerDefinitions,
            List<ConnectableBase> connectables,
            int hangerConnectableIndex,
            XYZ hangerConnectableStartPoint,
            out int previousHangerConnectableIndex,
            LoadType loadType = LoadType.Gravity)
        {
            previousHangerConnectableIndex = -1;
            // TakeWhile keeps the hangers nearer than the first one on this tier, and
            // LastOrDefault picks the farthest primary hanger among them.
            HangerDefinition previousHangerDefinition = hangerDefinitions
                .Where(other => hangerDefinition.GroupId.Equals(other.GroupId))
                .OrderBy(other => hangerDefinition.Location.DistanceTo(other.Location))
                .TakeWhile(other => !hangerDefinition.TierDict[hangerConnectableIndex].Equals(other.TierDict[hangerConnectableIndex]))
                .LastOrDefault(other => other.IsPrimaryHanger(loadType));

            if (previousHangerDefinition == null)
            {
                // The fallback walks backwards from the connectable before the hanger connectable.
                // -1 stays the "none found" sentinel that the caller tests for.
                for (int i = hangerConnectableIndex - 1; i >= 0; i--)
                {
                    XYZ startPoint = connectables[i].ConnectionStartPoint;
                    previousHangerDefinition = hangerDefinitions
                        .Where(other => hangerDefinition.GroupId.Equals(other.GroupId))
                        .OrderBy(other => hangerDefinition.Location.DistanceTo(other.Location))
                        .LastOrDefault(other => other.Location.IsAlmostEqualTo(startPoint) && other.IsPrimaryHanger(loadType));

                    if (previousHangerDefinition != null)
                    {
                        previousHangerConnectableIndex = i;
                        break;
                    }
                }
            }
            else
            {
                previousHangerConnectableIndex = hangerConnectableIndex;
            }
            return previousHangerDefinition;
        }

        /// <summary>
        /// Helper method to attain the underlying seismic components used in a composite seismic component.
        /// </summary>
        /// <param name="document">The document to search against.</param>
        /// <param name="hangerComponent">The composite hanger component.</param>
        /// <param name="hangerComponentMap">HangerComponents to return.</param>
        /// <param name="elementIdMap">ElementIds to return.</param>
        public static void GetNestedComponents(
            Document document,
            HangerComponent hangerComponent,
            out Dictionary<string, HangerComponent> hangerComponentMap,
            out Dictionary<string, ElementId> elementIdMap)
        {
            hangerComponentMap = new Dictionary<string, HangerComponent>();
            elementIdMap = new Dictionary<string, ElementId>();
            FamilySymbol familySymbol = FamilyHelper.Activate(
                document,
                hangerComponent.Family,
                "Default");
            string name = hangerComponent.Name;
            // The result of this first export is discarded. Only the second read below is used.
            ExcelHelper.ExportSheetByName(
                EmbeddedResource.GetResourceByName($"BIM_Resources_HW.Resources.ReferenceFiles.Types.{hangerComponent.Sheet.Catalog.Name}.xlsx"),
                hangerComponent.ComponentType.ToString());
            // The catalog row is matched on its "Part Number" column against the component name.
            // If no row matches, both maps are returned empty.
            Dictionary<string, object> componentRow = ExcelHelper.ExportSheetByName(
                EmbeddedResource.GetResourceByName($"BIM_Resources_HW.Resources.ReferenceFiles.Types.{hangerComponent.Sheet.Catalog.Name}.xlsx"),
                hangerComponent.ComponentType.ToString())
                .FirstOrDefault(x => x["Part Number"].ToString().Equals(name));

            if (componentRow != null)
            {
                foreach (KeyValuePair<string, object> column in componentRow)
                {
                    string parameterName = $"{column.Key}";
                    Parameter parameter = ParameterHelper.LookupParameter(familySymbol, parameterName, false);
                    // A nested part is written as three fields joined by '.' and '@'. It is only
                    // resolved when the family symbol has a parameter named after the column, and
                    // a value that splits into any other count is ignored.
                    if (column.Value.ToString().Contains("@") && parameter != null)
                    {
                        List<string> parts = column.Value.ToString()
                            .Split(new[] { '.', '@' }, StringSplitOptions.RemoveEmptyEntries)
                            .ToList();
                        if (parts.Count.Equals(3))
                        {
                            HangerComponent nestedComponent = HangerComponentCatalogManager.Instance.GetDefaultHangerComponent(parts[0], parts[1], parts[2]);
                            hangerComponentMap[parameterName] = nestedComponent;
                            Element element = GetHangerComponentElement(document, nestedComponent);
                            // The maps are keyed by parameter name, so a repeated column
                            // overwrites the earlier entry.
                            elementIdMap[parameterName] = element.Id;
                        }
                    }
                }
            }
        }
    }
}
