/*
 * Builds the engineering report record for one concrete anchor of a hanger assembly. The
 * element-driven constructor starts from the first entries of the project settings' deck lists. It
 * replaces them with the deck found on the level above the anchor when there is one, and picks a
 * steel type from the matching support. It then passes everything, with the base class's shear and
 * tension demands, to EngineeringCalculations.GetConcreteAnchorInfo and copies the results into
 * read-only properties. A second constructor takes every value directly, and ToString lists them
 * all.
 */
using Autodesk.Revit.DB;
using MelleVik.MepSystems;
using System;
using System.Linq;

namespace MelleVik.HELPERS.Reports.Models.EngineeringInfo
{
    /// <summary>
    /// Adds concrete breakout, pryout and steel checks plus deck and ESR listing data to the demand
    /// and capacity pairs kept by AnchorInfoBase; every property has a private setter and no method
    /// here other than the constructors assigns one, so values are fixed once construction ends.
    /// </summary>
    internal class ConcreteAnchorInfo : AnchorInfoBase
    {
        public double CriticalEdgeThickness { get; private set; }

        public double ConcreteShearCapacity { get; private set; }

        public double ConcreteShearLoad { get; private set; }

        public string ConcreteState { get; private set; }

        public double ConcreteStrength { get; private set; }

        public double ConcreteTensionCapacity { get; private set; }

        public double ConcreteTensionLoad { get; private set; }

        public string ConcreteType { get; private set; }

        public string DeckProfile { get; private set; }

        public string Ductility { get; private set; }

        public string EdgeReinforcement { get; private set; }

        public double EffectiveEmbedment { get; private set; }

        /// <summary>
        /// The ESR dates are whatever the calculation result carries; the parameterless constructor
        /// leaves them at DateTime.MinValue.
        /// </summary>
        public DateTime ESRIssueDate { get; private set; }

        public string ESRNumber { get; private set; }

        public DateTime ESRRevisionDate { get; private set; }

        public string Family { get; private set; }

        /// <summary>
        /// The ratio reported as this anchor's maximum is the base class's DCR as it stands; the
        /// concrete, pryout and steel values held here are not compared to produce it.
        /// </summary>
        public override double MaxDCR => DCR;

        public double MinimumAnchorSpacing { get; private set; }

        public double MinimumConcreteMemberThickness { get; private set; }

        public double MinimumEdgeDistance { get; private set; }

        public double NominalEmbedment { get; private set; }

        public double PryoutShearCapacity { get; private set; }

        public double PryoutShearLoad { get; private set; }

        public double PryoutTensionCapacity { get; private set; }

        public double PryoutTensionLoad { get; private set; }

        public string ReinforcementSpacingShear { get; private set; }

        public string ReinforcementSpacingTension { get; private set; }

        public string SKU { get; private set; }

        public double SteelShearCapacity { get; private set; }

        public double SteelShearLoad { get; private set; }

        public double SteelTensionCapacity { get; private set; }

        public double SteelTensionLoad { get; private set; }

        public string SupplementalReinforcement { get; private set; }


        /// <summary>
        /// Leaves every property of this class at its default: zero for numbers, null for strings
        /// and DateTime.MinValue for the ESR dates.
        /// </summary>
        public ConcreteAnchorInfo()
        {
        }

        /// <summary>
        /// The base constructor runs before this body, so ShearDemand and TensionDemand are already
        /// set when they are passed to the calculation; componentInstance must be non-null because
        /// its Document is read first.
        /// </summary>
        public ConcreteAnchorInfo(
            AssemblyInfoBase assemblyInfo,
            Element componentInstance,
            HangerComponent hangerComponent,
            string hangerAssemblyID) : base(
                assemblyInfo,
                componentInstance,
                hangerComponent,
                hangerAssemblyID)
        {
            var document = componentInstance.Document;
            var projectSettings = ProjectSettings.Instance(document);
            // These project-wide defaults are used whenever no deck is found; First throws
            // InvalidOperationException if any of these lists, or Deck.AllDeckThicknesses, is
            // empty.
            var deckProfile = projectSettings.DeckProfiles.First();
            var baseMaterialType = projectSettings.BaseMaterialTypes.First();
            var concreteState = projectSettings.ConcreteStates.First();
            var concreteStrength = projectSettings.ConcreteStrengths.First();
            // Without a deck both reinforcement conditions default to "No (Condition B)"; a deck's
            // two flags switch each one separately to "Yes (Condition A)".
            var hasTensionReinforcement_Condition = "No (Condition B)";
            var hasShearReinforcement_Condition = "No (Condition B)";
            // Scaled by 12 in the same way as the deck's own DeckThickness below, so the default
            // and a deck value reach the calculation in the same unit.
            var deckThickness = Deck.AllDeckThicknesses.First() * 12;
            // Stays 0.0 unless a deck supplies its MaximumAnchorCapacity.
            var maximumAnchorCapacity = 0.0;
            // The default steel type is kept unless a matching non-seismic, non-strap support
            // supplies its own.
            var steelType = "ASTM A36 Grade 36";
            // Only a family instance placed by a point can be tied to a level; other elements, or
            // a missing level or deck, keep all the defaults above.
            if (componentInstance is FamilyInstance componentFamilyInstance)
            {
                if (componentFamilyInstance.Location is LocationPoint locationPoint)
                {
                    var levelHelper = new LevelHelper(document, projectSettings);
                    // The level search starts from a point 0.0833… below the component's own Z,
                    // not from the placement elevation itself.
                    var level = levelHelper.GetLevelAbove(locationPoint.Point.Z - 0.0833333333333333333);
                    if (level != null)
                    {
                        // When a deck is found, every deck-derived value is replaced at once, so
                        // the calculation never mixes a deck's profile with default strengths,
                        // conditions or thickness.
                        var deck = projectSettings.GetDeck(level, true);
                        if (deck != null)
                        {
                            deckProfile = deck.DeckProfile;
                            baseMaterialType = deck.BaseMaterialType;
                            concreteState = deck.ConcreteState;
                            concreteStrength = deck.ConcreteStrength;
                            hasTensionReinforcement_Condition = deck.HasTensionReinforcement ? "Yes (Condition A)" : "No (Condition B)";
                            hasShearReinforcement_Condition = deck.HasShearReinforcement ? "Yes (Condition A)" : "No (Condition B)";
                            deckThickness = deck.DeckThickness * 12;
                            maximumAnchorCapacity = deck.MaximumAnchorCapacity;
                        }
                    }
                }
            }
            // The support is matched by number: an ID "Anchor 3" gives 3, so the search text is
            // "Support 3". The first component info whose HangerAssemblyID starts with that text
            // is used; "Support 30" also starts with it, so list order decides between such IDs.
            var supportName = $"Support {GetAnchorID(hangerAssemblyID)}";
            var supportInfo = assemblyInfo.HangerComponentInfos.FirstOrDefault(c => c.HangerAssemblyID.StartsWith(supportName));
            // The support's steel type is used only when the match is a SupportInfo, is not a
            // seismic support and is not a strap; otherwise, including when nothing matched,
            // steelType stays "ASTM A36 Grade 36".
            if (supportInfo is SupportInfo supportInfo1 && !supportInfo1.IsSeismicSupport && supportInfo.Component.ComponentType != HangerComponentType.Strap)
            {
                steelType = supportInfo1.Component.GetPropertyAsString(PropertyNameType.SteelType);
            }
            // Every check value comes from this single call; the two literal strings and the
            // project's seismic flag go in as fixed inputs, alongside the chosen deck values and
            // the base class's demands.
            var concreteAnchorInfo = EngineeringCalculations.GetConcreteAnchorInfo(
                hangerComponent,
                baseMaterialType,
                concreteState,
                concreteStrength,
                deckProfile,
                deckThickness,
                "None or < #4 bars",
                projectSettings.IsEnableSeismicCalculations,
                maximumAnchorCapacity,
                ShearDemand,
                hasShearReinforcement_Condition,
                steelType,
                "No",
                TensionDemand,
                hasTensionReinforcement_Condition);
            // Results are copied one by one; DeckProfile is the only one taken from the local deck
            // choice instead of from the calculation result.
            CriticalEdgeThickness = concreteAnchorInfo.CriticalEdgeThickness;
            ConcreteShearCapacity = concreteAnchorInfo.ConcreteShearCapacity;
            ConcreteShearLoad = concreteAnchorInfo.ConcreteShearLoad;
            ConcreteState = concreteAnchorInfo.ConcreteState;
            ConcreteStrength = concreteAnchorInfo.ConcreteStrength;
            ConcreteTensionCapacity = concreteAnchorInfo.ConcreteTensionCapacity;
            ConcreteTensionLoad = concreteAnchorInfo.ConcreteTensionLoad;
            ConcreteType = concreteAnchorInfo.ConcreteType;
            DeckProfile = deckProfile;
            Ductility = concreteAnchorInfo.Ductility;
            EdgeReinforcement = concreteAnchorInfo.EdgeReinforcement;
            EffectiveEmbedment = concreteAnchorInfo.EffectiveEmbedment;
            ESRIssueDate = concreteAnchorInfo.ESRIssueDate;
            ESRNumber = concreteAnchorInfo.ESRNumber;
            ESRRevisionDate = concreteAnchorInfo.ESRRevisionDate;
            Family = concreteAnchorInfo.Family;
            MinimumAnchorSpacing = concreteAnchorInfo.MinimumAnchorSpacing;
            MinimumConcreteMemberThickness = concreteAnchorInfo.MinimumConcreteMemberThickness;
            MinimumEdgeDistance = concreteAnchorInfo.MinimumEdgeDistance;
            NominalEmbedment = concreteAnchorInfo.NominalEmbedment;
            PryoutShearCapacity = concreteAnchorInfo.PryoutShearCapacity;
            PryoutShearLoad = concreteAnchorInfo.PryoutShearLoad;
            PryoutTensionCapacity = concreteAnchorInfo.PryoutTensionCapacity;
            PryoutTensionLoad = concreteAnchorInfo.PryoutTensionLoad;
            ReinforcementSpacingShear = concreteAnchorInfo.ReinforcementSpacingShear;
            ReinforcementSpacingTension = concreteAnchorInfo.ReinforcementSpacingTension;
            SKU = concreteAnchorInfo.SKU;
            SteelShearCapacity = concreteAnchorInfo.SteelShearCapacity;
            SteelShearLoad = concreteAnchorInfo.SteelShearLoad;
            SteelTensionCapacity = concreteAnchorInfo.SteelTensionCapacity;
            SteelTensionLoad = concreteAnchorInfo.SteelTensionLoad;
            SupplementalReinforcement = concreteAnchorInfo.SupplementalReinforcement;
        }

        /// <summary>
        /// Rebuilds a record from stored values with no Revit element and no calculation; the
        /// demand and capacity pairs go to AnchorInfoBase and the rest are assigned unchanged.
        /// </summary>
        public ConcreteAnchorInfo(
            double criticalEdgeThickness,
            double concreteShearCapacity,
            double concreteShearLoad,
            string concreteState,
            double concreteStrength,
            double concreteTensionCapacity,
            double concreteTensionLoad,
            string concreteType,
            string deckProfile,
            string ductility,
            string edgeReinforcement,
            double effectiveEmbedment,
            DateTime ESRIssueDate,
            string ESRNumber,
            DateTime ESRRevisionDate,
            string family,
            double minimumAnchorSpacing,
            double minimumConcreteMemberThickness,
            double minimumEdgeDistance,
            double nominalEmbedment,
            double pryoutShearCapacity,
            double pryoutShearLoad,
            double pryoutTensionCapacity,
            double pryoutTensionLoad,
            string reinforcementSpacingShear,
            string reinforcementSpacingTension,
            double shearDemand,
            double shearCapacity,
            string SKU,
            string supplementalReinforcement,
            double steelShearCapacity,
            double steelShearLoad,
            double steelTensionCapacity,
            double steelTensionLoad,
            double tensionDemand,
            double tensionCapacity) : base(
                shearDemand,
                shearCapacity,
                tensionDemand,
                tensionCapacity)
        {
            CriticalEdgeThickness = criticalEdgeThickness;
            ConcreteShearCapacity = concreteShearCapacity;
            ConcreteShearLoad = concreteShearLoad;
            ConcreteState = concreteState;
            ConcreteStrength = concreteStrength;
            ConcreteTensionCapacity = concreteTensionCapacity;
            ConcreteTensionLoad = concreteTensionLoad;
            ConcreteType = concreteType;
            DeckProfile = deckProfile;
            Ductility = ductility;
            EdgeReinforcement = edgeReinforcement;
            EffectiveEmbedment = effectiveEmbedment;
            // "this." is required on these three because the parameters share the property names.
            this.ESRIssueDate = ESRIssueDate;
            this.ESRNumber = ESRNumber;
            this.ESRRevisionDate = ESRRevisionDate;
            Family = family;
            MinimumAnchorSpacing = minimumAnchorSpacing;
            MinimumConcreteMemberThickness = minimumConcreteMemberThickness;
            MinimumEdgeDistance = minimumEdgeDistance;
            NominalEmbedment = nominalEmbedment;
            PryoutShearCapacity = pryoutShearCapacity;
            PryoutShearLoad = pryoutShearLoad;
            PryoutTensionCapacity = pryoutTensionCapacity;
            PryoutTensionLoad = pryoutTensionLoad;
            ReinforcementSpacingShear = reinforcementSpacingShear;
            ReinforcementSpacingTension = reinforcementSpacingTension;
            this.SKU = SKU;
            SteelShearCapacity = steelShearCapacity;
            SteelShearLoad = steelShearLoad;
            SteelTensionCapacity = steelTensionCapacity;
            SteelTensionLoad = steelTensionLoad;
            SupplementalReinforcement = supplementalReinforcement;
        }

        /// <summary>
        /// Returns the number after the first space of the ID, so "Anchor 12" gives 12. With no
        /// space the result stays 1. If the text after the space is not a whole integer, as in
        /// "Anchor 12B", int.TryParse writes 0 into anchorID and the result is 0.
        /// </summary>
        private int GetAnchorID(string hangerAssemblyID)
        {
            var anchorID = 1;
            // hangerAssemblyID must be non-null, because IndexOf is called on it directly.
            var indexOfSpace = hangerAssemblyID.IndexOf(' ');
            if (indexOfSpace != -1)
            {
                int.TryParse(hangerAssemblyID.Substring(indexOfSpace + 1), out anchorID);
            }
            return anchorID;
        }

        /// <summary>
        /// Lists the type name and every property with its declared type, including the derived
        /// MaxDCR; numbers and dates are formatted by string concatenation in the current culture.
        /// </summary>
        public override string ToString()
        {
            return "name: " + GetType().FullName
                + "; double " + nameof(CriticalEdgeThickness) + " = " + CriticalEdgeThickness
                + "; double " + nameof(ConcreteShearCapacity) + " = " + ConcreteShearCapacity
                + "; double " + nameof(ConcreteShearLoad) + " = " + ConcreteShearLoad
                + "; string " + nameof(ConcreteState) + " = " + ConcreteState
                + "; double " + nameof(ConcreteStrength) + " = " + ConcreteStrength
                + "; double " + nameof(ConcreteTensionCapacity) + " = " + ConcreteTensionCapacity
                + "; double " + nameof(ConcreteTensionLoad) + " = " + ConcreteTensionLoad
                + "; string " + nameof(ConcreteType) + " = " + ConcreteType
                + "; string " + nameof(DeckProfile) + " = " + DeckProfile
                + "; string " + nameof(Ductility) + " = " + Ductility
                + "; string " + nameof(EdgeReinforcement) + " = " + EdgeReinforcement
                + "; double " + nameof(EffectiveEmbedment) + " = " + EffectiveEmbedment
                + "; DateTime " + nameof(ESRIssueDate) + " = " + ESRIssueDate
                + "; string " + nameof(ESRNumber) + " = " + ESRNumber
                + "; DateTime " + nameof(ESRRevisionDate) + " = " + ESRRevisionDate
                + "; string " + nameof(Family) + " = " + Family
                + "; double " + nameof(MaxDCR) + " = " + MaxDCR
                + "; double " + nameof(MinimumAnchorSpacing) + " = " + MinimumAnchorSpacing
                + "; double " + nameof(MinimumConcreteMemberThickness) + " = " + MinimumConcreteMemberThickness
                + "; double " + nameof(MinimumEdgeDistance) + " = " + MinimumEdgeDistance
                + "; double " + nameof(NominalEmbedment) + " = " + NominalEmbedment
                + "; double " + nameof(PryoutShearCapacity) + " = " + PryoutShearCapacity
                + "; double " + nameof(PryoutShearLoad) + " = " + PryoutShearLoad
                + "; double " + nameof(PryoutTensionCapacity) + " = " + PryoutTensionCapacity
                + "; double " + nameof(PryoutTensionLoad) + " = " + PryoutTensionLoad
                + "; string " + nameof(ReinforcementSpacingShear) + " = " + ReinforcementSpacingShear
                + "; string " + nameof(ReinforcementSpacingTension) + " = " + ReinforcementSpacingTension
                + "; string " + nameof(SKU) + " = " + SKU
                + "; double " + nameof(SteelShearCapacity) + " = " + SteelShearCapacity
                + "; double " + nameof(SteelShearLoad) + " = " + SteelShearLoad
                + "; double " + nameof(SteelTensionCapacity) + " = " + SteelTensionCapacity
                + "; double " + nameof(SteelTensionLoad) + " = " + SteelTensionLoad
                + "; string " + nameof(SupplementalReinforcement) + " = " + SupplementalReinforcement
                ;
        }
    }
}
