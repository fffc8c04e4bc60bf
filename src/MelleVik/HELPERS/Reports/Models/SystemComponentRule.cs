/*
 * Holds per-service hanger rules and uses them to choose hanger component types, rod diameters,
 * strap settings and the lower attachment for a connectable. Each query takes the first
 * SystemComponentRule in Rules whose service name, shape string and trade-size condition match the
 * connectable, so list order decides which of several overlapping rules applies. When no rule
 * matches, built-in defaults per system type are used. GetSingleHangerLowerAttachmentComponent
 * combines these: it takes the allowed types, filters the enabled catalog by size, load and rod
 * diameter, and returns the smallest, cheapest fit. The projectSettings given to the internal
 * constructor feeds the trade-size and cost lookups.
 */
using Autodesk.Revit.DB.Plumbing;
using MelleVik.HELPERS.Extensions;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;
using SydeNor.MepSystems;
using SydeNor.MepSystems.Model;
using HangerWorks_OLD.ObroLix_Code;
#region Revit Namespaces
using Autodesk.Revit.DB;
#endregion

namespace MelleVik.HELPERS.Reports.Models
{
    /// <summary>
    /// A rule for one service, shape and trade-size band, carrying the hanger types and rod or
    /// strap settings to use when it matches.
    /// </summary>
    public class SystemComponentRule
    {
        /// <summary>
        /// Creates the condition and list up front so Clone and callers can fill them directly; the
        /// empty ComponentShape matches connectables that are neither duct nor pipe, because
        /// GetConnectableShape returns an empty string for them.
        /// </summary>
        public SystemComponentRule()
        {
            ComponentSizeCondition = new ComponentSizeCondition();
            HangerComponentTypes = new List<HangerComponentType>();
            ComponentShape = string.Empty;
        }
        public string ComponentShape { get; set; }
        public ComponentSizeCondition ComponentSizeCondition { get; private set; }
        public bool ForceTrapeze { get; set; }
        public List<HangerComponentType> HangerComponentTypes { get; private set; }
        public double? RodDiameter { get; set; }
        public string ServiceName { get; set; }
        public double? StrapGauge { get; set; }
        public double? StrapWidth { get; set; }
        public bool UseStrap { get; set; }
        /// <summary>
        /// Returns an independent copy: the clone gets its own HangerComponentTypes list and its
        /// own ComponentSizeCondition with the four bounds copied field by field, so editing the
        /// clone's list or condition leaves this rule unchanged.
        /// </summary>
        public SystemComponentRule Clone()
        {
            var clone = new SystemComponentRule()
            {
                ComponentShape = this.ComponentShape,
                ForceTrapeze = this.ForceTrapeze,
                RodDiameter = this.RodDiameter,
                ServiceName = this.ServiceName,
                StrapGauge = this.StrapGauge,
                StrapWidth = this.StrapWidth,
                UseStrap = this.UseStrap
            };

            clone.HangerComponentTypes.AddRange(this.HangerComponentTypes);

            clone.ComponentSizeCondition.MaximumTradeSize = this.ComponentSizeCondition.MaximumTradeSize;
            clone.ComponentSizeCondition.MaximumTradeSizeOperator = this.ComponentSizeCondition.MaximumTradeSizeOperator;
            clone.ComponentSizeCondition.MinimumTradeSize = this.ComponentSizeCondition.MinimumTradeSize;
            clone.ComponentSizeCondition.MinimumTradeSizeOperator = this.ComponentSizeCondition.MinimumTradeSizeOperator;

            return clone;
        }
    }

    public class SystemComponentRules
    {
        private ProjectSettings projectSettings;

        public List<SystemComponentRule> Rules { get; private set; } = new List<SystemComponentRule>();


        internal SystemComponentRules(ProjectSettings projectSettings)
        {
            this.projectSettings = projectSettings;
            Rules = new List<SystemComponentRule>();

        }

        /// <summary>
        /// Leaves projectSettings unassigned; Rules still starts as an empty list from its
        /// initializer.
        /// </summary>
        public SystemComponentRules() { }

        /// <summary>
        /// Uses the trade size without insulation. For a multiple hanger only a matching rule with
        /// ForceTrapeze qualifies; for a single hanger any matching rule does. Returns a one-item
        /// list with the rule's rod diameter, or an empty list when no rule matches or the rule has
        /// no diameter.
        /// </summary>
        internal List<double> GetAcceptableRodDiameterList(ConnectableBase connectable, bool isMultipleHanger)
        {
            string serviceName = connectable.GetServiceName();
            double tradeSize = connectable.GetApparentTradeSize(projectSettings, false);

            var rule = Rules.FirstOrDefault(x => x.ServiceName == serviceName &&
                                                 x.ComponentShape == GetConnectableShape(connectable) &&
                                                 x.ComponentSizeCondition.AppliesTo(tradeSize) &&
                                                 ((isMultipleHanger && x.ForceTrapeze.Equals(true)) || !isMultipleHanger));

            if (rule != null)
            {
                if (rule.RodDiameter.HasValue)
                    return new List<double>(new double[] { rule.RodDiameter.Value });
            }

            return new List<double>();
        }

        /// <summary>
        /// Both outputs stay -1 unless the strap rule has UseStrap set and carries both a gauge and
        /// a width; one is never set without the other.
        /// </summary>
        public void GetAcceptableStrapProperties(ConnectableBase connectable, out double strapGauge, out double strapWidth)
        {
            strapGauge = -1;
            strapWidth = -1;

            var rule = GetStrapRuleForConnectable(connectable);
            if (rule != null && rule.UseStrap)
            {
                if (rule.StrapGauge.HasValue)
                {
                    if (rule.StrapWidth.HasValue)
                    {
                        strapGauge = rule.StrapGauge.Value;
                        strapWidth = rule.StrapWidth.Value;
                    }
                }
            }
        }

        internal HangerComponent GetSingleHangerLowerAttachmentComponent(Document document, ConnectableBase connectable, double tradeSize, double gravityLoad, double? rodDiameter = null)
        {
            HangerComponent lowerAttachmentComponent = null;

            // Plates and every non-round duct return null before the system mapping or catalog is
            // consulted.
            if (connectable.SystemType is SystemType.Plate || (connectable.SystemType == SystemType.Duct && ((DuctConnectable)connectable).DuctShape != DuctShape.Round))
            {
                return null; //We do not have plate lower attachments or rectangular trapeze lowers in the catalog
            }

            var systemMapping = SystemMappingManager.Instance(document).GetSystemMappingForElement(connectable.Element);
            if (systemMapping == null)
                return null;

            // An empty type set, for example from a ForceTrapeze rule, means no single lower
            // attachment applies.
            var possibleHangerComponentTypes = DetermineSingleHangerComponentTypes(connectable);
            if (!possibleHangerComponentTypes.Any())
                return null;

            //Default to searching For "Size" property, but this can be changed based on conditions below for PVC conduits and PVC pipes
            PropertyNameType lookupSystemSizeType = PropertyNameType.TradeSize;

            //If it is electrical conduit, figure out the material based on the mapping and update the lookup variable
            if (connectable.SystemType == SystemType.Conduit)
            {
                string material = systemMapping.Material;
                // Any material starting with "PVC" collapses to "PVC", so the lookup property
                // becomes SizePVC; Enum.Parse throws if "Size" plus the material names no
                // PropertyNameType member.
                if (material.StartsWith("PVC"))
                    material = "PVC"; //For sizing purposes, any type of PVC conduit should be looked up the same in the catalog
                lookupSystemSizeType = (PropertyNameType)Enum.Parse(typeof(PropertyNameType), "Size" + material);
            }
            else if (connectable.SystemType == SystemType.Pipe && possibleHangerComponentTypes.Contains(HangerComponentType.Clamp))
            {
                // Pipe hangers that may be clamps are sized by the SizePVC property instead of
                // TradeSize.
                lookupSystemSizeType = (PropertyNameType)Enum.Parse(typeof(PropertyNameType), "SizePVC");
            }

            IEnumerable<HangerComponent> sortedEnabledList;
            // The strap branch filters only by size and capacity; it skips the rod-diameter check
            // and the two-piece clamp exclusion applied in the other branch.
            if (UseStrap(connectable))
            {
                // Size is compared with the trade size rounded to four places, so 2.00004 becomes
                // 2.0 and a 2.0 component passes; capacity must cover the load plus the
                // component's own weight, e.g. a load of 150 and weight of 2 need a capacity of at
                // least 152.
                sortedEnabledList = HangerComponentCatalogManager.Instance.GetEnabledComponentsWithOverridesAppliedOfType(document, possibleHangerComponentTypes)
                                                     .Where(c => c.GetPropertyAsDouble(lookupSystemSizeType) >= Math.Round(tradeSize, 4) &&
                                                         c.Capacity >= gravityLoad + c.Weight)
                                                     .OrderBy(c => c.GetPropertyAsDouble(lookupSystemSizeType))
                                                     .ThenBy(c => c.GetCostWithLabor(projectSettings));
            }
            else
            {
                var hangerComponents = HangerComponentCatalogManager.Instance.GetEnabledComponentsWithOverridesAppliedOfType(document, possibleHangerComponentTypes);

                bool IsSizeAppropriate(HangerComponent hangerComponent)
                {
                    return hangerComponent.GetPropertyAsDouble(lookupSystemSizeType) >= Math.Round(tradeSize, 4);
                }

                bool IsWeightAppropriate(HangerComponent hangerComponent)
                {
                    return hangerComponent.Capacity >= gravityLoad + hangerComponent.Weight;
                }

                bool IsRodDiameterAppropriate(HangerComponent hangerComponent)
                {
                    // Without an explicit diameter the service rule decides through
                    // IsRodDiameterAcceptable; with one, the component's Diameter list must
                    // contain that exact value.
                    return !rodDiameter.HasValue && IsRodDiameterAcceptable(connectable, hangerComponent) ||
                           rodDiameter.HasValue && hangerComponent.GetPropertyAsDoubleList(PropertyNameType.Diameter).Contains(rodDiameter.Value);
                }
                sortedEnabledList = hangerComponents.Where(x => IsSizeAppropriate(x) && IsWeightAppropriate(x) && IsRodDiameterAppropriate(x) && IsClampNotTrapClevis(x))
                                      .OrderBy(x => x.GetPropertyAsDouble(lookupSystemSizeType))
                                      .ThenBy(x => x.GetCostWithLabor(projectSettings));
            }
            // After ordering by size and then by cost with labor, the first item is the smallest
            // fitting size and, within that size, the cheapest.
            lowerAttachmentComponent = sortedEnabledList.FirstOrDefault();
            if (lowerAttachmentComponent == null)
                return null;

            //Get the lowest cost and the system size that corresponds 
            double dLowestTotalCost = lowerAttachmentComponent.GetCostWithLabor(projectSettings);
            double size = lowerAttachmentComponent.GetPropertyAsDouble(lookupSystemSizeType);

            //After sorting on Size and then cost, see if there are multiple items with the same size and take the one with the lowest cost
            var lowestTotalCostAtSize = from c in sortedEnabledList
                                        where c.GetPropertyAsDouble(lookupSystemSizeType).Equals(size) &&
                                              c.GetCostWithLabor(projectSettings).Equals(dLowestTotalCost)
                                        select c;

            // When several components tie on both size and cost, the earliest in sorted order is
            // kept.
            if (lowestTotalCostAtSize.Count() > 1)
                lowerAttachmentComponent = lowestTotalCostAtSize?.FirstOrDefault();

            return lowerAttachmentComponent;
        }

        /// <summary>
        /// Uses the uninsulated trade size and does not look at ForceTrapeze. Returns true when no
        /// rule matches, the rule has no rod diameter, or the component lists no diameters;
        /// otherwise the component's diameters must include the rule's value.
        /// </summary>
        internal bool IsRodDiameterAcceptable(ConnectableBase connectable, HangerComponent component)
        {
            string serviceName = connectable.GetServiceName();
            double tradeSize = connectable.GetApparentTradeSize(projectSettings, false);

            var rule = Rules.FirstOrDefault(x => x.ServiceName == serviceName &&
                                                 x.ComponentShape == GetConnectableShape(connectable) &&
                                                 x.ComponentSizeCondition.AppliesTo(tradeSize));
            if (rule != null)
            {
                if (rule.RodDiameter.HasValue && component.GetPropertyAsDoubleList(PropertyNameType.Diameter).Any())
                    return component.GetPropertyAsDoubleList(PropertyNameType.Diameter).Contains(rule.RodDiameter.Value);
            }

            return true;
        }

        /// <summary>
        /// True only when a strap rule matches and has UseStrap set.
        /// </summary>
        public bool UseStrap(ConnectableBase connectable)
        {
            var rule = GetStrapRuleForConnectable(connectable);
            return rule != null && rule.UseStrap;
        }

        /// <summary>
        /// Uses the insulation-aware trade size. A matching rule overrides the defaults:
        /// ForceTrapeze yields no types, a strap rule on a round shape yields only
        /// RoundHangerStrap, and otherwise the rule's own list is returned. Without a rule, conduit
        /// gets Clamp, round duct Teardrop, pipe Clevis or RollerClevis, and anything else,
        /// non-round duct included, gets none.
        /// </summary>
        private IEnumerable<HangerComponentType> DetermineSingleHangerComponentTypes(ConnectableBase connectable)
        {
            double tradeSize = connectable.GetApparentTradeSize(projectSettings, connectable.IsInsulationEnabled());
            string serviceName = connectable.GetServiceName();
            string shape = GetConnectableShape(connectable);

            var rule = Rules.FirstOrDefault(x=>x.ServiceName == serviceName && x.ComponentShape == shape && x.ComponentSizeCondition.AppliesTo(tradeSize));
            if (rule != null)
            {
                if (rule.ForceTrapeze)
                    return new HangerComponentType[] { };
                else if (rule.UseStrap && shape == "Round")
                    return new HangerComponentType[] { HangerComponentType.RoundHangerStrap};

                return rule.HangerComponentTypes;
            }

            switch (connectable.SystemType)
            {
                case SystemType.Conduit:
                    return new HangerComponentType[] { HangerComponentType.Clamp };

                case SystemType.Duct:
                    var ductConnectable = connectable as DuctConnectable;

                    if (ductConnectable.DuctShape.Equals(DuctShape.Round))
                        return new HangerComponentType[] { HangerComponentType.Teardrop };
                    // Non-round ducts leave the switch here and fall through to the empty result.
                    break;

                case SystemType.Pipe:
                    return new HangerComponentType[] { HangerComponentType.Clevis, HangerComponentType.RollerClevis };
            }

            return new HangerComponentType[] { };
        }
        /// <summary>
        /// Uses the same rule lookup, but a matching rule's list is returned regardless of
        /// ForceTrapeze or UseStrap; without a rule, only round ducts get a type, TwoPieceClamp.
        /// </summary>
        public IEnumerable<HangerComponentType> DetermineSingleHangerDoubleSupportHangerComponentTypes(ConnectableBase connectable)
        {
            double tradeSize = connectable.GetApparentTradeSize(projectSettings, connectable.IsInsulationEnabled());
            string serviceName = connectable.GetServiceName();
            string shape = GetConnectableShape(connectable);

            var rule = Rules.FirstOrDefault(x => x.ServiceName == serviceName && x.ComponentShape == shape && x.ComponentSizeCondition.AppliesTo(tradeSize));
            if (rule != null)
            {
                return rule.HangerComponentTypes;
            }

            if (connectable.SystemType == SystemType.Duct)
            {
                var ductConnectable = connectable as DuctConnectable;

                if (ductConnectable.DuctShape.Equals(DuctShape.Round))
                    return new HangerComponentType[] { HangerComponentType.TwoPieceClamp };
            }
                return new HangerComponentType[] { };

        }

        /// <summary>
        /// Builds the same shape string as GetConnectableShape inline and matches on service,
        /// insulation-aware size and shape, so it finds the same rule
        /// DetermineSingleHangerComponentTypes finds for that connectable.
        /// </summary>
        private SystemComponentRule GetStrapRuleForConnectable(ConnectableBase connectable)
        {
            double tradeSize = connectable.GetApparentTradeSize(projectSettings, connectable.IsInsulationEnabled());
            string serviceName = connectable.GetServiceName();
            string shape = connectable.SystemType == SystemType.Duct ? (connectable as DuctConnectable).DuctShape.ToString() :
                    connectable.SystemType == SystemType.Pipe ? "Round" : string.Empty;

            return Rules.FirstOrDefault(x => x.ServiceName == serviceName && x.ComponentSizeCondition.AppliesTo(tradeSize) && x.ComponentShape == shape);
        }

        /// <summary>
        /// Ducts give their DuctShape name, such as "Round"; pipes are always "Round"; conduits and
        /// other systems give an empty string, which matches rules whose ComponentShape was left at
        /// its default.
        /// </summary>
        private string GetConnectableShape(ConnectableBase connectable)
        {
            if (connectable.SystemType == SystemType.Duct)
            {
                var ductConnectable = connectable as DuctConnectable;
                return ductConnectable.DuctShape.ToString();
            }
            else if (connectable.SystemType == SystemType.Pipe)
                return "Round";

            return string.Empty;
        }

        /// <summary>
        /// False only for TwoPieceClamp, keeping two-piece clamps out of the non-strap single
        /// lower-attachment search, while they remain the round-duct default for double support.
        /// </summary>
        internal static bool IsClampNotTrapClevis(HangerComponent hangerComponent)
        {
            return !(hangerComponent.ComponentType == HangerComponentType.TwoPieceClamp);
        }
    }

}
