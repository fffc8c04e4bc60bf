/*
 * Chooses a strut for each tier of a trapeze hanger by cost. Every enabled catalog strut is scored
 * against the tier's point loads and the rod span, and the cheapest strut that is not overloaded
 * wins. When any winning strut has holes, the selection is redone so that all tiers share hole
 * geometry with one anchor strut. That pass may move the rod span onto the hole grid; the loads
 * are then recomputed through a function the caller supplies and handed back through ref
 * parameters. Project settings are read once per instance and supply the cut-length precision,
 * deflection limits and seismic switch used in scoring.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using MelleVik.HELPERS.Reports;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using MelleVik.MepSystems;

namespace MelleVik.HELPERS {
    class MinimumCostSizingStrategy {
        private Autodesk.Revit.DB.Document _document;
        private ProjectSettings _projectSettings;

        public MinimumCostSizingStrategy (Autodesk.Revit.DB.Document document) {
            _document = document;
            _projectSettings = ProjectSettings.Instance(_document);
        }

        /// <summary>
        /// Eligible struts are those that are not overloaded and, when bRequireHoles is set, have a
        /// positive hole spacing. The cheapest eligible strut is returned. With no eligible strut
        /// it falls back to the strut with the highest bending demand, even though that strut is
        /// overloaded, so null comes back only for empty input.
        /// </summary>
        private StrutSelectionCriteria SelectMinimumCostCriterion(IEnumerable<StrutSelectionCriteria> strutCriteria, bool bRequireHoles) {
            StrutSelectionCriteria selectedCriterion = null;
            var filteredToEligibleStruts = strutCriteria
                .Where(x => x.IsOverloaded == false &&
                       (!bRequireHoles || (bRequireHoles && x.HoleSpacing > 0)));
            if (filteredToEligibleStruts.Any()) {
                // GroupBy keeps source order inside each group, so the first member of the
                // lowest-cost group is the earliest strut at that price. Input from
                // EvaluateEnabledStruts is already sorted by cost, so ties keep catalog order.
                var lowestCost = filteredToEligibleStruts.GroupBy(x => x.TotalCost).OrderBy(x => x.Key).First();
                var costMatchedStrutCriteria = lowestCost.ToList();
                if (costMatchedStrutCriteria.Count == 1) {
                    selectedCriterion = costMatchedStrutCriteria.First();
                }
                else {
                    selectedCriterion = costMatchedStrutCriteria
                            .FirstOrDefault();
                }
            }
            else {
                if (strutCriteria.Any()) {
                    selectedCriterion = strutCriteria.OrderByDescending(x => x.StrutInfo.BendingDemand).First();
                }
            }
            
            return selectedCriterion;
        }
        
        /// <summary>
        /// Every key of hangerGravityLoadsByTierDict must also be a key of
        /// onlyConsiderDoubleStrutByTierDict. An empty acceptableRodDiameters list accepts any rod
        /// diameter. The ref arguments are replaced only when the hole path moves the rod span. On
        /// the plain path, a tier whose catalog filters down to nothing is left out of the result.
        /// </summary>
        internal Dictionary<int, StrutSelectionCriteria> GetOptimalStrutCriteriaForHangerLoads(
            Func<double, Dictionary<int, List<PointLoad>>> calculateHangerGravityLoadsFunction,
            ref Dictionary<int, List<PointLoad>> hangerGravityLoadsByTierDict, ref double rodSpan,
            Dictionary<int, bool> onlyConsiderDoubleStrutByTierDict, List<double> acceptableRodDiameters) {

            var struts = new Dictionary<int, StrutSelectionCriteria>();

            var criteriaPerService = new Dictionary<int, IEnumerable<StrutSelectionCriteria>>();
            foreach (var serviceIndex in hangerGravityLoadsByTierDict.Keys) {
                criteriaPerService[serviceIndex] = EvaluateEnabledStruts(hangerGravityLoadsByTierDict[serviceIndex], rodSpan,
                    onlyConsiderDoubleStrutByTierDict[serviceIndex], acceptableRodDiameters);
            }

            // Set when any tier's cheapest pick has holes; one such tier is enough to send every
            // tier through the hole-alignment path.
            var hasHoles = false;
            foreach (var serviceIndex in criteriaPerService.Keys) {
                var criterion = SelectMinimumCostCriterion(criteriaPerService[serviceIndex], false);
                if (criterion != null) {
                    struts[serviceIndex] = criterion;
                    hasHoles = hasHoles || (criterion.HoleSpacing > 0);
                }
            }

            if (!hasHoles) {
                return struts;
            }

            // criteriaPerService is passed as the same dictionary object, so the hole path may
            // clear and refill it.
            return GetOptimalStrutCriteriaForStrutsWithHoles(criteriaPerService, calculateHangerGravityLoadsFunction, 
                ref hangerGravityLoadsByTierDict, ref rodSpan, onlyConsiderDoubleStrutByTierDict, acceptableRodDiameters);
        }

        /// <summary>
        /// The anchor is the hole-required per-tier pick with the smallest hole spacing. Its rod
        /// diameter and hole geometry fix the rod-span window and the hole pattern that every tier
        /// must match. Returns an empty dictionary when no tier yields a pick with holes.
        /// </summary>
        private Dictionary<int, StrutSelectionCriteria> GetOptimalStrutCriteriaForStrutsWithHoles(Dictionary<int, IEnumerable<StrutSelectionCriteria>> evaluatedStrutsPerHangerLoadSet,
            Func<double, Dictionary<int, List<PointLoad>>> calculateHangerGravityLoadsFunction, ref Dictionary<int, List<PointLoad>> hangerGravityLoadsByTierDict,
            ref double rodSpan, Dictionary<int, bool> onlyConsiderDoubleStrutByTierDict, List<double> acceptableRodDiameters) {

            var optimalStrutCriteria = new Dictionary<int, StrutSelectionCriteria>();

            // The HoleSpacing > 0 filter is needed because SelectMinimumCostCriterion can fall
            // back to an overloaded strut without holes.
            var firstSelectedCriterion = evaluatedStrutsPerHangerLoadSet.Select(x => SelectMinimumCostCriterion(x.Value, true))
                .Where (x => x != null && x.HoleSpacing > 0).OrderBy(x => x.HoleSpacing).FirstOrDefault();
            if (firstSelectedCriterion == null) {
                return optimalStrutCriteria;
            }

            var maxRodDiameter = firstSelectedCriterion.MaxRodDiameter;
            var strutHoleDiameter = firstSelectedCriterion.HoleDiameter;
            var strutHoleWidth = firstSelectedCriterion.HoleWidth;
            var strutHoleSpacing = firstSelectedCriterion.HoleSpacing;

            double minRodSpan;
            double maxRodSpan;
            GetAllowableRodSpanRange(rodSpan, maxRodDiameter, strutHoleDiameter, strutHoleWidth, strutHoleSpacing, out minRodSpan, out maxRodSpan);
            // A span already inside the allowed window is kept. Otherwise the span moves to the
            // window's lower end, rounded up to the cut-length precision (inches converted to
            // feet). Loads and strut scores are then rebuilt for that new span.
            if (!(minRodSpan <= rodSpan && rodSpan <= maxRodSpan )) {
                var strutCutLengthPrecision = _projectSettings.StrutCutLengthPrecision / 12.0;
                rodSpan = ItemRecord.RoundUpToNearest(minRodSpan, strutCutLengthPrecision);
                hangerGravityLoadsByTierDict = calculateHangerGravityLoadsFunction.Invoke(rodSpan);

                // Stale scores for the old span are dropped from the caller's dictionary before
                // rescoring.
                evaluatedStrutsPerHangerLoadSet.Clear();
                foreach (var serviceIndex in hangerGravityLoadsByTierDict.Keys) {
                    evaluatedStrutsPerHangerLoadSet[serviceIndex] = EvaluateEnabledStruts(hangerGravityLoadsByTierDict[serviceIndex], rodSpan,
                        onlyConsiderDoubleStrutByTierDict[serviceIndex], acceptableRodDiameters);
                }
            }

            foreach (var serviceIndex in hangerGravityLoadsByTierDict.Keys) {
                // A strut matches when its spacing is a whole multiple of the anchor spacing and
                // its hole diameter and width are identical. For example, an anchor spacing of 2
                // accepts 2, 4 or 6 but not 3. A zero spacing passes the modulus test but is then
                // rejected by the hole requirement below.
                var strutProperties = evaluatedStrutsPerHangerLoadSet[serviceIndex]
                .Where(x => x.HoleSpacing % strutHoleSpacing == 0 && x.HoleDiameter == strutHoleDiameter && x.HoleWidth == strutHoleWidth);
                StrutSelectionCriteria optimalStrutCriterion = SelectMinimumCostCriterion(strutProperties, true);
                if (optimalStrutCriterion == null) {
                    // With no matching strut the anchor strut is evaluated for this tier's loads
                    // and the current span, and flagged overloaded.
                    optimalStrutCriterion = EvaluateStrutAsOverloaded(firstSelectedCriterion.Strut,
                        hangerGravityLoadsByTierDict[serviceIndex], rodSpan);
                }

                optimalStrutCriteria[serviceIndex] = optimalStrutCriterion;
            }

            return optimalStrutCriteria;
        }

        /// <summary>
        /// Widens the requested span up to a whole number of hole spacings. Slotted holes (width
        /// differs from diameter) then allow play of the hole width minus the rod diameter either
        /// way; round holes allow none. Spacing, width and diameter are treated as inches and spans
        /// as feet. Example: 2.5 ft = 30 in with 4 in spacing gives ceil(7.5) = 8 spacings = 32 in;
        /// width 1 in and rod 0.5 in give a window of 31.5 to 32.5 in, i.e. 2.625 to about 2.708
        /// ft.
        /// </summary>
        private void GetAllowableRodSpanRange(double rodSpanInFeet, double rodDiameter, double holeDiameter, double holeWidth, double holeSpacing,
            out double minRodSpanInFeet, out double maxRodSpanInFeet) {
            var minRodSpanInInches = rodSpanInFeet * 12.0;
            var maxRodSpanInInches = 0.0; var minRodSpanInInchesValue = 0.0;
            
            var minHoleSpanEnd = Math.Ceiling(minRodSpanInInches / holeSpacing); // Minimum number of hole spans required to cover the needed rod span.
            if (holeDiameter != holeWidth) {
                minRodSpanInInchesValue = (minHoleSpanEnd * holeSpacing) - (holeWidth - rodDiameter);
                maxRodSpanInInches = (minHoleSpanEnd * holeSpacing) + (holeWidth - rodDiameter);
            }
            else {
                minRodSpanInInchesValue = (minHoleSpanEnd * holeSpacing);
                maxRodSpanInInches = (minHoleSpanEnd * holeSpacing);
            }

            minRodSpanInFeet = minRodSpanInInchesValue / 12.0;
            maxRodSpanInFeet = maxRodSpanInInches / 12.0;
        }

        #region HelperMethods        
        /// <summary>
        /// The first nonzero spacing becomes the reference, and zero spacings before it are passed
        /// over. Each later spacing must be nonzero and must divide the reference or be divisible
        /// by it; otherwise the method returns false. For example, a reference of 2 accepts 6, but
        /// a reference of 4 rejects 6. Empty input returns true.
        /// </summary>
        private bool AreStrutHolesCompatible(IEnumerable<StrutSelectionCriteria> values) {
            // Verify the holes line up.
            var strutHoleSpacing = 0.0;
            foreach (var criterion in values) {
                if (strutHoleSpacing == 0.0) {
                    strutHoleSpacing = criterion.HoleSpacing;
                }
                if (criterion.HoleSpacing != strutHoleSpacing) {
                    // Check whether hole spacings are a multiple of each other.
                    if (criterion.HoleSpacing > 0 && strutHoleSpacing > 0) {
                        if ((criterion.HoleSpacing % strutHoleSpacing > 0) && (strutHoleSpacing % criterion.HoleSpacing > 0)) {
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Scores every enabled catalog strut, with overrides applied, for one tier's loads.
        /// Results come back sorted by TotalCost ascending, and OrderBy is stable, so equal costs
        /// stay in catalog order. A catalog entry is kept only if one of its RodDiameter values
        /// appears in acceptableRodDiameters, unless that list is empty.
        /// </summary>
        private IOrderedEnumerable<StrutSelectionCriteria> EvaluateEnabledStruts(List<PointLoad> hangerLoads, double rodSpan, bool onlyConsiderDoubleStrut, List<double> acceptableRodDiameters) {
            var selectionCriterion = new List<StrutSelectionCriteria>();
            var strutCatalog = HangerComponentCatalogManager.Instance.GetEnabledComponentsWithOverridesAppliedOfType(_document, HangerComponentType.Strut)
                .Where(x => !acceptableRodDiameters.Any() || acceptableRodDiameters.Intersect(x.GetPropertyAsDoubleList(PropertyNameType.RodDiameter)).Any());
            if (onlyConsiderDoubleStrut) {
                // Only struts whose DoubleStrut property equals 1 remain.
                strutCatalog = strutCatalog.Where(c => c.GetPropertyAsDouble(PropertyNameType.DoubleStrut).Equals(1)).ToList();
            }

            foreach (var strut in strutCatalog) {
                var criteria = new StrutSelectionCriteria(strut, _projectSettings);
                var trapezeLoads = EngineeringCalculations.GetTrapezeLoads(strut, hangerLoads, 
                    rodSpan, _projectSettings.AllowableDeflectionDenominator);

                criteria.GravityLoad1 = trapezeLoads.GravityLoad1;
                criteria.GravityLoad2 = trapezeLoads.GravityLoad2;

                double bendingMoment = trapezeLoads.GravityBendingMoment;
                // With seismic calculations enabled, the seismic moment replaces the gravity
                // moment in both the stored info and the overload test.
                if (_projectSettings.IsEnableSeismicCalculations) {
                    bendingMoment = trapezeLoads.SeismicBendingMoment;
                }

                // Cut length is the span plus the minimum extension on each end, rounded up to the
                // cut precision converted from inches to feet. Example: span 2.5 ft, extension
                // 0.25 ft and precision 1 in give 3.0 ft.
                var strutCutLength = ItemRecord.RoundUpToNearest(rodSpan + (2 * _projectSettings.MinimumStrutExtension),
                    _projectSettings.StrutCutLengthPrecision / 12.0);
                // Deflections are multiplied by 12, so StrutInfo receives them in inches.
                criteria.StrutInfo = new StrutInfo(bendingMoment, strut.GetPropertyAsDouble(PropertyNameType.MaxBendingMoment),
                    trapezeLoads.Deflection * 12.0, _projectSettings.MaximumDeflection * 12.0,
                    trapezeLoads.DeflectionRatioDenominator, _projectSettings.AllowableDeflectionDenominator, strutCutLength);

                // A strut is overloaded when the moment exceeds its MaxBendingMoment, when the
                // deflection exceeds the project maximum, or when the deflection ratio denominator
                // falls below the allowable one. For example, a computed denominator of 180
                // against an allowable 240 fails.
                if (bendingMoment <= strut.GetPropertyAsDouble(PropertyNameType.MaxBendingMoment) &&
                    trapezeLoads.Deflection <= _projectSettings.MaximumDeflection) {
                    if (trapezeLoads.DeflectionRatioDenominator < _projectSettings.AllowableDeflectionDenominator) {
                        criteria.IsOverloaded = true;
                    }
                    else {
                        criteria.IsOverloaded = false;
                    }
                }
                else {
                    criteria.IsOverloaded = true;
                }
                
                selectionCriterion.Add(criteria);
            }
            return selectionCriterion.OrderBy(x => x.TotalCost);
        }

        /// <summary>
        /// Scores a single strut for the given loads and span and flags it overloaded.
        /// </summary>
        private StrutSelectionCriteria EvaluateStrutAsOverloaded(HangerComponent strut, List<PointLoad> hangerLoads, double rodSpan) {
            var criteria = new StrutSelectionCriteria(strut, _projectSettings);
            var trapezeLoads = EngineeringCalculations.GetTrapezeLoads(strut, hangerLoads,
                rodSpan, _projectSettings.AllowableDeflectionDenominator);
            criteria.GravityLoad1 = trapezeLoads.GravityLoad1;
            criteria.GravityLoad2 = trapezeLoads.GravityLoad2;
            double bendingMoment = _projectSettings.IsEnableSeismicCalculations
                ? trapezeLoads.SeismicBendingMoment : trapezeLoads.GravityBendingMoment;
            var strutCutLength = ItemRecord.RoundUpToNearest(rodSpan + (2 * _projectSettings.MinimumStrutExtension),
                _projectSettings.StrutCutLengthPrecision / 12.0);
            criteria.StrutInfo = new StrutInfo(bendingMoment, strut.GetPropertyAsDouble(PropertyNameType.MaxBendingMoment),
                trapezeLoads.Deflection * 12.0, _projectSettings.MaximumDeflection * 12.0,
                trapezeLoads.DeflectionRatioDenominator, _projectSettings.AllowableDeflectionDenominator, strutCutLength);
            // The flag is set without checking the computed moment or deflection, so a tier with
            // no hole-matching strut is always reported as overloaded.
            criteria.IsOverloaded = true;
            return criteria;
        }
        #endregion

        private static Dictionary<int, IDictionary<string, object>> CachedTrapezeCalculations = new Dictionary<int, IDictionary<string, object>>();

        /// <summary>
        /// Pairs one catalog strut with its scoring results for a single tier's loads and span.
        /// TotalCost is computed once, at construction.
        /// </summary>
        internal class StrutSelectionCriteria {
            #region Fields

            /// <summary>
            /// Hole and rod-diameter values are read from the strut on first access and then reused
            /// by that instance.
            /// </summary>
            private double? holeDiameter;
            private double? holeSpacing;
            private double? holeWidth;
            private double? maxRodDiameter;

            #endregion

            #region Properties

            public bool IsOverloaded { get; set; }
            public double GravityLoad1 { get; set; }
            public double GravityLoad2 { get; set; }
            public double TotalCost { get; set; }
            public HangerComponent Strut { get; set; }
            public StrutInfo StrutInfo { get; set; }

            public double HoleDiameter {
                get {
                    if (holeDiameter == null) {
                        holeDiameter = Strut.GetPropertyAsDouble(PropertyNameType.HoleDiameter);
                    }
                    return holeDiameter.Value;
                }
            }

            public double HoleSpacing {
                get {
                    if (holeSpacing == null) {
                        holeSpacing = Strut.GetPropertyAsDouble(PropertyNameType.HoleSpacing);
                    }
                    return holeSpacing.Value;
                }
            }

            public double HoleWidth {
                get {
                    if (holeWidth == null) {
                        holeWidth = Strut.GetPropertyAsDouble(PropertyNameType.HoleWidth);
                    }
                    return holeWidth.Value;
                }
            }

            /// <summary>
            /// Takes the largest entry of the strut's Diameter list property, or 0 when the list is
            /// empty.
            /// </summary>
            public double MaxRodDiameter {
                get {
                    if (maxRodDiameter == null) {
                        var availableDiameters = Strut.GetPropertyAsDoubleList(PropertyNameType.Diameter);
                        if (availableDiameters.Any()) {
                            maxRodDiameter = availableDiameters.Max();
                        }
                        else {
                            maxRodDiameter = 0;
                        }
                    }
                    return maxRodDiameter.Value;
                }
            }

            #endregion

            #region Constructors

            public StrutSelectionCriteria(HangerComponent strut, ProjectSettings settings) {
                Strut = strut;
                TotalCost = strut.CalculateTotalCost(settings);
            }

            #endregion
        }
    }
}
