/*
 * Chooses the parts of one hanger at one location and resolves each chosen part to a Revit element
 * id. The parts are an upper anchor, a rod or strap support and, for single hangers, a lower
 * attachment. Each public search walks enabled catalog anchors and reads recess and clamp sizes
 * from an embedded Excel row per part. For every matching support it rounds the cut length up to
 * the project precision and runs engineering checks with the support's own weight added. Pairs
 * with anchor and support DCR at most 1 are collected, while the strongest pair is tracked as a
 * fallback. A private selector takes the cheapest valid pair, or else the strongest, and writes
 * back tension and gravity results; concrete searches fall back to the steel search and then to
 * their own strongest pair.
 */
#region Namespaces

using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using HangerWorks_OLD;
using HangerWorks_OLD.ObroLix_Code;
using BradeLia.Logging;
using EvteRex.Extensions;
using SydeNor.Excel;
using MelleVik.Common;
using MelleVik.HELPERS.Extensions;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;
using MelleVik.MepSystems;

#endregion


namespace MelleVik.HELPERS.Models
{
    /// <summary>
    /// Provides logic to determine structural support and anchor element ids.
    /// </summary>
    internal class SupportFamilyDetails
    {
        #region Public Methods

        /// <summary>
        /// Gets the <see cref=" SupportInfo"/> and <see cref=" AnchorInfo"/> values for structural steel.
        /// </summary>
        /// <param name="document"> The current <see cref="Document"/> object. </param> 
        /// <param name="bottomOfRodExtension"> Minimum required rod extend size. </param> 
        /// <param name="rodElevationToAttachmentTop"> Vertical distance to top of upper attachment. </param> 
        /// <param name="tierList"> User defined tier sizes. </param> 
        /// <param name="location"> Hanger location. </param> 
        /// <param name="acceptableRodDiameters"> Selected rod diameters for filtering. </param> 
        /// <param name="rodCompression"> Support compression demand. </param> 
        /// <param name="anchorTension"> Anchor tension demand. </param> 
        /// <param name="rodTension"> Rod tension demand. </param> 
        /// <param name="cutoffElevationElement"> Nearest upper structural element. </param> 
        /// <param name="fastenerRodRecess"> Rod recess into anchor. </param> 
        /// <param name="rodZoneOfInfluenceRadius"> Rod zone of influence radius. </param> 
        /// <param name="anchorComponent"> The anchor <see cref="HangerComponent"/> object. </param> 
        /// <param name="anchorElementId"> Created anchor <see cref="ElementId"/>. </param> 
        /// <param name="rodComponent"> The rod attachment <see cref="HangerComponent"/> object. </param> 
        /// <param name="rodElementId"> Created support <see cref="ElementId"/>. </param> 
        /// <param name="anchorInfo"> The <see cref="AnchorInfoBase"/> object. </param> 
        /// <param name="rodSupportInfo"> The <see cref="SupportInfo"/> object. </param> 
        /// <param name="isForSingleHanger"> Determines if the calling method is from single hanger. </param> 
        /// <param name="rodComponentType"> <see cref="HangerComponentType"/> for types of hgs to grab. </param> 
        /// <param name="strapWidth"> Strap Width size. Default is -1. </param> 
        /// <param name="strapGauge"> Strap Gauge thickness. Default is -1. </param> 
        /// <returns>
        /// The <see cref="SupportInfo"/> and <see cref="AnchorInfoBase"/> values.
        /// </returns>
        public static void GetSupportAndAnchorElementIdsForStructuralSteel(Document document,
            ProjectSettings projectSettings, double bottomOfRodExtension, double rodElevationToAttachmentTop,
            List<Line> tierList, XYZ location, RayTracerResult rayTracerResult,
            List<double> acceptableRodDiameters, double rodCompression, double anchorTension, double rodTension,
            string steelRodTypeFilter, ref double gravityLoad, ref double anchorElevation,
            out Element cutoffElevationElement, out double fastenerRodRecess, out bool isOverloaded,
            out double rodZoneOfInfluenceRadius, out HangerComponent anchorComponent, out ElementId anchorElementId,
            out HangerComponent rodComponent, out ElementId rodElementId, out AnchorInfoBase anchorInfo,
            out SupportInfo rodSupportInfo, bool isForSingleHanger = false, HangerComponentType rodComponentType = HangerComponentType.Rod,
            double strapWidth = -1, double strapGauge = -1)
        {
            // All outputs start as a failed result: no components, invalid ids and isOverloaded
            // true. isOverloaded only turns false once some candidate passes IsValidHanger, so a
            // catalog with no usable anchor leaves it true.
            cutoffElevationElement = null;
            fastenerRodRecess = 0;
            isOverloaded = true;
            rodZoneOfInfluenceRadius = 0;
            anchorComponent = null;
            anchorElementId = ElementId.InvalidElementId;
            rodComponent = null;
            rodElementId = ElementId.InvalidElementId;

            // The vertical seismic acceleration stays 0 when seismic calculations are off, which
            // makes the gravity factor (1 + 0.7 × 0) equal 1 below; with a value of 0.2 the factor
            // becomes 1.14.
            var gravitationalSeismicForce = 0d;
            if (projectSettings.IsEnableSeismicCalculations)
            {
                gravitationalSeismicForce =
                    EngineeringCalculations.GetSeismicVerticalAcceleration(projectSettings.SpectralAcceleration);
            }
            // anchorElevation is a ref parameter, so the caller receives the traced hit height; a
            // null trace result sets it to 0, and every rod length below is measured down from
            // this value.
            anchorElevation = rayTracerResult == null
                ? 0
                : rayTracerResult.NearestPoint.Z;
            // The element hit by the trace is reported as the cutoff element; it stays null when
            // there is no trace result.
            cutoffElevationElement = rayTracerResult?.NearestElement;

            // Steel anchors are kept when acceptableRodDiameters is empty or shares at least one
            // value with the anchor's Diameter list, so an anchor listing 0.375 and 0.5 passes a
            // filter of [0.5]. The query is deferred and runs when the loop enumerates it; no
            // ordering is applied here, so anchors come in the order the catalog manager returns
            // them.
            var anchorsOrderedByCost = HangerComponentCatalogManager.Instance
                .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.SteelAnchor)
                .Where(c => acceptableRodDiameters.Count == 0 ||
                    acceptableRodDiameters.Intersect(c.GetPropertyAsDoubleList(PropertyNameType.Diameter)).Any());

            // Every anchor and rod pair whose anchor and support DCR are both at most 1 is
            // collected here; the selector later picks the cheapest of them.
            var validSupportAttachments = new List<HangerAttachmentCollection>();
            // Holds the single pair judged strongest by IsValidStrongestHanger; the selector uses
            // it only when no pair is valid, and it stays null when no rod-type support qualifies,
            // for example when only straps are searched.
            HangerAttachmentCollection strongestHangerAttachmentCollection = null;

            // fastenerRodRecess is an out parameter reused as a per-anchor scratch value; the
            // selection call after the loop overwrites it with the chosen pair's offset.
            foreach (var upperComponent in anchorsOrderedByCost)
            {
                var supportedRodDiameters =
                    upperComponent.GetPropertyAsDoubleList(PropertyNameType.Diameter);

                // The anchor's catalog name picks an embedded workbook and its component type
                // names the sheet; the workbook is read again for every anchor, with no caching in
                // this method.
                var resource = EmbeddedResource.GetResourceByName(
                    "BIM_Resources_HW.Resources.ReferenceFiles.Types." + upperComponent.Sheet.Catalog.Name + ".xlsx");
                var data = ExcelHelper.ExportSheetByName(resource, upperComponent.ComponentType.ToString());

                // Rows are matched by the Part Number column being equal to the component name;
                // the first matching row wins.
                var dataRows = data.FirstOrDefault(x => x["Part Number"].ToString().Equals(upperComponent.Name));
                if (dataRows != null)
                {
                    // The sheet value is in inches; dividing by 12 gives feet to match model
                    // elevations, so 0.75 in becomes 0.0625 ft.
                    fastenerRodRecess = Convert.ToDouble(dataRows[ParameterName.AnchorSupportOffset]) / 12;
                }
                else
                {
                    // An anchor without a matching sheet row is skipped entirely and never
                    // produces a candidate, even when straps are being searched.
                    continue;
                }
                // Straps take no recess into the anchor, so the sheet value just read is discarded
                // for them; the row must still exist for the anchor to be used.
                if (rodComponentType.Equals(HangerComponentType.Strap))
                {
                    fastenerRodRecess = 0;
                }

                // Candidate supports are rebuilt for each anchor because the diameter filter
                // depends on that anchor.
                List<HangerComponent> validRodComponents = null;
                if (rodComponentType.Equals(HangerComponentType.Strap))
                {
                    // A strap width or gauge of -1 disables that filter; otherwise the strap's
                    // property must equal the given value exactly, as a double comparison.
                    validRodComponents = HangerComponentCatalogManager.Instance
                        .GetEnabledComponentsWithOverridesAppliedOfType(document, rodComponentType)
                        .Where(x => (strapWidth == -1 || x.GetPropertyAsDouble(PropertyNameType.Width).Equals(strapWidth)) &&
                                    (strapGauge == -1 || x.GetPropertyAsDouble(PropertyNameType.Gauge).Equals(strapGauge))).ToList();
                }
                else
                {
                    // Rods are kept when their single Diameter appears in the anchor's Diameter
                    // list and, when steelRodTypeFilter is non-empty, when their SteelType equals
                    // it exactly.
                    validRodComponents = HangerComponentCatalogManager.Instance
                        .GetEnabledComponentsWithOverridesAppliedOfType(document, rodComponentType)
                        .Where(c => supportedRodDiameters.Contains(c.GetPropertyAsDouble(PropertyNameType.Diameter)) &&
                                    (string.IsNullOrEmpty(steelRodTypeFilter) ||
                                     c.GetPropertyAsString(PropertyNameType.SteelType).Equals(
                                         steelRodTypeFilter))).ToList();
                }

                // Under any positive compression demand, stiffened rods are added as further
                // candidates. They must equal the anchor's single Diameter value rather than match
                // its diameter list, and the same steel-type filter applies. With zero or negative
                // compression they are not considered.
                if (rodCompression > 0)
                {
                    validRodComponents.AddRange(HangerComponentCatalogManager.Instance
                        .GetEnabledComponentsWithOverridesAppliedOfType(document,
                            HangerComponentType.RodStiffened)
                        .Where(c => c.GetPropertyAsDouble(PropertyNameType.Diameter)
                                        .Equals(upperComponent.GetPropertyAsDouble(PropertyNameType.Diameter)) &&
                                    (string.IsNullOrEmpty(steelRodTypeFilter) ||
                                     c.GetPropertyAsString(PropertyNameType.SteelType).Equals(
                                         steelRodTypeFilter))));
                }
                // Each candidate support gets its own length, load and checks; anchorInfo and
                // rodSupportInfo hold the last candidate's results until the selection call
                // overwrites them.
                foreach (var component in validRodComponents)
                {
                    // Rod length runs from the anchor elevation down to the start point of the
                    // first tier line, less the height to the attachment top, plus the recess into
                    // the anchor and the extension below. Example: anchor 12 ft, tier 9 ft,
                    // attachment top 0.1 ft, recess 0.0625 ft and extension 0.25 ft give 3.2125
                    // ft. First() needs at least one line in tierList.
                    var lengthOverride = (anchorElevation - tierList.First().GetEndPoint(0).Z - rodElevationToAttachmentTop +
                                          fastenerRodRecess) + bottomOfRodExtension;

                    // Outside the single-hanger path the rod diameter divided by 12 is added, so a
                    // 0.5 diameter adds about 0.0417 and the example becomes 3.2542 ft.
                    if (!isForSingleHanger )
                    {
                        lengthOverride += component.GetPropertyAsDouble(PropertyNameType.Diameter) / 12;
                    }
                
                    // The length is rounded up to a whole multiple of the cut precision, converted
                    // from inches to feet. With a 0.5 in precision the step is 0.041667 ft; 3.2542
                    // ft is 78.1 steps, rounded up to 79, giving 3.2917 ft.
                    lengthOverride = Math.Ceiling(lengthOverride / (projectSettings.CutLengthPrecision / 12)) *
                                     (projectSettings.CutLengthPrecision / 12);
                    // The rod's own weight over its rounded length, raised by the seismic factor,
                    // is added to the tension demands below. Example: weight 0.67, length 3.2917
                    // and seismic acceleration 0.2 give 1.14 × 0.67 × 3.2917 ≈ 2.51.
                    var currentGravityLoad = (1 + 0.7 * gravitationalSeismicForce) * component.Weight * lengthOverride;

                    // Steel anchor results are built from the anchor's catalog capacity, passed
                    // twice, with a demand of anchorTension plus the rod weight load; each rod
                    // candidate gets a fresh object.
                    anchorInfo = new SteelAnchorInfo(0, upperComponent.Capacity,
                        anchorTension + currentGravityLoad, upperComponent.Capacity);

                    // Support results take the compression, the constants 0.5 and 1, the rounded
                    // length, the rod component and the tension plus weight load; the returned DCR
                    // and StiffenerQuantity drive both checks below.
                    rodSupportInfo = EngineeringCalculations.GetSupportInfo(rodCompression, 0.5, 1, lengthOverride, component,
                        rodTension + currentGravityLoad);

                    // The strongest check runs before and apart from the validity check, so a pair
                    // can become the fallback whether or not it is also valid.
                    if (IsValidStrongestHanger(upperComponent, anchorInfo, strongestHangerAttachmentCollection,
                        component, rodSupportInfo))
                    {
                        strongestHangerAttachmentCollection = new HangerAttachmentCollection
                        {
                            AnchorComponent = upperComponent,
                            AnchorInfo = anchorInfo,
                            AnchorSupportOffset = fastenerRodRecess,
                            SupportComponent = component,
                            SupportInfo = rodSupportInfo,
                            SupportLength = lengthOverride
                        };
                    }

                    // Only pairs with both DCR values at most 1 and a support type consistent with
                    // its stiffener count enter the cost-ranked list.
                    if (IsValidHanger(anchorInfo, component, rodSupportInfo))
                    {
                        // One passing pair is enough to clear the overloaded flag for the whole
                        // search.
                        isOverloaded = false;
                        validSupportAttachments.Add(new HangerAttachmentCollection
                        {
                            AnchorComponent = upperComponent,
                            AnchorInfo = anchorInfo,
                            AnchorSupportOffset = fastenerRodRecess,
                            SupportComponent = component,
                            SupportInfo = rodSupportInfo,
                            SupportLength = lengthOverride
                        });
                    }
                }
            }

            // Selection runs even when nothing passed: the cheapest valid pair is used, else the
            // strongest pair, else every output keeps its empty default. anchorTension and
            // rodTension are value parameters here, so their updates stay local, while gravityLoad
            // is ref and reaches the caller.
            GetVerticalAndUpperAttachmentElementIds(document, projectSettings, validSupportAttachments, strongestHangerAttachmentCollection,
                ref anchorTension, ref gravityLoad, ref rodTension, out fastenerRodRecess, out rodZoneOfInfluenceRadius,
                out anchorComponent, out anchorElementId, out rodComponent, out rodElementId, out anchorInfo,
                out rodSupportInfo);
        }

        /// <summary>
        /// Gets the <see cref=" SupportInfo"/> and <see cref=" AnchorInfo"/> values for a single concrete hanger.
        /// </summary>
        /// <param name="projectSettings"></param>
        /// <param name="document"> The current <see cref="Document"/> object. </param> 
        /// <param name="deck"> Selected <see cref="Deck"/> object. </param> 
        /// <param name="tierList"> User defined tier sizes. </param> 
        /// <param name="location"> Hanger location. </param> 
        /// <param name="isSeismic"> Determines if seismic calculations are enabled. </param> 
        /// <param name="levelAbove"> The level element above the location point. </param> 
        /// <param name="supportCompression"> Support compression demand. </param> 
        /// <param name="anchorTension"> Anchor tension demand. </param> 
        /// <param name="supportTension"> Support tension demand. </param> 
        /// <param name="connectable"> Attached <see cref="ConnectableBase"/>. </param> 
        /// <param name="anchorElevation"> <see cref="XYZ"/> elevation of the anchor. </param> 
        /// <param name="gravityLoad"> Calculated gravity load. </param> 
        /// <param name="cutoffElevationElement"> Nearest upper structural element. </param> 
        /// <param name="fastenerRodRecess"> Rod recess into anchor. </param> 
        /// <param name="isOverloaded"> Determines if the hanger is overloaded. </param> 
        /// <param name="rodZoneOfInfluenceRadius"> Rod zone of influence radius. </param> 
        /// <param name="selectedAnchorComponent"> The <see cref="HangerComponent"/> to be placed. </param>
        /// <param name="selectedAnchorElementId"> <see cref="ElementId"/> to be updated with Anchor. </param>
        /// <param name="selectedSupportComponent"> The support <see cref="HangerComponent"/> to be placed. </param>
        /// <param name="selectedSupportElementId"> <see cref="ElementId"/> to be updated with Support. </param>
        /// <param name="selectedAttachmentComponent"> The attachment <see cref="HangerComponent"/>. </param> 
        /// <param name="selectedAttachmentElementId"> <see cref="ElementId"/> to be updated. </param>
        /// <param name="anchorInfo"> Anchor information for the selected anchor type. </param> 
        /// <param name="supportInfo"> Support information for the selected support. </param> 
        /// <param name="attachmentInfo"> Attachment information for the selected attachment. </param> 
        /// <param name="rodRecess"> Recess depth into the attachment. </param> 
        /// <param name="attachmentElevationToClampTop"> Elevation between. </param> 
        /// <param name="selectedHangerComponentType"> The <see cref="HangerComponentType"/> of the selected hanger. </param> 
        /// <param name="supportComponentType"> The <see cref="HangerComponentType"/> of the selected support. </param> 
        /// <param name="strapGauge"> The diameter/thickness of a strap support. </param> 
        /// <param name="strapWidth"> The width of a strap support. </param> 
        /// <returns>
        /// The <see cref=" SupportInfo"/> and <see cref=" AnchorInfo"/> values for a single concrete hanger.
        /// </returns>
        public static void GetSingleHangerInfoForConcreteDeck(ProjectSettings projectSettings, Document document,
            Deck deck, List<Line> tierList, XYZ location, bool isSeismic, Level levelAbove,
            double supportCompression, double anchorTension, double supportTension, ConnectableBase connectable,
            double anchorElevation, ref double gravityLoad, out Element cutoffElevationElement,
            out double fastenerRodRecess, out bool isOverloaded, out double rodZoneOfInfluenceRadius,
            out HangerComponent selectedAnchorComponent, out ElementId selectedAnchorElementId,
            out HangerComponent selectedSupportComponent, out ElementId selectedSupportElementId,
            out HangerComponent selectedAttachmentComponent, out ElementId selectedAttachmentElementId,
            out AnchorInfoBase anchorInfo, out SupportInfo supportInfo, out AttachmentInfo attachmentInfo,
            out double rodRecess, out double attachmentElevationToClampTop,
            out HangerComponentType selectedHangerComponentType,
            HangerComponentType supportComponentType, double strapGauge, double strapWidth)
        {
            // Every out value starts empty so that each return below leaves defined results;
            // selectedHangerComponentType stays Unknown unless a chosen combination has an
            // attachment.
            anchorInfo = null;
            attachmentInfo = null;
            cutoffElevationElement = null;
            fastenerRodRecess = 0;
            isOverloaded = true;
            rodZoneOfInfluenceRadius = 0;
            selectedAnchorComponent = null;
            selectedAnchorElementId = ElementId.InvalidElementId;
            selectedSupportComponent = null;
            selectedSupportElementId = ElementId.InvalidElementId;
            selectedAttachmentComponent = null;
            selectedAttachmentElementId = ElementId.InvalidElementId;
            supportInfo = null;
            rodRecess = 0;
            attachmentElevationToClampTop = 0;
            selectedHangerComponentType = HangerComponentType.Unknown;

            // The apparent size used to pick the lower attachment counts insulation only for
            // non-strap supports on an element with insulation enabled.
            var apparentSizeOfConnectedElement = connectable.GetApparentTradeSize(projectSettings,
                supportComponentType != HangerComponentType.Strap && connectable.IsInsulationEnabled());

            #region Seismic

            // The seismic factor is computed as in the other searches; with calculations off it is
            // 0 and the attachment demand below equals the plain gravity load.
            var gravitationalSeismicForce = 0d;
            if (projectSettings.IsEnableSeismicCalculations)
            {
                gravitationalSeismicForce =
                    EngineeringCalculations.GetSeismicVerticalAcceleration(projectSettings.SpectralAcceleration);
            }

            #endregion Seismic

            // Without a deck, the first entry of each project list sets the concrete inputs, with
            // a wood-formed deck type, unreinforced conditions, zero deck capacity and new
            // construction. Each of these lists must be non-empty for First() to succeed.
            var deckProfile = projectSettings.DeckProfiles.First();
            var deckType = "Wood Formed";
            var baseMaterialType = projectSettings.BaseMaterialTypes.First();
            var concreteState = projectSettings.ConcreteStates.First();
            var concreteStrength = projectSettings.ConcreteStrengths.First();
            var hasReinforcingBars = "No (Condition B)";
            var hasReinforcingWire = "No (Condition B)";
            // Thickness is multiplied by 12, feet to inches, for the concrete anchor calculation;
            // the deck branch converts the same way, so a 0.5 ft deck becomes 6.
            var deckThickness = Deck.AllDeckThicknesses.First() * 12;
            var deckCapacity = 0.0;
            var anchorConstructionType = "New";
            // A deck replaces every default. An existing deck switches the anchor search to
            // existing-construction anchors, and a profile whose name contains the soffit text
            // switches the deck type used to filter anchors.
            if (deck != null)
            {
                if (!deck.IsNew)
                {
                    anchorConstructionType = "Existing";
                }
                deckProfile = deck.DeckProfile;
                if (deckProfile.Contains("Steel Deck Soffit"))
                {
                    deckType = "Steel Deck Soffit";
                }
                baseMaterialType = deck.BaseMaterialType;
                concreteState = deck.ConcreteState;
                concreteStrength = deck.ConcreteStrength;
                hasReinforcingBars = deck.HasTensionReinforcement ? "Yes (Condition A)" : "No (Condition B)"; ;
                hasReinforcingWire = deck.HasShearReinforcement ? "Yes (Condition A)" : "No (Condition B)";
                deckThickness = deck.DeckThickness * 12;
                deckCapacity = deck.MaximumAnchorCapacity;
                // The level above is reported as the cutoff element only when a deck is given; the
                // steel fallback below replaces this value if it runs.
                cutoffElevationElement = levelAbove;
            }

            // Concrete anchors must list the deck type, match the construction type text exactly
            // and pass the project's rod-diameter rule for the connected element. The query is
            // deferred, so it is evaluated again each time it is enumerated.
            var validRodDiameters = HangerComponentCatalogManager.Instance
                .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Anchor)
                .Where(a => a.GetPropertyAsStringList(PropertyNameType.DeckType).Contains(deckType) &&
                    anchorConstructionType.Equals(a.GetPropertyAsString(PropertyNameType.ConstructionType)) &&
                    projectSettings.SystemComponentRules.IsRodDiameterAcceptable(connectable, a));

            // The retry happens only for new construction with no match; an existing deck that
            // finds nothing goes on to the steel fallback.
            if (!validRodDiameters.Any() && anchorConstructionType.Equals("New"))
            {
                // NOTE: Try to find existing components in case they can be re-used.
                validRodDiameters =
                    HangerComponentCatalogManager.Instance
                        .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Anchor)
                        .Where(a => a.GetPropertyAsStringList(PropertyNameType.DeckType).Contains(deckType) &&
                            a.GetPropertyAsString(PropertyNameType.ConstructionType).Equals("Existing") &&
                            projectSettings.SystemComponentRules.IsRodDiameterAcceptable(connectable, a));
            }


            // Find the strongest Anchor, based on DCR ratio.
            var validSupportAttachments = new List<SingleHangerAttachmentCollection>();
            // Stays null when no candidate has a rod-type support consistent with its stiffener
            // count; the last fallback then has nothing to use.
            SingleHangerAttachmentCollection strongestHangerAttachmentCollection = null;
            // Each item of validRodDiameters is an anchor component; candidates are built per
            // anchor, then per support, with one attachment per anchor.
            foreach (var anchorComponent in validRodDiameters)
            {
                // The anchor's catalog workbook and type sheet supply the offset of the support
                // into the anchor.
                var resource = EmbeddedResource.GetResourceByName(
                    "BIM_Resources_HW.Resources.ReferenceFiles.Types." + anchorComponent.Sheet.Catalog.Name + ".xlsx");
                var data = ExcelHelper.ExportSheetByName(resource, anchorComponent.ComponentType.ToString());

                var dataRows = data.FirstOrDefault(x => x["Part Number"].ToString().Equals(anchorComponent.Name));
                // The offset is read only for non-strap supports and only when both the row and
                // the column exist; otherwise the recess is 0, and a missing row does not skip the
                // anchor.
                if (!supportComponentType.Equals(HangerComponentType.Strap)
                    && dataRows != null && dataRows.ContainsKey(ParameterName.AnchorSupportOffset))
                {
                    fastenerRodRecess = Convert.ToDouble(dataRows[ParameterName.AnchorSupportOffset]) / 12;
                }
                else
                {
                    fastenerRodRecess = 0;
                }

                // The support list is rebuilt per anchor because its diameter filter follows the
                // anchor.
                List<HangerComponent> validSupportComponents = null;
                if (supportComponentType.Equals(HangerComponentType.Strap))
                {
                    validSupportComponents = HangerComponentCatalogManager.Instance
                        .GetEnabledComponentsWithOverridesAppliedOfType(document, supportComponentType)
                        .Where(x => (strapWidth == -1 || x.GetPropertyAsDouble(PropertyNameType.Width).Equals(strapWidth)) &&
                                    (strapGauge == -1 || x.GetPropertyAsDouble(PropertyNameType.Gauge).Equals(strapGauge))).ToList();
                }
                else
                {
                    // Non-strap supports must match the anchor's single Diameter exactly, compared
                    // with ==.
                    validSupportComponents = HangerComponentCatalogManager.Instance
                        .GetEnabledComponentsWithOverridesAppliedOfType(document, supportComponentType)
                        .Where(c => c.GetPropertyAsDouble(PropertyNameType.Diameter) ==
                                    anchorComponent.GetPropertyAsDouble(PropertyNameType.Diameter)).ToList();
                }

                // Stiffened rods of the same diameter join the list only under positive
                // compression; no steel-type filter applies in the single-hanger searches.
                if (supportCompression > 0)
                {
                    validSupportComponents.AddRange(HangerComponentCatalogManager.Instance
                        .GetEnabledComponentsWithOverridesAppliedOfType(document,
                            HangerComponentType.RodStiffened)
                        .Where(c => c.GetPropertyAsDouble(PropertyNameType.Diameter) ==
                                    anchorComponent.GetPropertyAsDouble(PropertyNameType.Diameter)).ToList());
                }

                // With no supports this anchor yields no candidate and the attachment lookup is
                // skipped.
                if (validSupportComponents.Any())
                {
                    // The lower attachment depends on the connected element, its apparent size,
                    // the incoming gravity load and the anchor diameter, not on any support, so
                    // one attachment serves every support of this anchor.
                    var attachmentComponent =
                        projectSettings.SystemComponentRules.GetSingleHangerLowerAttachmentComponent(document,
                            connectable,
                            apparentSizeOfConnectedElement, gravityLoad,
                            anchorComponent.GetPropertyAsDouble(PropertyNameType.Diameter));

                    if (attachmentComponent != null)
                    {
                        resource = EmbeddedResource.GetResourceByName(
                            "BIM_Resources_HW.Resources.ReferenceFiles.Types." + attachmentComponent.Sheet.Catalog.Name +
                            ".xlsx");
                        data = ExcelHelper.ExportSheetByName(resource, attachmentComponent.ComponentType.ToString());

                        // The attachment's own workbook row supplies the recess of the support
                        // into the clamp and the clamp-top height; without a row this anchor
                        // yields no candidate.
                        var item = data.FirstOrDefault(x =>
                            x["Part Number"].ToString().Equals(attachmentComponent.Name))
                            as IDictionary<string, object>;
                        if (item != null)
                        {
                            // The recess into the clamp is required in the sheet row. The
                            // clamp-top elevation is optional and is 0 when the column is missing.
                            rodRecess = Convert.ToDouble(item[ParameterName.SupportRecessIntoClamp]) / 12;
                            var itemDict = item;
                            if (itemDict.ContainsKey(ParameterName.AttachmentElevationToClampTop))
                            {
                                attachmentElevationToClampTop =
                                    Convert.ToDouble(
                                        itemDict[ParameterName.AttachmentElevationToClampTop]) / 12;
                            }
                            else
                            {
                                attachmentElevationToClampTop = 0;
                            }
                            // The support must reach through the clamp by its recess plus the
                            // project's minimum extension; a recess of 0.05 and a minimum of
                            // 0.0833 give 0.1333.
                            var minimumRodExtension =
                                rodRecess +
                                projectSettings.MinimumRodExtension;

                            foreach (var supportComponent in validSupportComponents)
                            {
                                // Length runs from the anchor elevation to the first tier line's
                                // start, less the clamp-top height, plus the anchor recess and the
                                // minimum extension; no diameter term is added on this path.
                                // Example: 12 − 9 − 0.1875 + 0.0625 + 0.1333 = 3.0083.
                                var lengthOverride = (anchorElevation - tierList.First().GetEndPoint(0).Z -
                                            attachmentElevationToClampTop +
                                            fastenerRodRecess) + minimumRodExtension;

                                // Rounded up to the cut precision step as in the other searches;
                                // 3.0083 with a 0.5 in step of 0.041667 ft is 72.2 steps, rounded
                                // to 73, giving 3.0417.
                                lengthOverride = Math.Ceiling(lengthOverride / (projectSettings.CutLengthPrecision / 12)) *
                                                 (projectSettings.CutLengthPrecision / 12);

                                // The support's self-weight over the rounded length, scaled by the
                                // seismic factor, is added to both the anchor and the support
                                // tension demands.
                                var currentGravityLoad = (1 + 0.7 * gravitationalSeismicForce) *
                                                  supportComponent.Weight * lengthOverride;

                                // Concrete anchor results use the deck or default inputs,
                                // deckCapacity, the fixed text and numeric arguments as written,
                                // the support's steel type or the A36 text when it has none, and
                                // the anchor tension plus the support weight load.
                                anchorInfo = EngineeringCalculations.GetConcreteAnchorInfo(anchorComponent,
                                    baseMaterialType, concreteState, concreteStrength,
                                    deckProfile, deckThickness,
                                    "None or < #4 bars",
                                    projectSettings.IsEnableSeismicCalculations, deckCapacity, 0,
                                    hasReinforcingWire,
                                    supportComponent.DoesPropertyExist(PropertyNameType.SteelType)
                                        ? supportComponent.GetPropertyAsString(PropertyNameType.SteelType)
                                        : "ASTM A36 Grade 36", "No",
                                    anchorTension + currentGravityLoad,
                                    hasReinforcingBars);

                                // The same support check as the multi-hanger searches, with
                                // tension raised by the support's weight load.
                                supportInfo = EngineeringCalculations.GetSupportInfo(supportCompression, 0.5, 1, lengthOverride,
                                    supportComponent,
                                    supportTension + currentGravityLoad);

                                // Attachment demand uses only the incoming gravity load, once
                                // plain and once scaled by the seismic factor; the support weight
                                // is not included, and the attachment result enters neither check
                                // below.
                                attachmentInfo = new AttachmentInfo(attachmentComponent.Capacity,
                                    gravityLoad, (1 + 0.7 * gravitationalSeismicForce) * gravityLoad);

                                // Strongest tracking compares anchors and supports only; the
                                // attachment is stored alongside so that the fallback can still
                                // place it.
                                if (IsValidStrongestHanger(anchorComponent, anchorInfo,
                                    strongestHangerAttachmentCollection, supportComponent, supportInfo))
                                {
                                    strongestHangerAttachmentCollection = new SingleHangerAttachmentCollection
                                    {
                                        AnchorComponent = anchorComponent,
                                        AnchorInfo = anchorInfo,
                                        AnchorSupportOffset = fastenerRodRecess,
                                        AttachmentComponent = attachmentComponent,
                                        AttachmentElevationToClampTop = attachmentElevationToClampTop,
                                        AttachmentInfo = attachmentInfo,
                                        SupportComponent = supportComponent,
                                        SupportInfo = supportInfo,
                                        SupportLength = lengthOverride
                                    };
                                }

                                // Valid combinations are kept with their attachment so the
                                // selector can return the attachment id and clamp-top height.
                                if (IsValidHanger(anchorInfo, supportComponent, supportInfo))
                                {
                                    isOverloaded = false;
                                    validSupportAttachments.Add(new SingleHangerAttachmentCollection
                                    {
                                        AnchorComponent = anchorComponent,
                                        AnchorInfo = anchorInfo,
                                        AnchorSupportOffset = fastenerRodRecess,
                                        AttachmentComponent = attachmentComponent,
                                        AttachmentElevationToClampTop = attachmentElevationToClampTop,
                                        AttachmentInfo = attachmentInfo,
                                        SupportComponent = supportComponent,
                                        SupportInfo = supportInfo,
                                        SupportLength = lengthOverride
                                    });
                                }
                            }
                        }
                    }
                }
            }

            // Selection runs only when at least one combination passed both checks.
            if (validSupportAttachments != null && validSupportAttachments.Any())
            {
                GetSingleHangerElementIds(projectSettings,
                    document, validSupportAttachments, strongestHangerAttachmentCollection,
                    ref anchorTension, ref gravityLoad, ref supportTension, out fastenerRodRecess,
                    out rodZoneOfInfluenceRadius, out selectedAnchorComponent,
                    out selectedAnchorElementId,
                    out selectedAttachmentComponent, out selectedAttachmentElementId,
                    out attachmentElevationToClampTop, out selectedSupportComponent,
                    out selectedSupportElementId,
                    out anchorInfo, out attachmentInfo, out supportInfo);

                // Success means any one of the three element ids resolved; the attachment's type
                // then becomes the hanger type.
                if (!selectedAnchorElementId.Equals(ElementId.InvalidElementId) ||
                    !selectedSupportElementId.Equals(ElementId.InvalidElementId) ||
                    !selectedAttachmentElementId.Equals(ElementId.InvalidElementId))
                {
                    if (selectedAttachmentComponent != null)
                    {
                        selectedHangerComponentType = selectedAttachmentComponent.ComponentType;
                    }
                    return;
                }
            }

            // Reaching here means no concrete combination passed or none of its elements resolved.
            // The steel search that follows gets a trace result holding only the anchor elevation
            // and overwrites every out value, including cutoffElevationElement and isOverloaded.
            Log.Instance.Info($"No valid single hanger with a concrete anchor was found, for location: {location}.");

            // attempt to get a steel haner if conrete anchors are UC
            GetSingleHangerInfoForStructuralSteel(projectSettings, document, tierList, location, new RayTracerResult
            {
                NearestPoint = new XYZ(0, 0, anchorElevation)
            }, supportCompression, anchorTension, supportTension, connectable, anchorElevation,
                ref gravityLoad, out cutoffElevationElement, out fastenerRodRecess, out isOverloaded,
                out rodZoneOfInfluenceRadius, out selectedAnchorComponent, out selectedAnchorElementId,
                out selectedSupportComponent, out selectedSupportElementId,
                out selectedAttachmentComponent, out selectedAttachmentElementId,
                out anchorInfo, out supportInfo, out attachmentInfo, out rodRecess, out attachmentElevationToClampTop,
                out selectedHangerComponentType, supportComponentType, strapGauge, strapWidth);

            // The steel result counts when any id resolved; the hanger type is set from the
            // attachment as in the concrete branch.
            if (!selectedAnchorElementId.Equals(ElementId.InvalidElementId) ||
                !selectedSupportElementId.Equals(ElementId.InvalidElementId) ||
                !selectedAttachmentElementId.Equals(ElementId.InvalidElementId))
            {
                if (selectedAttachmentComponent != null)
                {
                    selectedHangerComponentType = selectedAttachmentComponent.ComponentType;
                }
                return;
            }

            Log.Instance.Info($"No valid single hanger with a structural steel anchor was found, for location: {location}.");

            // Last resort: the strongest concrete combination, even though it failed the checks.
            // When validSupportAttachments is empty the selector uses the strongest; otherwise it
            // picks the cheapest valid combination again. isOverloaded keeps the value from the
            // steel search.
            if (strongestHangerAttachmentCollection != null)
            {
                GetSingleHangerElementIds(projectSettings, document, validSupportAttachments,
                    strongestHangerAttachmentCollection,
                    ref anchorTension, ref gravityLoad, ref supportTension, out fastenerRodRecess,
                    out rodZoneOfInfluenceRadius, out selectedAnchorComponent,
                    out selectedAnchorElementId,
                    out selectedAttachmentComponent, out selectedAttachmentElementId,
                    out attachmentElevationToClampTop, out selectedSupportComponent, out selectedSupportElementId,
                    out anchorInfo, out attachmentInfo, out supportInfo);

                if (!selectedAnchorElementId.Equals(ElementId.InvalidElementId) ||
                    !selectedSupportElementId.Equals(ElementId.InvalidElementId) ||
                    !selectedAttachmentElementId.Equals(ElementId.InvalidElementId))
                {
                    if (selectedAttachmentComponent != null)
                    {
                        selectedHangerComponentType = selectedAttachmentComponent.ComponentType;
                    }
                    return;
                }
            }

            // Only an error is logged; the out values keep whatever the steel search or the last
            // selection left.
            Log.Instance.Error($"No valid single hanger was found, for location: {location}.");
        }

        /// <summary>
        /// Gets the <see cref=" SupportInfo"/> and <see cref=" AnchorInfo"/> values for a single structural steel hanger.
        /// </summary>
        /// <param name="projectSettings"> The project specific settings & rules. </param> 
        /// <param name="document"> The current <see cref="Document"/> object. </param> 
        /// <param name="tierList"> User defined tier sizes. </param> 
        /// <param name="location"> Hanger location. </param> 
        /// <param name="supportCompression"> Support compression demand. </param> 
        /// <param name="anchorTension"> Anchor tension demand. </param> 
        /// <param name="supportTension"> Support tension demand. </param> 
        /// <param name="connectable"> Attached <see cref="ConnectableBase"/>. </param> 
        /// <param name="anchorElevation"> <see cref="XYZ"/> elevation of the anchor. </param> 
        /// <param name="gravityLoad"> Calculated gravity load. </param> 
        /// <param name="cutoffElevationElement"> Nearest upper structural element. </param> 
        /// <param name="fastenerRodRecess"> Rod recess into anchor. </param> 
        /// <param name="isOverloaded"> Determines if the hanger is overloaded. </param> 
        /// <param name="rodZoneOfInfluenceRadius"> Rod zone of influence radius. </param> 
        /// <param name="selectedAnchorComponent"> The <see cref="HangerComponent"/> to be placed. </param>
        /// <param name="selectedAnchorElementId"> <see cref="ElementId"/> to be updated with Anchor. </param>
        /// <param name="selectedSupportComponent"> The support <see cref="HangerComponent"/> to be placed. </param>
        /// <param name="selectedSupportElementId"> <see cref="ElementId"/> to be updated with Support. </param>
        /// <param name="selectedAttachmentComponent"> The attachment <see cref="HangerComponent"/>. </param> 
        /// <param name="selectedAttachmentElementId"> <see cref="ElementId"/> to be updated. </param>
        /// <param name="steelAnchorInfo"> Steel anchor information for the selected anchor type. </param> 
        /// <param name="supportInfo"> Support information for the selected support. </param> 
        /// <param name="attachmentInfo"> Attachment information for the selected attachment. </param> 
        /// <param name="rodRecess"> Recess depth into the attachment. </param> 
        /// <param name="attachmentElevationToClampTop"> Elevation between. </param> 
        /// <param name="selectedHangerComponentType"> The <see cref="HangerComponentType"/> of the selected hanger. </param> 
        /// <param name="supportComponentType"> The <see cref="HangerComponentType"/> of the selected support. </param> 
        /// <param name="strapGauge"> The diameter/thickness of a strap support. </param> 
        /// <param name="strapWidth"> The width of a strap support. </param> 
        /// <returns>
        /// The <see cref=" SupportInfo"/> and <see cref=" AnchorInfo"/> values for a single structural steel hanger.
        /// </returns>
        public static void GetSingleHangerInfoForStructuralSteel(ProjectSettings projectSettings,
            Document document, List<Line> tierList, XYZ location, RayTracerResult rayTracerResult,
            double supportCompression, double anchorTension, double supportTension, ConnectableBase connectable,
            double anchorElevation, ref double gravityLoad, out Element cutoffElevationElement,
            out double fastenerRodRecess, out bool isOverloaded, out double rodZoneOfInfluenceRadius,
            out HangerComponent selectedAnchorComponent, out ElementId selectedAnchorElementId,
            out HangerComponent selectedSupportComponent, out ElementId selectedSupportElementId,
            out HangerComponent selectedAttachmentComponent, out ElementId selectedAttachmentElementId,
            out AnchorInfoBase steelAnchorInfo, out SupportInfo supportInfo, out AttachmentInfo attachmentInfo,
            out double rodRecess, out double attachmentElevationToClampTop,
            out HangerComponentType selectedHangerComponentType,
            HangerComponentType supportComponentType, double strapGauge, double strapWidth)
        {
            // Outputs start empty; the selection at the end runs whether or not any candidate
            // passed and may leave them unchanged.
            cutoffElevationElement = null;
            fastenerRodRecess = 0;
            isOverloaded = true;
            rodZoneOfInfluenceRadius = 0;
            selectedAnchorComponent = null;
            selectedAnchorElementId = ElementId.InvalidElementId;
            selectedSupportComponent = null;
            selectedSupportElementId = ElementId.InvalidElementId;
            selectedAttachmentComponent = null;
            selectedAttachmentElementId = ElementId.InvalidElementId;
            supportInfo = null;
            steelAnchorInfo = null;
            attachmentInfo = null;
            rodRecess = 0;
            attachmentElevationToClampTop = 0;
            selectedHangerComponentType = HangerComponentType.Unknown;

            // Insulation counts toward the apparent size only for non-strap supports on an element
            // with insulation enabled.
            var apparentSizeOfConnectedElement = connectable.GetApparentTradeSize(projectSettings,
                supportComponentType != HangerComponentType.Strap && connectable.IsInsulationEnabled());

            #region Seismic

            var gravitationalSeismicForce = 0d;
            if (projectSettings.IsEnableSeismicCalculations)
            {
                gravitationalSeismicForce =
                    EngineeringCalculations.GetSeismicVerticalAcceleration(projectSettings.SpectralAcceleration);
            }

            #endregion Seismic

            // No anchor elevation is derived here; the given value is used directly and the trace
            // result supplies only the cutoff element, which is null when the result is null.
            cutoffElevationElement = rayTracerResult?.NearestElement;

            // Steel anchors need only to pass the project's rod-diameter rule for the connected
            // element; no deck or construction filter applies.
            var validRodDiameters = HangerComponentCatalogManager.Instance
                .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.SteelAnchor)
                .Where(a => projectSettings.SystemComponentRules.IsRodDiameterAcceptable(connectable, a));

            // Find the strongest Anchor, based on DCR ratio.
            var validSupportAttachments = new List<SingleHangerAttachmentCollection>();
            SingleHangerAttachmentCollection strongestHangerAttachmentCollection = null;
            foreach (var anchorComponent in validRodDiameters)
            {
                // A steel anchor may list several diameters; supports may match any of them, while
                // stiffened rods must equal its single Diameter value.
                var supportedRodDiameters =
                    anchorComponent.GetPropertyAsDoubleList(PropertyNameType.Diameter);

                var resource = EmbeddedResource.GetResourceByName(
                    "BIM_Resources_HW.Resources.ReferenceFiles.Types." + anchorComponent.Sheet.Catalog.Name + ".xlsx");
                var data = ExcelHelper.ExportSheetByName(resource, anchorComponent.ComponentType.ToString());

                var dataRows = data.FirstOrDefault(x => x["Part Number"].ToString().Equals(anchorComponent.Name));
                // The offset into the anchor is read only for non-strap supports with both the row
                // and the column present; otherwise it is 0 and the anchor is still used.
                if (!supportComponentType.Equals(HangerComponentType.Strap)
                    && dataRows != null && dataRows.ContainsKey(ParameterName.AnchorSupportOffset))
                {
                    fastenerRodRecess = Convert.ToDouble(dataRows[ParameterName.AnchorSupportOffset]) / 12;
                }
                else
                {
                    fastenerRodRecess = 0;
                }

                List<HangerComponent> validSupportComponents = null;
                if (supportComponentType.Equals(HangerComponentType.Strap))
                {
                    validSupportComponents = HangerComponentCatalogManager.Instance
                        .GetEnabledComponentsWithOverridesAppliedOfType(document, supportComponentType)
                        .Where(x => (strapWidth == -1 || x.GetPropertyAsDouble(PropertyNameType.Width).Equals(strapWidth)) &&
                                    (strapGauge == -1 || x.GetPropertyAsDouble(PropertyNameType.Gauge).Equals(strapGauge))).ToList();
                }
                else
                {
                    // Non-strap supports match when their Diameter is in the anchor's list.
                    validSupportComponents = HangerComponentCatalogManager.Instance
                        .GetEnabledComponentsWithOverridesAppliedOfType(document, supportComponentType)
                        .Where(c => supportedRodDiameters.Contains(c.GetPropertyAsDouble(PropertyNameType.Diameter))).ToList();
                }

                if (supportCompression > 0)
                {
                    validSupportComponents.AddRange(HangerComponentCatalogManager.Instance
                        .GetEnabledComponentsWithOverridesAppliedOfType(document,
                            HangerComponentType.RodStiffened)
                        .Where(c => c.GetPropertyAsDouble(PropertyNameType.Diameter) ==
                                    anchorComponent.GetPropertyAsDouble(PropertyNameType.Diameter)));
                }

                // The attachment is looked up per support, using the support's diameter, so each
                // support may get a different attachment.
                foreach (var supportComponent in validSupportComponents)
                {
                    // A null attachment drops this support; the gravity load passed here is the
                    // incoming value, before any support weight is added.
                    var attachmentComponent =
                        projectSettings.SystemComponentRules.GetSingleHangerLowerAttachmentComponent(document,
                            connectable,
                            apparentSizeOfConnectedElement, gravityLoad,
                            supportComponent.GetPropertyAsDouble(PropertyNameType.Diameter));

                    if (attachmentComponent != null)
                    {
                        resource = EmbeddedResource.GetResourceByName(
                            "BIM_Resources_HW.Resources.ReferenceFiles.Types." + attachmentComponent.Sheet.Catalog.Name +
                            ".xlsx");
                        data = ExcelHelper.ExportSheetByName(resource, attachmentComponent.ComponentType.ToString());

                        var item = data.FirstOrDefault(x =>
                            x["Part Number"].ToString().Equals(attachmentComponent.Name))
                            as IDictionary<string, object>;
                        if (item != null)
                        {
                            // The recess into the clamp is required from the attachment row and
                            // converted from inches to feet.
                            rodRecess = Convert.ToDouble(item[ParameterName.SupportRecessIntoClamp]) / 12;
                            var itemDict = item;
                            // The clamp-top elevation comes from clamp height minus material
                            // thickness, or else from clamp diameter plus thickness plus headroom,
                            // all in inches. When neither set of columns exists, it is 0.
                            if (itemDict.ContainsKey(ParameterName.ClampHeight) &&
                                itemDict.ContainsKey(ParameterName.MaterialThickness))
                            {
                                // With ClampHeight 2.5 and MaterialThickness 0.25 the result is
                                // 2.25 / 12 = 0.1875 ft.
                                attachmentElevationToClampTop =
                                    Convert.ToDouble(itemDict[ParameterName.ClampHeight]) / 12 -
                                    Convert.ToDouble(itemDict[ParameterName.MaterialThickness]) / 12;
                            }
                            else if (itemDict.ContainsKey(ParameterName.ClampDiameter) &&
                                itemDict.ContainsKey(ParameterName.MaterialThickness) &&
                                itemDict.ContainsKey(ParameterName.HeadRoom))
                            {
                                // With ClampDiameter 2, MaterialThickness 0.25 and HeadRoom 0.5
                                // the result is 2.75 / 12 ≈ 0.2292 ft.
                                attachmentElevationToClampTop = Convert.ToDouble(itemDict[ParameterName.ClampDiameter]) / 12 +
                                Convert.ToDouble(itemDict[ParameterName.MaterialThickness]) / 12 +
                                Convert.ToDouble(itemDict[ParameterName.HeadRoom]) / 12;
                            }
                            else
                            {
                                attachmentElevationToClampTop = 0;
                            }


                            // The support must extend through the clamp by its recess plus the
                            // project minimum; 0.05 and 0.0833 give 0.1333.
                            var minimumRodExtension =
                                rodRecess +
                                projectSettings.MinimumRodExtension;

                            // Example with the second clamp-top case: 12 − 9 − 0.2292 + 0.0625 +
                            // 0.1333 = 2.9666 before rounding; no diameter term is added here.
                            var lengthOverride = (anchorElevation - tierList.First().GetEndPoint(0).Z -
                                            attachmentElevationToClampTop +
                                            fastenerRodRecess) + minimumRodExtension;

                            // With a 0.5 in precision, 2.9666 is 71.2 steps of 0.041667 ft,
                            // rounded up to 72, giving 3.0.
                            lengthOverride = Math.Ceiling(lengthOverride / (projectSettings.CutLengthPrecision / 12)) *
                                             (projectSettings.CutLengthPrecision / 12);

                            // The support's weight over its rounded length, scaled by the seismic
                            // factor, raises both tension demands below.
                            var currentGravityLoad = (1 + 0.7 * gravitationalSeismicForce) * supportComponent.Weight * lengthOverride;

                            // Steel anchor results are built from the catalog capacity as in the
                            // multi-hanger steel search, with the anchor tension plus the support
                            // weight load as demand.
                            steelAnchorInfo = new SteelAnchorInfo(0, anchorComponent.Capacity,
                                anchorTension + currentGravityLoad, anchorComponent.Capacity);

                            supportInfo = EngineeringCalculations.GetSupportInfo(supportCompression, 0.5, 1, lengthOverride,
                                supportComponent,
                                supportTension + currentGravityLoad);

                            // Attachment demand is the incoming gravity load, plain and
                            // seismic-scaled; it does not enter the checks below.
                            attachmentInfo = new AttachmentInfo(attachmentComponent.Capacity,
                                gravityLoad, (1 + 0.7 * gravitationalSeismicForce) * gravityLoad);

                            // The strongest pair is tracked from anchors and supports only, with
                            // the attachment stored alongside.
                            if (IsValidStrongestHanger(anchorComponent, steelAnchorInfo,
                                strongestHangerAttachmentCollection, supportComponent, supportInfo))
                            {
                                strongestHangerAttachmentCollection = new SingleHangerAttachmentCollection
                                {
                                    AnchorComponent = anchorComponent,
                                    AnchorInfo = steelAnchorInfo,
                                    AnchorSupportOffset = fastenerRodRecess,
                                    AttachmentComponent = attachmentComponent,
                                    AttachmentElevationToClampTop = attachmentElevationToClampTop,
                                    AttachmentInfo = attachmentInfo,
                                    SupportComponent = supportComponent,
                                    SupportInfo = supportInfo,
                                    SupportLength = lengthOverride
                                };
                            }

                            // Valid combinations clear the overloaded flag and enter the
                            // cost-ranked list.
                            if (IsValidHanger(steelAnchorInfo, supportComponent, supportInfo))
                            {
                                isOverloaded = false;
                                validSupportAttachments.Add(new SingleHangerAttachmentCollection
                                {
                                    AnchorComponent = anchorComponent,
                                    AnchorInfo = steelAnchorInfo,
                                    AnchorSupportOffset = fastenerRodRecess,
                                    AttachmentComponent = attachmentComponent,
                                    AttachmentElevationToClampTop = attachmentElevationToClampTop,
                                    AttachmentInfo = attachmentInfo,
                                    SupportComponent = supportComponent,
                                    SupportInfo = supportInfo,
                                    SupportLength = lengthOverride
                                });
                            }
                        }
                    }
                }
            }

            // Selection always runs, even when nothing passed; with no valid and no strongest
            // combination every output stays empty and the concrete caller moves on to its own
            // strongest combination.
            GetSingleHangerElementIds(projectSettings,
                document, validSupportAttachments, strongestHangerAttachmentCollection, ref anchorTension,
                ref gravityLoad, ref supportTension, out fastenerRodRecess,
                out rodZoneOfInfluenceRadius, out selectedAnchorComponent, out selectedAnchorElementId,
                out selectedAttachmentComponent, out selectedAttachmentElementId,
                out attachmentElevationToClampTop, out selectedSupportComponent, out selectedSupportElementId,
                out steelAnchorInfo, out attachmentInfo, out supportInfo);

            // The hanger type follows the chosen attachment and stays Unknown when none was
            // chosen.
            if (selectedAttachmentComponent != null)
            {
                selectedHangerComponentType = selectedAttachmentComponent.ComponentType;
            }
        }

        /// <summary>
        /// Gets the <see cref=" SupportInfo"/> and <see cref=" AnchorInfo"/> values for concrete.
        /// </summary>
        /// <param name="document"> The current <see cref="Document"/> object. </param> 
        /// <param name="bottomOfRodExtension"> Minimum required rod extend size. </param> 
        /// <param name="rodElevationToAttachmentTop"> Vertical distance to top of upper attachment. </param> 
        /// <param name="deck"> Selected <see cref="Deck"/> object. </param> 
        /// <param name="tierList"> User defined tier sizes. </param> 
        /// <param name="location"> Hanger location. </param> 
        /// <param name="isSeismic"> Determines if seismic calculations are enabled. </param> 
        /// <param name="levelAbove"> The level element above the location point. </param> 
        /// <param name="acceptableRodDiameters"> Selected rod diameters for filtering. </param> 
        /// <param name="rodCompression"> Support compression demand. </param> 
        /// <param name="anchorTension"> Anchor tension demand. </param> 
        /// <param name="rodTension"> Rod tension demand. </param> 
        /// <param name="anchorElevation"> The <see cref="XYZ"/> location of the anchor. </param> 
        /// <param name="gravityLoad"> Calculated gravity load. </param> 
        /// <param name="cutoffElevationElement"> Nearest upper structural element. </param> 
        /// <param name="fastenerRodRecess"> Rod recess into anchor. </param> 
        /// <param name="isOverloaded"> Determines if the hanger is overloaded. </param> 
        /// <param name="rodZoneOfInfluenceRadius"> Rod zone of influence radius. </param> 
        /// <param name="anchorComponent"> The anchor <see cref="HangerComponent"/> object. </param> 
        /// <param name="anchorElementId"> Created anchor <see cref="ElementId"/>. </param> 
        /// <param name="rodSupportComponent"> The rod attachment <see cref="HangerComponent"/> object. </param> 
        /// <param name="rodElementId"> Created support <see cref="ElementId"/>. </param> 
        /// <param name="anchorInfo"> The <see cref="AnchorInfoBase"/> object. </param> 
        /// <param name="rodSupportInfo"> The <see cref="SupportInfo"/> object. </param> 
        /// <param name="isForSingleHanger"> Determines if the calling method is from single hanger. </param> 
        /// <param name="rodComponentType"> <see cref="HangerComponentType"/> for types of hgs to grab. </param> 
        /// <param name="strapWidth"> Strap Width size. Default is -1. </param> 
        /// <param name="strapGauge"> Strap Gauge thickness. Default is -1. </param> 
        /// <returns>
        /// The <see cref=" SupportInfo"/> and <see cref=" AnchorInfo"/> values.
        /// </returns>
        public static void GetSupportAndAnchorElementIdsForConcreteDeck(Document document,
            ProjectSettings projectSettings, double bottomOfRodExtension, double rodElevationToAttachmentTop,
            Deck deck, List<Line> tierList, XYZ location,  bool isSeismic,  Level levelAbove,
            List<double> acceptableRodDiameters, double rodCompression, double anchorTension, double rodTension,
            string steelRodTypeFilter, ref double gravityLoad, ref double anchorElevation,
            out Element cutoffElevationElement, out double fastenerRodRecess, out bool isOverloaded,
            out double rodZoneOfInfluenceRadius, out HangerComponent anchorComponent, out ElementId anchorElementId,
            out HangerComponent rodSupportComponent, out ElementId rodElementId, out AnchorInfoBase anchorInfo,
            out SupportInfo rodSupportInfo, bool isForSingleHanger = false, HangerComponentType rodComponentType = HangerComponentType.Rod,
            double strapWidth = -1, double strapGauge = -1)
        {
            // anchorInfo and rodSupportInfo are not set here; every path reaches a selection or
            // steel-search call that assigns them as out values before returning.
            cutoffElevationElement = null;
            fastenerRodRecess = 0;
            isOverloaded = true;
            rodZoneOfInfluenceRadius = 0;
            anchorComponent = null;
            anchorElementId = ElementId.InvalidElementId;
            rodSupportComponent = null;
            rodElementId = ElementId.InvalidElementId;
            #region Seismic

            var gravitationalSeismicForce = 0d;
            if (projectSettings.IsEnableSeismicCalculations)
            {
                gravitationalSeismicForce =
                    EngineeringCalculations.GetSeismicVerticalAcceleration(projectSettings.SpectralAcceleration);
            }

            #endregion Seismic

            // Without a deck, the first entry of each project list supplies the concrete inputs,
            // with a wood-formed deck type, unreinforced conditions, zero capacity and new
            // construction; each list must be non-empty.
            var deckProfile = projectSettings.DeckProfiles.First();
            var deckType = "Wood Formed";
            var baseMaterialType = projectSettings.BaseMaterialTypes.First();
            var concreteState = projectSettings.ConcreteStates.First();
            var concreteStrength = projectSettings.ConcreteStrengths.First();
            var hasReinforcingBars = "No (Condition B)";
            var hasReinforcingWire = "No (Condition B)";
            var deckThickness = Deck.AllDeckThicknesses.First() * 12;
            var deckCapacity = 0.0;
            var anchorConstructionType = "New";
            // A deck replaces every default; an existing deck restricts the search to
            // existing-construction anchors, and a profile containing the soffit text switches the
            // deck type used to filter anchors.
            if (deck != null)
            {
                if (!deck.IsNew)
                {
                    anchorConstructionType = "Existing";
                }
                deckProfile = deck.DeckProfile;
                if (deckProfile.Contains("Steel Deck Soffit"))
                {
                    deckType = "Steel Deck Soffit";
                }
                baseMaterialType = deck.BaseMaterialType;
                concreteState = deck.ConcreteState;
                concreteStrength = deck.ConcreteStrength;
                hasReinforcingBars = deck.HasTensionReinforcement ? "Yes (Condition A)" : "No (Condition B)"; ;
                hasReinforcingWire = deck.HasShearReinforcement ? "Yes (Condition A)" : "No (Condition B)";
                deckThickness = deck.DeckThickness * 12;
                deckCapacity = deck.MaximumAnchorCapacity;
                cutoffElevationElement = levelAbove;
            }

            // An empty acceptableRodDiameters accepts any anchor; otherwise the anchor's single
            // Diameter must be in the list, whereas the structural steel search intersects the
            // list with the anchor's diameter list.
            var validRodDiameters = HangerComponentCatalogManager.Instance
                .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Anchor)
                .Where(c => c.GetPropertyAsStringList(PropertyNameType.DeckType).Contains(deckType) &&
                    anchorConstructionType.Equals(c.GetPropertyAsString(PropertyNameType.ConstructionType)) &&
                    (acceptableRodDiameters.Count == 0 ||
                    acceptableRodDiameters.Contains(c.GetPropertyAsDouble(PropertyNameType.Diameter))));

            // The retry happens only for new construction with no match; an existing deck that
            // finds nothing goes on to the steel fallback.
            if (!validRodDiameters.Any() && anchorConstructionType.Equals("New"))
            {
                // NOTE: Try to find existing components in case they can be re-used.
                validRodDiameters =
                    HangerComponentCatalogManager.Instance
                        .GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Anchor)
                        .Where(c => c.GetPropertyAsStringList(PropertyNameType.DeckType).Contains(deckType) &&
                            c.GetPropertyAsString(PropertyNameType.ConstructionType).Equals("Existing") &&
                            (acceptableRodDiameters.Count == 0 ||
                            acceptableRodDiameters.Contains(c.GetPropertyAsDouble(PropertyNameType.Diameter))));
            }

            var validSupportAttachments = new List<HangerAttachmentCollection>();
            HangerAttachmentCollection strongestHangerAttachmentCollection = null;
            // Each item of validRodDiameters is an anchor component; every matching rod is paired
            // with it below.
            foreach (var upperComponent in validRodDiameters)
            {
                var resource = EmbeddedResource.GetResourceByName(
                    "BIM_Resources_HW.Resources.ReferenceFiles.Types." + upperComponent.Sheet.Catalog.Name + ".xlsx");
                var data = ExcelHelper.ExportSheetByName(resource, upperComponent.ComponentType.ToString());

                var dataRows = data.FirstOrDefault(x => x["Part Number"].ToString().Equals(upperComponent.Name));
                // The offset is read only with a row, a non-strap support and the column present;
                // otherwise it is 0, and an anchor without a row is still tried.
                if (dataRows != null && !rodComponentType.Equals(HangerComponentType.Strap) && dataRows.ContainsKey(ParameterName.AnchorSupportOffset))
                {
                    fastenerRodRecess = Convert.ToDouble(dataRows[ParameterName.AnchorSupportOffset]) / 12;
                }
                else
                {
                    fastenerRodRecess = 0;
                }

                List<HangerComponent> validRodComponents = null;
                if (rodComponentType.Equals(HangerComponentType.Strap))
                {
                    validRodComponents = HangerComponentCatalogManager.Instance
                        .GetEnabledComponentsWithOverridesAppliedOfType(document, rodComponentType)
                        .Where(x => (strapWidth == -1 || x.GetPropertyAsDouble(PropertyNameType.Width).Equals(strapWidth)) &&
                                    (strapGauge == -1 || x.GetPropertyAsDouble(PropertyNameType.Gauge).Equals(strapGauge))).ToList();
                }
                else
                {
                    // Rods must equal the anchor's single Diameter and, when steelRodTypeFilter is
                    // non-empty, match its SteelType exactly.
                    validRodComponents = HangerComponentCatalogManager.Instance
                        .GetEnabledComponentsWithOverridesAppliedOfType(document, rodComponentType)
                        .Where(c => c.GetPropertyAsDouble(PropertyNameType.Diameter)
                                        .Equals(upperComponent.GetPropertyAsDouble(PropertyNameType.Diameter)) &&
                                    (string.IsNullOrEmpty(steelRodTypeFilter) ||
                                     c.GetPropertyAsString(PropertyNameType.SteelType).Equals(
                                         steelRodTypeFilter))).ToList();
                }

                // Stiffened rods of the same diameter and steel type are added only under positive
                // compression.
                if (rodCompression > 0)
                {
                    validRodComponents.AddRange(HangerComponentCatalogManager.Instance
                        .GetEnabledComponentsWithOverridesAppliedOfType(document,
                            HangerComponentType.RodStiffened)
                        .Where(c => c.GetPropertyAsDouble(PropertyNameType.Diameter)
                                        .Equals(upperComponent.GetPropertyAsDouble(PropertyNameType.Diameter)) &&
                                    (string.IsNullOrEmpty(steelRodTypeFilter) ||
                                     c.GetPropertyAsString(PropertyNameType.SteelType).Equals(
                                         steelRodTypeFilter))));
                }
                // Each rod gets its own length, load and checks; anchorInfo and rodSupportInfo
                // keep the last rod's results until a selection or steel-search call overwrites
                // them.
                foreach (var validComponent in validRodComponents)
                {
                    // Same length rule as the structural steel search: anchor elevation minus the
                    // first tier line's start, minus the attachment-top height, plus recess and
                    // extension, e.g. 12 − 9 − 0.1 + 0.0625 + 0.25 = 3.2125.
                    var lengthOverride = (anchorElevation - tierList.First().GetEndPoint(0).Z - rodElevationToAttachmentTop +
                                          fastenerRodRecess) + bottomOfRodExtension;

                    // Outside the single-hanger path the rod diameter divided by 12 is added, so a
                    // 0.5 diameter adds about 0.0417.
                    if (!isForSingleHanger)
                    {
                        lengthOverride += validComponent.GetPropertyAsDouble(PropertyNameType.Diameter) / 12;
                    }
                
                    // Rounded up to a whole multiple of the cut precision in feet; 3.2542 with a
                    // 0.041667 step becomes 79 steps, 3.2917.
                    lengthOverride = Math.Ceiling(lengthOverride / (projectSettings.CutLengthPrecision / 12)) *
                                     (projectSettings.CutLengthPrecision / 12);

                    var currentGravityLoad = (1 + 0.7 * gravitationalSeismicForce) * validComponent.Weight * lengthOverride;

                    // Concrete anchor results use the deck or default inputs, deckCapacity, the
                    // fixed arguments as written, the rod's steel type or the A36 text, and anchor
                    // tension plus the rod weight load.
                    anchorInfo = EngineeringCalculations.GetConcreteAnchorInfo(upperComponent, baseMaterialType, concreteState, concreteStrength,
                        deckProfile, deckThickness, "None or < #4 bars", projectSettings.IsEnableSeismicCalculations, deckCapacity, 0,
                        hasReinforcingWire, validComponent.DoesPropertyExist(PropertyNameType.SteelType) ? validComponent.GetPropertyAsString(PropertyNameType.SteelType) : "ASTM A36 Grade 36", "No",
                        anchorTension + currentGravityLoad, hasReinforcingBars);

                    // The rod check uses the same constants as the other searches, with tension
                    // raised by the rod's weight load.
                    rodSupportInfo = EngineeringCalculations.GetSupportInfo(rodCompression, 0.5, 1, lengthOverride, validComponent, rodTension + currentGravityLoad);

                    if (IsValidStrongestHanger(upperComponent, anchorInfo, strongestHangerAttachmentCollection,
                        validComponent, rodSupportInfo))
                    {
                        strongestHangerAttachmentCollection = new HangerAttachmentCollection
                        {
                            AnchorComponent = upperComponent,
                            AnchorInfo = anchorInfo,
                            AnchorSupportOffset = fastenerRodRecess,
                            SupportComponent = validComponent,
                            SupportInfo = rodSupportInfo,
                            SupportLength = lengthOverride
                        };
                    }

                    if (IsValidHanger(anchorInfo, validComponent, rodSupportInfo))
                    {
                        isOverloaded = false;
                        validSupportAttachments.Add(new HangerAttachmentCollection
                        {
                            AnchorComponent = upperComponent,
                            AnchorInfo = anchorInfo,
                            AnchorSupportOffset = fastenerRodRecess,
                            SupportComponent = validComponent,
                            SupportInfo = rodSupportInfo,
                            SupportLength = lengthOverride
                        });
                    }
                }
            }

            // Selection runs only when at least one concrete pair passed both checks.
            if (validSupportAttachments != null && validSupportAttachments.Any())
            {
                GetVerticalAndUpperAttachmentElementIds(document, projectSettings, validSupportAttachments, strongestHangerAttachmentCollection,
                    ref anchorTension, ref gravityLoad, ref rodTension, out fastenerRodRecess, out rodZoneOfInfluenceRadius,
                    out anchorComponent, out anchorElementId, out rodSupportComponent, out rodElementId, out anchorInfo,
                    out rodSupportInfo);

                // Success when either the anchor or the rod id resolved.
                if (!anchorElementId.Equals(ElementId.InvalidElementId) || !rodElementId.Equals(ElementId.InvalidElementId))
                {
                    return;
                }
            }

            // The steel search gets the same geometry and filters plus a trace result holding only
            // the anchor elevation; it replaces every out value, including the level-above cutoff
            // and isOverloaded.
            Log.Instance.Info($"No valid support with a concrete anchor was found, for location: {location}.");

            // attempt to get a steel support if concrete anchors are UC
            GetSupportAndAnchorElementIdsForStructuralSteel(document, projectSettings, bottomOfRodExtension, rodElevationToAttachmentTop,
                tierList, location, new RayTracerResult
                {
                    NearestPoint = new XYZ(0, 0, anchorElevation)
                }, acceptableRodDiameters, rodCompression,
                anchorTension, rodTension, steelRodTypeFilter, ref gravityLoad, ref anchorElevation, out cutoffElevationElement, out fastenerRodRecess,
                out isOverloaded, out rodZoneOfInfluenceRadius, out anchorComponent, out anchorElementId, out rodSupportComponent,
                out rodElementId, out anchorInfo, out rodSupportInfo, isForSingleHanger, rodComponentType, strapWidth, strapGauge);

            // Either resolved id from the steel search ends the method.
            if (!anchorElementId.Equals(ElementId.InvalidElementId) || !rodElementId.Equals(ElementId.InvalidElementId))
            {
                return;
            }

            Log.Instance.Info($"No valid support with a structural steel anchor was found, for location: {location}.");

            // Last resort: the strongest concrete pair, even though it failed the checks; with an
            // empty valid list the selector falls through to it, otherwise it picks the cheapest
            // valid pair again.
            if (strongestHangerAttachmentCollection != null)
            {
                GetVerticalAndUpperAttachmentElementIds(document, projectSettings, validSupportAttachments, strongestHangerAttachmentCollection,
                    ref anchorTension, ref gravityLoad, ref rodTension, out fastenerRodRecess, out rodZoneOfInfluenceRadius,
                    out anchorComponent, out anchorElementId, out rodSupportComponent, out rodElementId, out anchorInfo,
                    out rodSupportInfo);

                if (!anchorElementId.Equals(ElementId.InvalidElementId) || !rodElementId.Equals(ElementId.InvalidElementId))
                {
                    return;
                }
            }

            // Only an error is logged; the outputs keep whatever the last call left.
            Log.Instance.Error($"No valid support was found, for location: {location}.");
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Sets the vertical and upper attachment element ids.
        /// </summary>
        /// <param name="document"> The current <see cref="Document"/> object. </param> 
        /// <param name="projectSettings"> Project level settings. </param> 
        /// <param name="hangerAttachmentCollections"> <see cref="List{HangerAttachmentCollection}"/> of valid hanger collections. </param>
        /// <param name="strongestHangerAttachmentCollection"> Strongest <see cref="HangerAttachmentCollection"/> by DCR. </param> 
        /// <param name="anchorTension"> Anchor tension demand. </param> 
        /// <param name="gravityLoad"> Gravity load. </param> 
        /// <param name="supportTension"> Clamp tension demand. </param> 
        /// <param name="fastenerRodRecess"> Rod recess. </param> 
        /// <param name="rodZoneOfInfluenceRadius"> Rod zone of influence radius. </param> 
        /// <param name="upperAttachmentComponent"> Resulting upper <see cref="HangerComponent"/>. </param> 
        /// <param name="upperAttachmentElementId"> Resulting upper <see cref="ElementId"/>. </param> 
        /// <param name="verticalAttachmentComponent"> Resulting support <see cref="HangerComponent"/>. </param> 
        /// <param name="verticalAttachmentElementId"> Resulting support <see cref="ElementId"/>. </param> 
        /// <param name="anchorInfo"> <see cref=" AnchorInfoBase"/> information. </param> 
        /// <param name="supportInfo"> <see cref="SupportInfo"/> information.</param> 
        private static void GetVerticalAndUpperAttachmentElementIds(Document document, ProjectSettings projectSettings,
            List<HangerAttachmentCollection> hangerAttachmentCollections, HangerAttachmentCollection strongestHangerAttachmentCollection,
            ref double anchorTension, ref double gravityLoad, ref double supportTension, out double fastenerRodRecess,
            out double rodZoneOfInfluenceRadius,
            out HangerComponent upperAttachmentComponent, out ElementId upperAttachmentElementId,
            out HangerComponent verticalAttachmentComponent, out ElementId verticalAttachmentElementId,
            out AnchorInfoBase anchorInfo,
            out SupportInfo supportInfo)
        {
            // Outputs start empty so that a missing choice or unresolved element leaves invalid
            // ids and null results.
            fastenerRodRecess = 0;
            rodZoneOfInfluenceRadius = 0;
            upperAttachmentComponent = null;
            upperAttachmentElementId = ElementId.InvalidElementId;
            verticalAttachmentComponent = null;
            verticalAttachmentElementId = ElementId.InvalidElementId;
            anchorInfo = null;
            supportInfo = null;

            // Pairs are ranked by anchor and support cost plus each labor value divided by 60
            // times its rate. Example: anchor cost 5 with field labor 6, support cost 3 with field
            // labor 3, field rate 60 and no shop labor give 5 + 6 + 3 + 3 = 17. OrderBy is stable,
            // so ties keep search order.
            var validHangerAttachmentCollection = hangerAttachmentCollections.OrderBy(c =>
                c.AnchorComponent.Cost + (c.AnchorComponent.FieldLabor / 60) * projectSettings.FieldLaborRate +
                (c.AnchorComponent.ShopLabor / 60) * projectSettings.ShopLaborRate +
                c.SupportComponent.Cost + (c.SupportComponent.FieldLabor / 60) * projectSettings.FieldLaborRate +
                (c.SupportComponent.ShopLabor / 60) * projectSettings.ShopLaborRate).FirstOrDefault();

            // The strongest pair is used only when no valid pair exists; it may be overloaded.
            if (validHangerAttachmentCollection == null && strongestHangerAttachmentCollection != null)
            {
                validHangerAttachmentCollection = strongestHangerAttachmentCollection;
            }

            // Both the anchor and the support must be present for anything to be resolved.
            if (validHangerAttachmentCollection != null && validHangerAttachmentCollection.AnchorComponent != null && validHangerAttachmentCollection.SupportComponent != null)
            {
                upperAttachmentComponent = validHangerAttachmentCollection.AnchorComponent;
                // When no element is found for the anchor, its id stays invalid and the recess and
                // radius stay 0, but the component is still reported.
                var anchorElement = Standards.GetHangerComponentElement(document, upperAttachmentComponent);

                if (anchorElement != null)
                {
                    upperAttachmentElementId = anchorElement.Id;
                    fastenerRodRecess = validHangerAttachmentCollection.AnchorSupportOffset;
                    // The radius comes from the anchor element's zone-of-influence parameter
                    // value.
                    var zoneOfInfluenceRadiusParam =
                        anchorElement.LookupParameterAssert(ParameterName.ZoneOfInfluenceRadius);
                    rodZoneOfInfluenceRadius = zoneOfInfluenceRadiusParam.AsDouble();
                }

                verticalAttachmentComponent =
                    validHangerAttachmentCollection.SupportComponent;
                // GetNestedComponents fills parameterValues with element ids keyed by parameter
                // name for the support.
                Dictionary<string, HangerComponent> nestedComponents;
                Dictionary<string, ElementId> parameterValues;
                Standards.GetNestedComponents(document, verticalAttachmentComponent,
                    out nestedComponents, out parameterValues);
                var verticalAttachmentElement =
                    Standards.GetHangerComponentElement(document, verticalAttachmentComponent);
                if (verticalAttachmentElement != null)
                {
                    // A brace-type value from the nested components is copied onto the support
                    // element's parameter.
                    if (parameterValues.ContainsKey(MelleVik.MepSystems.ParameterName.BraceType))
                    {
                        ParameterHelper.SetParameterValueWithRetry(verticalAttachmentElement.LookupParameterAssert(ParameterName.BraceType), parameterValues[MelleVik.MepSystems.ParameterName.BraceType]);
                    }
                    verticalAttachmentElementId =
                        verticalAttachmentElement.Id;
                    // Results are written back only when the support element resolved. The stored
                    // tension demands already include the support weight load added during the
                    // search, and they replace the incoming values.
                    anchorTension = validHangerAttachmentCollection.AnchorInfo
                        .TensionDemand;
                    // gravityLoad grows by support weight times length, without the seismic
                    // factor: 0.67 × 3.2917 ≈ 2.21. Because it is ref, each call adds to the
                    // caller's total.
                    gravityLoad += validHangerAttachmentCollection.SupportComponent.Weight *
                                validHangerAttachmentCollection.SupportLength;
                    supportTension = validHangerAttachmentCollection.SupportInfo
                        .TensionDemand;
                    anchorInfo = validHangerAttachmentCollection.AnchorInfo;
                    supportInfo = validHangerAttachmentCollection.SupportInfo;
                }
            }
        }

        /// <summary>
        /// Cost-based selector for single hangers, working like
        /// GetVerticalAndUpperAttachmentElementIds except that the combination also needs an
        /// attachment, whose element id and clamp-top height are returned and whose weight is added
        /// to the gravity load.
        /// </summary>
        private static void GetSingleHangerElementIds(ProjectSettings projectSettings, Document document,
            List<SingleHangerAttachmentCollection> hangerAttachmentCollections,
            SingleHangerAttachmentCollection strongestHangerAttachmentCollection,
            ref double anchorTension, ref double gravityLoad, ref double supportTension, out double fastenerRodRecess,
            out double rodZoneOfInfluenceRadius, out HangerComponent anchorComponent,
            out ElementId anchorElementId, out HangerComponent attachmentComponent,
            out ElementId attachmentElementId, out double attachmentElevationToClampTop,
            out HangerComponent supportComponent, out ElementId supportElementId, out AnchorInfoBase anchorInfo,
            out AttachmentInfo attachmentInfo,
            out SupportInfo supportInfo)
        {
            fastenerRodRecess = 0;
            rodZoneOfInfluenceRadius = 0;
            anchorComponent = null;
            anchorElementId = ElementId.InvalidElementId;
            attachmentComponent = null;
            attachmentElementId = ElementId.InvalidElementId;
            attachmentElevationToClampTop = 0;
            supportComponent = null;
            supportElementId = ElementId.InvalidElementId;
            anchorInfo = null;
            attachmentInfo = null;
            supportInfo = null;

            // The ranking counts anchor and support cost and labor only; the attachment's cost
            // does not affect the choice.
            var validHangerAttachmentCollection = hangerAttachmentCollections
                .OrderBy(c =>
                c.AnchorComponent.Cost + (c.AnchorComponent.FieldLabor / 60) * projectSettings.FieldLaborRate +
                (c.AnchorComponent.ShopLabor / 60) * projectSettings.ShopLaborRate +
                c.SupportComponent.Cost + (c.SupportComponent.FieldLabor / 60) * projectSettings.FieldLaborRate +
                (c.SupportComponent.ShopLabor / 60) * projectSettings.ShopLaborRate).FirstOrDefault();

            // Falls back to the strongest combination only when no valid one exists.
            if (validHangerAttachmentCollection == null && strongestHangerAttachmentCollection != null)
            {
                validHangerAttachmentCollection = strongestHangerAttachmentCollection;
            }

            // Anchor, attachment and support must all be present; otherwise every output keeps its
            // empty default.
            if (validHangerAttachmentCollection != null && validHangerAttachmentCollection.AnchorComponent != null &&
                validHangerAttachmentCollection.AttachmentComponent != null &&
                validHangerAttachmentCollection.SupportComponent != null)
            {
                // Anchor
                anchorComponent = validHangerAttachmentCollection.AnchorComponent;
                // An unresolved anchor element leaves its id invalid and the radius 0, while the
                // component is still reported.
                var anchorElement = Standards.GetHangerComponentElement(document, anchorComponent);
                if (anchorElement != null)
                {
                    anchorElementId = anchorElement.Id;
                    var zoneOfInfluenceRadiusParam =
                        anchorElement.LookupParameterAssert(ParameterName.ZoneOfInfluenceRadius);
                    rodZoneOfInfluenceRadius = zoneOfInfluenceRadiusParam.AsDouble();
                }

                // Attachment
                attachmentComponent = validHangerAttachmentCollection.AttachmentComponent;
                // The attachment id is set only when its element resolves.
                var attachmentElement = Standards.GetHangerComponentElement(document, attachmentComponent);

                if (attachmentElement != null)
                {
                    attachmentElementId = attachmentElement.Id;
                }
                
                // Support
                supportComponent = validHangerAttachmentCollection.SupportComponent;
                Dictionary<string, HangerComponent> nestedComponents;
                Dictionary<string, ElementId> parameterValues;
                // The support's nested components supply parameter values, including an optional
                // brace type.
                Standards.GetNestedComponents(document, supportComponent,
                    out nestedComponents, out parameterValues);
                var verticalAttachmentElement = Standards.GetHangerComponentElement(document, supportComponent);

                if (verticalAttachmentElement != null)
                {
                    if (parameterValues.ContainsKey(MelleVik.MepSystems.ParameterName.BraceType))
                    {
                        ParameterHelper.SetParameterValueWithRetry(verticalAttachmentElement.LookupParameterAssert(ParameterName.BraceType),
                            parameterValues[MelleVik.MepSystems.ParameterName.BraceType]);
                        // When a brace type is copied, the support's OffsetOverride is also reset
                        // to 0; supports without a brace-type value keep their offset.
                        ParameterHelper.SetParameterValueWithRetry(verticalAttachmentElement.LookupParameterAssert(ParameterName.OffsetOverride), 0d);
                    }
                    supportElementId = verticalAttachmentElement.Id;
                }

                // These values are written whenever a combination is chosen, even when some of its
                // elements did not resolve; callers judge success by the element ids.
                fastenerRodRecess = validHangerAttachmentCollection.AnchorSupportOffset;
                anchorTension = validHangerAttachmentCollection.AnchorInfo.TensionDemand;
                // Example: support weight 0.67, length 3.0417 and attachment weight 1.2 add 0.67 ×
                // 3.0417 + 1.2 ≈ 3.24 to the caller's gravity load, without the seismic factor.
                gravityLoad = gravityLoad + (validHangerAttachmentCollection.SupportComponent.Weight * validHangerAttachmentCollection.SupportLength + validHangerAttachmentCollection.AttachmentComponent.Weight);
                supportTension = validHangerAttachmentCollection.SupportInfo.TensionDemand;
                anchorInfo = validHangerAttachmentCollection.AnchorInfo;
                supportInfo = validHangerAttachmentCollection.SupportInfo;
                attachmentInfo = validHangerAttachmentCollection.AttachmentInfo;
                attachmentElevationToClampTop = validHangerAttachmentCollection.AttachmentElevationToClampTop;
            }
        }

        /// <summary>
        /// Determines if the current combination meets the strongest hanger criteria.
        /// </summary>
        /// <param name="anchorComponent">Anchor Hanger Component</param>
        /// <param name="anchorInfo">Anchor Information</param>
        /// <param name="strongestHangerAttachmentCollection">Strongest Hanger Component</param>
        /// <param name="supportComponent">Support Hanger Component</param>
        /// <param name="supportInfo">Support Hanger Information</param>
        /// <returns></returns>
        private static bool IsValidStrongestHanger(HangerComponent anchorComponent,
            AnchorInfoBase anchorInfo, HangerAttachmentCollection strongestHangerAttachmentCollection,
            HangerComponent supportComponent, SupportInfo supportInfo)
        {
            // A pair qualifies only with a rod-type support consistent with its stiffener count;
            // straps never qualify here, so strap searches keep no strongest fallback.
            var isVlaidStrongestHanger = false;
            var isSupportValid = false;
            if (supportInfo.StiffenerQuantity.Equals(0) &&
                supportComponent.ComponentType.Equals(HangerComponentType.Rod))
            {
                // A plain rod with no stiffeners required.
                isSupportValid = true;
            }
            else if (supportInfo.StiffenerQuantity != 0 &&
                supportComponent.ComponentType.Equals(HangerComponentType.RodStiffened))
            {
                // A stiffened rod when the support check calls for stiffeners.
                isSupportValid = true;
            }
            else if (supportInfo.StiffenerQuantity.Equals(0) &&
                supportComponent.ComponentType.Equals(HangerComponentType.RodStiffened) &&
                supportComponent.FamilyTypeName.Contains("Gripple"))
            {
                // A stiffened-rod family whose type name contains the Gripple text is accepted
                // even with zero stiffeners.
                isSupportValid = true;
            }

            // An unsuitable support type rules the pair out whatever its DCR values.
            if (isSupportValid)
            {
                // The first qualifying pair always becomes the strongest.
                if (strongestHangerAttachmentCollection == null)
                {
                    isVlaidStrongestHanger = true;
                }
                else
                {
                    // A stored pair with an overloaded anchor (DCR above 1) is replaced by a
                    // larger-diameter anchor or by any anchor with an equal or lower DCR. Example:
                    // stored anchor DCR 1.3 and new 1.1 replace it; a stored anchor DCR of 0.8
                    // never triggers this branch.
                    if (strongestHangerAttachmentCollection.AnchorInfo.DCR > 1 &&
                        (anchorComponent.GetPropertyAsDouble(PropertyNameType.Diameter) >
                        strongestHangerAttachmentCollection.AnchorComponent.GetPropertyAsDouble(
                        PropertyNameType.Diameter) ||
                        anchorInfo.DCR <= strongestHangerAttachmentCollection.AnchorInfo.DCR))
                    {
                        isVlaidStrongestHanger = true;
                    }
                    else if (strongestHangerAttachmentCollection.SupportInfo.DCR > 1 &&
                        supportInfo.DCR < strongestHangerAttachmentCollection.SupportInfo.DCR)
                    {
                        // Otherwise a stored support DCR above 1 is replaced by a strictly lower
                        // one; when both stored DCR values are at most 1 the stored pair is kept.
                        isVlaidStrongestHanger = true;
                    }
                }
            }

            return isVlaidStrongestHanger;
        }

        /// <summary>
        /// Determines if the current combination is considered a valid hanger.
        /// </summary>
        /// <param name="anchorInfo">Anchor Information.</param>
        /// <param name="supportComponent">Support Component.</param>
        /// <param name="supportInfo">Support Information</param>
        /// <returns>True if Anchor DCR &lt;= 1 and Support DCR &lt;= 1; otherwise False.</returns>
        private static bool IsValidHanger(AnchorInfoBase anchorInfo, HangerComponent supportComponent, SupportInfo supportInfo)
        {
            // Same support-type rules as the strongest check, plus straps, followed by the DCR
            // limits.
            var isVlaidSupportAttachment = false;
            var isSupportValid = false;
            if (supportInfo.StiffenerQuantity.Equals(0) &&
                supportComponent.ComponentType.Equals(HangerComponentType.Rod))
            {
                isSupportValid = true;
            }
            else if (supportInfo.StiffenerQuantity != 0 &&
                supportComponent.ComponentType.Equals(HangerComponentType.RodStiffened))
            {
                isSupportValid = true;
            }
            else if (supportInfo.StiffenerQuantity.Equals(0) &&
                supportComponent.ComponentType.Equals(HangerComponentType.RodStiffened) &&
                supportComponent.FamilyTypeName.Contains("Gripple"))
            {
                isSupportValid = true;
            }
            else if (supportComponent.ComponentType.Equals(HangerComponentType.Strap))
            {
                // Straps pass the type check whatever their stiffener count.
                isSupportValid = true;
            }

            // Both DCR values must be at most 1, so exactly 1.0 passes and 1.01 fails.
            if (isSupportValid && anchorInfo.DCR <= 1 && supportInfo.DCR <= 1)
            {
                isVlaidSupportAttachment = true;
            }

            return isVlaidSupportAttachment;
        }

        #endregion Private Methods
    }
}
