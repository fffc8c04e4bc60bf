/*
 * Runs the engineering checks for hangers, anchors, braces, trapeze members and seismic spacing.
 * It fills named input definitions loaded from embedded JSON, evaluates embedded spreadsheet
 * workbooks with ExcelHelper.Calculate, and reads named results back through the private getValue
 * overloads. Most loads cross that boundary in kilograms on the caller's side and pounds-mass on
 * the workbook's side, and most lengths are multiplied by 12 going in and divided by 12 coming
 * out. The two hanger-load methods get per-tier seismic loads from Standards, call the
 * perpendicular and splayed load methods once per candidate bracing configuration, and collect the
 * results as HangerAssembly entries keyed by configuration, with a gravity-only entry as the
 * fallback. Most other methods make a single workbook pass; the kit-stiffened support check makes
 * two, and the rod check repeats its pass with a rising stiffener count.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SydeNor.Data;
using BradeLia.Logging;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.System_Classes;
using EvteRex.Extensions;
using SydeNor.Excel;
using System;
using static MelleVik.HELPERS.Reports.ParameterDefinitions.SystemParameterDefinition;
using MelleVik.Common;
using MelleVik.HELPERS.Extensions;
using MelleVik.MepSystems;
using MelleVik.HELPERS.Reports.Models;
using static MelleVik.MepSystems.SeismicSupport;
using MelleVik.HELPERS.Reports.Models.EngineeringInfo;

namespace MelleVik.HELPERS
{
    /// <summary>
    /// Holds no fields. Every method builds its own input definitions from an embedded JSON
    /// resource and evaluates its own workbook, so calls share no workbook state and need no set
    /// order. The shared state read throughout is GlobalSettings.Instance.IsCalculationEnabled, and
    /// the hanger-load methods also reach Standards for per-tier seismic loads.
    /// </summary>
    internal static class EngineeringCalculations
    {

        #region Properties

        /// <summary>
        /// Chosen by the caller of GetSeismicSupportSpacing and translated there into the text
        /// 'Cantilever' or 'Simple-Simple' for the 'Boundary Condition' input. A new member would
        /// also need a case in that switch; otherwise the input keeps the value loaded from the
        /// JSON definition.
        /// </summary>
        public enum BoundaryConditionType
        { Cantilever, SimpleSimple }
        
        /// <summary>
        /// Passed to the demand workbook as its integer value through an (int) cast, so NoSupport
        /// is 0, TensionOnlySupport is 1 and TensionCompressionSupport is 2. Reordering or
        /// inserting members changes the numbers the workbook receives for every longitudinal and
        /// transverse support slot.
        /// </summary>
        public enum LongAndTransSupportType
        { NoSupport, TensionOnlySupport, TensionCompressionSupport }
        
        /// <summary>
        /// Kept separate from LongAndTransSupportType but given the same member order, so its (int)
        /// cast also sends 0, 1 or 2 for the diagonal support slots of the splayed workbooks. The
        /// order must stay fixed for the same reason.
        /// </summary>
        public enum SplayedSupportType
        { NoSupport, TensionOnlySupport, TensionCompressionSupport }

        #endregion


        #region Methods

        /// <summary>
        /// Returns the kit codes that the kit workbook accepts for a rod diameter, support length
        /// and tension demand. The demand arrives in kilograms and goes in as pounds-mass. The
        /// workbook answers with one comma-separated text under 'Acceptable Kit Codes', which is
        /// split into the returned list. An empty list comes back when calculations are off or when
        /// no codes are reported.
        /// </summary>
        public static List<string> GetAcceptableGrippleSeismicKits(double rodDiameter, double supportLength, double tensionDemand)
        {
            // Created before the enabled check, so the disabled path returns an empty, non-null
            // list that callers can enumerate without a null test.
            var _acceptableKitCodes = new List<string>();

            // When calculations are switched off, no workbook is loaded and the empty list is
            // returned. Callers therefore see no acceptable kits rather than an error.
            if (!GlobalSettings.Instance.IsCalculationEnabled) { return _acceptableKitCodes; }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; double {nameof(rodDiameter)} = {rodDiameter}" +
                $"; double {nameof(supportLength)} = {supportLength}" +
                $"; double {nameof(tensionDemand)} = {tensionDemand})");

            // A fresh set of input definitions is read from the embedded JSON on each call, so
            // values set here never carry over into another call.
            var _grippleInputPropDefs = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Inputs.GrippleSeismicSupportCalc.json"));
            // The rod diameter is scaled by 12 before it reaches the workbook, while the support
            // length on the next line goes in unscaled. A caller changing units must keep that
            // difference in mind.
            _grippleInputPropDefs.SetDefinitionValueByName("Rod Diameter", rodDiameter * 12);
            _grippleInputPropDefs.SetDefinitionValueByName("Support Length", supportLength);
            // The Weight indexer converts kilograms to pounds-mass; for example, 100 kg goes in as
            // about 220.46 lb.
            _grippleInputPropDefs.SetDefinitionValueByName("Tension Demand", new Weight(tensionDemand, BRADELIA_WeightUnits.Kilograms)[BRADELIA_WeightUnits.PoundsMass]);
            // The output JSON names the workbook cells to read back. The result is a key-to-object
            // dictionary that the getValue overloads turn into typed values.
            var _excelOutput = ExcelHelper.Calculate(EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Gripple_Calculations_V1.xlsx"), _grippleInputPropDefs, EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.GrippleSeismicSupportCalc.json"), $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}");
            // The string overload of getValue gives an empty text when the key is absent, and the
            // split below turns that into an empty list rather than throwing.
            getValue(_excelOutput, "Acceptable Kit Codes", out string _kitCodes);
            // Empty pieces are dropped, so a result such as 'K1,,K2,' yields the two codes K1 and
            // K2. Pieces are not trimmed, so ' K2' would keep its leading space.
            _acceptableKitCodes = _kitCodes .Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries).ToList();

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"string {nameof(_acceptableKitCodes)} = {_acceptableKitCodes}");

            return _acceptableKitCodes;
        }

        /// <summary>
        /// Produces demand-to-capacity ratios for shear, tension and their interaction from one
        /// workbook pass. Zero-demand and zero-capacity cases are settled in code rather than read
        /// from the workbook: zero demand gives a ratio of 0, and a nonzero demand against a zero
        /// capacity leaves the ratio at double.MaxValue. The interaction ratio is read only when
        /// all four inputs are nonzero.
        /// </summary>
        public static void GetAnchorDCRs(double shearCapacity, double shearDemand, double tensionCapacity, double tensionDemand, out double interactionDCR, out double shearDCR, out double tensionDCR)
        {
            // With calculations off, all three ratios are 0, which reads as fully passing. The out
            // parameters must all be assigned before the early return.
            if (!GlobalSettings.Instance.IsCalculationEnabled)
            {
                interactionDCR = 0;
                shearDCR = 0;
                tensionDCR = 0;
                return;
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; double {nameof(shearCapacity)} = {shearCapacity}" +
                $"; double {nameof(shearDemand)} = {shearDemand}" +
                $"; double {nameof(tensionCapacity)} = {tensionCapacity}" +
                $"; double {nameof(tensionDemand)} = {tensionDemand})");

            // double.MaxValue is the starting value of each ratio, so any ratio the workbook is
            // not asked for stays at a value that can only fail a ratio check. Example:
            // shearCapacity 0 with shearDemand 50 leaves shearDCR and interactionDCR at
            // double.MaxValue.
            interactionDCR = double.MaxValue;
            shearDCR = double.MaxValue;
            tensionDCR = double.MaxValue;

            // Capacities and demands go in without unit conversion. Both members of each pair must
            // therefore already share one unit for the ratios to mean anything.
            var _inputs = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Inputs.AnchorInteraction.json"));
            _inputs.SetDefinitionValueByName("Shear Capacity", shearCapacity);
            _inputs.SetDefinitionValueByName("Shear Demand", shearDemand);
            _inputs.SetDefinitionValueByName("Tension Capacity", tensionCapacity);
            _inputs.SetDefinitionValueByName("Tension Demand", tensionDemand);
            // The workbook is evaluated even when the checks below replace every ratio with a
            // fixed value, so each call costs one evaluation whatever the inputs are.
            var _excelOutput = ExcelHelper.Calculate(EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Anchor_Interaction_V1.xlsx"), _inputs, EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.AnchorInteraction.json"), $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}");
            // A zero shear demand also forces interactionDCR to 0. double.Equals(0) is an exact
            // comparison, so a tiny nonzero demand such as 1e-9 still goes to the workbook.
            // Example: shear demand 0, tension demand 100 and tension capacity 400 give shearDCR
            // 0, interactionDCR 0, and tensionDCR from 'Tension Utilization'.
            if (shearDemand.Equals(0)) { shearDCR = interactionDCR = 0; }
            else if (shearCapacity != 0) { getValue(_excelOutput, "Shear Utilization", out shearDCR); }
            // The tension checks mirror the shear ones and run afterwards. A zero tension demand
            // therefore also sets interactionDCR to 0, even when the shear branch left it at
            // double.MaxValue.
            if (tensionDemand.Equals(0)) { tensionDCR = interactionDCR = 0; }
            else if (tensionCapacity != 0) { getValue(_excelOutput, "Tension Utilization", out tensionDCR); }
            // The interaction value is requested only when every demand and capacity is nonzero.
            // In every other case interactionDCR keeps the 0 or double.MaxValue set above.
            if (shearCapacity != 0 && tensionCapacity != 0 && shearDemand != 0 && tensionDemand !=0) { getValue(_excelOutput, "Interaction Utilization", out interactionDCR); }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"double {nameof(interactionDCR)} = {interactionDCR}" +
                $"; Output: double {nameof(shearDCR)} = {shearDCR}" +
                $"; Output: double {nameof(tensionDCR)} = {tensionDCR}");
        }

        /// <summary>
        /// Resolves the deck conditions for an anchor and hands them to the full
        /// GetConcreteAnchorInfo overload. When deck is null, each setting falls back to the first
        /// entry of the matching project-settings list, both reinforcement texts become 'No
        /// (Condition B)', and the maximum anchor capacity is 0, which the full overload treats as
        /// no cap. projectSettings is read whether or not a deck is given, so it must not be null.
        /// </summary>
        public static ConcreteAnchorInfo GetConcreteAnchorInfo(HangerComponent anchorComponent, Deck deck, ProjectSettings projectSettings, double shearDemand, string steelRodType, double tensionDemand)
        {
            // Built up front so the disabled path returns an empty info object instead of null.
            ConcreteAnchorInfo _concreteAnchorInfo = new ConcreteAnchorInfo();

            if (!GlobalSettings.Instance.IsCalculationEnabled) { return _concreteAnchorInfo; }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; {nameof(HangerComponent)} {nameof(anchorComponent)} = {anchorComponent}" +
                $"; {nameof(Deck)} {nameof(deck)} = {deck})" +
                $"; {nameof(ProjectSettings)} {nameof(projectSettings)} = {projectSettings})" +
                $"; double {nameof(shearDemand)} = {shearDemand}" +
                $"; string {nameof(steelRodType)} = {steelRodType}" +
                $"; double {nameof(tensionDemand)} = {tensionDemand})");

            // FirstOrDefault yields the default value when a project-settings list is empty, and
            // that value is passed on unchecked. A null deck profile then throws at
            // deckProfile.Equals in the full overload or the shot-fired helper.
            var _deckProfile = deck == null ? projectSettings.DeckProfiles.FirstOrDefault() : deck.DeckProfile;
            var _materialType = deck == null ? projectSettings.BaseMaterialTypes.FirstOrDefault() : deck.BaseMaterialType;
            var _concreteState = deck == null ? projectSettings.ConcreteStates.FirstOrDefault() : deck.ConcreteState;
            var _concreteStrength = deck == null ? projectSettings.ConcreteStrengths.FirstOrDefault() : deck.ConcreteStrength;
            // The nested conditional reads as follows: no deck means Condition B; otherwise
            // Condition A when the deck flag is set and Condition B when it is not. The texts are
            // passed verbatim to the workbook input, so rewording them changes what the workbook
            // receives.
            var _hasTensionReinforcement = deck == null ? "No (Condition B)" : deck.HasTensionReinforcement ? "Yes (Condition A)" : "No (Condition B)";
            var _hasShearReinforcement = deck == null ? "No (Condition B)" : deck.HasShearReinforcement ? "Yes (Condition A)" : "No (Condition B)";
            // Deck thicknesses are scaled by 12 for the workbook. With no deck, the first value of
            // Deck.AllDeckThicknesses is used, so a first entry of 0.5 goes in as 6.
            var _deckThickness = deck == null ? Deck.AllDeckThicknesses.First() * 12 : deck.DeckThickness*12;

            // Zero is the no-cap value: the full overload applies the cap only when it is nonzero
            // and below the workbook's tension capacity.
            var _maximumAnchorCapacity = deck == null ? 0 : deck.MaximumAnchorCapacity;

            // Edge and supplemental reinforcement are fixed here for every anchor, whatever the
            // deck says. Only the full overload lets a caller choose them.
            var _edgeReinforcement = "None or < #4 bars";
            var _supplementalReinforcement = "No";

            // The seismic switch comes from projectSettings.IsEnableSeismicCalculations. It
            // therefore also decides which output map the full overload reads and whether both
            // 'Consider Seismic' inputs are 'Yes'.
            _concreteAnchorInfo = GetConcreteAnchorInfo(
                    anchorComponent, _materialType, _concreteState, _concreteStrength, 
                    _deckProfile, _deckThickness, 
                    _edgeReinforcement, projectSettings.IsEnableSeismicCalculations, _maximumAnchorCapacity,
                    shearDemand, _hasShearReinforcement, steelRodType, _supplementalReinforcement, tensionDemand, _hasTensionReinforcement
                    );

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"{nameof(ConcreteAnchorInfo)} {nameof(_concreteAnchorInfo)} = {_concreteAnchorInfo}");

            return _concreteAnchorInfo;
        }

        /// <summary>
        /// Handles the shot-fired anchor family, whose workbook outputs are keyed by deck profile
        /// rather than read through a seismic-specific output map. Tension and shear capacities,
        /// spacing, embedment and edge distance are read from the 'Wood Formed' or 'Steel Soffit'
        /// keys. Only the two capacities are converted from pounds-mass to kilograms. They are
        /// placed into a ConcreteAnchorInfo whose remaining numeric slots hold -1 for values this
        /// path does not produce.
        /// </summary>
        private static ConcreteAnchorInfo getShotFiredPinInfo(
            string anchorName, string baseMaterialType, string concreteState, double concreteStrength, 
            string deckProfile, double deckThickness, 
            string edgeReinforcement, bool isSeismic, double maximumTensionCapacity,
            double shearDemand, string shearReinforcement, string steelRodType, string supplementalReinforcement, double tensionDemand, string tensionReinforcement)
        {
            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(;" +
                $" string {nameof(anchorName)} = {anchorName}" +
                $"; string {nameof(baseMaterialType)} = {baseMaterialType}" + 
                $"; string {nameof(concreteState)} = {concreteState}" +
                $"; double {nameof(concreteStrength)} = {concreteStrength}" +
                $"; string {nameof(deckProfile)} = {deckProfile}" +
                $"; double {nameof(deckThickness)} = {deckThickness}" +
                $"; string {nameof(edgeReinforcement)} = {edgeReinforcement}" +
                $"; bool {nameof(isSeismic)} = {isSeismic}" + 
                $"; double {nameof(maximumTensionCapacity)} = {maximumTensionCapacity}" +
                $"; double {nameof(shearDemand)} = {shearDemand}" +
                $"; string {nameof(shearReinforcement)} = {shearReinforcement}" +
                $"; string {nameof(steelRodType)} = {steelRodType}" +
                $"; string {nameof(supplementalReinforcement)} = {supplementalReinforcement}" +
                $"; double {nameof(tensionDemand)} = {tensionDemand}" +
                $"; string {nameof(tensionReinforcement)} = {tensionReinforcement})"
                );

            // Uses the same input definition file as the general anchor path, so an input name
            // added there is set here only if this method sets it too.
            var _inputs = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Inputs.ConcreteCalcs.json"));
            _inputs.SetDefinitionValueByName("Anchor", anchorName);
            _inputs.SetDefinitionValueByName("Base Material Type", baseMaterialType);
            _inputs.SetDefinitionValueByName("Concrete State", concreteState);
            _inputs.SetDefinitionValueByName("Concrete Strength", concreteStrength);
            // One flag drives both seismic shear and seismic tension, so one cannot be considered
            // without the other from here.
            _inputs.SetDefinitionValueByName("Consider Seismic Shear", isSeismic ? "Yes" : "No");
            _inputs.SetDefinitionValueByName("Consider Seismic Tension", isSeismic ? "Yes" : "No");
            _inputs.SetDefinitionValueByName("Deck Profile", deckProfile);
            _inputs.SetDefinitionValueByName("Deck Thickness", deckThickness);
            // The same fixed edge distance as the general anchor path; the two must be kept in
            // step.
            _inputs.SetDefinitionValueByName("Edge Distance", 8d); 
            _inputs.SetDefinitionValueByName("Edge Reinforcement", edgeReinforcement);
            _inputs.SetDefinitionValueByName("Shear Reinforcement", shearReinforcement);
            _inputs.SetDefinitionValueByName("Steel Type", steelRodType);
            _inputs.SetDefinitionValueByName("Supplemental Reinforcement", supplementalReinforcement);
            _inputs.SetDefinitionValueByName("Tension Reinforcement", tensionReinforcement);
            // Same workbook as the general anchor path, but with the shot-fired output map, which
            // supplies the profile-prefixed keys read below.
            var _excelOutput = ExcelHelper.Calculate(EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.RevitPluginSingleAnchorCalcWorksheet_10.24.2017.xlsx"), _inputs, EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.ConcreteCalcsShotFiredPin.json"), $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}");

            // Required to retrieve allowable tension and shear capacities from excel output and convert from lbs to kg
            double _maxTensionCapacity = 0;
            double _maxShearCapacity = 0;
            double _minEdgeDistance = 0;
            double _minSpacing = 0;
            double _effEmbedment = 0;
            // The match is exact and case-sensitive. Only the text 'Wood Formed' selects the
            // wood-formed keys, every other profile reads the steel-soffit keys, and a null
            // profile throws at this call.
            if (deckProfile.Equals("Wood Formed"))
            {
                getValue(_excelOutput, "Wood Formed Allowable Tension Capacity", out _maxTensionCapacity);
                getValue(_excelOutput, "Wood Formed Allowable Shear Capacity", out _maxShearCapacity);
                getValue(_excelOutput, "Wood Formed Minimum Anchor Spacing", out _minSpacing);
                getValue(_excelOutput, "Wood Formed Nominal Embedment", out _effEmbedment);
                getValue(_excelOutput, "Wood Formed Minimum Edge", out _minEdgeDistance);
            }
            else
            {
                getValue(_excelOutput, "Steel Soffit Allowable Tension Capacity", out _maxTensionCapacity);
                getValue(_excelOutput, "Steel Soffit Allowable Shear Capacity", out _maxShearCapacity);
                getValue(_excelOutput, "Steel Soffit Minimum Anchor Spacing", out _minSpacing);
                getValue(_excelOutput, "Steel Soffit Nominal Embedment", out _effEmbedment);
                getValue(_excelOutput, "Steel Soffit Minimum Edge", out _minEdgeDistance);
            }

            // Only the two capacities are converted. Spacing, embedment and edge distance go into
            // the result as the workbook returns them. Example: 1,000 lb becomes about 453.6 kg.
            _maxTensionCapacity = new Weight(_maxTensionCapacity, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);
            _maxShearCapacity = new Weight(_maxShearCapacity, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);

            // Per the DateTime overload of getValue, a missing date key yields the current time
            // and a non-numeric value yields a fixed placeholder date.
            getValue(_excelOutput, "ESR Issue Date", out DateTime _esrIssueDate);
            getValue(_excelOutput, "ESR Number", out string _esrNumber);
            getValue(_excelOutput, "ESR Revision Date", out DateTime _esrRevisionDate);
            getValue(_excelOutput, "Family", out string _family);
            getValue(_excelOutput, "SKU", out string _sku);
            // The minimum thickness is common to both profiles, so it is read outside the profile
            // branch.
            getValue(_excelOutput, "Minimum Concrete Member Thickness", out double _minThickness);

            // The constructor is positional. Concrete state and strength, base material, profile,
            // edge reinforcement, report data, spacing, thickness, edge distance and embedment
            // fill their slots, and each -1 marks a value only the general anchor path computes.
            // The empty text sits in the ductility slot. Any reordering here must follow the
            // constructor's parameter order.
            ConcreteAnchorInfo _concreteAnchorInfo = new ConcreteAnchorInfo(
                -1, -1, -1,
                concreteState, concreteStrength, -1,
                -1, baseMaterialType,
                deckProfile,
                "", edgeReinforcement,
                -1,
                _esrIssueDate, _esrNumber, _esrRevisionDate, _family,
                _minSpacing, _minThickness, _minEdgeDistance,
                _effEmbedment,
                -1, -1, -1, -1,
                shearReinforcement, tensionReinforcement, 
                shearDemand, _maxShearCapacity, _sku,
                supplementalReinforcement, -1,
                -1, -1, -1,
                tensionDemand, _maxTensionCapacity
                );

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"{nameof(ConcreteAnchorInfo)} {nameof(_concreteAnchorInfo)} = {_concreteAnchorInfo}");

            return _concreteAnchorInfo;
        } 

        /// <summary>
        /// Full anchor check. The shot-fired family is routed to its own helper. Every other anchor
        /// runs the single-anchor workbook with one of four output maps, chosen by deck profile and
        /// seismic flag, and the combined capacities are converted to kilograms. The tension
        /// capacity is then capped by maximumTensionCapacity when that value is nonzero and lower.
        /// anchorComponent must not be null, since its Family is read before any other check.
        /// </summary>
        public static ConcreteAnchorInfo GetConcreteAnchorInfo(
            HangerComponent anchorComponent,
            string baseMaterialType, string concreteState, double concreteStrength, 
            string deckProfile, double deckThickness, 
            string edgeReinforcement, bool isSeismic,
            double maximumTensionCapacity,
            double shearDemand, string shearReinforcement,
            string steelRodType, string supplementalReinforcement,
            double tensionDemand, string tensionReinforcement 
            )
        {
            var _engInfo = new ConcreteAnchorInfo();

            // With calculations off, the empty ConcreteAnchorInfo built above is returned, so
            // callers receive an object holding the type's defaults rather than null.
            if (!GlobalSettings.Instance.IsCalculationEnabled) { return _engInfo; }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; {nameof(HangerComponent)} {nameof(anchorComponent)} = {anchorComponent}" +
                $"; string {nameof(baseMaterialType)} = {baseMaterialType}" +
                $"; string {nameof(concreteState)} = {concreteState}" +
                $"; double {nameof(concreteStrength)} = {concreteStrength}" +
                $"; string {nameof(deckProfile)} = {deckProfile}" +
                $"; double {nameof(deckThickness)} = {deckThickness}" +
                $"; string {nameof(edgeReinforcement)} = {edgeReinforcement}" +
                $"; bool {nameof(isSeismic)} = {isSeismic}" +
                $"; double {nameof(maximumTensionCapacity)} = {maximumTensionCapacity}" +
                $"; double {nameof(shearDemand)} = {shearDemand}" +
                $"; string {nameof(shearReinforcement)} = {shearReinforcement}" +
                $"; string {nameof(steelRodType)} = {steelRodType}" +
                $"; string {nameof(supplementalReinforcement)} = {supplementalReinforcement}" +
                $"; double {nameof(tensionDemand)} = {tensionDemand}" +
                $"; string {nameof(tensionReinforcement)} = {tensionReinforcement})");
            
            // The required inputs are different for the shot-fired anchors so if that's the family, perform those calcs
            if (anchorComponent.Family.Equals("BRATERIO Pin")) 
            {
                // The anchor's full name is the only part of the component the helper needs. Every
                // other input is forwarded unchanged.
                _engInfo = getShotFiredPinInfo
                    ( 
                    anchorComponent.GetPropertyAsString(PropertyNameType.FullName),
                    baseMaterialType, concreteState, concreteStrength, 
                    deckProfile, deckThickness, 
                    edgeReinforcement, isSeismic, 
                    maximumTensionCapacity,
                    shearDemand, shearReinforcement, steelRodType, supplementalReinforcement, 
                    tensionDemand, tensionReinforcement
                    ); 
            }
            else
            {
                // Determine the name of the right output document to retrieve the required values;
                string _outputDocName = String.Empty;

                // Four combinations map to four output maps: wood formed with seismic, wood formed
                // without, any other profile with seismic, and any other profile without. Example:
                // 'Steel Soffit' with isSeismic false falls to the final else and reads
                // ConcreteCalcsSteelSoffit.json.
                if (deckProfile.Equals("Wood Formed") && isSeismic is true)
                    _outputDocName = "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.SeismicConcreteCalcsWoodFormed.json";
                else if (deckProfile.Equals("Wood Formed") && isSeismic is false)
                    _outputDocName = "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.ConcreteCalcsWoodFormed.json";
                else if (!deckProfile.Equals("Wood Formed") && isSeismic is true)
                    _outputDocName = "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.SeismicConcreteCalcsSteelSoffit.json";
                else
                    _outputDocName = "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.ConcreteCalcsSteelSoffit.json";

                // These inputs match the shot-fired helper one for one, with the anchor's full
                // name in the 'Anchor' slot. The output map chosen above is the only difference in
                // the workbook call.
                var _inputs = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Inputs.ConcreteCalcs.json"));
                _inputs.SetDefinitionValueByName("Anchor", anchorComponent.GetPropertyAsString(PropertyNameType.FullName));
                _inputs.SetDefinitionValueByName("Base Material Type", baseMaterialType);
                _inputs.SetDefinitionValueByName("Concrete State", concreteState);
                _inputs.SetDefinitionValueByName("Concrete Strength", concreteStrength);
                _inputs.SetDefinitionValueByName("Consider Seismic Shear", isSeismic ? "Yes" : "No");
                _inputs.SetDefinitionValueByName("Consider Seismic Tension", isSeismic ? "Yes" : "No");
                _inputs.SetDefinitionValueByName("Deck Profile", deckProfile);
                _inputs.SetDefinitionValueByName("Deck Thickness", deckThickness);
                _inputs.SetDefinitionValueByName("Edge Distance", 8d); // No UI given. 8 is just the most commonly used value
                _inputs.SetDefinitionValueByName("Edge Reinforcement", edgeReinforcement);
                _inputs.SetDefinitionValueByName("Shear Reinforcement", shearReinforcement);
                _inputs.SetDefinitionValueByName("Steel Type", steelRodType);
                _inputs.SetDefinitionValueByName("Supplemental Reinforcement", supplementalReinforcement);
                _inputs.SetDefinitionValueByName("Tension Reinforcement", tensionReinforcement);
                // Any key read below that is absent from the returned dictionary comes back
                // through getValue's default: 0, an empty text or the current time.
                var _excelOutput = ExcelHelper.Calculate(EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.RevitPluginSingleAnchorCalcWorksheet_10.24.2017.xlsx"), _inputs, EvteRex.Extensions.EmbeddedResource.GetResourceByName(_outputDocName), $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}");

                // Most values go into the result exactly as the workbook returns them. Only the
                // combined shear and tension capacities are converted from pounds-mass to
                // kilograms below, so the concrete, pryout and steel capacities keep the
                // workbook's units.
                getValue(_excelOutput, "Critical Edge Thickness", out double _hCritVal);
                getValue(_excelOutput, "Concrete Shear Capacity", out double _maxConcreteShear);
                getValue(_excelOutput, "Concrete Tension Capacity", out double _maxConcreteTension);
                getValue(_excelOutput, "Ductility", out string _ductilityFactor);
                getValue(_excelOutput, "ESR Issue Date", out DateTime _esrIssueDate);
                getValue(_excelOutput, "ESR Number", out string _esrNumber);
                getValue(_excelOutput, "ESR Revision Date", out DateTime _esrRevisionDate);
                getValue(_excelOutput, "Effective Embedment", out double _effEmbedment);
                getValue(_excelOutput, "Family", out string _family);
                getValue(_excelOutput, "Minimum Anchor Spacing", out double _minAnchorSpacing);
                getValue(_excelOutput, "Minimum Concrete Member Thickness", out double _minConcreteMemberThickness);
                getValue(_excelOutput, "Minimum Edge Distance", out double _minEdgeDistance);
                getValue(_excelOutput, "Nominal Embedment", out double _nominalEmbedment);

                getValue(_excelOutput, "Pryout Shear Capacity", out double _pryoutShearCapacity);
                getValue(_excelOutput, "Pryout Tension Capacity", out double _pryoutTensionCapacity);
                getValue(_excelOutput, "Shear Capacity", out double _shearCapacity);
                // Converted straight away so that the cap comparison below compares kilograms with
                // kilograms.
                _shearCapacity = new Weight(_shearCapacity, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);
                getValue(_excelOutput, "SKU", out string _sku);
                getValue(_excelOutput, "Steel Shear Capacity", out double _steelShearCapacity);
                getValue(_excelOutput, "Steel Tension Capacity", out double _steelTensionCapacity);
                getValue(_excelOutput, "Tension Capacity", out double _tensionCapacity);
                _tensionCapacity = new Weight(_tensionCapacity, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);

                // The cap can only lower the capacity. Example: a workbook tension capacity of
                // 1,000 lb becomes about 453.6 kg. A maximum of 300 replaces it with 300, a
                // maximum of 600 leaves 453.6, and a maximum of 0 means no cap.
                if (maximumTensionCapacity != 0 && maximumTensionCapacity < _tensionCapacity)
                {
                    _tensionCapacity = maximumTensionCapacity;
                }

                // The caller's demands are copied unchanged into the plain and seismic demand
                // slots; no seismic factor is applied in this method.
                double _seismicShearDemand = shearDemand;
                double _seismicTensionDemand = tensionDemand;
                double _shearDemand = shearDemand;
                double _tensionDemand = tensionDemand;
                double _shearCapacityFinal = shearDemand;
                double _tensionCapacityFinal = tensionDemand;

                // Positional constructor shared with the shot-fired helper. Here the slots carry
                // computed or copied values instead of -1, and the last two are the tension demand
                // and the possibly capped tension capacity.
                _engInfo = new ConcreteAnchorInfo(
                    _hCritVal, _maxConcreteShear, _shearDemand,
                    concreteState, concreteStrength,
                    _maxConcreteTension,_tensionDemand,
                    baseMaterialType,
                    deckProfile,
                    _ductilityFactor,
                    edgeReinforcement,
                    _effEmbedment,
                    _esrIssueDate, _esrNumber, _esrRevisionDate, _family,
                    _minAnchorSpacing, 
                    _minConcreteMemberThickness, 
                    _minEdgeDistance,
                    _nominalEmbedment,
                    _pryoutShearCapacity, 
                    _shearCapacityFinal, 
                    _pryoutTensionCapacity, 
                    _tensionCapacityFinal, 
                    shearReinforcement,
                    tensionReinforcement,
                    shearDemand, _shearCapacity, _sku, supplementalReinforcement, 
                    _steelShearCapacity, 
                    _seismicShearDemand, 
                    _steelTensionCapacity,
                    _seismicTensionDemand, 
                    tensionDemand, _tensionCapacity
                    );
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: {nameof(ConcreteAnchorInfo)} _concreteAnchorInfo = {_engInfo}");

            return _engInfo;
        }

        /// <summary>
        /// Looks up the tension capacity of one kit by product code through the kit workbook's
        /// second input set. The value is returned as the workbook gives it, with no
        /// pounds-to-kilograms conversion. It is 0 when calculations are off or the key is missing.
        /// </summary>
        public static double GetGrippleSeismicKitTensionCapacity(string productCode)
        {
            double _tensionCapacity = 0;

            // Returns 0 without loading any resource when calculations are off.
            if (!GlobalSettings.Instance.IsCalculationEnabled) { return _tensionCapacity; }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"string {nameof(productCode)} = {productCode})");

            // A separate input definition file from the one used for kit selection, though both
            // evaluate the same workbook.
            var _grippleRodStiffenInputPropDefs = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Inputs.GrippleSeismicSupportCalc2.json"));
            _grippleRodStiffenInputPropDefs.SetDefinitionValueByName("Product Code", productCode);
            var _excelOutput = ExcelHelper.Calculate(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Gripple_Calculations_V1.xlsx"), _grippleRodStiffenInputPropDefs, EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.GrippleSeismicSupportCalc2.json"), $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}");
            // The double overload of getValue turns '-' into double.MaxValue and an unparsable
            // value into 0.
            getValue(_excelOutput, "Tension Capacity", out _tensionCapacity);

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}Output: " +
                $"double {nameof(_tensionCapacity)} = {_tensionCapacity}");

            return _tensionCapacity;
        }

        /// <summary>
        /// Builds a per-tier map for a trapeze with the same support type on every tier, keyed 1
        /// through tierCount. Example: tierCount 3 with TensionOnlySupport gives keys 1, 2 and 3,
        /// all set to TensionOnlySupport. A tierCount of 0 or less gives an empty map.
        /// </summary>
        public static Dictionary<int, LongAndTransSupportType> GetLongAndTransSupportTypesDict(int tierCount, LongAndTransSupportType longAndTransSupportType)
        {
            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; int {nameof(tierCount)} = {tierCount}" +
                $"; {nameof(LongAndTransSupportType)} {nameof(longAndTransSupportType)} = {longAndTransSupportType})");

            // A new map per call, so the six support slots built from separate calls never share
            // one dictionary.
            Dictionary<int, LongAndTransSupportType> _longAndTransSupportTypesDict = new Dictionary<int, LongAndTransSupportType>();

            // Keys start at 1, not 0, because the trapeze load methods index each map with t from
            // 1 to the tier count and would throw KeyNotFoundException on a missing key.
            for (int i = 1; i <= tierCount; i++)
            {
                _longAndTransSupportTypesDict.Add(i, longAndTransSupportType);
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"Dictionary<int, {nameof(LongAndTransSupportType)}> " +
                $"{nameof (_longAndTransSupportTypesDict)} = {_longAndTransSupportTypesDict.GetDebugString()}");

            return _longAndTransSupportTypesDict;
        }

        /// <summary>
        /// The splayed counterpart of GetLongAndTransSupportTypesDict. It fills tiers 1 through
        /// tierCount with one SplayedSupportType for the diagonal supports of a splayed trapeze
        /// calculation.
        /// </summary>
        private static Dictionary<int, SplayedSupportType> getSplayedSupportTypesDict(int tierCount, SplayedSupportType splayedSupportType)
        {
            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; int {nameof(tierCount)} = {tierCount}" +
                $"; {nameof(SplayedSupportType)} {nameof(splayedSupportType)} = {splayedSupportType})");

            Dictionary<int, SplayedSupportType> _splayedSupportTypesDict = new Dictionary<int, SplayedSupportType>();

            for (int i = 1; i <= tierCount; i++)
            {
                _splayedSupportTypesDict.Add(i, splayedSupportType);
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"Dictionary<int, {nameof(LongAndTransSupportType)}> " +
                $"{nameof(_splayedSupportTypesDict)} = {_splayedSupportTypesDict.GetDebugString()}");

            return _splayedSupportTypesDict;
        }

        /// <summary>
        /// Runs the seismic force workbook for a set of component factors and returns the
        /// accelerations it reports, plus two values scaled in code by a fixed 0.7. With
        /// calculations off, a default SeismicAccelerationInfo is returned and no workbook is
        /// loaded.
        /// </summary>
        public static SeismicAccelerationInfo GetSeismicAccelerations(
            double componentAmplificationFactor, double componentImportanceFactor,
            double normalizedComponentHeight, double overstrengthFactor,
            double responseModificationFactor, double spectralAcceleration)
        {
            // The early return skips logging as well as the workbook.
            if (!GlobalSettings.Instance.IsCalculationEnabled) { return new SeismicAccelerationInfo(); }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; double {nameof(componentAmplificationFactor)} = {componentAmplificationFactor}" +
                $"; double {nameof(componentImportanceFactor)} = {componentImportanceFactor}" +
                $"; double {nameof(normalizedComponentHeight)} = {normalizedComponentHeight}" +
                $"; double {nameof(overstrengthFactor)} = {overstrengthFactor}" +
                $"; double {nameof(responseModificationFactor)} = {responseModificationFactor}" +
                $"; double {nameof(spectralAcceleration)} = {spectralAcceleration})");

            // The inputs are plain factors and accelerations, so no unit conversion is needed
            // before the workbook call.
            var _inputs = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Inputs.SeismicForce.json"));
            _inputs.SetDefinitionValueByName("Spectral Acceleration", spectralAcceleration);
            _inputs.SetDefinitionValueByName("Response Modification Factor", responseModificationFactor);
            _inputs.SetDefinitionValueByName("Component Amplification Factor", componentAmplificationFactor);
            _inputs.SetDefinitionValueByName("Component Importance Factor", componentImportanceFactor);
            _inputs.SetDefinitionValueByName("Normalized Component Height", normalizedComponentHeight);
            _inputs.SetDefinitionValueByName("Overstrength Factor", overstrengthFactor);
            // Each output read below defaults to 0 when missing, and to double.MaxValue when the
            // workbook shows '-'.
            var _excelOutput = ExcelHelper.Calculate(EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.PDARevitDemandCalculations_rev28.xlsx"), _inputs, EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.SeismicForce.json"), $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}");
            getValue(_excelOutput, "Horizontal Acceleration", out double _calculatedHorizontalAcc);
            getValue(_excelOutput, "Minimum Horizontal Acceleration", out double _minHorizontalAcc);
            getValue(_excelOutput, "Maximum Horizontal Acceleration", out double _maxHorizontalAcc);
            getValue(_excelOutput, "Horizontal Acceleration Min/Max Limit", out double _maxHorizontalAccLimit);
            getValue(_excelOutput, "Anchor Horizontal Acceleration", out double _anchorHorizontalAcc);
            getValue(_excelOutput, "Vertical Acceleration", out double _calculatedVerticalAcc);

            // The 0.7 multiple is applied in code rather than in the workbook, so changing it here
            // changes both derived values below without touching the workbook.
            double _maxSeismicLoadMultiple = 0.7;
            // Example: a 'Horizontal Acceleration Min/Max Limit' of 1.6 gives a stored limit of
            // 0.7 × 1.6 = 1.12. A '-' output becomes double.MaxValue, and 0.7 times that is still
            // a finite double.
            double _maxAccelerationLimit = _maxSeismicLoadMultiple * _maxHorizontalAccLimit;
            double _anchorMaxHorizontalAcc = _maxSeismicLoadMultiple * _calculatedVerticalAcc;

            // Positional constructor: the anchor horizontal value, the scaled limit and the scaled
            // anchor value, then the raw horizontal, limit, maximum, minimum and vertical values.
            // The argument order must match the constructor's parameters.
            var _info = new SeismicAccelerationInfo(                 
                _anchorHorizontalAcc,
                _maxAccelerationLimit,
                _anchorMaxHorizontalAcc,
                _calculatedHorizontalAcc,
                _maxHorizontalAccLimit,
                _maxHorizontalAcc, 
                _minHorizontalAcc, 
                _calculatedVerticalAcc
                );

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"{nameof(SeismicAccelerationInfo)} _seismicAccelerationInfo = {_info}");

            return _info;
        }

        /// <summary>
        /// Calculates seismic loads for trapeze style hangers.
        /// </summary>
        /// <param name="hangerDefinition">The <see cref="HangerDefinition"/> of interest.</param>
        /// <param name="hangerDefinitions">The full <see cref="IEnumerable{HangerDefinition}"/>.</param>
        /// <param name="systemGraphCollection">The <see cref="SystemGraphCollection"/> that contains the
        /// inline elements the <paramref name="hangerDefinition"/>.</param>
        /// <param name="anchorPryingFactor">Determined by anchor family as follows:
        /// <list type="bullet"><item>BRATERIO Anchors if the fastener capacity is greater than or equal to 5kips, 1.1 equals the
        /// multiplier, otherwise 1.2;</item><item>All other anchors, 1.0.</item></list></param>
        /// <param name="connectables">the collection of <see cref="ConnectableBase"/> elements to determine
        /// seismic properties.</param>
        /// <param name="gravityLoad1ByTierMap">Gravity load 1 in kilograms at each tier.</param>
        /// <param name="gravityLoad2ByTierMap">Gravity load 2 in kilograms at each tier.</param>
        /// <param name="normalizedComponentHeight">The normalized component height. Note that the value should cap at approx.
        /// 1.33 due to ASCE capping at z/h = 1.3.</param>
        /// <param name="preferCableSeismicSupports">If <c>true</c> cable seismic supports will be prioritized.</param>
        /// <param name="spectralAcceleration">As determined by STAAD Wind/Seismic tool.</param>
        /// <param name="verticalAngle">The vertical angle of the supports in degrees.</param>
        /// <param name="seismicLongitudinalLoad">Out kilograms.</param>
        /// <param name="seismicTransverseLoad">Out kilograms.</param>
        /// <returns>Dictionary&lt; Support Config Type, <see cref="HangerAssembly"/> &gt;</returns>
        public static Dictionary<SeismicSupport.SupportConfigs, HangerAssembly> GetLoadsForTrapezeHanger(HangerDefinition hangerDefinition,
                                                                                       IEnumerable<HangerDefinition> hangerDefinitions,
                                                                                       SystemGraphCollection systemGraphCollection,
                                                                                       double anchorPryingFactor, 
                                                                                       IEnumerable<ConnectableBase> connectables, 
                                                                                       Dictionary<int, double> gravityLoad1ByTierMap,
                                                                                       Dictionary<int,double> gravityLoad2ByTierMap,
                                                                                       bool isEnableSeismicCalculations, double normalizedComponentHeight,
                                                                                       bool preferCableSeismicSupports,
                                                                                       double spectralAcceleration,
                                                                                       double verticalAngle,
                                                                                       out double seismicLongitudinalLoad,
                                                                                       out double seismicTransverseLoad)
        {
            // Builds one HangerAssembly per bracing configuration that applies. With seismic work
            // enabled and any nonzero summed load, a perpendicular strut entry is always produced.
            // When cable supports are preferred, a perpendicular cable entry is added, plus a
            // splayed cable entry when both load directions are nonzero. If no entry results, a
            // single gravity-only entry under SupportConfigs.None is returned. The out loads are
            // the sums over all tiers, or 0 when the seismic branch is skipped.
            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; IEnumerable<{nameof(ConnectableBase)}> {nameof(connectables)} = {connectables.GetDebugString()}" +
                $"; {nameof(HangerDefinition)} {nameof(hangerDefinition)} = {hangerDefinition}" +
                $"; IEnumerable<{nameof(HangerDefinition)}> {nameof(hangerDefinitions)} = {hangerDefinitions}" +
                $"; {nameof(SystemGraphCollection)} {nameof(systemGraphCollection)} = {systemGraphCollection}" +
                $"; double {nameof(anchorPryingFactor)} = {anchorPryingFactor}" +
                $"; Dictionary<int, double> {nameof(gravityLoad1ByTierMap)} = {gravityLoad1ByTierMap.GetDebugString()}" +
                $"; Dictionary<int, double> {nameof(gravityLoad2ByTierMap)} = {gravityLoad2ByTierMap.GetDebugString()}" +
                $"; bool {nameof(isEnableSeismicCalculations)} = {isEnableSeismicCalculations}" +
                $"; double {nameof(normalizedComponentHeight)} = {normalizedComponentHeight}" +
                $"; bool {nameof(preferCableSeismicSupports)} = {preferCableSeismicSupports}" +
                $"; double {nameof(spectralAcceleration)} = {spectralAcceleration}" +
                $"; double {nameof(verticalAngle)} = {verticalAngle})");

            // Zero is the answer whenever the seismic branch below is skipped, so callers can read
            // the out values on every path.
            seismicLongitudinalLoad = 0;
            seismicTransverseLoad = 0;

            // Keyed by configuration, so each configuration appears at most once; a later
            // assignment with the same key would replace the earlier one.
            Dictionary<SeismicSupport.SupportConfigs, HangerAssembly> _hangerAssemblyMap = new Dictionary<SeismicSupport.SupportConfigs, HangerAssembly>();
            // These three maps are captured by the local function below and rebound by each load
            // calculation's out arguments. _initializeHangerAssembly must therefore be called
            // right after the calculation whose results it should package.
            Dictionary<string, double> _hangerLoadsMap = null;
            Dictionary<int, bool> _isValidBracePatternMap = null;
            Dictionary<int, Dictionary<string, double>> _seismicLoadsByTierMap = null;

            // Packages the latest captured load maps into a HangerAssembly. A brace pattern counts
            // as valid only when every tier's flag is true; with no tiers, All returns true.
            HangerAssembly _initializeHangerAssembly(double _seismicLongitudinalLoad, double _seismicTransverseLoad)
            {
                // The assembly keeps a reference to the current hanger load dictionary. The next
                // calculation assigns a new dictionary to the captured variable, so the assembly
                // still holds the one it was given.
                var _hangerAssembly = new HangerAssembly
                {
                    HangerLoadsMap = _hangerLoadsMap,
                    IsValidBracePattern = _isValidBracePatternMap.All(dm => dm.Value.Equals(true)),
                    SeismicLongitudinalLoad = _seismicLongitudinalLoad,
                    SeismicTransverseLoad = _seismicTransverseLoad
                };

                // One TierInfo per tier, keyed by the same tier number as the seismic load map;
                // for example, tiers 1 and 2 become TierInfoMap[1] and TierInfoMap[2].
                foreach (var _seismicLoadInfo in _seismicLoadsByTierMap)
                {
                    var _tierInfo = new TierInfo
                    {
                        SeismicLoadsMap = _seismicLoadInfo.Value
                    };
                    // This indexer assignment relies on HangerAssembly creating TierInfoMap
                    // itself, since the initializer above does not set it.
                    _hangerAssembly.TierInfoMap[_seismicLoadInfo.Key] = _tierInfo;
                }

                return _hangerAssembly;
            }

            // Stays 0 when seismic work is skipped, so the gravity fallback multiplier (1 + 0.7 ×
            // 0) is exactly 1.
            double _verticalAcceleration = 0;

            if (GlobalSettings.Instance.IsCalculationEnabled && isEnableSeismicCalculations)
            {
                // The vertical acceleration is 0.2 times the spectral acceleration; for example,
                // 1.0 gives 0.2. Here it feeds only the gravity fallback below.
                _verticalAcceleration = GetSeismicVerticalAcceleration(spectralAcceleration);

                // Standards receives the hanger, all hanger definitions and the system graph, and
                // returns per-tier longitudinal and transverse load maps keyed by tier number.
                Standards.CalculateHangerSeismicLoads(hangerDefinition, hangerDefinitions, systemGraphCollection, out IDictionary<int, double> _longitudinalLoadsMap, out IDictionary<int, double> _transverseLoadsMap);

                // The summed loads decide which configurations are attempted. Example:
                // longitudinal tier loads of 30 and 20 with transverse loads of 0 and 0 give sums
                // of 50 and 0, so the splayed cable case is skipped but both perpendicular cases
                // run.
                seismicLongitudinalLoad = _longitudinalLoadsMap.Sum(l => l.Value);
                seismicTransverseLoad = _transverseLoadsMap.Sum(l => l.Value);

                // The tier count comes from the longitudinal map alone. The transverse map and
                // both gravity maps must carry the same keys, 1 through that count, because the
                // per-tier load methods index them directly.
                int _tierCount = _longitudinalLoadsMap.Count;

                // Cable options are tried only when the caller prefers them; the strut option
                // below runs in either case.
                if (preferCableSeismicSupports)
                {
                    // Both sums must be nonzero here, so a hanger loaded in only one direction
                    // never gets a splayed cable entry.
                    if (seismicTransverseLoad != 0 && seismicLongitudinalLoad != 0) // this allows for the lateral cable to be used if there is a longitudinal load
                    {
                        // Every diagonal is a tension-only support at a 45-degree horizontal
                        // angle, and every vertical angle is the caller's verticalAngle on each
                        // tier.
                        GetSeismicLoadsSplayedForTrapezeHanger(anchorPryingFactor, 
                        backDiagonalSupport1HorzAngleByTierDict: GetAngleDictionary(_tierCount, 45),
                        backDiagonalSupport2HorzAngleByTierDict: GetAngleDictionary(_tierCount, 45),
                        backDiagonalSupport1TypeByTierDict: getSplayedSupportTypesDict(_tierCount, SplayedSupportType.TensionOnlySupport),
                        backDiagonalSupport2TypeByTierDict: getSplayedSupportTypesDict(_tierCount, SplayedSupportType.TensionOnlySupport),
                        backDiagonalSupport1VertAngleByTierDict: GetAngleDictionary(_tierCount, verticalAngle),
                        backDiagonalSupport2VertAngleByTierDict: GetAngleDictionary(_tierCount, verticalAngle),
                        connectables: connectables,
                        frontDiagonalSupport1HorzAngleByTierDict: GetAngleDictionary(_tierCount, 45),
                        frontDiagonalSupport2HorzAngleByTierDict: GetAngleDictionary(_tierCount, 45),
                        frontDiagonalSupport1TypeByTierDict: getSplayedSupportTypesDict(_tierCount, SplayedSupportType.TensionOnlySupport),
                        frontDiagonalSupport2TypeByTierDict: getSplayedSupportTypesDict(_tierCount, SplayedSupportType.TensionOnlySupport),
                        frontDiagonalSupport1VertAngleByTierDict: GetAngleDictionary(_tierCount, verticalAngle),
                        frontDiagonalSupport2VertAngleByTierDict: GetAngleDictionary(_tierCount, verticalAngle),
                        gravityLoad1ByTierDict: gravityLoad1ByTierMap,
                        gravityLoad2ByTierDict: gravityLoad2ByTierMap,
                        normalizedComponentHeight: normalizedComponentHeight,
                        seismicLongitudinalLoadsByTierDict: _longitudinalLoadsMap,
                        seismicTransverseLoadsByTierDict: _transverseLoadsMap,
                        spectralAcceleration: spectralAcceleration,
                        out _isValidBracePatternMap,
                        out _hangerLoadsMap,
                        out _seismicLoadsByTierMap
                        );

                        // Called straight after the splayed calculation, so the captured maps hold
                        // its results.
                        HangerAssembly _hangerAssembly = _initializeHangerAssembly(seismicLongitudinalLoad, seismicTransverseLoad);
                        _hangerAssemblyMap[SeismicSupport.SupportConfigs.SplayedCable] = _hangerAssembly;
                    }

                    // Runs when either load is nonzero, but a slot gets a cable only when its load
                    // is positive; a negative summed load leaves that direction at NoSupport.
                    if (seismicLongitudinalLoad != 0 || seismicTransverseLoad != 0)
                    {
                        // All six slots start at NoSupport and are replaced below per direction.
                        // Each helper call builds a new dictionary, so no two slots share one map.
                        var _bLongSup1Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.NoSupport);
                        var _bLongSup2Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.NoSupport);
                        var _fLongSup1Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.NoSupport);
                        var _fLongSup2Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.NoSupport);
                        var _transSup1Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.NoSupport);
                        var _transSup2Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.NoSupport);

                        // A positive longitudinal load puts tension-only cables on all four
                        // longitudinal slots, front and back.
                        if (seismicLongitudinalLoad > 0)
                        {
                            _bLongSup1Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.TensionOnlySupport);
                            _bLongSup2Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.TensionOnlySupport);
                            _fLongSup1Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.TensionOnlySupport);
                            _fLongSup2Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.TensionOnlySupport);
                        }

                        // A positive transverse load puts tension-only cables on both transverse
                        // slots.
                        if (seismicTransverseLoad > 0)
                        {
                            _transSup1Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.TensionOnlySupport);
                            _transSup2Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.TensionOnlySupport);
                        }

                        // Uses the same per-tier loads and gravity maps as the splayed call, with
                        // the support-type maps chosen above. The out arguments overwrite the
                        // captured maps.
                        GetSeismicLoadsPerpendicularForTrapezeHanger(anchorPryingFactor,
                        backLongitudinalSupport1TypeByTierDict: _bLongSup1Type,
                        backLongitudinalSupport2TypeByTierDict: _bLongSup2Type,
                        backLongitudinalSupport1VertAngleByTierDict: GetAngleDictionary(_tierCount, verticalAngle),
                        backLongitudinalSupport2VertAngleByTierDict: GetAngleDictionary(_tierCount, verticalAngle),
                        connectables: connectables,
                        frontLongitudinalSupport1TypeByTierDict: _fLongSup1Type,
                        frontLongitudinalSupport2TypeByTierDict: _fLongSup2Type,
                        frontLongitudinalSupport1VertAngleByTierDict: GetAngleDictionary(_tierCount, verticalAngle),
                        frontLongitudinalSupport2VertAngleByTierDict: GetAngleDictionary(_tierCount, verticalAngle),
                        gravityLoads1ByTierDict: gravityLoad1ByTierMap,
                        gravityLoads2ByTierDict: gravityLoad2ByTierMap,
                        normalizedComponentHeight: normalizedComponentHeight,
                        seismicLongitudinalLoadsByTierDict: _longitudinalLoadsMap,
                        seismicTransverseLoadsByTierDict: _transverseLoadsMap,
                        spectralAcceleration: spectralAcceleration,
                        transverseSupport1TypeByTierDict: _transSup1Type,
                        transverseSupport2TypeByTierDict: _transSup2Type,
                        transverseSupport1VertAngleByTierDict: GetAngleDictionary(_tierCount, verticalAngle),
                        transverseSupport2VertAngleByTierDict: GetAngleDictionary(_tierCount, verticalAngle),
                        out _isValidBracePatternMap,
                        out _hangerLoadsMap,
                        out _seismicLoadsByTierMap
                        );

                        // Packaged straight after the cable calculation, before the strut
                        // calculation rebinds the captured maps.
                        HangerAssembly _hangerAssembly = _initializeHangerAssembly(seismicLongitudinalLoad, seismicTransverseLoad);
                        _hangerAssemblyMap[SeismicSupport.SupportConfigs.PerpendicularCable] = _hangerAssembly;
                    }
                }

                // The strut configuration does not depend on preferCableSeismicSupports and runs
                // whenever either summed load is nonzero, so any seismic load produces at least
                // this entry.
                if (seismicLongitudinalLoad != 0 || seismicTransverseLoad != 0)
                {
                    // Strut slots also start at NoSupport, and only some of them are switched on
                    // below.
                    var _backLongitudinalSupport1Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.NoSupport);
                    var _backLongitudinalSupport2Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.NoSupport);
                    var _frontLongitudinalSupport1Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.NoSupport);
                    var _frontLongitudinalSupport2Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.NoSupport);
                    var _transverseSupport1Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.NoSupport);
                    var _transverseSupport2Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.NoSupport);

                    // A positive longitudinal load enables tension-compression struts on the two
                    // back longitudinal slots only; the front slots stay at NoSupport.
                    if (seismicLongitudinalLoad > 0)
                    {
                        _backLongitudinalSupport1Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.TensionCompressionSupport);
                        _backLongitudinalSupport2Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.TensionCompressionSupport);
                    }

                    // A positive transverse load enables one tension-compression strut, on
                    // transverse slot 1; slot 2 stays at NoSupport.
                    if (seismicTransverseLoad > 0)
                    {
                        _transverseSupport1Type = GetLongAndTransSupportTypesDict(_tierCount, LongAndTransSupportType.TensionCompressionSupport);
                    }

                    // Named out arguments are used here, unlike in the cable calls, but they bind
                    // the same three captured variables.
                    GetSeismicLoadsPerpendicularForTrapezeHanger(anchorPryingFactor, 
                        backLongitudinalSupport1TypeByTierDict: _backLongitudinalSupport1Type,
                        backLongitudinalSupport2TypeByTierDict: _backLongitudinalSupport2Type,
                        backLongitudinalSupport1VertAngleByTierDict: GetAngleDictionary(_tierCount, verticalAngle),
                        backLongitudinalSupport2VertAngleByTierDict: GetAngleDictionary(_tierCount, verticalAngle),
                        connectables: connectables,
                        frontLongitudinalSupport1TypeByTierDict: _frontLongitudinalSupport1Type,
                        frontLongitudinalSupport2TypeByTierDict: _frontLongitudinalSupport2Type,
                        frontLongitudinalSupport1VertAngleByTierDict: GetAngleDictionary(_tierCount, verticalAngle),
                        frontLongitudinalSupport2VertAngleByTierDict: GetAngleDictionary(_tierCount, verticalAngle),
                        gravityLoads1ByTierDict: gravityLoad1ByTierMap,
                        gravityLoads2ByTierDict: gravityLoad2ByTierMap,
                        normalizedComponentHeight: normalizedComponentHeight,
                        seismicLongitudinalLoadsByTierDict: _longitudinalLoadsMap,
                        seismicTransverseLoadsByTierDict: _transverseLoadsMap,
                        spectralAcceleration: spectralAcceleration, 
                        transverseSupport1TypeByTierDict: _transverseSupport1Type, 
                        transverseSupport2TypeByTierDict: _transverseSupport2Type,
                        transverseSupport1VertAngleByTierDict: GetAngleDictionary(_tierCount, verticalAngle),
                        transverseSupport2VertAngleByTierDict: GetAngleDictionary(_tierCount, verticalAngle),
                        isValidBracePatternDict: out _isValidBracePatternMap,
                        hangerLoadsDict: out _hangerLoadsMap,
                        seismicLoadsByTierDict: out _seismicLoadsByTierMap
                        );

                    // Strut results are packaged last, so with cable preference the map ends up
                    // holding cable and strut entries side by side.
                    HangerAssembly _hangerAssembly = _initializeHangerAssembly(seismicLongitudinalLoad, seismicTransverseLoad);
                    _hangerAssemblyMap[SeismicSupport.SupportConfigs.PerpendicularStrut] = _hangerAssembly;
                }
            }

            // An empty map means either seismic work was skipped or both summed loads were 0. A
            // gravity-only result is built so the caller always receives at least one
            // configuration.
            if (_hangerAssemblyMap.Count.Equals(0))
            {
                // Gravity is summed over all tiers for each side; for example, side 1 tier loads
                // of 60 and 40 sum to 100.
                double _gravityLoad1 = gravityLoad1ByTierMap.Sum(l => l.Value);
                double _gravityLoad2 = gravityLoad2ByTierMap.Sum(l => l.Value);

                // Each tension is (1 + 0.7 × vertical acceleration) times that side's gravity
                // total, and compression is 0. Example: spectral acceleration 1.0 gives 0.2 and a
                // factor of 1.14, so 100 kg becomes 114 kg. With seismic work off the factor is 1,
                // and 100 stays 100.
                _hangerLoadsMap = new Dictionary<string, double>
                {
                    { "Left Hanger Anchor Tension", (1 + 0.7 * _verticalAcceleration) * _gravityLoad1},
                    { "Right Hanger Anchor Tension", (1 + 0.7 * _verticalAcceleration) * _gravityLoad2},
                    { "Left Hanger Support Compression", 0D},
                    { "Right Hanger Support Compression", 0D},
                    { "Left Hanger Support Tension", (1 + 0.7 * _verticalAcceleration) * _gravityLoad1},
                    { "Right Hanger Support Tension", (1 + 0.7 * _verticalAcceleration) * _gravityLoad2},
                };

                // Only the hanger loads are set; brace validity, seismic loads and tier data keep
                // HangerAssembly's defaults.
                var _hangerAssembly = new HangerAssembly
                {
                    HangerLoadsMap = _hangerLoadsMap,
                };

                // SupportConfigs.None marks the gravity-only result.
                _hangerAssemblyMap[SeismicSupport.SupportConfigs.None] = _hangerAssembly;
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"double {nameof(seismicLongitudinalLoad)} = {seismicLongitudinalLoad}" +
                $"; Output: double {nameof(seismicTransverseLoad)} = {seismicTransverseLoad}" +
                $"; Output: Dictionary<{nameof(SeismicSupport)}.{nameof(SeismicSupport.SupportConfigs)}, {nameof(HangerAssembly)}> " +
                $"_hangerAssemblyMap = {_hangerAssemblyMap.GetDebugString()}");

            return _hangerAssemblyMap;
        }

        /// <summary>
        /// Calculates seismic loads for single hanger supports.
        /// </summary>
        /// <param name="hangerDefinition">The <see cref="HangerDefinition"/> of interest.</param>
        /// <param name="hangerDefinitions">The full <see cref="IEnumerable{HangerDefinition}"/>.</param>
        /// <param name="systemGraphCollection">The <see cref="SystemGraphCollection"/> that contains the
        /// inline elements the <paramref name="hangerDefinition"/>.</param>
        /// <param name="anchorPryingFactor">Determined by anchor family as follows:
        /// <list type="bullet"><item>BRATERIO Anchors if the fastener capacity is greater than or equal to 5kips, 1.1 equals the
        /// multiplier, otherwise 1.2;</item><item>All other anchors, 1.0.</item></list></param>
        /// <param name="connectables">the collection of <see cref="ConnectableBase"/> elements to determine
        /// seismic properties.</param>
        /// <param name="gravityLoad">Gravity load in kilograms.</param>
        /// <param name="normalizedComponentHeight">The normalized component height. Note that the value should cap at approx.
        /// 1.33 due to ASCE capping at z/h = 1.3.</param>
        /// <param name="preferCableSeismicSupports">If <c>true</c> cable seismic supports will be prioritized.</param>
        /// <param name="spectralAcceleration">As determined by STAAD Wind/Seismic tool.</param>
        /// <param name="verticalAngle">The vertical angle of the supports in degrees.</param>
        /// <param name="seismicLongitudinalLoad">Out kilograms.</param>
        /// <param name="seismicTransverseLoad">Out kilograms.</param>
        /// <returns></returns>
        public static Dictionary<SeismicSupport.SupportConfigs, HangerAssembly> GetLoadsForSingleHanger(HangerDefinition hangerDefinition,
                                                                                       IEnumerable<HangerDefinition> hangerDefinitions,
                                                                                       SystemGraphCollection systemGraphCollection,
                                                                                       double anchorPryingFactor,
                                                                                       IEnumerable<ConnectableBase> connectables,
                                                                                       double gravityLoad,
                                                                                       bool isEnableSeismicCalculations, double normalizedComponentHeight,
                                                                                       bool preferCableSeismicSupports,
                                                                                       double spectralAcceleration,
                                                                                       double verticalAngle,
                                                                                       out double seismicLongitudinalLoad,
                                                                                       out double seismicTransverseLoad)
        {
            // Single-hanger counterpart of the trapeze method. Loads are summed over tiers first,
            // and every seismic assembly carries one TierInfo under key 1. The splayed cable,
            // perpendicular cable and perpendicular strut entries follow the same conditions as
            // for a trapeze. The gravity-only fallback under SupportConfigs.None uses three
            // single-hanger load keys instead of six left and right ones.
            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; IEnumerable<{nameof(ConnectableBase)}> {nameof(connectables)} = {connectables.GetDebugString()}" +
                $"; {nameof(HangerDefinition)} {nameof(hangerDefinition)} = {hangerDefinition}" +
                $"; IEnumerable<{nameof(HangerDefinition)}> {nameof(hangerDefinitions)} = {hangerDefinitions}" +
                $"; {nameof(SystemGraphCollection)} {nameof(systemGraphCollection)} = {systemGraphCollection}" +
                $"; double {nameof(anchorPryingFactor)} = {anchorPryingFactor}" +
                $"; double {nameof(gravityLoad)} = {gravityLoad}" +
                $"; bool {nameof(isEnableSeismicCalculations)} = {isEnableSeismicCalculations}" +
                $"; double {nameof(normalizedComponentHeight)} = {normalizedComponentHeight}" +
                $"; bool {nameof(preferCableSeismicSupports)} = {preferCableSeismicSupports}" +
                $"; double {nameof(spectralAcceleration)} = {spectralAcceleration}" +
                $"; double {nameof(verticalAngle)} = {verticalAngle})");

            // The out loads default to 0 so they are defined on the skipped-seismic path.
            seismicLongitudinalLoad = 0;
            seismicTransverseLoad = 0;

            // Keyed by configuration; each branch below writes a different key, so no entry
            // overwrites another.
            Dictionary<SeismicSupport.SupportConfigs, HangerAssembly> _hangerAssemblyMap = new Dictionary<SeismicSupport.SupportConfigs, HangerAssembly>();
            Dictionary<string, double> _hangerLoadsMap = null;
            // Starts false and is set by each load calculation's out argument before any assembly
            // is packaged.
            bool _isValidBracePattern = false;
            Dictionary<string, double> _seismicLoadsMap = null;

            // Packages the current captured results with a single tier, key 1, holding the seismic
            // load map.
            HangerAssembly _initializeHangerAssembly(double _seismicLongitudinalLoad, double _seismicTransverseLoad)
            {
                var _tierInfo = new TierInfo
                {
                    SeismicLoadsMap = _seismicLoadsMap
                };
                // TierInfoMap = { [1] = ... } is a nested index initializer: it calls the indexer
                // on the map HangerAssembly already holds rather than assigning a new map, so
                // HangerAssembly must create that map itself.
                var _hangerAssembly = new HangerAssembly
                {
                    HangerLoadsMap = _hangerLoadsMap,
                    IsValidBracePattern = _isValidBracePattern,
                    SeismicLongitudinalLoad = _seismicLongitudinalLoad,
                    SeismicTransverseLoad = _seismicTransverseLoad,
                    TierInfoMap = { [1] = _tierInfo }
                };

                return _hangerAssembly;
            }

            // Zero unless seismic work runs, which makes the gravity fallback factor exactly 1.
            double _verticalAcceleration = 0;

            if (GlobalSettings.Instance.IsCalculationEnabled && isEnableSeismicCalculations)
            {
                // 0.2 × spectral acceleration; for example, 1.5 gives 0.3. It is used only in the
                // gravity fallback.
                _verticalAcceleration = GetSeismicVerticalAcceleration(spectralAcceleration);

                Standards.CalculateHangerSeismicLoads(hangerDefinition, hangerDefinitions, systemGraphCollection, out IDictionary<int, double> _longitudinalLoadsMap, out IDictionary<int, double> _transverseLoadsMap);

                // Single hangers use only these sums; the per-tier maps are not passed further.
                seismicLongitudinalLoad = _longitudinalLoadsMap.Sum(l => l.Value);
                seismicTransverseLoad = _transverseLoadsMap.Sum(l => l.Value);

                if (preferCableSeismicSupports)
                {
                    if (seismicTransverseLoad != 0 && seismicLongitudinalLoad != 0) // this allows for the lateral cable to be used if there is a longitudinal load
                    {
                        // The splayed single-hanger call takes scalar inputs: tension-only
                        // diagonals at 45 degrees horizontally, the caller's vertical angle, the
                        // summed loads and the single gravity load.
                        GetSeismicLoadsSplayedForSingleHanger(anchorPryingFactor,
                            backDiagonalSupport1HorzAngle: 45,
                            backDiagonalSupport2HorzAngle: 45,
                            backDiagonalSupport1Type: SplayedSupportType.TensionOnlySupport,
                            backDiagonalSupport2Type: SplayedSupportType.TensionOnlySupport,
                            backDiagonalSupport1VertAngle: verticalAngle,
                            backDiagonalSupport2VertAngle: verticalAngle,
                            connectables: connectables,
                            frontDiagonalSupport1HorzAngle: 45,
                            frontDiagonalSupport2HorzAngle: 45,
                            frontDiagonalSupport1Type: SplayedSupportType.TensionOnlySupport,
                            frontDiagonalSupport2Type: SplayedSupportType.TensionOnlySupport,
                            frontDiagonalSupport1VertAngle: verticalAngle,
                            frontDiagonalSupport2VertAngle: verticalAngle,
                            gravityLoad: gravityLoad,
                            longitudinalLoad: seismicLongitudinalLoad,
                            normalizedComponentHeight: normalizedComponentHeight,
                            spectralAcceleration: spectralAcceleration,
                            transverseLoad: seismicTransverseLoad,
                            out _isValidBracePattern,
                            out _hangerLoadsMap,
                            out _seismicLoadsMap
                        );

                        // Packaged right after the splayed call, while the captured variables
                        // still hold its results.
                        HangerAssembly _hangerAssembly = _initializeHangerAssembly(seismicLongitudinalLoad, seismicTransverseLoad);
                        _hangerAssemblyMap[SeismicSupport.SupportConfigs.SplayedCable] = _hangerAssembly;
                    }

                    if (seismicLongitudinalLoad != 0 || seismicTransverseLoad != 0)
                    {
                        // The back and front longitudinal slots are switched on by the
                        // longitudinal load, and the two transverse slots by the transverse load.
                        // Only a positive load gets a tension-only cable.
                        var _backLongitudinalSupportType = seismicLongitudinalLoad > 0 ? LongAndTransSupportType.TensionOnlySupport : LongAndTransSupportType.NoSupport;
                        var _frontLongitudinalSupportType = seismicLongitudinalLoad > 0 ? LongAndTransSupportType.TensionOnlySupport : LongAndTransSupportType.NoSupport;
                        var _transverseSupport1Type = seismicTransverseLoad > 0 ? LongAndTransSupportType.TensionOnlySupport : LongAndTransSupportType.NoSupport;
                        var _transverseSupport2Type = seismicTransverseLoad > 0 ? LongAndTransSupportType.TensionOnlySupport : LongAndTransSupportType.NoSupport;

                        // Writes its results into the same three captured variables, replacing the
                        // splayed ones.
                        GetSeismicLoadsPerpendicularForSingleHanger(anchorPryingFactor: anchorPryingFactor, 
                            backLongitudinalSupportType: _backLongitudinalSupportType, 
                            backLongitudinalSupportVertAngle: verticalAngle,
                            connectables: connectables,
                            frontLongitudinalSupportType: _frontLongitudinalSupportType, 
                            frontLongitudinalSupportVertAngle: verticalAngle, 
                            gravityLoad: gravityLoad, 
                            longitudinalLoad: seismicLongitudinalLoad, 
                            normalizedComponentHeight: normalizedComponentHeight, 
                            spectralAcceleration: spectralAcceleration,
                            transverseLoad: seismicTransverseLoad,
                            transverseSupport1Type: _transverseSupport1Type, 
                            transverseSupport2Type: _transverseSupport2Type,
                            transverseSupport1VertAngle: verticalAngle,
                            transverseSupport2VertAngle: verticalAngle,
                            out _isValidBracePattern,
                            out _hangerLoadsMap,
                            out _seismicLoadsMap
                        );

                        // This assembly is built inline rather than through
                        // _initializeHangerAssembly, with the same fields, and its single tier is
                        // added under key 1 afterwards.
                        var _tierInfo = new TierInfo
                        {
                            SeismicLoadsMap = _seismicLoadsMap
                        };

                        var _hangerAssembly = new HangerAssembly
                        {
                            HangerLoadsMap = _hangerLoadsMap,
                            IsValidBracePattern = _isValidBracePattern,
                            SeismicLongitudinalLoad = seismicLongitudinalLoad,
                            SeismicTransverseLoad = seismicTransverseLoad
                        };

                        // Indexer assignment into the map HangerAssembly creates, using the same
                        // key 1 as the local function.
                        _hangerAssembly.TierInfoMap[1] = _tierInfo;
                        _hangerAssemblyMap[SeismicSupport.SupportConfigs.PerpendicularCable] = _hangerAssembly;
                    }
                }

                // The strut entry is built whether or not cables are preferred, so any nonzero
                // load yields at least this configuration.
                if (seismicLongitudinalLoad != 0 || seismicTransverseLoad != 0)
                {
                    // Strut slots use TensionCompressionSupport, and the back longitudinal slot is
                    // enabled only by a positive longitudinal load.
                    var _backLongitudinalSupport1Type = seismicLongitudinalLoad > 0 ? LongAndTransSupportType.TensionCompressionSupport : LongAndTransSupportType.NoSupport;
                    var _frontLongitudinalSupport1Type = seismicTransverseLoad > 0 ? LongAndTransSupportType.TensionCompressionSupport : LongAndTransSupportType.NoSupport;
                    // Both transverse slots stay at NoSupport in the single-hanger strut
                    // configuration.
                    var _transverseSupport1Type = LongAndTransSupportType.NoSupport;
                    var _transverseSupport2Type = LongAndTransSupportType.NoSupport;

                    GetSeismicLoadsPerpendicularForSingleHanger(anchorPryingFactor: anchorPryingFactor, 
                        backLongitudinalSupportType: _backLongitudinalSupport1Type, 
                        backLongitudinalSupportVertAngle: verticalAngle,
                        connectables: connectables,
                        frontLongitudinalSupportType: _frontLongitudinalSupport1Type,
                        frontLongitudinalSupportVertAngle: verticalAngle,
                        gravityLoad: gravityLoad,
                        longitudinalLoad: seismicLongitudinalLoad,
                        normalizedComponentHeight: normalizedComponentHeight,
                        spectralAcceleration: spectralAcceleration,
                        transverseLoad: seismicTransverseLoad,
                        transverseSupport1Type: _transverseSupport1Type,
                        transverseSupport2Type: _transverseSupport2Type,
                        transverseSupport1VertAngle: verticalAngle,
                        transverseSupport2VertAngle: verticalAngle,
                        out _isValidBracePattern,
                        out _hangerLoadsMap,
                        out _seismicLoadsMap
                    );

                    HangerAssembly _hangerAssembly = _initializeHangerAssembly(seismicLongitudinalLoad, seismicTransverseLoad);
                    _hangerAssemblyMap[SeismicSupport.SupportConfigs.PerpendicularStrut] = _hangerAssembly;
                }
            }

            // An empty map means seismic work was skipped or both sums were 0.
            if (_hangerAssemblyMap.Count.Equals(0))
            {
                // Example: gravityLoad 200 kg with spectral acceleration 1.0 gives vertical
                // acceleration 0.2 and tensions of (1 + 0.14) × 200 = 228 kg. With seismic work
                // off, both tensions are 200 kg; compression is always 0.
                _hangerLoadsMap = new Dictionary<string, double>
                {
                    { "Hanger Anchor Tension", (1 + 0.7 * _verticalAcceleration) * gravityLoad},
                    { "Hanger Support Compression", 0D},
                    { "Hanger Support Tension", (1 + 0.7 * _verticalAcceleration) * gravityLoad},
                };

                var _hangerAssembly = new HangerAssembly
                {
                    HangerLoadsMap = _hangerLoadsMap,
                };

                // Only HangerLoadsMap is set, so brace validity and seismic loads keep
                // HangerAssembly's defaults.
                _hangerAssemblyMap[SeismicSupport.SupportConfigs.None] = _hangerAssembly;
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"double {nameof(seismicLongitudinalLoad)} = {seismicLongitudinalLoad}" +
                $"; Output: double {nameof(seismicTransverseLoad)} = {seismicTransverseLoad}" +
                $"; Output: Dictionary<{nameof(SeismicSupport)}.{nameof(SeismicSupport.SupportConfigs)}, {nameof(HangerAssembly)}> " +
                $"_hangerAssemblyMap = {_hangerAssemblyMap.GetDebugString()}");

            return _hangerAssemblyMap;
        }

        /// <summary>
        /// Runs the perpendicular single-hanger demand workbook once. Loads go in as pounds-mass,
        /// support types as integers, and each seismic factor as the largest value among the
        /// connectables. Each output is sorted by key into hanger loads, the brace-pattern flag or
        /// seismic loads, and every load is converted back to kilograms.
        /// </summary>
        public static void GetSeismicLoadsPerpendicularForSingleHanger(double anchorPryingFactor,
            LongAndTransSupportType backLongitudinalSupportType, double backLongitudinalSupportVertAngle,
            IEnumerable<ConnectableBase> connectables,
            LongAndTransSupportType frontLongitudinalSupportType, double frontLongitudinalSupportVertAngle, 
            double gravityLoad, double longitudinalLoad, double normalizedComponentHeight,
            double spectralAcceleration, double transverseLoad, 
            LongAndTransSupportType transverseSupport1Type, LongAndTransSupportType transverseSupport2Type,
            double transverseSupport1VertAngle, double transverseSupport2VertAngle,
            out bool isValidBracePattern, out Dictionary<string, double> hangerLoadsDict, out Dictionary<string, double> seismicLoadsDict)
        {
            // Outputs are initialised before the enabled check, so the disabled path returns empty
            // maps and a brace pattern reported as valid.
            hangerLoadsDict = new Dictionary<string, double>();
            seismicLoadsDict = new Dictionary<string, double>();
            isValidBracePattern = true;

            // The disabled path returns before logging or loading any resource.
            if (!GlobalSettings.Instance.IsCalculationEnabled)
            {
                return;
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; IEnumerable<{nameof(ConnectableBase)}> {nameof(connectables)} = {connectables.GetDebugString()}" +
                $"; double {nameof(anchorPryingFactor)} = {anchorPryingFactor}" +
                $"; {nameof(LongAndTransSupportType)} {nameof(backLongitudinalSupportType)} = {backLongitudinalSupportType}" +
                $"; double {nameof(backLongitudinalSupportVertAngle)} = {backLongitudinalSupportVertAngle}" +
                $"; {nameof(LongAndTransSupportType)} {nameof(frontLongitudinalSupportType)} = {frontLongitudinalSupportType}" +
                $"; double {nameof(frontLongitudinalSupportVertAngle)} = {frontLongitudinalSupportVertAngle}" +
                $"; double {nameof(gravityLoad)} = {gravityLoad}" +
                $"; double {nameof(longitudinalLoad)} = {longitudinalLoad}" +
                $"; double {nameof(normalizedComponentHeight)} = {normalizedComponentHeight}" +
                $"; double {nameof(spectralAcceleration)} = {spectralAcceleration}" +
                $"; double {nameof(transverseLoad)} = {transverseLoad}" +
                $"; {nameof(LongAndTransSupportType)} {nameof(transverseSupport1Type)} = {transverseSupport1Type}" +
                $"; {nameof(LongAndTransSupportType)} {nameof(transverseSupport2Type)} = {transverseSupport2Type}" +
                $"; double {nameof(transverseSupport1VertAngle)} = {transverseSupport1VertAngle}" +
                $"; double {nameof(transverseSupport2VertAngle)} = {transverseSupport2VertAngle})");

            // The maximum over all connectables governs, so the most demanding item on the hanger
            // sets each factor. All four are sent to the workbook as single values.
            var _maxComponentAmplificationFactor = connectables.DefaultIfEmpty().Max(p => p.GetSeismicComponentAmplificationFactor());
            var _maxComponentImportanceFactor = connectables.DefaultIfEmpty().Max(p => p.GetSeismicComponentImportanceFactor());
            var _maxOverstrengthFactor = connectables.DefaultIfEmpty().Max(p => p.GetSeismicOverstrengthFactor());
            var _maxResponseModificationFactor = connectables.DefaultIfEmpty().Max(p => p.GetSeismicResponseModificationFactor());

            // A fresh input definition set per call, so no value from an earlier calculation
            // remains.
            var _inputs = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Inputs.SeismicForceCalcPerpSingle.json"));
            _inputs.SetDefinitionValueByName("Anchor Prying Factor", anchorPryingFactor);
            // The (int) cast sends NoSupport, TensionOnlySupport and TensionCompressionSupport as
            // 0, 1 and 2.
            _inputs.SetDefinitionValueByName("Back Longitudinal Seismic Support", (int) backLongitudinalSupportType);
            _inputs.SetDefinitionValueByName("Back Longitudinal Seismic Support Angle", backLongitudinalSupportVertAngle);
            _inputs.SetDefinitionValueByName("Component Amplification Factor", _maxComponentAmplificationFactor);
            _inputs.SetDefinitionValueByName("Component Importance Factor", _maxComponentImportanceFactor);
            _inputs.SetDefinitionValueByName("Front Longitudinal Seismic Support", (int) frontLongitudinalSupportType);
            _inputs.SetDefinitionValueByName("Front Longitudinal Seismic Support Angle", frontLongitudinalSupportVertAngle);
            // Kilograms become pounds-mass for gravity, longitudinal and transverse loads alike;
            // for example, 100 kg goes in as about 220.46 lb.
            _inputs.SetDefinitionValueByName("Gravity Load", new Weight(gravityLoad, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Longitudinal Seismic Load", new Weight(longitudinalLoad, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Normalized Component Height", normalizedComponentHeight);
            _inputs.SetDefinitionValueByName("Overstrength Factor", _maxOverstrengthFactor);
            _inputs.SetDefinitionValueByName("Response Modification Factor", _maxResponseModificationFactor);
            _inputs.SetDefinitionValueByName("Spectral Acceleration", spectralAcceleration);
            _inputs.SetDefinitionValueByName("Transverse Seismic Load", new Weight(transverseLoad, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Transverse Seismic Support 1", (int) transverseSupport1Type);
            _inputs.SetDefinitionValueByName("Transverse Seismic Support 2", (int) transverseSupport2Type);
            _inputs.SetDefinitionValueByName("Transverse Seismic Support 1 Angle", transverseSupport1VertAngle);
            _inputs.SetDefinitionValueByName("Transverse Seismic Support 2 Angle", transverseSupport2VertAngle);
            // Every key the workbook returns is visited below, so the returned dictionary alone
            // decides what ends up in the two result dictionaries.
            IDictionary<string, object> _excelOutput = ExcelHelper.Calculate(EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.PDARevitDemandCalculations_rev28.xlsx"), _inputs, EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.SeismicForceCalcPerpSingle.json"), $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}");

            // The three hanger keys go to hangerLoadsDict, 'Valid Brace Pattern' only sets the
            // flag, and every other key is treated as a load and goes to seismicLoadsDict. A
            // non-load output would therefore be parsed as a number and converted. Example: a
            // 'Hanger Anchor Tension' of 441 lb is stored as about 200 kg.
            foreach (string key in _excelOutput.Keys)
            {
                double _output = 0;
                switch (key)
                {
                    case "Hanger Anchor Tension":
                    case "Hanger Support Compression":
                    case "Hanger Support Tension":
                        getValue(_excelOutput, key, out _output);
                        hangerLoadsDict.Add(key, new Weight(_output, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms));
                        break;
                    case "Valid Brace Pattern":
                        // Object.Equals with the text 'NO' is exact and case-sensitive. Any other
                        // value, including 'No', leaves the pattern valid, as does an output that
                        // never contains this key.
                        if (_excelOutput[key].Equals("NO")) { isValidBracePattern = false; }
                        break;
                    default:
                        getValue(_excelOutput, key, out _output);
                        // Unparsable values become 0 through getValue, and '-' becomes
                        // double.MaxValue before conversion, so a '-' load stays a very large
                        // value in kilograms.
                        seismicLoadsDict.Add(key, new Weight(_output, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms));
                        break;
                }
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"bool {nameof(isValidBracePattern)} = {isValidBracePattern}" +
                $"; Output: Dictionary<string, double> {nameof(hangerLoadsDict)} = {hangerLoadsDict.GetDebugString()}" +
                $"; Output: Dictionary<string, double> {nameof(seismicLoadsDict)} = {seismicLoadsDict.GetDebugString()}");
        }

        /// <summary>
        /// Loops over the trapeze tiers, running the perpendicular tier calculation for each and
        /// summing the six left and right hanger loads across tiers. Brace validity and the seismic
        /// load map are kept per tier. Every per-tier dictionary must hold keys 1 through the tier
        /// count, which is taken from backLongitudinalSupport1TypeByTierDict.
        /// </summary>
        public static void GetSeismicLoadsPerpendicularForTrapezeHanger(double anchorPryingFactor,
            IDictionary<int, LongAndTransSupportType> backLongitudinalSupport1TypeByTierDict,
            IDictionary<int, LongAndTransSupportType> backLongitudinalSupport2TypeByTierDict,
            IDictionary<int, double> backLongitudinalSupport1VertAngleByTierDict,
            IDictionary<int, double> backLongitudinalSupport2VertAngleByTierDict,

            IEnumerable<ConnectableBase> connectables,

            IDictionary<int, LongAndTransSupportType> frontLongitudinalSupport1TypeByTierDict,
            IDictionary<int, LongAndTransSupportType> frontLongitudinalSupport2TypeByTierDict,
            IDictionary<int, double> frontLongitudinalSupport1VertAngleByTierDict,
            IDictionary<int, double> frontLongitudinalSupport2VertAngleByTierDict,

            IDictionary<int, double> gravityLoads1ByTierDict,
            IDictionary<int, double> gravityLoads2ByTierDict,
            double normalizedComponentHeight,
            IDictionary<int, double> seismicLongitudinalLoadsByTierDict,
            IDictionary<int, double> seismicTransverseLoadsByTierDict,
            double spectralAcceleration,

            IDictionary<int, LongAndTransSupportType> transverseSupport1TypeByTierDict,
            IDictionary<int, LongAndTransSupportType> transverseSupport2TypeByTierDict,
            IDictionary<int, double> transverseSupport1VertAngleByTierDict,
            IDictionary<int, double> transverseSupport2VertAngleByTierDict,
            
            out Dictionary<int, bool> isValidBracePatternDict, out Dictionary<string, double> hangerLoadsDict, out Dictionary<int, Dictionary<string, double>> seismicLoadsByTierDict)
        {
            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; IEnumerable<{nameof(ConnectableBase)}> {nameof(connectables)} = {connectables.GetDebugString()}" +
                $"; double {nameof(anchorPryingFactor)} = {anchorPryingFactor}" +
                $"; IDictionary<int,{nameof(LongAndTransSupportType)}> {nameof(backLongitudinalSupport1TypeByTierDict)} = {backLongitudinalSupport1TypeByTierDict.GetDebugString()}" +
                $"; IDictionary<int,{nameof(LongAndTransSupportType)}> {nameof(backLongitudinalSupport2TypeByTierDict)} = {backLongitudinalSupport2TypeByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(backLongitudinalSupport1VertAngleByTierDict)} = {backLongitudinalSupport1VertAngleByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(backLongitudinalSupport2VertAngleByTierDict)} = {backLongitudinalSupport2VertAngleByTierDict.GetDebugString()}" +
                $"; IDictionary<int,{nameof(LongAndTransSupportType)}> {nameof(frontLongitudinalSupport1TypeByTierDict)} = {frontLongitudinalSupport1TypeByTierDict.GetDebugString()}" +
                $"; IDictionary<int,{nameof(LongAndTransSupportType)}> {nameof(frontLongitudinalSupport2TypeByTierDict)} = {frontLongitudinalSupport2TypeByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(frontLongitudinalSupport1VertAngleByTierDict)} = {frontLongitudinalSupport1VertAngleByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(frontLongitudinalSupport2VertAngleByTierDict)} = {frontLongitudinalSupport2VertAngleByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(gravityLoads1ByTierDict)} = {gravityLoads1ByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(gravityLoads2ByTierDict)} = {gravityLoads2ByTierDict.GetDebugString()}" +
                $"; double {nameof(normalizedComponentHeight)} = {normalizedComponentHeight}" +
                $"; IDictionary<int,double> {nameof(seismicLongitudinalLoadsByTierDict)} = {seismicLongitudinalLoadsByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(seismicTransverseLoadsByTierDict)} = {seismicTransverseLoadsByTierDict.GetDebugString()}" +
                $"; double {nameof(spectralAcceleration)} = {spectralAcceleration}" +
                $"; IDictionary<int,{nameof(LongAndTransSupportType)}> {nameof(transverseSupport1TypeByTierDict)} = {transverseSupport1TypeByTierDict.GetDebugString()}" +
                $"; IDictionary<int,{nameof(LongAndTransSupportType)}> {nameof(transverseSupport2TypeByTierDict)} = {transverseSupport2TypeByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(transverseSupport1VertAngleByTierDict)} = {transverseSupport1VertAngleByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(transverseSupport2VertAngleByTierDict)} = {transverseSupport2VertAngleByTierDict.GetDebugString()})");


            // Pre-seeded with the six keys at 0 so the += below can accumulate. The tier
            // calculation adds only these six keys, so every += finds its entry.
            hangerLoadsDict = new Dictionary<string, double>
            {
                { "Left Hanger Anchor Tension", 0},
                { "Right Hanger Anchor Tension", 0},
                { "Left Hanger Support Compression", 0},
                { "Right Hanger Support Compression", 0},
                { "Left Hanger Support Tension", 0},
                { "Right Hanger Support Tension", 0},
            };

            // Per-tier outputs are keyed by the same 1-based tier number as the inputs.
            seismicLoadsByTierDict = new Dictionary<int, Dictionary<string, double>>();
            isValidBracePatternDict = new Dictionary<int, bool>();

            // The disabled path returns the six zero loads and empty per-tier maps.
            if (!GlobalSettings.Instance.IsCalculationEnabled)
            {
                return;
            }

            // Computed once and reused for every tier, since the connectables do not vary by tier.
            var _maxComponentAmplificationFactor = connectables.DefaultIfEmpty().Max(p => p.GetSeismicComponentAmplificationFactor());
            var _maxComponentImportanceFactor = connectables.DefaultIfEmpty().Max(p => p.GetSeismicComponentImportanceFactor());
            var _maxOverstrengthFactor = connectables.DefaultIfEmpty().Max(p => p.GetSeismicOverstrengthFactor());
            var _maxResponseModificationFactor = connectables.DefaultIfEmpty().Max(p => p.GetSeismicResponseModificationFactor());
            // Example: a back longitudinal map with keys 1 and 2 gives two tiers; any other
            // per-tier map missing key 2 throws KeyNotFoundException at the call below.
            var _tierCount = backLongitudinalSupport1TypeByTierDict.Count;

            // Tiers run in order 1, 2 and so on, and each tier's workbook run is independent of
            // the others.
            for (int t = 1; t <= _tierCount; t++)
            {
                // The LongAndTransSupportType arguments select the perpendicular overload of
                // getSeismicLoads.
                getSeismicLoads(anchorPryingFactor, backLongitudinalSupport1TypeByTierDict[t], backLongitudinalSupport2TypeByTierDict[t], 
                    backLongitudinalSupport1VertAngleByTierDict[t], backLongitudinalSupport2VertAngleByTierDict[t],  _maxComponentAmplificationFactor, 
                    _maxComponentImportanceFactor, frontLongitudinalSupport1TypeByTierDict[t], frontLongitudinalSupport2TypeByTierDict[t], 
                    frontLongitudinalSupport1VertAngleByTierDict[t], frontLongitudinalSupport2VertAngleByTierDict[t], gravityLoads1ByTierDict[t], 
                    gravityLoads2ByTierDict[t], normalizedComponentHeight, _maxOverstrengthFactor, _maxResponseModificationFactor,
                    seismicLongitudinalLoadsByTierDict[t], seismicTransverseLoadsByTierDict[t], spectralAcceleration,
                    transverseSupport1TypeByTierDict[t], transverseSupport2TypeByTierDict[t],
                    transverseSupport1VertAngleByTierDict[t], transverseSupport2VertAngleByTierDict[t], out bool _isValidBracePattern,
                    out Dictionary<string, double> _hangerLoads, out Dictionary<string, double> _seismicLoads);

                // Add throws on a duplicate key, which cannot happen here because t differs on
                // every pass.
                isValidBracePatternDict.Add(t, _isValidBracePattern);
                // Tier loads are summed per key; for example, a left anchor tension of 50 kg on
                // tier 1 and 30 kg on tier 2 gives 80 kg.
                foreach (var key in _hangerLoads.Keys)
                {
                    hangerLoadsDict[key] += _hangerLoads[key];
                }
                // The tier's whole seismic load map is kept as returned, not summed.
                seismicLoadsByTierDict.Add(t, _seismicLoads);
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"Dictionary<int,bool> {nameof(isValidBracePatternDict)} = {isValidBracePatternDict.GetDebugString()}" +
                $"; Output: Dictionary<string,double> {nameof(hangerLoadsDict)} = {hangerLoadsDict.GetDebugString()}" +
                $"; Output: Dictionary<int, Dictionary<string,double>> {nameof(seismicLoadsByTierDict)} = {seismicLoadsByTierDict.GetDebugString()}"
                );
        }

        /// <summary>
        /// Splayed counterpart of the perpendicular trapeze method. It uses the same tier loop,
        /// summing of hanger loads and per-tier bookkeeping, with diagonal horizontal and vertical
        /// angles and splayed support types in place of longitudinal and transverse slots. The tier
        /// count comes from backDiagonalSupport1HorzAngleByTierDict.
        /// </summary>
        public static void GetSeismicLoadsSplayedForTrapezeHanger(double anchorPryingFactor,
            IDictionary<int, double> backDiagonalSupport1HorzAngleByTierDict,
            IDictionary<int, double> backDiagonalSupport2HorzAngleByTierDict,
            IDictionary<int, SplayedSupportType> backDiagonalSupport1TypeByTierDict,
            IDictionary<int, SplayedSupportType> backDiagonalSupport2TypeByTierDict,
            IDictionary<int, double> backDiagonalSupport1VertAngleByTierDict,
            IDictionary<int, double> backDiagonalSupport2VertAngleByTierDict,

            IEnumerable<ConnectableBase> connectables,

            IDictionary<int, double> frontDiagonalSupport1HorzAngleByTierDict,
            IDictionary<int, double> frontDiagonalSupport2HorzAngleByTierDict,
            IDictionary<int, SplayedSupportType> frontDiagonalSupport1TypeByTierDict,
            IDictionary<int, SplayedSupportType> frontDiagonalSupport2TypeByTierDict,
            IDictionary<int, double> frontDiagonalSupport1VertAngleByTierDict,
            IDictionary<int, double> frontDiagonalSupport2VertAngleByTierDict,

            IDictionary<int, double> gravityLoad1ByTierDict,
            IDictionary<int, double> gravityLoad2ByTierDict,
            double normalizedComponentHeight,
            IDictionary<int, double> seismicLongitudinalLoadsByTierDict,
            IDictionary<int, double> seismicTransverseLoadsByTierDict,
            double spectralAcceleration,

            out Dictionary<int, bool> isValidBracePatternDict, out Dictionary<string, double> hangerLoadsDict, out Dictionary<int, Dictionary<string, double>> seismicLoadsByTierDict)
        {
            // Seeded with zero for all six keys so tier results can be added with +=.
            hangerLoadsDict = new Dictionary<string, double>
            {
                { "Left Hanger Anchor Tension", 0},
                { "Right Hanger Anchor Tension", 0},
                { "Left Hanger Support Compression", 0},
                { "Right Hanger Support Compression", 0},
                { "Left Hanger Support Tension", 0},
                { "Right Hanger Support Tension", 0},
            };

            seismicLoadsByTierDict = new Dictionary<int, Dictionary<string, double>>();
            isValidBracePatternDict = new Dictionary<int, bool>();

            if (!GlobalSettings.Instance.IsCalculationEnabled)
            {
                return;
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; IEnumerable<{nameof(ConnectableBase)}> {nameof(connectables)} = {connectables.GetDebugString()}" +
                $"; double {nameof(anchorPryingFactor)} = {anchorPryingFactor}" +
                $"; IDictionary<int,double> {nameof(backDiagonalSupport1HorzAngleByTierDict)} = {backDiagonalSupport1HorzAngleByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(backDiagonalSupport2HorzAngleByTierDict)} = {backDiagonalSupport2HorzAngleByTierDict.GetDebugString()}" +
                $"; IDictionary<int,{nameof(SplayedSupportType)}> {nameof(backDiagonalSupport1TypeByTierDict)} = {backDiagonalSupport1TypeByTierDict.GetDebugString()}" +
                $"; IDictionary<int,{nameof(SplayedSupportType)}> {nameof(backDiagonalSupport2TypeByTierDict)} = {backDiagonalSupport2TypeByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(backDiagonalSupport1VertAngleByTierDict)} = {backDiagonalSupport1VertAngleByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(backDiagonalSupport2VertAngleByTierDict)} = {backDiagonalSupport2VertAngleByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(frontDiagonalSupport1HorzAngleByTierDict)} = {frontDiagonalSupport1HorzAngleByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(frontDiagonalSupport2HorzAngleByTierDict)} = {frontDiagonalSupport2HorzAngleByTierDict.GetDebugString()}" +
                $"; IDictionary<int,{nameof(SplayedSupportType)}> {nameof(frontDiagonalSupport1TypeByTierDict)} = {frontDiagonalSupport1TypeByTierDict.GetDebugString()}" +
                $"; IDictionary<int,{nameof(SplayedSupportType)}> {nameof(frontDiagonalSupport2TypeByTierDict)} = {frontDiagonalSupport2TypeByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(frontDiagonalSupport1VertAngleByTierDict)} = {frontDiagonalSupport1VertAngleByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(frontDiagonalSupport2VertAngleByTierDict)} = {frontDiagonalSupport2VertAngleByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(gravityLoad1ByTierDict)} = {gravityLoad1ByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(gravityLoad2ByTierDict)} = {gravityLoad2ByTierDict.GetDebugString()}" +
                $"; double {nameof(normalizedComponentHeight)} = {normalizedComponentHeight}" +
                $"; IDictionary<int,double> {nameof(seismicLongitudinalLoadsByTierDict)} = {seismicLongitudinalLoadsByTierDict.GetDebugString()}" +
                $"; IDictionary<int,double> {nameof(seismicTransverseLoadsByTierDict)} = {seismicTransverseLoadsByTierDict.GetDebugString()}" +
                $"; double {nameof(spectralAcceleration)} = {spectralAcceleration})");

            var _maxComponentAmplificationFactor = connectables.DefaultIfEmpty().Max(p => p.GetSeismicComponentAmplificationFactor());
            var _maxComponentImportanceFactor = connectables.DefaultIfEmpty().Max(p => p.GetSeismicComponentImportanceFactor());
            var _maxOverstrengthFactor = connectables.DefaultIfEmpty().Max(p => p.GetSeismicOverstrengthFactor());
            var _maxResponseModificationFactor = connectables.DefaultIfEmpty().Max(p => p.GetSeismicResponseModificationFactor());

            // Every other per-tier dictionary must contain each key from 1 to this count.
            var _tierCount = backDiagonalSupport1HorzAngleByTierDict.Count;

            for (int t = 1; t <= _tierCount; t++)
            {
                var _hangerLoads = new Dictionary<string, double>();
                var _seismicLoads = new Dictionary<string, double>();

                // The SplayedSupportType and horizontal-angle arguments select the splayed
                // overload of getSeismicLoads.
                getSeismicLoads(anchorPryingFactor, backDiagonalSupport1HorzAngleByTierDict[t], backDiagonalSupport2HorzAngleByTierDict[t],
                    backDiagonalSupport1TypeByTierDict[t], backDiagonalSupport2TypeByTierDict[t], backDiagonalSupport1VertAngleByTierDict[t],
                    backDiagonalSupport2VertAngleByTierDict[t], _maxComponentAmplificationFactor, _maxComponentImportanceFactor, frontDiagonalSupport1HorzAngleByTierDict[t],
                    frontDiagonalSupport2HorzAngleByTierDict[t], frontDiagonalSupport1TypeByTierDict[t], frontDiagonalSupport2TypeByTierDict[t],
                    frontDiagonalSupport1VertAngleByTierDict[t], frontDiagonalSupport2VertAngleByTierDict[t], gravityLoad1ByTierDict[t], gravityLoad2ByTierDict[t],
                    normalizedComponentHeight, _maxOverstrengthFactor, _maxResponseModificationFactor, seismicLongitudinalLoadsByTierDict[t], 
                    seismicTransverseLoadsByTierDict[t], spectralAcceleration, out bool _isValidBracePattern,
                    out _hangerLoads, out _seismicLoads);

                isValidBracePatternDict.Add(t, _isValidBracePattern);
                foreach (var key in _hangerLoads.Keys)
                {
                    // Per-key sum across tiers, as in the perpendicular method.
                    hangerLoadsDict[key] += _hangerLoads[key];
                }
                seismicLoadsByTierDict.Add(t, _seismicLoads);
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"Dictionary<int,bool> {nameof(isValidBracePatternDict)} = {isValidBracePatternDict.GetDebugString()}" +
                $"; Output: Dictionary<string,double> {nameof(hangerLoadsDict)} = {hangerLoadsDict.GetDebugString()}" +
                $"; Output: Dictionary<int, Dictionary<string,double>> {nameof(seismicLoadsByTierDict)} = {seismicLoadsByTierDict.GetDebugString()}"
                );
        }

        /// <summary>
        /// Runs the splayed single-hanger demand workbook once with scalar diagonal angles, support
        /// types and loads. It sorts the outputs into hanger loads, the brace-pattern flag and
        /// seismic loads in kilograms, exactly as the perpendicular single-hanger method does.
        /// </summary>
        public static void GetSeismicLoadsSplayedForSingleHanger(double anchorPryingFactor,
            double backDiagonalSupport1HorzAngle,
            double backDiagonalSupport2HorzAngle,
            SplayedSupportType backDiagonalSupport1Type,
            SplayedSupportType backDiagonalSupport2Type,
            double backDiagonalSupport1VertAngle,
            double backDiagonalSupport2VertAngle,

            IEnumerable<ConnectableBase> connectables,

            double frontDiagonalSupport1HorzAngle,
            double frontDiagonalSupport2HorzAngle,
            SplayedSupportType frontDiagonalSupport1Type,
            SplayedSupportType frontDiagonalSupport2Type,
            double frontDiagonalSupport1VertAngle,
            double frontDiagonalSupport2VertAngle,

            double gravityLoad,
            double longitudinalLoad,
            double normalizedComponentHeight,
            double spectralAcceleration,
            double transverseLoad,

            out bool isValidBracePattern, out Dictionary<string, double> hangerLoadsDict, out Dictionary<string, double> seismicLoadsDict)
        {
            // Initialised before the enabled check, so the disabled path returns empty maps and a
            // valid pattern.
            hangerLoadsDict = new Dictionary<string, double>();
            seismicLoadsDict = new Dictionary<string, double>();
            isValidBracePattern = true;

            if (!GlobalSettings.Instance.IsCalculationEnabled)
            {
                return;
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; IEnumerable<{nameof(ConnectableBase)}> {nameof(connectables)} = {connectables.GetDebugString()}" +
                $"; double {nameof(anchorPryingFactor)} = {anchorPryingFactor}" +
                $"; double {nameof(backDiagonalSupport1HorzAngle)} = {backDiagonalSupport1HorzAngle}" +
                $"; double {nameof(backDiagonalSupport2HorzAngle)} = {backDiagonalSupport2HorzAngle}" +
                $"; {nameof(SplayedSupportType)} {nameof(backDiagonalSupport1Type)} = {backDiagonalSupport1Type}" +
                $"; {nameof(SplayedSupportType)} {nameof(backDiagonalSupport2Type)} = {backDiagonalSupport2Type}" +
                $"; double {nameof(backDiagonalSupport1VertAngle)} = {backDiagonalSupport1VertAngle}" +
                $"; double {nameof(backDiagonalSupport2VertAngle)} = {backDiagonalSupport2VertAngle}" +
                $"; double {nameof(frontDiagonalSupport1HorzAngle)} = {frontDiagonalSupport1HorzAngle}" +
                $"; double {nameof(frontDiagonalSupport2HorzAngle)} = {frontDiagonalSupport2HorzAngle}" +
                $"; {nameof(SplayedSupportType)} {nameof(frontDiagonalSupport1Type)} = {frontDiagonalSupport1Type}" +
                $"; {nameof(SplayedSupportType)} {nameof(frontDiagonalSupport2Type)} = {frontDiagonalSupport2Type}" +
                $"; double {nameof(frontDiagonalSupport1VertAngle)} = {frontDiagonalSupport1VertAngle}" +
                $"; double {nameof(frontDiagonalSupport2VertAngle)} = {frontDiagonalSupport2VertAngle}" +
                $"; double {nameof(gravityLoad)} = {gravityLoad}" +
                $"; double {nameof(longitudinalLoad)} = {longitudinalLoad}" +
                $"; double {nameof(normalizedComponentHeight)} = {normalizedComponentHeight}" +
                $"; double {nameof(spectralAcceleration)} = {spectralAcceleration}" +
                $"; double {nameof(transverseLoad)} = {transverseLoad})");

            var _maxComponentAmplificationFactor = connectables.DefaultIfEmpty().Max(p => p.GetSeismicComponentAmplificationFactor());
            var _maxComponentImportanceFactor = connectables.DefaultIfEmpty().Max(p => p.GetSeismicComponentImportanceFactor());
            var _maxOverstrengthFactor = connectables.DefaultIfEmpty().Max(p => p.GetSeismicOverstrengthFactor());
            var _maxResponseModificationFactor = connectables.DefaultIfEmpty().Max(p => p.GetSeismicResponseModificationFactor());

            // Splayed single-hanger input set; its names include a horizontal and a vertical angle
            // for each of the four diagonals.
            var _inputs = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Inputs.SeismicForceCalcSplayedSingle.json"));
            _inputs.SetDefinitionValueByName("Anchor Prying Factor", anchorPryingFactor);
            // Horizontal angles are sent as given; the hanger-load methods pass 45 for all four
            // diagonals.
            _inputs.SetDefinitionValueByName("Back Diagonal Seismic Support 1 Horizontal Angle", backDiagonalSupport1HorzAngle);
            _inputs.SetDefinitionValueByName("Back Diagonal Seismic Support 2 Horizontal Angle", backDiagonalSupport2HorzAngle);
            _inputs.SetDefinitionValueByName("Back Diagonal Seismic Support 1", (int) backDiagonalSupport1Type);
            _inputs.SetDefinitionValueByName("Back Diagonal Seismic Support 2", (int)backDiagonalSupport2Type);
            _inputs.SetDefinitionValueByName("Back Diagonal Seismic Support 1 Vertical Angle", backDiagonalSupport1VertAngle);
            _inputs.SetDefinitionValueByName("Back Diagonal Seismic Support 2 Vertical Angle", backDiagonalSupport2VertAngle);
            _inputs.SetDefinitionValueByName("Component Amplification Factor", _maxComponentAmplificationFactor);
            _inputs.SetDefinitionValueByName("Component Importance Factor", _maxComponentImportanceFactor);
            _inputs.SetDefinitionValueByName("Front Diagonal Seismic Support 1 Horizontal Angle", frontDiagonalSupport1HorzAngle);
            _inputs.SetDefinitionValueByName("Front Diagonal Seismic Support 2 Horizontal Angle", frontDiagonalSupport2HorzAngle);
            _inputs.SetDefinitionValueByName("Front Diagonal Seismic Support 1", (int) frontDiagonalSupport1Type);
            _inputs.SetDefinitionValueByName("Front Diagonal Seismic Support 2", (int) frontDiagonalSupport2Type);
            _inputs.SetDefinitionValueByName("Front Diagonal Seismic Support 1 Vertical Angle", frontDiagonalSupport1VertAngle);
            _inputs.SetDefinitionValueByName("Front Diagonal Seismic Support 2 Vertical Angle", frontDiagonalSupport2VertAngle);
            _inputs.SetDefinitionValueByName("Gravity Load", new Weight(gravityLoad, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Longitudinal Seismic Load", new Weight(longitudinalLoad, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Normalized Component Height", normalizedComponentHeight);
            _inputs.SetDefinitionValueByName("Overstrength Factor", _maxOverstrengthFactor);
            _inputs.SetDefinitionValueByName("Response Modification Factor", _maxResponseModificationFactor);
            _inputs.SetDefinitionValueByName("Spectral Acceleration", spectralAcceleration);
            _inputs.SetDefinitionValueByName("Transverse Seismic Load", new Weight(transverseLoad, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            // Same demand workbook as the other seismic methods, with the splayed single-hanger
            // output map.
            IDictionary<string, object> _excelOutput = ExcelHelper.Calculate(EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.PDARevitDemandCalculations_rev28.xlsx"), _inputs, EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.SeismicForceCalcSplayedSingle.json"), $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}");

            // Same key routing as the perpendicular single-hanger method: three hanger keys, the
            // 'NO' brace flag, and everything else as a seismic load converted from pounds-mass to
            // kilograms.
            foreach (string key in _excelOutput.Keys)
            {
                double _output = 0;
                switch (key)
                {
                    case "Hanger Anchor Tension":
                    case "Hanger Support Compression":
                    case "Hanger Support Tension":
                        getValue(_excelOutput, key, out _output);
                        hangerLoadsDict.Add(key, new Weight(_output, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms));
                        break;
                    case "Valid Brace Pattern":
                        if (_excelOutput[key].Equals("NO")) { isValidBracePattern = false; }
                        break;
                    default:
                        getValue(_excelOutput, key, out _output);
                        seismicLoadsDict.Add(key, new Weight(_output, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms));
                        break;
                }
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"bool {nameof(isValidBracePattern)} = {isValidBracePattern}" +
                $"; Output: Dictionary<string, double> {nameof(hangerLoadsDict)} = {hangerLoadsDict.GetDebugString()}" +
                $"; Output: Dictionary<string, double> {nameof(seismicLoadsDict)} = {seismicLoadsDict.GetDebugString()}");
        }

        /// <summary>
        /// Per-tier splayed trapeze calculation. It sends two gravity loads, one per side, plus the
        /// tier's longitudinal and transverse loads, then sorts the six left and right hanger keys,
        /// the brace flag and all other outputs as the single-hanger methods do. It has no enabled
        /// check of its own; its trapeze caller returns before reaching it when calculations are
        /// off.
        /// </summary>
        private static void getSeismicLoads(double anchorPryingFactor,
            double backDiagonalSupport1HorzAngle,
            double backDiagonalSupport2HorzAngle,
            SplayedSupportType backDiagonalSupport1Type,
            SplayedSupportType backDiagonalSupport2Type,
            double backDiagonalSupport1VertAngle,
            double backDiagonalSupport2VertAngle,
            double maxComponentAmplificationFactor,
            double maxComponentImportanceFactor,

            double frontDiagonalSupport1HorzAngle,
            double frontDiagonalSupport2HorzAngle,
            SplayedSupportType frontDiagonalSupport1Type,
            SplayedSupportType frontDiagonalSupport2Type,
            double frontDiagonalSupport1VertAngle,
            double frontDiagonalSupport2VertAngle,

            double gravityLoad1,
            double gravityLoad2,
            double normalizedComponentHeight,
            double maxOverstrengthFactor,
            double maxResponseModificationFactor,
            double seismicLongitudinalLoad,
            double seismicTransverseLoad,
            double spectralAcceleration,

            out bool isValidBracePattern, out Dictionary<string, double> hangerLoadsDict, out Dictionary<string, double> seismicLoadsDict)
        {
            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name} 1 (" +
                $"; double {nameof(anchorPryingFactor)} = {anchorPryingFactor}" +
                $"; double {nameof(backDiagonalSupport1HorzAngle)} = {backDiagonalSupport1HorzAngle}" +
                $"; double {nameof(backDiagonalSupport2HorzAngle)} = {backDiagonalSupport2HorzAngle}" +
                $"; {nameof(SplayedSupportType)} {nameof(backDiagonalSupport1Type)} = {backDiagonalSupport1Type}" +
                $"; {nameof(SplayedSupportType)} {nameof(backDiagonalSupport2Type)} = {backDiagonalSupport2Type}" +
                $"; double {nameof(backDiagonalSupport1VertAngle)} = {backDiagonalSupport1VertAngle}" +
                $"; double {nameof(backDiagonalSupport2VertAngle)} = {backDiagonalSupport2VertAngle}" +
                $"; double {nameof(maxComponentAmplificationFactor)} = {maxComponentAmplificationFactor}" +
                $"; double {nameof(maxComponentImportanceFactor)} = {maxComponentImportanceFactor}" +
                $"; double {nameof(frontDiagonalSupport1HorzAngle)} = {frontDiagonalSupport1HorzAngle}" +
                $"; double {nameof(frontDiagonalSupport2HorzAngle)} = {frontDiagonalSupport2HorzAngle}" +
                $"; {nameof(SplayedSupportType)} {nameof(frontDiagonalSupport1Type)} = {frontDiagonalSupport1Type}" +
                $"; {nameof(SplayedSupportType)} {nameof(frontDiagonalSupport2Type)} = {frontDiagonalSupport2Type}" +
                $"; double {nameof(frontDiagonalSupport1VertAngle)} = {frontDiagonalSupport1VertAngle}" +
                $"; double {nameof(frontDiagonalSupport2VertAngle)} = {frontDiagonalSupport2VertAngle}" +
                $"; double {nameof(gravityLoad1)} = {gravityLoad1}" +
                $"; double {nameof(gravityLoad2)} = {gravityLoad2}" +
                $"; double {nameof(normalizedComponentHeight)} = {normalizedComponentHeight}" +
                $"; double {nameof(maxOverstrengthFactor)} = {maxOverstrengthFactor}" +
                $"; double {nameof(maxResponseModificationFactor)} = {maxResponseModificationFactor}" +
                $"; double {nameof(seismicLongitudinalLoad)} = {seismicLongitudinalLoad}" +
                $"; double {nameof(seismicTransverseLoad)} = {seismicTransverseLoad}" +
                $"; double {nameof(spectralAcceleration)} = {spectralAcceleration})");

            // Assigned after the log line; every out parameter is set before the method can
            // return.
            hangerLoadsDict = new Dictionary<string, double>();
            seismicLoadsDict = new Dictionary<string, double>();
            isValidBracePattern = true;

            // Input definitions are reloaded for each tier, so no values carry over between tiers.
            var _inputs = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Inputs.SeismicForceCalcSplayedTrapeze.json"));
            _inputs.SetDefinitionValueByName("Anchor Prying Factor", anchorPryingFactor);
            _inputs.SetDefinitionValueByName("Back Diagonal Seismic Support 1 Horizontal Angle", backDiagonalSupport1HorzAngle);
            _inputs.SetDefinitionValueByName("Back Diagonal Seismic Support 2 Horizontal Angle", backDiagonalSupport2HorzAngle);
            _inputs.SetDefinitionValueByName("Back Diagonal Seismic Support 1", (int) backDiagonalSupport1Type);
            _inputs.SetDefinitionValueByName("Back Diagonal Seismic Support 2", (int)backDiagonalSupport2Type);
            _inputs.SetDefinitionValueByName("Back Diagonal Seismic Support 1 Vertical Angle", backDiagonalSupport1VertAngle);
            _inputs.SetDefinitionValueByName("Back Diagonal Seismic Support 2 Vertical Angle", backDiagonalSupport2VertAngle);
            _inputs.SetDefinitionValueByName("Component Amplification Factor", maxComponentAmplificationFactor);
            _inputs.SetDefinitionValueByName("Component Importance Factor", maxComponentImportanceFactor);
            _inputs.SetDefinitionValueByName("Front Diagonal Seismic Support 1 Horizontal Angle", frontDiagonalSupport1HorzAngle);
            _inputs.SetDefinitionValueByName("Front Diagonal Seismic Support 2 Horizontal Angle", frontDiagonalSupport2HorzAngle);
            _inputs.SetDefinitionValueByName("Front Diagonal Seismic Support 1", (int) frontDiagonalSupport1Type);
            _inputs.SetDefinitionValueByName("Front Diagonal Seismic Support 2", (int) frontDiagonalSupport2Type);
            _inputs.SetDefinitionValueByName("Front Diagonal Seismic Support 1 Vertical Angle", frontDiagonalSupport1VertAngle);
            _inputs.SetDefinitionValueByName("Front Diagonal Seismic Support 2 Vertical Angle", frontDiagonalSupport2VertAngle);
            _inputs.SetDefinitionValueByName("Gravity Load 1", new Weight(gravityLoad1, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Gravity Load 2", new Weight(gravityLoad2, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            // The full tier load goes into both the '1' and '2' slots; for example, 100 kg
            // longitudinal sends about 220.46 lb to each slot.
            _inputs.SetDefinitionValueByName("Longitudinal Seismic Load 1", new Weight(seismicLongitudinalLoad, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Longitudinal Seismic Load 2", new Weight(seismicLongitudinalLoad, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Normalized Component Height", normalizedComponentHeight);
            _inputs.SetDefinitionValueByName("Overstrength Factor", maxOverstrengthFactor);
            _inputs.SetDefinitionValueByName("Response Modification Factor", maxResponseModificationFactor);
            _inputs.SetDefinitionValueByName("Spectral Acceleration", spectralAcceleration);
            _inputs.SetDefinitionValueByName("Transverse Seismic Load 1", new Weight(seismicTransverseLoad, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Transverse Seismic Load 2", new Weight(seismicTransverseLoad, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            IDictionary<string, object> _excelOutput = ExcelHelper.Calculate(EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.PDARevitDemandCalculations_rev28.xlsx"), _inputs, EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.SeismicForceCalcSplayedTrapeze.json"), $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name} 1931");

            // The six keys are routed to hangerLoadsDict, which the trapeze caller then sums per
            // key. The order of the cases within the group has no effect.
            foreach (string key in _excelOutput.Keys)
            {
                double _output = 0;
                switch (key)
                {
                    case "Left Hanger Anchor Tension":
                    case "Right Hanger Anchor Tension":
                    case "Left Hanger Support Tension":
                    case "Left Hanger Support Compression":
                    case "Right Hanger Support Compression":
                    case "Right Hanger Support Tension":
                        getValue(_excelOutput, key, out _output);
                        hangerLoadsDict.Add(key, new Weight(_output, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms));
                        break;
                    case "Valid Brace Pattern":
                        if (_excelOutput[key].Equals("NO")) { isValidBracePattern = false; }
                        break;
                    default:
                        getValue(_excelOutput, key, out _output);
                        seismicLoadsDict.Add(key, new Weight(_output, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms));
                        break;
                }
            }
            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name} 1; Output: " +
                $"bool {nameof(isValidBracePattern)} = {isValidBracePattern}" +
                $"; Output: Dictionary<string, double> {nameof(hangerLoadsDict)} = {hangerLoadsDict.GetDebugString()}" +
                $"; Output: Dictionary<string, double> {nameof(seismicLoadsDict)} = {seismicLoadsDict.GetDebugString()}");
        }

        /// <summary>
        /// Per-tier perpendicular trapeze calculation. The tier's longitudinal and transverse loads
        /// are halved into two equal slots, support types go in as integers, and outputs are sorted
        /// as in the splayed overload. The caller decides whether calculations run.
        /// </summary>
        private static void getSeismicLoads(double anchorPryingFactor,
            LongAndTransSupportType backLongitudinalSupport1Type,
            LongAndTransSupportType backLongitudinalSupport2Type,
            double backLongitudinalSupport1VertAngle,
            double backLongitudinalSupport2VertAngle,
            double maxComponentAmplificationFactor,
            double maxComponentImportanceFactor,


            LongAndTransSupportType frontLongitudinalSupport1Type,
            LongAndTransSupportType frontLongitudinalSupport2Type,
            double frontLongitudinalSupport1VertAngle,
            double frontLongitudinalSupport2VertAngle,
            double gravityLoad1,
            double gravityLoad2,
            double normalizedComponentHeight,
            double maxOverstrengthFactor,
            double maxResponseModificationFactor,
            double seismicLongitudinalLoad,
            double seismicTransverseLoad,
            double spectralAcceleration,
            LongAndTransSupportType transverseSupport1Type,
            LongAndTransSupportType transverseSupport2Type,
            double transverseSupport1VertAngle,
            double transverseSupport2VertAngle,

            out bool isValidBracePattern, out Dictionary<string, double> hangerLoadsDict, out Dictionary<string, double> seismicLoadsDict)
        {
            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name} 2 (" +
                $"; {nameof(LongAndTransSupportType)} {nameof(backLongitudinalSupport1Type)} = {backLongitudinalSupport1Type}" +
                $"; {nameof(LongAndTransSupportType)} {nameof(backLongitudinalSupport2Type)} = {backLongitudinalSupport2Type}" +
                $"; double {nameof(backLongitudinalSupport1VertAngle)} = {backLongitudinalSupport1VertAngle}" +
                $"; double {nameof(backLongitudinalSupport2VertAngle)} = {backLongitudinalSupport2VertAngle}" +
                $"; double {nameof(maxComponentAmplificationFactor)} = {maxComponentAmplificationFactor}" +
                $"; double {nameof(maxComponentImportanceFactor)} = {maxComponentImportanceFactor}" +
                $"; {nameof(LongAndTransSupportType)} {nameof(frontLongitudinalSupport1Type)} = {frontLongitudinalSupport1Type}" +
                $"; {nameof(LongAndTransSupportType)} {nameof(frontLongitudinalSupport2Type)} = {frontLongitudinalSupport2Type}" +
                $"; double {nameof(frontLongitudinalSupport1VertAngle)} = {frontLongitudinalSupport1VertAngle}" +
                $"; double {nameof(frontLongitudinalSupport2VertAngle)} = {frontLongitudinalSupport2VertAngle}" +
                $"; double {nameof(gravityLoad1)} = {gravityLoad1}" +
                $"; double {nameof(gravityLoad2)} = {gravityLoad2}" +
                $"; double {nameof(normalizedComponentHeight)} = {normalizedComponentHeight}" +
                $"; double {nameof(maxOverstrengthFactor)} = {maxOverstrengthFactor}" +
                $"; double {nameof(maxResponseModificationFactor)} = {maxResponseModificationFactor}" +
                $"; double {nameof(seismicLongitudinalLoad)} = {seismicLongitudinalLoad}" +
                $"; double {nameof(seismicTransverseLoad)} = {seismicTransverseLoad}" +
                $"; double {nameof(spectralAcceleration)} = {spectralAcceleration}" +
                $"; {nameof(LongAndTransSupportType)} {nameof(transverseSupport1Type)} = {transverseSupport1Type}" +
                $"; {nameof(LongAndTransSupportType)} {nameof(transverseSupport2Type)} = {transverseSupport2Type}" +
                $"; double {nameof(transverseSupport1VertAngle)} = {transverseSupport1VertAngle}" +
                $"; double {nameof(transverseSupport2VertAngle)} = {transverseSupport2VertAngle})");


            hangerLoadsDict = new Dictionary<string, double>();
            seismicLoadsDict = new Dictionary<string, double>();
            isValidBracePattern = true;

            // Loaded fresh per tier, as in the splayed overload.
            var _inputs = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Inputs.SeismicForceCalcPerpTrapeze.json"));
            _inputs.SetDefinitionValueByName("Anchor Prying Factor", anchorPryingFactor);
            _inputs.SetDefinitionValueByName("Back Longitudinal Seismic Support 1", (int)backLongitudinalSupport1Type);
            _inputs.SetDefinitionValueByName("Back Longitudinal Seismic Support 2", (int) backLongitudinalSupport2Type);
            _inputs.SetDefinitionValueByName("Back Longitudinal Seismic Support 1 Angle", backLongitudinalSupport1VertAngle);
            _inputs.SetDefinitionValueByName("Back Longitudinal Seismic Support 2 Angle", backLongitudinalSupport2VertAngle);
            _inputs.SetDefinitionValueByName("Component Amplification Factor", maxComponentAmplificationFactor);
            _inputs.SetDefinitionValueByName("Component Importance Factor", maxComponentImportanceFactor);
            _inputs.SetDefinitionValueByName("Front Longitudinal Seismic Support 1", (int)frontLongitudinalSupport1Type);
            _inputs.SetDefinitionValueByName("Front Longitudinal Seismic Support 2", (int) frontLongitudinalSupport2Type);
            _inputs.SetDefinitionValueByName("Front Longitudinal Seismic Support 1 Angle", frontLongitudinalSupport1VertAngle);
            _inputs.SetDefinitionValueByName("Front Longitudinal Seismic Support 2 Angle", frontLongitudinalSupport2VertAngle);
            _inputs.SetDefinitionValueByName("Gravity Load 1", new Weight(gravityLoad1, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Gravity Load 2", new Weight(gravityLoad2, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            // Each load is split equally between slots 1 and 2; for example, 100 kg longitudinal
            // gives 50 kg, about 110.23 lb, in each slot.
            _inputs.SetDefinitionValueByName("Longitudinal Seismic Load 1", new Weight(seismicLongitudinalLoad / 2, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Longitudinal Seismic Load 2", new Weight(seismicLongitudinalLoad / 2, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Normalized Component Height", normalizedComponentHeight);
            _inputs.SetDefinitionValueByName("Overstrength Factor", maxOverstrengthFactor);
            _inputs.SetDefinitionValueByName("Response Modification Factor", maxResponseModificationFactor);
            _inputs.SetDefinitionValueByName("Spectral Acceleration", spectralAcceleration);
            // The transverse load is split the same way, half per slot.
            _inputs.SetDefinitionValueByName("Transverse Seismic Load 1", new Weight(seismicTransverseLoad / 2, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Transverse Seismic Load 2", new Weight(seismicTransverseLoad / 2, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Transverse Seismic Support 1", (int) transverseSupport1Type);
            _inputs.SetDefinitionValueByName("Transverse Seismic Support 2", (int) transverseSupport2Type);
            _inputs.SetDefinitionValueByName("Transverse Seismic Support 1 Angle", transverseSupport1VertAngle);
            _inputs.SetDefinitionValueByName("Transverse Seismic Support 2 Angle", transverseSupport2VertAngle);
            IDictionary<string, object> _excelOutput = ExcelHelper.Calculate(EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.PDARevitDemandCalculations_rev28.xlsx"), _inputs, EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.SeismicForceCalcPerpTrapeze.json"), $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name} 2089");

            // Same routing as the splayed overload, so the trapeze caller can sum either
            // overload's six hanger keys the same way.
            foreach (string key in _excelOutput.Keys)
            {
                double _output = 0;
                switch (key)
                {
                    case "Left Hanger Anchor Tension":
                    case "Right Hanger Anchor Tension":
                    case "Left Hanger Support Tension":
                    case "Left Hanger Support Compression":
                    case "Right Hanger Support Compression":
                    case "Right Hanger Support Tension":
                        getValue(_excelOutput, key, out _output);
                        hangerLoadsDict.Add(key, new Weight(_output, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms));
                        break;
                    case "Valid Brace Pattern":
                        if (_excelOutput[key].Equals("NO")) { isValidBracePattern = false; }
                        break;
                    default:
                        getValue(_excelOutput, key, out _output);
                        seismicLoadsDict.Add(key, new Weight(_output, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms));
                        break;
                }
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name} 2; Output: " +
                $"bool {nameof(isValidBracePattern)} = {isValidBracePattern}" +
                $"; Output: Dictionary<string, double> {nameof(hangerLoadsDict)} = {hangerLoadsDict.GetDebugString()}" +
                $"; Output: Dictionary<string, double> {nameof(seismicLoadsDict)} = {seismicLoadsDict.GetDebugString()}");
        }
        
        /// <summary>
        /// Works out seismic brace spacing and offset limits for one connectable. Limits start from
        /// the prescriptive rules and can only be lowered. Cable trays are lowered by the matching
        /// material's hanger spacing rule. Other systems are lowered by the engineering and spacing
        /// workbooks, whose outputs are divided by 12 before each comparison. Deflection-based
        /// limits apply only when the matching flag is set, and with no system mapping the
        /// prescriptive limits are returned unchanged.
        /// </summary>
        public static SeismicSpacingInfo GetSeismicSupportSpacing(BoundaryConditionType boundaryCondition, ConnectableBase connectable,
            double deflectionLimitForBraceSpacing, double deflectionLimitForMaxOffset, bool isConsiderDeflectionLimitForBraceSpacing,
            bool isConsiderDeflectionLimitForOffset, double normalizedComponentHeight, double prescriptiveMaxOffsetLength, 
            double prescriptiveMaxTransverseSpacingRule, double spectralAcceleration)

        {
            // Returned empty when calculations are off.
            SeismicSpacingInfo _seismicSupportInfo = new SeismicSpacingInfo();

            if (!GlobalSettings.Instance.IsCalculationEnabled) { return _seismicSupportInfo; }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; {nameof(ConnectableBase)} {nameof(connectable)} = {connectable}" +
                $"; {nameof(BoundaryConditionType)} {nameof(boundaryCondition)} = {boundaryCondition}" +
                $"; double {nameof(deflectionLimitForBraceSpacing)} = {deflectionLimitForBraceSpacing}" +
                $"; double {nameof(deflectionLimitForMaxOffset)} = {deflectionLimitForMaxOffset}" +
                $"; bool {nameof(isConsiderDeflectionLimitForBraceSpacing)} = {isConsiderDeflectionLimitForBraceSpacing}" +
                $"; bool {nameof(isConsiderDeflectionLimitForOffset)} = {isConsiderDeflectionLimitForOffset}" +
                $"; double {nameof(normalizedComponentHeight)} = {normalizedComponentHeight}" +
                $"; double {nameof(prescriptiveMaxOffsetLength)} = {prescriptiveMaxOffsetLength}" +
                $"; double {nameof(prescriptiveMaxTransverseSpacingRule)} = {prescriptiveMaxTransverseSpacingRule}" +
                $"; double {nameof(spectralAcceleration)} = {spectralAcceleration})");

            // Stays 1 unless a conduit, pipe or duct workbook reports 'Allowable Stress Safety
            // Factor'.
            double _factorOfSafety = 1;
            double _memberSpacing = 0;

            // Reported as it is; no check below lowers it.
            double _maxMemberSpacing = connectable.GetHangerSpacingRule();
            // Starting limits. Example: a transverse rule of 40 gives 80 for the transverse
            // spacing, 40 for lateral spacing and 20 for lateral spacing with a cantilever, while
            // the offset starts at prescriptiveMaxOffsetLength.
            double _maxMemberTransverseSpacing = prescriptiveMaxTransverseSpacingRule * 2;
            double _maxMemberLateralSpacing = prescriptiveMaxTransverseSpacingRule;
            double _maxMemberLateralWCantileverSpacing = prescriptiveMaxTransverseSpacingRule / 2;
            double _maxOffset = prescriptiveMaxOffsetLength;
            double _maxOffsetAllowBending = 0;
            double _maxOffsetAllowDeflection = 0;
            double _maxTransverseAllowBendingCantilever = 0;
            double _maxTransverseAllowBendingFixedFixed = 0;
            double _maxTransverseAllowDeflectionCantilever = 0;
            double _maxTransverseAllowDeflectionFixedFixed = 0;

            // connectable and its Element must be non-null. A null mapping skips every check and
            // returns the prescriptive starting limits with member spacing 0.
            SystemMapping _systemMapping = SystemMappingManager.Instance(connectable.Element.Document).GetSystemMappingForElement(connectable.Element);
            if (_systemMapping != null)
            {
                SystemType _system = _systemMapping.System;

                // Cable trays use rules from project settings rather than a workbook.
                if (_system.Equals(SystemType.CableTray))
                {
                    // A blank or missing material specification leaves the prescriptive limits in
                    // place.
                    string _materialSpecification = connectable.GetParameterStringAssert(ParameterName.MaterialSpecification);
                    if (!string.IsNullOrWhiteSpace(_materialSpecification ))
                    {
                        // The first rule whose Material equals the specification exactly is used;
                        // no match leaves the limits unchanged.
                        var _hangerSpacingRule = ProjectSettings.Instance(connectable.Element.Document).MaterialSettings.CableTrayHangerSpacingRules.FirstOrDefault(r => r.Material.Equals(_materialSpecification));
                        if (_hangerSpacingRule != null)
                        {
                            // Each rule value can only lower a limit. Example: a starting value of
                            // 80 and a rule span of 60 give 60, while a rule span of 100 leaves
                            // 80.
                            if (_hangerSpacingRule.SeismicLongitudinalMaxSpan < _maxMemberTransverseSpacing)
                            {
                                _maxMemberTransverseSpacing = _hangerSpacingRule.SeismicLongitudinalMaxSpan;
                            }
                            if (_hangerSpacingRule.SeismicMaximumOffset < _maxOffset)
                            {
                                _maxOffset = _hangerSpacingRule.SeismicMaximumOffset;
                            }
                            if (_hangerSpacingRule.SeismicTransverseMaxSpan < _maxMemberLateralSpacing)
                            {
                                _maxMemberLateralSpacing = _hangerSpacingRule.SeismicTransverseMaxSpan;
                            }
                        }
                    }
                }
                else
                {
                    // Non-tray systems take their section properties from a per-system engineering
                    // workbook; a shared spacing workbook then computes allowable lengths.
                    double _allowStress = 0;
                    double _prescriptiveMaxSpanRule = connectable.GetHangerSpacingRule();
                    double _insideValue = 0;
                    double _insideValueWidth = 0;
                    double _moe = 0;
                    double _thickness = 0;
                    string _sectionType = string.Empty;
                    double _partWeightPerLength = 0;
                    double _ultStrength = 0;
                    double _ys = 0;

                    // The workbook resource for the mapping's material serves as the workbook for
                    // the engineering inputs.
                    var _ultAndYield = _systemMapping.GetXlsResourceForSystemMappingMaterial();
                    // Resource paths are built from the system enum's name; for example,
                    // SystemType.Duct gives '...Systems.Duct.Inputs.Engineering.json' and the
                    // matching Outputs path.
                    var _inputPath = $"BIM_Resources_HW.Resources.ReferenceFiles.Systems.{_systemMapping.System}.Inputs.Engineering.json";
                    var _outputPath = $"BIM_Resources_HW.Resources.ReferenceFiles.Systems.{_systemMapping.System}.Outputs.Engineering.json";
                    var _engineeringInputs = SydeNor.Excel.ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName(_inputPath));
                    var _engineeringOutputs = EmbeddedResource.GetResourceByName(_outputPath);
                    IDictionary<string, object> _output = null;

                    // The section type is read once and used both for the duct width decision and
                    // as a spacing input.
                    _sectionType = connectable.GetSectionType();

                    // Only conduit, pipe and duct set section values. Other system types pass
                    // through with every section value still 0 and the factor of safety at 1.
                    switch (_systemMapping.System)
                    {
                        case SystemType.Conduit:
                        case SystemType.Pipe:
                            // The trade size is sent as the nominal diameter, and the section
                            // dimensions and material values are read back from the workbook.
                            var _nominalDiameter = connectable.TradeSize;
                            _engineeringInputs.SetDefinitionValueByName("Nominal Diameter", _nominalDiameter);
                            _output = ExcelHelper.Calculate(_ultAndYield, _engineeringInputs, _engineeringOutputs, $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name} - Pipe");

                            getValue(_output, "Allowable Stress", out _allowStress);
                            getValue(_output, "Allowable Stress Safety Factor", out _factorOfSafety);
                            getValue(_output, "Inside Diameter", out _insideValue);
                            getValue(_output, "Modulus of Elasticity", out _moe);
                            double _odTest = 0;
                            getValue(_output, "Outside Diameter", out _odTest);
                            // The wall thickness is half the diameter difference; for example,
                            // outside 2.375 and inside 2.067 give (2.375 − 2.067) / 2 = 0.154.
                            _thickness = (_odTest - _insideValue) / 2;
                            getValue(_output, "Part Weight per Length", out _partWeightPerLength);
                            _insideValueWidth = 0;
                            // Only pipe sends a pressure in the width slot; conduit keeps 0 there.
                            if (_systemMapping.System.Equals(SystemType.Pipe)) { getValue(_output, "Pressure", out _insideValueWidth); }
                            getValue(_output, "Ultimate Strength", out _ultStrength);
                            getValue(_output, "Yield Strength", out _ys);
                            break;
                        case SystemType.Duct:
                            string _mat = _systemMapping.Material;
                            // The mapping's material spec is split at its first space: the part
                            // before it is the material, and the part after it is the gauge. For
                            // example, "Galvanized 26" gives "Galvanized" and "26".
                            int _firstSpaceIndex = _mat.IndexOf(' ');
                            
                            // A material text with no space makes IndexOf return -1, and
                            // Substring(0, -1) then throws ArgumentOutOfRangeException.
                            var _duct_yieldMaterialStr = _mat.Substring(0, _firstSpaceIndex);
                            // For 'Galvanized 26', the length 13 and the space index 10 give
                            // Substring(11, 2), which is '26'.
                            var _duct_yieldGaugeStr = _mat.Substring(_firstSpaceIndex + 1, _mat.Length - _firstSpaceIndex - 1);
                            _engineeringInputs.SetDefinitionValueByName("Gauge", _duct_yieldGaugeStr);
                            _engineeringInputs.SetDefinitionValueByName("Height", connectable.Height);
                            _engineeringInputs.SetDefinitionValueByName("Material", _duct_yieldMaterialStr);
                            _engineeringInputs.SetDefinitionValueByName("Width", connectable.Width);
                            _output = ExcelHelper.Calculate(_ultAndYield, _engineeringInputs, _engineeringOutputs, $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name} - Duct");

                            getValue(_output, "Allowable Stress", out _allowStress);
                            getValue(_output, "Allowable Stress Safety Factor", out _factorOfSafety);
                            getValue(_output, "Inside Height", out _insideValue);
                            _insideValueWidth = 0;
                            // Circular ducts send no width; every other section type reads 'Inside
                            // Width'.
                            if (_sectionType != "Circular Pipe")
                            {
                                getValue(_output, "Inside Width", out _insideValueWidth);
                            }
                            getValue(_output, "Modulus of Elasticity", out _moe);
                            getValue(_output, "Part Weight per Length", out _partWeightPerLength);
                            getValue(_output, "Thickness", out _thickness);
                            getValue(_output, "Ultimate Strength", out _ultStrength);
                            getValue(_output, "Yield Strength", out _ys);
                            break;
                    }

                    // Example: 1.5 kg of fill per length adds about 3.31 lb to the workbook's part
                    // weight.
                    var _fillWeight = connectable.GetParameterDoubleAssert(ParameterName.FillWeightPerLength);
                    // total weight /ft needs the fill weight added to the in.wt/ft 
                    _partWeightPerLength += new Weight(_fillWeight, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass);

                    var _spacingInputs = SydeNor.Excel.ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Inputs.SeismicSupportSpacing.json"));
                    _spacingInputs.SetDefinitionValueByName("Allowable Stress", _allowStress);
                    _spacingInputs.SetDefinitionValueByName("Allowable Stress Safety Factor", _factorOfSafety);
                    // The boundary definition is fetched and its Value set directly from the enum.
                    // Any other enum value would leave the value loaded from the JSON in place.
                    var _boundaryInput = _spacingInputs.GetDefinitionByName("Boundary Condition");
                    switch (boundaryCondition)
                    {
                        case BoundaryConditionType.Cantilever:
                            _boundaryInput.Value = "Cantilever";
                            break;
                        case BoundaryConditionType.SimpleSimple:
                            _boundaryInput.Value = "Simple-Simple";
                            break;
                    }
                    _spacingInputs.SetDefinitionValueByName("Component Amplification Factor", connectable.GetSeismicComponentAmplificationFactor());
                    _spacingInputs.SetDefinitionValueByName("Component Importance Factor", connectable.GetSeismicComponentImportanceFactor());
                    _spacingInputs.SetDefinitionValueByName("Consider Deflection Limit for Brace Spacing", isConsiderDeflectionLimitForBraceSpacing ? "Yes" : "No");
                    _spacingInputs.SetDefinitionValueByName("Consider Deflection Limit for Maximum Offset", isConsiderDeflectionLimitForOffset ? "Yes" : "No");
                    // Deflection limits are scaled by 12 on the way in, matching the division by
                    // 12 applied to every length output below.
                    _spacingInputs.SetDefinitionValueByName("Deflection Limit for Brace Spacing", deflectionLimitForBraceSpacing * 12);
                    _spacingInputs.SetDefinitionValueByName("Deflection Limit for Maximum Offset", deflectionLimitForMaxOffset * 12);
                    _spacingInputs.SetDefinitionValueByName("Inside Diameter or Height", _insideValue);
                    _spacingInputs.SetDefinitionValueByName("Inside Width or Pressure", _insideValueWidth);
                    // The hanger spacing rule read again here is sent as the maximum span between
                    // hangers.
                    _spacingInputs.SetDefinitionValueByName("Max Span Between Hangers", _prescriptiveMaxSpanRule);
                    _spacingInputs.SetDefinitionValueByName("Modulus of Elasticity", _moe);
                    _spacingInputs.SetDefinitionValueByName("Normalized Component Height", normalizedComponentHeight);
                    _spacingInputs.SetDefinitionValueByName("Overstrength Factor", connectable.GetSeismicOverstrengthFactor());
                    _spacingInputs.SetDefinitionValueByName("Prescriptive Max Offset Length", prescriptiveMaxOffsetLength);
                    _spacingInputs.SetDefinitionValueByName("Prescriptive Max Transverse Spacing", prescriptiveMaxTransverseSpacingRule);
                    _spacingInputs.SetDefinitionValueByName("Response Modification Factor", connectable.GetSeismicResponseModificationFactor());
                    _spacingInputs.SetDefinitionValueByName("Section Type", _sectionType);
                    _spacingInputs.SetDefinitionValueByName("Spectral Acceleration", spectralAcceleration);
                    _spacingInputs.SetDefinitionValueByName("Thickness", _thickness);
                    _spacingInputs.SetDefinitionValueByName("Ultimate Strength", _ultStrength);
                    _spacingInputs.SetDefinitionValueByName("Weight", _partWeightPerLength);
                    _spacingInputs.SetDefinitionValueByName("Yield Strength", _ys);
                    // The spacing workbook receives the section values gathered above, and all
                    // seven allowable lengths below come from this one evaluation.
                    _output = ExcelHelper.Calculate(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.PDARevitDemandCalculations_rev28.xlsx"), _spacingInputs, EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.SeismicSupportSpacing.json"), $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}");

                    // 'Longitudinal Brace Allow Axial' becomes the member spacing reported to the
                    // caller, after the division by 12 below.
                    getValue(_output, "Longitudinal Brace Allow Axial", out _memberSpacing);
                    getValue(_output, "Offset Allow Bending", out _maxOffsetAllowBending);
                    getValue(_output, "Offset Allow Deflection", out _maxOffsetAllowDeflection);
                    getValue(_output, "Transverse Allow Bending Cantilever", out _maxTransverseAllowBendingCantilever);
                    getValue(_output, "Transverse Allow Bending Simple", out _maxTransverseAllowBendingFixedFixed);
                    getValue(_output, "Transverse Allow Deflection Cantilever", out _maxTransverseAllowDeflectionCantilever);
                    getValue(_output, "Transverse Allow Deflection Simple", out _maxTransverseAllowDeflectionFixedFixed);

                    // Each allowable length is divided by 12 and replaces a limit only when it is
                    // smaller. Example: 720 gives 60, which replaces a starting 80 but would not
                    // replace 50.
                    _memberSpacing /= 12;
                    if (_memberSpacing < _maxMemberTransverseSpacing)
                    {
                        _maxMemberTransverseSpacing = _memberSpacing;
                    }

                    // Bending always applies to the offset limit; deflection, below, applies only
                    // when isConsiderDeflectionLimitForOffset is set.
                    _maxOffsetAllowBending /= 12;
                    if (_maxOffsetAllowBending < _maxOffset)
                    {
                        _maxOffset = _maxOffsetAllowBending;
                    }

                    _maxOffsetAllowDeflection /= 12;
                    // Deflection can only tighten the offset after bending has been applied, so
                    // the smaller of the two wins.
                    if ((isConsiderDeflectionLimitForOffset && _maxOffsetAllowDeflection < _maxOffset))
                    {
                        _maxOffset = _maxOffsetAllowDeflection;
                    }

                    // Cantilever outputs lower the cantilever lateral limit: bending always,
                    // deflection only when isConsiderDeflectionLimitForBraceSpacing is set.
                    _maxTransverseAllowBendingCantilever /= 12;
                    if (_maxTransverseAllowBendingCantilever < _maxMemberLateralWCantileverSpacing)
                    {
                        _maxMemberLateralWCantileverSpacing = _maxTransverseAllowBendingCantilever;
                    }

                    _maxTransverseAllowDeflectionCantilever /= 12;
                    // The 0 a missing output gives also counts as smaller here, so it would set
                    // the limit to 0 when the flag is on.
                    if (isConsiderDeflectionLimitForBraceSpacing && _maxTransverseAllowDeflectionCantilever < _maxMemberLateralWCantileverSpacing)
                    {
                        _maxMemberLateralWCantileverSpacing = _maxTransverseAllowDeflectionCantilever;
                    }

                    // The 'Simple' outputs lower the lateral spacing limit under the same rule:
                    // bending always, deflection only when the brace-spacing flag is set.
                    _maxTransverseAllowBendingFixedFixed /= 12;
                    if (_maxTransverseAllowBendingFixedFixed < _maxMemberLateralSpacing)
                    {
                        _maxMemberLateralSpacing = _maxTransverseAllowBendingFixedFixed;
                    }

                    _maxTransverseAllowDeflectionFixedFixed /= 12;
                    if (isConsiderDeflectionLimitForBraceSpacing && _maxTransverseAllowDeflectionFixedFixed < _maxMemberLateralSpacing)
                    {
                        _maxMemberLateralSpacing = _maxTransverseAllowDeflectionFixedFixed;
                    }
                }
            }

            // Positional constructor: safety factor, member spacing and hanger spacing rule, then
            // the four resulting limits, then the six allowable lengths after division by 12.
            // Those six are 0 on the cable tray and no-mapping paths.
            _seismicSupportInfo = new SeismicSpacingInfo(_factorOfSafety, 
                _memberSpacing, _maxMemberSpacing, _maxMemberTransverseSpacing, 
                _maxOffset, _maxMemberLateralWCantileverSpacing, _maxMemberLateralSpacing, 
                _maxOffsetAllowBending, _maxOffsetAllowDeflection,
                _maxTransverseAllowBendingCantilever, _maxTransverseAllowBendingFixedFixed, 
                _maxTransverseAllowDeflectionCantilever, _maxTransverseAllowDeflectionFixedFixed
                );

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"{nameof(SeismicSpacingInfo)} {nameof(_seismicSupportInfo)} = {_seismicSupportInfo}");

            return _seismicSupportInfo;        
        }

        /// <summary>
        /// The vertical acceleration is a fixed 0.2 times the spectral acceleration; for example,
        /// 1.2 gives 0.24. There is no enabled check, so callers get the value even when
        /// calculations are off.
        /// </summary>
        public static double GetSeismicVerticalAcceleration(double spectralAcceleration)
        {
            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; double {nameof(spectralAcceleration)} = {spectralAcceleration})");

            double _verticalAcceleration = 0.2 * spectralAcceleration;

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"double {nameof(_verticalAcceleration)} = {_verticalAcceleration}");

            return _verticalAcceleration;
        }

        /// <summary>
        /// Checks a support member. Straps go to the strap helper. Components whose family type
        /// name contains 'Generic' get one buckling pass with the caller's stiffener count and
        /// seismic flag. Every other component goes to the stiffener-kit helper. The six-argument
        /// overload below sends 'Generic' components to the rod helper instead, which searches for
        /// a stiffener count.
        /// </summary>
        public static SupportInfo GetSupportInfo(double compressionDemand, double distanceToFirstStiffener,
            double effectiveLengthFactor, bool isSeismicSupport, double length, int stiffenerQuantity, 
            HangerComponent support, double tensionDemand)
        {

            SupportInfo _supportInfo = new SupportInfo();

            if (!GlobalSettings.Instance.IsCalculationEnabled) { return _supportInfo; }

            Log.Instance.Debug(
                $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; double {nameof(compressionDemand)} = {compressionDemand}" +
                $"; double {nameof(distanceToFirstStiffener)} = {distanceToFirstStiffener}" +
                $"; double {nameof(effectiveLengthFactor)} = {effectiveLengthFactor}" +
                $"; bool {nameof(isSeismicSupport)} = {isSeismicSupport}" +
                $"; double {nameof(length)} = {length}" +
                $"; int {nameof(stiffenerQuantity)} = {stiffenerQuantity}" +
                $"; {nameof(HangerComponent)} {nameof(support)} = {support}" +
                $"; double {nameof(tensionDemand)} = {tensionDemand})");

            // support must not be null, since its component type is read first.
            if (support.ComponentType.Equals(HangerComponentType.Strap))
            {
                _supportInfo = getStrapSupportInfo(length, support, tensionDemand);
            }
            else if (support.FamilyTypeName.Contains("Generic"))
            {
                // Contains is an ordinal, case-sensitive test, so 'generic' in lower case falls
                // through to the kit helper. Section and material values come from the component's
                // properties and go to the workbook unscaled.
                double _grossArea = support.GetPropertyAsDouble(PropertyNameType.GrossArea);
                double _moe = support.GetPropertyAsDouble(PropertyNameType.ModulusOfElasticity);
                double _moi = support.GetPropertyAsDouble(PropertyNameType.MomentOfInertia);
                double _netArea = support.GetPropertyAsDouble(PropertyNameType.NetArea);
                double _ys = support.GetPropertyAsDouble(PropertyNameType.YieldStrength);
                double _us = support.GetPropertyAsDouble(PropertyNameType.UltimateStrength);

                // The member buckling input set, shared with the rod, kit and brace checks.
                var _inputs = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Inputs.MemberBuckling.json"));
                _inputs.SetDefinitionValueByName("Member Compression", new Weight(compressionDemand, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
                // The distance to the first stiffener and the member length are scaled by 12, and
                // demands are converted from kilograms to pounds-mass.
                _inputs.SetDefinitionValueByName("Distance to First Stiffener", distanceToFirstStiffener * 12);
                _inputs.SetDefinitionValueByName("Effective Length Factor", effectiveLengthFactor);
                _inputs.SetDefinitionValueByName("Member Length", length * 12);
                _inputs.SetDefinitionValueByName("Modulus of Elasticity", _moe);
                _inputs.SetDefinitionValueByName("Minimum Member Moment of Inertia", _moi);
                _inputs.SetDefinitionValueByName("Member Gross Area", _grossArea);
                _inputs.SetDefinitionValueByName("Member Net Area", _netArea);
                _inputs.SetDefinitionValueByName("Member Tension", new Weight(tensionDemand, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
                _inputs.SetDefinitionValueByName("Ultimate Strength", _us);
                _inputs.SetDefinitionValueByName("Yield Strength", _ys);
                // The caller's stiffener count is used directly; this path does not search for a
                // sufficient count.
                _inputs.SetDefinitionValueByName("Number of Stiffeners", stiffenerQuantity);

                IDictionary<string, object> _excelOutput = ExcelHelper.Calculate(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.PDARevitDemandCalculations_rev28.xlsx"), _inputs, EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.RodBuckling.json"), $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}");
                // The variable names do not follow the keys. 'Design Compressive Strength' fills
                // _nominalCompressiveStrength, 'Nominal Compressive Strength' fills
                // _allowableCompressiveStrength, and 'Member Effective Net Area' fills
                // _netStrength. The short names hold critical stress, elastic buckling stress,
                // radius of gyration, shear lag factor and unbraced length. Go by the key when
                // changing either side.
                double _sf1, _sf2, _safetyFactor, _nominalCompressiveStrength, _allowableCompressiveStrength, _netStrength, _allowableTensileStrength;
                double _stress, _fec, _f, _r, _s;
                getValue(_excelOutput, "Allowable Safety Factor 1", out _sf1);
                getValue(_excelOutput, "Allowable Safety Factor 2", out _sf2);
                getValue(_excelOutput, "Allowable Stress Safety Factor", out _safetyFactor);
                getValue(_excelOutput, "Critical Stress", out _stress);
                getValue(_excelOutput, "Design Compressive Strength", out _nominalCompressiveStrength);
                _nominalCompressiveStrength = new Weight(_nominalCompressiveStrength, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);
                getValue(_excelOutput, "Member Effective Net Area", out _netStrength);
                getValue(_excelOutput, "Elastic Buckling Stress", out _fec);
                getValue(_excelOutput, "Nominal Compressive Strength", out _allowableCompressiveStrength);
                getValue(_excelOutput, "Radius of Gyration", out _f);
                getValue(_excelOutput, "Shear Lag Factor", out _r);
                getValue(_excelOutput, "Design Tensile Strength", out _allowableTensileStrength);
                _allowableTensileStrength = new Weight(_allowableTensileStrength, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);
                getValue(_excelOutput, "Unbraced Member Length", out _s);

                // Positional constructor. The literal zeros fill the fourth and seventh slots, and
                // the caller's isSeismicSupport and stiffenerQuantity are carried through.
                _supportInfo = new SupportInfo(
                                    _sf1, 
                                    _sf2, 
                                    _safetyFactor, 
                                    0,
                                    compressionDemand, 
                                    _nominalCompressiveStrength, 
                                    0,
                                    _stress, 
                                    distanceToFirstStiffener, 
                                    effectiveLengthFactor,
                                    _netStrength, 
                                    _fec, 
                                    _grossArea, 
                                    isSeismicSupport, 
                                    length, 
                                    _moe, 
                                    _moi, 
                                    _netArea, 
                                    _allowableCompressiveStrength, 
                                    _f, 
                                    _r, 
                                    stiffenerQuantity, 
                                    tensionDemand, 
                                    _allowableTensileStrength, 
                                    _us, 
                                    _s, 
                                    _ys
                                    );
            }
            else
            {
                // Any support that is neither a strap nor a generic member is treated as a
                // stiffener-kit rod.
                _supportInfo = getGrippleStiffenedSupportInfo(compressionDemand, distanceToFirstStiffener, effectiveLengthFactor, length, support, tensionDemand);
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"{nameof(SupportInfo)} {nameof(_supportInfo)} = {_supportInfo}");

            return _supportInfo;
        }


        /// <summary>
        /// Engineering info for supports carrying both compression and tension loads
        /// </summary>
        private static SupportInfo getGrippleStiffenedSupportInfo(double compressionDemand, double distanceToFirstStiffener,
            double effectiveLengthFactor, double length, HangerComponent support, double tensionDemand)
        {
            // Checks a rod stiffened by kit segments in two workbook passes. The member buckling
            // workbook supplies safety factors and strengths. The kit workbook then decides
            // whether the stiffener is acceptable; if it is, the kit capacity replaces the
            // compression strength and the coupling segment count is read. The result is never
            // marked seismic and reports a stiffener quantity of 0.
            Log.Instance.Debug(
                $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; double {nameof(compressionDemand)} = {compressionDemand}" +
                $"; double {nameof(distanceToFirstStiffener)} = {distanceToFirstStiffener}" +
                $"; double {nameof(effectiveLengthFactor)} = {effectiveLengthFactor}" +
                $"; double {nameof(length)} = {length}" +
                $"; {nameof(HangerComponent)} {nameof(support)} = {support}" +
                $"; double {nameof(tensionDemand)} = {tensionDemand})");

            // Both counts stay 0 unless the kit workbook accepts the stiffener.
            int _nbsQty = 0;
            int _ncsQty = 0;

            #region Values Defined in Support 
            // The diameter is sent to the kit workbook unscaled, while lengths are scaled by 12.
            double _diameter = support.GetPropertyAsDouble(PropertyNameType.Diameter);
            double _distanceToFirstStiffener = distanceToFirstStiffener * 12;
            double _grossArea = support.GetPropertyAsDouble(PropertyNameType.GrossArea);
            double _moe = support.GetPropertyAsDouble(PropertyNameType.ModulusOfElasticity);
            double _moi = support.GetPropertyAsDouble(PropertyNameType.MomentOfInertia);
            double _netArea = support.GetPropertyAsDouble(PropertyNameType.NetArea);
            double _us = support.GetPropertyAsDouble(PropertyNameType.UltimateStrength);
            double _ys = support.GetPropertyAsDouble(PropertyNameType.YieldStrength);

            // 'Number of Stiffeners' is not set on this path, so the buckling pass uses the value
            // loaded from the JSON.
            var _inputs = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Inputs.MemberBuckling.json"));
            _inputs.SetDefinitionValueByName("Member Compression", new Weight(compressionDemand, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Distance to First Stiffener", _distanceToFirstStiffener);
            _inputs.SetDefinitionValueByName("Effective Length Factor", effectiveLengthFactor);
            _inputs.SetDefinitionValueByName("Member Length", length * 12);
            _inputs.SetDefinitionValueByName("Modulus of Elasticity", _moe);
            _inputs.SetDefinitionValueByName("Minimum Member Moment of Inertia", _moi);
            _inputs.SetDefinitionValueByName("Member Gross Area", _grossArea);
            _inputs.SetDefinitionValueByName("Member Net Area", _netArea);
            _inputs.SetDefinitionValueByName("Member Tension", new Weight(tensionDemand, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Ultimate Strength", _us);
            _inputs.SetDefinitionValueByName("Yield Strength", _ys);
            IDictionary<string, object> _excelOutput = ExcelHelper.Calculate(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.PDARevitDemandCalculations_rev28.xlsx"), _inputs, EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.RodBuckling.json"), $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name} 2680");

            double _sf1, _sf2, _safetyFactor, _nominalCompressiveStrength, _allowableCompressiveStrength, _netStrength, _allowableTensileStrength;
            double _stress, _fec, _f, _r, _s;
            getValue(_excelOutput, "Allowable Safety Factor 1", out _sf1);
            getValue(_excelOutput, "Allowable Safety Factor 2", out _sf2);
            getValue(_excelOutput, "Allowable Stress Safety Factor", out _safetyFactor);
            getValue(_excelOutput, "Critical Stress", out _stress);
            getValue(_excelOutput, "Design Compressive Strength", out _nominalCompressiveStrength);
            _nominalCompressiveStrength = new Weight(_nominalCompressiveStrength, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);
            getValue(_excelOutput, "Member Effective Net Area", out _netStrength);
            getValue(_excelOutput, "Elastic Buckling Stress", out _fec);
            getValue(_excelOutput, "Nominal Compressive Strength", out _allowableCompressiveStrength);
            getValue(_excelOutput, "Radius of Gyration", out _f);
            getValue(_excelOutput, "Shear Lag Factor", out _r);
            getValue(_excelOutput, "Design Tensile Strength", out _allowableTensileStrength);
            _allowableTensileStrength = new Weight(_allowableTensileStrength, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);
            getValue(_excelOutput, "Unbraced Member Length", out _s);

            #endregion

            #region Inputs to seismic rod worksheet

            // Second pass: the kit workbook is given only the compression demand, rod diameter and
            // rod length.
            var _gripInputPropDefs = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Inputs.GrippleRodStiffenerCalc.json"));

            _gripInputPropDefs.SetDefinitionValueByName("Compression Demand", new Weight(compressionDemand, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _gripInputPropDefs.SetDefinitionValueByName("Rod Diameter", _diameter);
            _gripInputPropDefs.SetDefinitionValueByName("Rod Length", length * 12);

            var _excelOutput2 = ExcelHelper.Calculate(EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Gripple_Calculations_V1.xlsx"), _gripInputPropDefs, EvteRex.Extensions.EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.GrippleRodStiffenerCalc.json"), $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name} 2704");
            // A missing key yields an empty text, which counts as not acceptable; only the exact
            // text 'Yes' accepts.
            getValue(_excelOutput2, "Acceptable Stiffener", out string _acceptable);
            if (_acceptable.Equals("Yes"))
            {
                // Overwrites the buckling workbook's design compressive strength, so an accepted
                // stiffener reports the kit capacity instead; for example, 2,000 lb becomes about
                // 907.2 kg.
                getValue(_excelOutput2, "Compression Capacity", out _nominalCompressiveStrength);
                _nominalCompressiveStrength = new Weight(_nominalCompressiveStrength, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);
                // The int overload returns 0 when the value is missing or is not a whole number,
                // such as '3.0'.
                getValue(_excelOutput2, "Number Of Body Segments", out _nbsQty);
                getValue(_excelOutput2, "Number Of Coupling Segments", out _ncsQty);
            }

            // The coupling segment count fills the seventh slot, the seismic flag is false and the
            // stiffener quantity is 0.
            SupportInfo _supportInfo = new SupportInfo
                (
                _sf1,
                _sf2,
                _safetyFactor,
                0,
                compressionDemand,
                _nominalCompressiveStrength,
                _ncsQty,
                _stress,
                distanceToFirstStiffener,
                effectiveLengthFactor,
                _netStrength,
                _fec,
                _grossArea,
                false,
                length,
                _moe,
                _moi,
                _netArea,
                _allowableCompressiveStrength,
                _f,
                _r,
                0, //stiffener quantity
                tensionDemand,
                _allowableTensileStrength,
                _us,
                _s,
                _ys
                );

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"{nameof(SupportInfo)} {nameof(_supportInfo)} = {_supportInfo}");
            return _supportInfo;

        #endregion

        }

        /// <summary>
        /// Searches for the smallest number of stiffeners, starting at 0, for which the buckling
        /// workbook reports an acceptable member, evaluating the workbook once per count. The
        /// search ends with -1 when the bare rod's static capacity is below the demand, or when a
        /// later pass reports an unbraced length equal to the first-stiffener distance. The loop
        /// has no count limit of its own.
        /// </summary>
        private static SupportInfo getRodSupportInfo(double compressionDemand, double distanceToFirstStiffener, double effectiveLengthFactor, double length, HangerComponent support, double tensionDemand)
        {
            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; double {nameof(compressionDemand)} = {compressionDemand}" +
                $"; double {nameof(distanceToFirstStiffener)} = {distanceToFirstStiffener}" +
                $"; double {nameof(effectiveLengthFactor)} = {effectiveLengthFactor}" +
                $"; double {nameof(length)} = {length}" +
                $"; {nameof(HangerComponent)} {nameof(support)} = {support}" +
                $"; double {nameof(tensionDemand)} = {tensionDemand})");

            // Defaults that remain in the result when no acceptable count is found: safety factors
            // of 1, a shear lag factor of 1 and zero strengths.
            double _factorOfSafety1 = 1;
            double _factorOfSafety2 = 1;
            double _safetyFactor = 1;
            double _nominalCompressiveStrength = 0;
            double _criticalBuckle = 0;

            double _diameter = support.GetPropertyAsDouble(PropertyNameType.Diameter);
            // Scaled by 12 once, so the equality test against the workbook's unbraced length below
            // compares like with like.
            double _distanceToFirstStiffener = distanceToFirstStiffener * 12;
            double _netStrength = 0;
            double _fec = 0;
            double _grossArea = support.GetPropertyAsDouble(PropertyNameType.GrossArea);
            double _moe = support.GetPropertyAsDouble(PropertyNameType.ModulusOfElasticity);
            double _moi = support.GetPropertyAsDouble(PropertyNameType.MomentOfInertia);
            double _netArea = support.GetPropertyAsDouble(PropertyNameType.NetArea);
            double _allowableCompressiveStrength = 0;
            double _f = 0;
            double _r = 1;
            double _allowableTensileStrength = 0;
            double _us = support.GetPropertyAsDouble(PropertyNameType.UltimateStrength);
            double _s = 0;
            double _ys = support.GetPropertyAsDouble(PropertyNameType.YieldStrength);

            var _inputs = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Inputs.MemberBuckling.json"));

            _inputs.SetDefinitionValueByName("Member Compression", new Weight(compressionDemand, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Distance to First Stiffener", _distanceToFirstStiffener);
            _inputs.SetDefinitionValueByName("Effective Length Factor", effectiveLengthFactor);
            _inputs.SetDefinitionValueByName("Member Length", length * 12);
            _inputs.SetDefinitionValueByName("Modulus of Elasticity", _moe);
            _inputs.SetDefinitionValueByName("Minimum Member Moment of Inertia", _moi);
            _inputs.SetDefinitionValueByName("Member Gross Area", _grossArea);
            _inputs.SetDefinitionValueByName("Member Net Area", _netArea);
            _inputs.SetDefinitionValueByName("Member Tension", new Weight(tensionDemand, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Ultimate Strength", _us);
            _inputs.SetDefinitionValueByName("Yield Strength", _ys);
            // The definition object is kept so each pass changes only the stiffener count while
            // every other input stays as set above.
            var stiffenersProp = _inputs.GetDefinitionByName("Number of Stiffeners");
            int i = 0;// NUMBER OF STIFFENER and WHILE loop condition
            while (true)
            {
                // The count under test on this pass: 0 first, then 1, 2 and so on.
                stiffenersProp.Value = i;
                IDictionary<string, object> _excelOutput = ExcelHelper.Calculate(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.PDARevitDemandCalculations_rev28.xlsx"), _inputs, EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.RodBuckling.json"), $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}");
                
                // Read on every pass. The unbraced length is kept even when the search ends at -1,
                // so the result then reports the last pass's value.
                getValue(_excelOutput, "Acceptable Member", out string _acceptable);
                getValue(_excelOutput, "Unbraced Member Length", out _s);
                // Only the exact text 'Yes' ends the search successfully. i then holds the
                // stiffener count that worked; for example, it is 2 when counts 0 and 1 failed.
                if (_acceptable.Equals("Yes"))
                {
                    getValue(_excelOutput, "Allowable Safety Factor 1", out _factorOfSafety1);
                    getValue(_excelOutput, "Allowable Safety Factor 2", out _factorOfSafety2);
                    getValue(_excelOutput, "Allowable Stress Safety Factor", out _safetyFactor);
                    getValue(_excelOutput, "Critical Stress", out _criticalBuckle);
                    getValue(_excelOutput, "Design Compressive Strength", out _nominalCompressiveStrength);
                    _nominalCompressiveStrength = new Weight(_nominalCompressiveStrength, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);
                    getValue(_excelOutput, "Elastic Buckling Stress", out _fec);
                    getValue(_excelOutput, "Member Effective Net Area", out _netStrength);
                    getValue(_excelOutput, "Nominal Compressive Strength", out _allowableCompressiveStrength);
                    getValue(_excelOutput, "Radius of Gyration", out _f);
                    getValue(_excelOutput, "Shear Lag Factor", out _r);
                    getValue(_excelOutput, "Design Tensile Strength", out _allowableTensileStrength);
                    _allowableTensileStrength = new Weight(_allowableTensileStrength, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);
                    break;
                }
                else
                {
                    if (i.Equals(0))
                    {
                        double _staticSafetyFactor;
                        getValue(_excelOutput, "Allowable Stress Safety Factor", out _staticSafetyFactor);
                        // The static capacity is yield strength times gross area divided by the
                        // safety factor. Example: yield 36, area 0.5 and factor 1.67 give about
                        // 10.78, and a larger demand ends the search with -1. A factor of 0 makes
                        // the capacity infinite or NaN, and the comparison then never ends the
                        // search.
                        double _staticCapacity = _ys * (_grossArea / _staticSafetyFactor);
                        if (compressionDemand > _staticCapacity)
                        {
                            i = -1;
                            break;
                        }
                    }
                    else
                    {
                        // Exact double equality: when adding stiffeners leaves the unbraced length
                        // equal to the first-stiffener distance, the search ends with -1.
                        if (_distanceToFirstStiffener.Equals(_s))
                        {
                            //we cannot break into segments, the rod is too short.
                            i = -1;
                            break;
                        }
                    }
                    // Otherwise one more stiffener is tried. The loop ends only through the 'Yes'
                    // branch or one of the two -1 exits.
                    i++;
                }
            }
            // i goes into the stiffener-quantity slot, so -1 there means no acceptable count was
            // found. The seismic flag is false.
            SupportInfo _supportInfo = new SupportInfo(
                                                        _factorOfSafety1, 
                                                        _factorOfSafety2, 
                                                        _safetyFactor, 
                                                        0,
                                                        compressionDemand, 
                                                        _nominalCompressiveStrength, 
                                                        0, 
                                                        _criticalBuckle, 
                                                        distanceToFirstStiffener, 
                                                        effectiveLengthFactor, 
                                                        _netStrength, 
                                                        _fec, 
                                                        _grossArea, 
                                                        false, 
                                                        length, 
                                                        _moe, 
                                                        _moi, 
                                                        _netArea, 
                                                        _allowableCompressiveStrength, 
                                                        _f, 
                                                        _r, 
                                                        i, 
                                                        tensionDemand, 
                                                        _allowableTensileStrength, 
                                                        _us, 
                                                        _s, 
                                                        _ys
                                                       );

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"{nameof(SupportInfo)} {nameof(_supportInfo)} = {_supportInfo}");

            return _supportInfo;
        }

        /// <summary>
        /// Straps are checked by capacity alone. The component's capacity property, in pounds-mass,
        /// becomes the allowable tensile strength in kilograms; for example, 1,000 lb gives about
        /// 453.6 kg. Every other slot is -1 or 0, except length and tension demand.
        /// </summary>
        private static SupportInfo getStrapSupportInfo(double length, HangerComponent support, double tensionDemand)
        {
            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; double {nameof(length)} = {length}" +
                $"; {nameof(HangerComponent)} {nameof(support)} = {support}" +
                $"; double {nameof(tensionDemand)} = {tensionDemand})");

            double _allowableTensileStrength = support.GetPropertyAsDouble(PropertyNameType.Capacity);
            _allowableTensileStrength = new Weight(_allowableTensileStrength, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);

            // Positional constructor with -1 for unused numeric slots, 0 for the demand and
            // quantity slots, and false for the seismic flag.
            SupportInfo _supportInfo = new SupportInfo(-1, -1, -1, 0, 0, 0, 0, -1, -1, -1, -1, -1, -1, false, length, -1, -1, -1, -1, -1, -1, 0, tensionDemand, _allowableTensileStrength, -1, -1, -1);

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"{nameof(SupportInfo)} {nameof(_supportInfo)} = {_supportInfo}");

            return _supportInfo;
        }
        
        /// <summary>
        /// Six-argument variant of GetSupportInfo with no seismic flag or stiffener count. It
        /// branches the same way, except that 'Generic' members go through the rod helper's
        /// stiffener search rather than a single pass with a given count.
        /// </summary>
        public static SupportInfo GetSupportInfo(double compressionDemand, double distanceToFirstStiffener, double effectiveLengthFactor, double length, HangerComponent support, double tensionDemand)
        {
            SupportInfo _supportInfo = new SupportInfo();

            if (!GlobalSettings.Instance.IsCalculationEnabled) { return _supportInfo; }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; double {nameof(compressionDemand)} = {compressionDemand}" +
                $"; double {nameof(distanceToFirstStiffener)} = {distanceToFirstStiffener}" +
                $"; double {nameof(effectiveLengthFactor)} = {effectiveLengthFactor}" +
                $"; double {nameof(length)} = {length}" +
                $"; {nameof(HangerComponent)} {nameof(support)} = {support}" +
                $"; double {nameof(tensionDemand)} = {tensionDemand})");

            // Strap test first, then the case-sensitive 'Generic' name test, then the kit helper
            // for everything else.
            if (support.ComponentType.Equals(HangerComponentType.Strap))
            {
                _supportInfo = getStrapSupportInfo(length, support, tensionDemand);
            }
            else if (support.FamilyTypeName.Contains("Generic"))
            {
                _supportInfo = getRodSupportInfo(compressionDemand, distanceToFirstStiffener, effectiveLengthFactor, length, support, tensionDemand);
            }
            else
            {
                _supportInfo = getGrippleStiffenedSupportInfo(compressionDemand, distanceToFirstStiffener, effectiveLengthFactor, length, support, tensionDemand);
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"{nameof(SupportInfo)} {nameof(_supportInfo)} = {_supportInfo}");

            return _supportInfo;
        }

        /// <summary>
        /// Determines the member force demand, deflection demand, and moment demand placed on the trapeze member by each item supported by it.
        /// </summary>
        /// <param name="trapezeComponent">Trapeze <see cref="HangerComponent"/>.</param>
        /// <param name="pointLoads">Collection of <see cref="PointLoad"/> that represents the individual items resting on the trapeze and their load onto the trapeze.</param>
        /// <param name="rodSpan">Rod span.</param>
        /// <param name="allowableDeflectionDenominator">Defines the deflection denominator. For example, 360 is the allow deflection ratio and 240 is seismic deflection limit for non-brittle components.</param>
        /// <returns></returns>
        public static TrapezeLoadInfo GetTrapezeLoads(HangerComponent trapezeComponent, List<PointLoad> pointLoads, double rodSpan, double allowableDeflectionDenominator)
        {
            // Sends up to 50 point loads on a trapeze member to the strut workbook and reads back
            // end reactions, seismic reactions, bending moments and deflections. Offsets and rod
            // span are scaled by 12, loads are converted to pounds-mass, and reactions are
            // converted back to kilograms. With calculations off, a default TrapezeLoadInfo is
            // returned.
            if (!GlobalSettings.Instance.IsCalculationEnabled) { return new TrapezeLoadInfo(); }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; {nameof(HangerComponent)} {nameof(trapezeComponent)} = {trapezeComponent}" +
                $"; List<{nameof(PointLoad)}> {nameof(pointLoads)} = {pointLoads}" +
                $"; double {nameof(rodSpan)} = {rodSpan}" +
                $"; double {nameof(allowableDeflectionDenominator)} = {allowableDeflectionDenominator})");

            // More than 50 point loads throws ArgumentOutOfRangeException before any workbook
            // work; exactly 50 is accepted.
            if (pointLoads.Count > 50)
            {
                throw new ArgumentOutOfRangeException("Calculations do not support more than 50 point loads.");
            }

            var _inputs = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Inputs.StrutCalc.json"));

            // Every input is blanked first, so numbered slots beyond the loads given stay empty
            // instead of keeping the values loaded from the JSON. The inputs that matter are set
            // again below.
            foreach (var _inputProperty in _inputs.PropertyDefinitionList)
            {
                _inputProperty.Value = string.Empty;
            }

            // Slots are numbered from 1; for example, three loads fill 'Offset 1' to 'Offset 3'
            // and 'Load 1' to 'Load 3'.
            var _propertyCounter = 1;
            foreach (var _pointLoad in pointLoads)
            {
                // Offsets are scaled by 12 and loads converted from kilograms to pounds-mass; for
                // example, an offset of 1.5 goes in as 18, and a 10 kg load as about 22.05 lb.
                _inputs.SetDefinitionValueByName("Offset " + _propertyCounter, _pointLoad.Offset * 12);
                _inputs.SetDefinitionValueByName("Load " + _propertyCounter, new Weight(_pointLoad.Load, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
                _propertyCounter++;
            }

            _inputs.SetDefinitionValueByName("Rod Span", rodSpan * 12);
            _inputs.SetDefinitionValueByName("Modulus of Elasticity", trapezeComponent.GetPropertyAsDouble(PropertyNameType.ModulusOfElasticity));
            _inputs.SetDefinitionValueByName("Moment of Inertia", trapezeComponent.GetPropertyAsDouble(PropertyNameType.MomentOfInertia));
            // Section properties come from the component and go in unscaled.
            _inputs.SetDefinitionValueByName("Allowable Moment Capacity", trapezeComponent.GetPropertyAsDouble(PropertyNameType.MaxBendingMoment));
            _inputs.SetDefinitionValueByName("Deflection Limit", allowableDeflectionDenominator);

            // Output values are read below by direct indexing, so a key missing from the result
            // throws KeyNotFoundException, unlike with the getValue overloads.
            Dictionary<string, object> _outputValues = SydeNor.Excel.ExcelHelper.Calculate(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.PDARevitDemandCalculations_rev28.xlsx"), _inputs, EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.StrutCalc.json"), $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}");

            double _load1;
            // double.TryParse sets the value to 0 when parsing fails, so an unparsable reaction
            // stays 0 and is not converted; a parsed value is converted from pounds-mass to
            // kilograms.
            if (double.TryParse(_outputValues["Load 1"].ToString(), out _load1))
            {
                _load1 = new Weight(_load1, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);
            }

            double _load2;
            if (double.TryParse(_outputValues["Load 2"].ToString(), out _load2))
            {
                _load2 = new Weight(_load2, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);
            }

            double _load3;
            // The seismic reactions fill the third and fourth load slots of the result.
            if (double.TryParse(_outputValues["Seismic Load 1"].ToString(), out _load3))
            {
                _load3 = new Weight(_load3, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);
            }

            double _load4;
            if (double.TryParse(_outputValues["Seismic Load 2"].ToString(), out _load4))
            {
                _load4 = new Weight(_load4, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);
            }

            double _maxBendingMoment;
            // Bending moments are taken as the workbook gives them, and are 0 when unparsable.
            double.TryParse(_outputValues["Max Bending Moment"].ToString(), out _maxBendingMoment);

            double _maxDeflection;
            // Only a successfully parsed deflection is divided by 12; for example, 0.6 becomes
            // 0.05.
            if (double.TryParse(_outputValues["Max Deflection"].ToString(), out _maxDeflection))
            {
                _maxDeflection /= 12;
            }

            double _maxAllowableDeflection;
            double.TryParse(_outputValues["Max Allowable Deflection"].ToString(), out _maxAllowableDeflection);

            double _seismicMaxBendingMoment;
            double.TryParse(_outputValues["Seismic Max Bending Moment"].ToString(), out _seismicMaxBendingMoment);

            // Positional constructor: moment, deflection and allowable deflection, then the two
            // reactions, the two seismic reactions and the seismic moment.
            TrapezeLoadInfo _result = new TrapezeLoadInfo(_maxBendingMoment, _maxDeflection, _maxAllowableDeflection, _load1, _load2, _load3, _load4, _seismicMaxBendingMoment);

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"{nameof(TrapezeLoadInfo)} {nameof(_result)} = {_result}");

            return _result;
        }

        /// <summary>
        /// Builds a per-tier map with one angle on every tier, keyed 1 through tierCount to match
        /// the trapeze tier loops. Example: tierCount 2 and angle 45 give 45 under keys 1 and 2; a
        /// tierCount of 0 gives an empty map.
        /// </summary>
        public static Dictionary<int, double> GetAngleDictionary(int tierCount, double angle)
        {
            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; int {nameof(tierCount)} = {tierCount}" +
                $"; double {nameof(angle)} = {angle})");

            Dictionary<int, double> _angleDict = new Dictionary<int, double>();

            for (int i = 1; i <= tierCount; i++)
            {
                _angleDict.Add(i, angle);
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"Dictionary<int, double> {nameof(_angleDict)} = {_angleDict.GetDebugString()}");

            return _angleDict;
        }

        /// <summary>
        /// Runs the member buckling workbook for a seismic brace and returns whether it reports an
        /// acceptable member, along with a SupportInfo filled from the outputs. The brace is
        /// checked with no stiffeners, a first-stiffener distance of 0 and the smaller of its two
        /// moments of inertia. With calculations off, it returns true and an empty SupportInfo.
        /// </summary>
        public static bool IsSeismicBraceAcceptable(double compressionDemand, double effectiveLengthFactor, double length,
            HangerComponent seismicBrace, double tensionDemand, 
            bool isEnableSeismicCalculations, double spectralAcceleration, 
            out SupportInfo supportInfo)
        {
            // Returning true here means every brace passes when calculations are off.
            if (!GlobalSettings.Instance.IsCalculationEnabled) {
                supportInfo = new SupportInfo();
                return true;
            }

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}(" +
                $"; double {nameof(compressionDemand)} = {compressionDemand}" +
                $"; double {nameof(effectiveLengthFactor)} = {effectiveLengthFactor}" +
                $"; double {nameof(length)} = {length}" +
                $"; {nameof(HangerComponent)} {nameof(seismicBrace)} = {seismicBrace}" +
                $"; double {nameof(tensionDemand)} = {tensionDemand}" +
                $"; bool {nameof(isEnableSeismicCalculations)} = {isEnableSeismicCalculations}" +
                $"; double {nameof(spectralAcceleration)} = {spectralAcceleration})");


            double _grossArea = seismicBrace.GetPropertyAsDouble(PropertyNameType.GrossArea);
            double _moe = seismicBrace.GetPropertyAsDouble(PropertyNameType.ModulusOfElasticity);
            double _moi1 = seismicBrace.GetPropertyAsDouble(PropertyNameType.MomentOfInertia);
            double _moi2 = seismicBrace.GetPropertyAsDouble(PropertyNameType.MomentOfInertia2);
            double _netArea = seismicBrace.GetPropertyAsDouble(PropertyNameType.NetArea);
            double _us = seismicBrace.GetPropertyAsDouble(PropertyNameType.UltimateStrength);
            double _ys = seismicBrace.GetPropertyAsDouble(PropertyNameType.YieldStrength);


            var _inputs = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Inputs.MemberBuckling.json"));
            _inputs.SetDefinitionValueByName("Member Compression", new Weight(compressionDemand, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Distance to First Stiffener", 0d);
            _inputs.SetDefinitionValueByName("Effective Length Factor", effectiveLengthFactor);
            _inputs.SetDefinitionValueByName("Member Length", length * 12);
            _inputs.SetDefinitionValueByName("Modulus of Elasticity", _moe);
            // The smaller moment of inertia is the one sent to the buckling workbook; for example,
            // 0.2 and 0.05 send 0.05.
            _inputs.SetDefinitionValueByName("Minimum Member Moment of Inertia", _moi1 < _moi2 ? _moi1 : _moi2);
            _inputs.SetDefinitionValueByName("Number of Stiffeners", 0);
            _inputs.SetDefinitionValueByName("Member Gross Area", seismicBrace.GetPropertyAsDouble(PropertyNameType.GrossArea));
            _inputs.SetDefinitionValueByName("Member Net Area", seismicBrace.GetPropertyAsDouble(PropertyNameType.NetArea));
            _inputs.SetDefinitionValueByName("Member Tension", new Weight(tensionDemand, BRADELIA_WeightUnits.Kilograms).ConvertTo(BRADELIA_WeightUnits.PoundsMass));
            _inputs.SetDefinitionValueByName("Ultimate Strength", _us);
            _inputs.SetDefinitionValueByName("Yield Strength", _ys);
            // Uses the brace output map rather than the rod map used by the support checks.
            var _excelOutput = ExcelHelper.Calculate(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.PDARevitDemandCalculations_rev28.xlsx"), _inputs, EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Outputs.SeismicBraceBuckling.json"), $"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}");

            // An absent 'Acceptable Member' key gives an empty text, which makes the result false.
            getValue(_excelOutput, "Acceptable Member", out string _acceptable);
            getValue(_excelOutput, "Allowable Safety Factor 1", out double _sf1);
            getValue(_excelOutput, "Allowable Safety Factor 2", out double _sf2);
            getValue(_excelOutput, "Allowable Stress Safety Factor", out double _safetyFactor);
            getValue(_excelOutput, "Critical Stress", out double _stress);
            getValue(_excelOutput, "Design Compressive Strength", out double _nominalCompressiveStrength);
            _nominalCompressiveStrength = new Weight(_nominalCompressiveStrength, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);
            getValue(_excelOutput, "Elastic Buckling Stress", out double _fec);
            getValue(_excelOutput, "Member Effective Net Area", out double _netStrength);
            getValue(_excelOutput, "Nominal Compressive Strength", out double _allowableCompressiveStrength);
            getValue(_excelOutput, "Radius of Gyration", out double _f);
            getValue(_excelOutput, "Shear Lag Factor", out double _r);
            getValue(_excelOutput, "Design Tensile Strength", out double _allowableTensileStrength);
            _allowableTensileStrength = new Weight(_allowableTensileStrength, BRADELIA_WeightUnits.PoundsMass).ConvertTo(BRADELIA_WeightUnits.Kilograms);
            getValue(_excelOutput, "Unbraced Member Length", out double _s);

            if (isEnableSeismicCalculations)
            {
                double _verticalAcceleration = GetSeismicVerticalAcceleration(spectralAcceleration);
            }

            // Create support info for brace. Only assign values needed for bracing validation
            supportInfo = new SupportInfo(
                                _sf1, 
                                _sf2, 
                                _safetyFactor, 
                                0,
                                compressionDemand, 
                                _nominalCompressiveStrength, 
                                0, 
                                _stress, 
                                0, 
                                effectiveLengthFactor,
                                _netStrength, 
                                _fec, 
                                _grossArea, 
                                true, 
                                length, 
                                _moe, 
                                _moi1 < _moi2 ? _moi1 : _moi2, 
                                _netArea, 
                                _allowableCompressiveStrength, 
                                _f,                                
                                _r, 
                                0,
                                tensionDemand, 
                                _allowableTensileStrength, 
                                _us, 
                                _s, 
                                _ys
                                );

            // Only the exact, case-sensitive text 'Yes' counts as acceptable.
            bool _result = _acceptable.Equals("Yes");

            Log.Instance.Debug($"EngineeringCalculations.{MethodBase.GetCurrentMethod().Name}; Output: " +
                $"{nameof(SupportInfo)} {nameof(supportInfo)} = {supportInfo}" +
                $"; Output: bool {nameof(_result)} = {_result}");

            return _result;
        }

        /// <summary>
        /// Reads a date output. A missing key gives the current time, and anything non-numeric
        /// gives the fixed date built in the else branch. A numeric value is read as an OLE
        /// Automation serial number through DateTime.FromOADate, which is how spreadsheet dates are
        /// stored; FromOADate throws ArgumentException for serials outside its range.
        /// </summary>
        private static void getValue(IDictionary<string, object> outputValueDict, string key, out DateTime value)
        {
            value = DateTime.Now;
            if (outputValueDict.ContainsKey(key))
            {
                double _val;
                if (double.TryParse(outputValueDict[key].ToString(), out _val))
                { value = DateTime.FromOADate(_val); }
                else
                { value = new DateTime(1900, 01, 01); }
            }
        }

        /// <summary>
        /// Reads a numeric output. A missing key gives 0, the text '-' gives double.MaxValue, and
        /// the text 'Value' leaves 0. Anything else is parsed with the current culture.
        /// </summary>
        private static void getValue(IDictionary<string, object> outputValueDict, string key, out double value)
        {
            value = 0;
            if (outputValueDict.ContainsKey(key))
            {
                if (outputValueDict[key].ToString().Equals("-"))
                {
                    value = double.MaxValue;
                }
                else if (outputValueDict[key].ToString().Equals("Value"))
                {
                    // Do nothing
                }
                else
                {
                    // TryParse assigns 0 on failure, so bad text produces 0 rather than an
                    // exception.
                    double.TryParse(outputValueDict[key].ToString(), out value);
                }
            }
        }

        /// <summary>
        /// Reads a whole-number output; a missing key or text that is not an integer, such as
        /// '2.5', gives 0.
        /// </summary>
        private static void getValue(IDictionary<string, object> outputValueDict, string key, out int value)
        {
            value = 0;
            if (outputValueDict.ContainsKey(key))
            {
                int.TryParse(outputValueDict[key].ToString(), out value);
            }
        }

        /// <summary>
        /// Reads a text output, giving an empty string for a missing key so callers can compare
        /// with Equals without a null test.
        /// </summary>
        private static void getValue(IDictionary<string, object> outputValueDict, string key, out string value)
        {
            value = string.Empty;
            if (outputValueDict.ContainsKey(key))
            {
                value = outputValueDict[key].ToString();
            }
        }
        #endregion
    }
}
