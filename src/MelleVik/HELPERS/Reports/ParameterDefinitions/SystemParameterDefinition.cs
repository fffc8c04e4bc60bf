/*
 * Registers Revit shared parameters and view filters on MEP run categories, then computes and
 * writes material, hanger spacing, weight and seismic values onto single connectable elements.
 * CreateSharedParameters and CreateFilters prepare a document. The public SetAllSharedParameters
 * finds the element's system mapping and builds a dictionary of output values, either from
 * cable-tray spacing rules or from an embedded workbook driven by JSON input and output
 * definitions. It then passes that dictionary to the private overload, which writes the
 * parameters, honouring per-weight override flags. A static key list makes CreateFilters succeed
 * once per document until RemoveKey clears that document's key.
 */
using Autodesk.Revit.DB;
using BradeLia;
using BradeLia.Logging;
using BradeLia.Revit.ElementDistillation;
using EvteRex.Extensions;
using SydeNor.Excel;
using MelleVik.Commands;
using MelleVik.Common;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.HELPERS.Reports.ParameterDefinitions
{
    /// <summary>
    /// Static class whose only state is the filter key list and flag declared at the bottom; that
    /// state is shared by every document handled in the process.
    /// </summary>
    public static class SystemParameterDefinition
    {
        /// <summary>
        /// Returns true when at least one CreateParameter call returns true. Returns false when
        /// none do, or when any call throws; the exception is logged and calls after the throwing
        /// one are not attempted. The four seismic parameters are attempted only when project
        /// settings enable seismic calculations, and they are the only ones passed true for
        /// isUserModifiable.
        /// </summary>
        public static bool CreateSharedParameters(Document document)
        {
            try
            {
                // Cable Tray
                var categorySet = document.Application.Create.NewCategorySet();
                // The general set collects ten categories: cable tray, conduit, duct, pipe, and
                // the two fabrication categories, with the fitting category alongside each curve
                // category.
                categorySet.Insert(document.Settings.Categories[BuiltInCategory.OST_CableTray]);
                categorySet.Insert(document.Settings.Categories[BuiltInCategory.OST_CableTrayFitting]);

                // Conduit
                categorySet.Insert(document.Settings.Categories[BuiltInCategory.OST_Conduit]);
                categorySet.Insert(document.Settings.Categories[BuiltInCategory.OST_ConduitFitting]);

                // Duct
                categorySet.Insert(document.Settings.Categories[BuiltInCategory.OST_DuctCurves]);
                categorySet.Insert(document.Settings.Categories[BuiltInCategory.OST_DuctFitting]);

                // Pipe
                categorySet.Insert(document.Settings.Categories[BuiltInCategory.OST_PipeCurves]);
                categorySet.Insert(document.Settings.Categories[BuiltInCategory.OST_PipeFitting]);

                // Fabrication
                categorySet.Insert(document.Settings.Categories[BuiltInCategory.OST_FabricationDuctwork]);
                categorySet.Insert(document.Settings.Categories[BuiltInCategory.OST_FabricationPipework]);

                // Insulation weight is bound only to duct, pipe and fabrication categories, so
                // tray and conduit elements never receive the insulation parameters.
                var categorySetWithIns = document.Application.Create.NewCategorySet();
                categorySetWithIns.Insert(document.Settings.Categories[BuiltInCategory.OST_DuctCurves]);
                categorySetWithIns.Insert(document.Settings.Categories[BuiltInCategory.OST_DuctFitting]);
                categorySetWithIns.Insert(document.Settings.Categories[BuiltInCategory.OST_PipeCurves]);
                categorySetWithIns.Insert(document.Settings.Categories[BuiltInCategory.OST_PipeFitting]);
                categorySetWithIns.Insert(document.Settings.Categories[BuiltInCategory.OST_FabricationDuctwork]);
                categorySetWithIns.Insert(document.Settings.Categories[BuiltInCategory.OST_FabricationPipework]);

                // Lining is duct-only: duct curves, duct fittings and fabrication ductwork.
                var categorySetWithLine = document.Application.Create.NewCategorySet();
                categorySetWithLine.Insert(document.Settings.Categories[BuiltInCategory.OST_DuctCurves]);
                categorySetWithLine.Insert(document.Settings.Categories[BuiltInCategory.OST_DuctFitting]);
                categorySetWithLine.Insert(document.Settings.Categories[BuiltInCategory.OST_FabricationDuctwork]);

                // The spec types fix each parameter's storage: text, mass, mass per length, plain
                // number and yes/no. The yes/no override flags are later read with AsInteger,
                // where 1 means checked.
                var dataType = SpecTypeId.String.Text;
                var dataTypeMass = SpecTypeId.Mass;
                var dataTypeMassPerLength = SpecTypeId.MassPerUnitLength;
                var numberType = SpecTypeId.Number;
                var numberTypeYesNo = SpecTypeId.Boolean.YesNo;

                var created1 = CreateParameter(document, ParameterName.MaterialSpecification, dataType, MaterialSpecificationParameterGuid, "Assigned Material Specification", false, true, categorySet);
                var created2 = CreateParameter(document, ParameterName.HangerSpacingResult, dataType, HangerSpacingResultParameterGuid, "Hanger Spacing Result", false, true, categorySet);
                var created3 = CreateParameter(document, ParameterName.HangerSpacingRule, numberType, HangerSpacingRuleParameterGuid, "Hanger Spacing Rule", false, true, categorySet);

                var created4 = CreateParameter(document, ParameterName.FillWeight, dataTypeMass, FillWeightParameterGuid, "Fill Weight", false, true, categorySet);
                var created5 = CreateParameter(document, ParameterName.FillWeightOverride, numberTypeYesNo, FillWeightOverrideParameterGuid, "Custom Fill Weight", false, true, categorySet);
                var created6 = CreateParameter(document, ParameterName.FillWeightPerLength, dataTypeMassPerLength, FillWeightPerLengthParameterGuid, "Fill Weight Per Length", false, true, categorySet);

                var created7 = CreateParameter(document, ParameterName.InsulationWeight, dataTypeMass, InsulationWeightParameterGuid, "Insulation Weight", false, true, categorySetWithIns);
                var created8 = CreateParameter(document, ParameterName.InsulationWeightOverride, numberTypeYesNo, InsulationWeightOverrideParameterGuid, "Custom Insulation Weight", false, true, categorySetWithIns);

                var created9 = CreateParameter(document, ParameterName.LiningWeight, dataTypeMass, LiningWeightParameterGuid, "Lining Weight", false, true, categorySetWithLine);
                var created10 = CreateParameter(document, ParameterName.LiningWeightOverride, numberTypeYesNo, LiningWeightOverrideParameterGuid, "Custom Lining Weight", false, true, categorySetWithLine);

                var created11 = CreateParameter(document, ParameterName.PartWeight, dataTypeMass, PartWeightParameterGuid, "Part Weight", false, true, categorySet);
                var created12 = CreateParameter(document, ParameterName.PartWeightOverride, numberTypeYesNo, PartWeightOverrideParameterGuid, "Custom Part Weight", false, true, categorySet);
                var created13 = CreateParameter(document, ParameterName.TotalWeight, dataTypeMass, TotalWeightParameterGuid, "Calculated Total Weight", false, true, categorySet);

                var created14 = CreateParameter(document, ParameterName.Hangers, dataType, HangersParameterGuid, "Hangers Hosted On Straight", false, true, categorySet);

                var isSeismicEnabled = ProjectSettings.Instance(document).IsEnableSeismicCalculations;
                // These four flags start false so the combined test below still works when seismic
                // parameters are skipped.
                var created15 = false;
                var created16 = false;
                var created17 = false;
                var created18 = false;
                if (isSeismicEnabled)
                {
                    created15 = CreateParameter(document, ParameterName.SeismicAmplificationFactor, numberType, SeismicAmplificationFactorGuid, "Seismic Amplification Factor (a)", true, true, categorySet);
                    created16 = CreateParameter(document, ParameterName.SeismicImportanceFactor, numberType, SeismicImportanceFactorGuid, "Seismic Importance Factor (I)", true, true, categorySet);
                    created17 = CreateParameter(document, ParameterName.SeismicOverstrengthFactor, numberType, SeismicOverstrengthFactorGuid, "Seismic Overstrength Factor (omega)", true, true, categorySet);
                    created18 = CreateParameter(document, ParameterName.SeismicResponseModificationFactor, numberType, SeismicResponseModificationFactorGuid, "Seismic Response Modification Factor (R)", true, true, categorySet);
                }

                // A single true among the eighteen results is enough; for example, if only the
                // fill weight call reports true, the method still returns true.
                if (created1 || created2 || created3 || created4 || created5 || created6 || created7 || created8 || created9 || created10 || created11 || created12 || created13 || created14 || created15 || created16 || created17 || created18)
                {
                    return true;
                }
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception);
                Log.Instance.Error(exception, "Error in CreateSharedParameters.");
            }

            // Reached both after an exception and when every call returned false.
            return false;
        }
        /// <summary>
        /// Wrapper that inserts a fixed label string as the third argument, so every parameter
        /// created above is passed the same label; the other arguments pass through unchanged.
        /// </summary>
        static bool CreateParameter(Document document, string parameterName, ForgeTypeId parameterType, Guid parameterGuid, string parameterDescription, bool isUserModifiable, bool isVisible, CategorySet categorySet)
        {
            return ParameterHelper.CreateParameter(document, parameterName, "BRATERIO HangerWorks", parameterType, parameterGuid, parameterDescription, isUserModifiable, isVisible, categorySet);
        }

        /// <summary>
        /// Returns false when the document or its project information is null, when the document's
        /// key is already recorded, or when any filter call fails or throws. Returns true only on
        /// the first call for a key in which all three filters succeed.
        /// </summary>
        public static bool CreateFilters(Document document)
        {
            if (document == null || document.ProjectInformation == null)
            {
                return false;
            }
            
            // The key joins the document path with the project information UniqueId. RemoveKey
            // must receive a key built the same way for it to match.
            var key = document.PathName + document.ProjectInformation.UniqueId;
            // A recorded key short-circuits with false, so callers cannot use the return value to
            // tell "already done" from "failed".
            if (_FiltersCreatedForDocuments.Contains(key))
            {
                return false;
            }

            try
            {
                // These are the same ten categories bound by CreateSharedParameters, so the filter
                // rules reference parameters that exist on those categories.
                var categoryIds = new List<ElementId>();
                categoryIds.Add(document.Settings.Categories[BuiltInCategory.OST_CableTray].Id);
                categoryIds.Add(document.Settings.Categories[BuiltInCategory.OST_CableTrayFitting].Id);

                categoryIds.Add(document.Settings.Categories[BuiltInCategory.OST_Conduit].Id);
                categoryIds.Add(document.Settings.Categories[BuiltInCategory.OST_ConduitFitting].Id);

                categoryIds.Add(document.Settings.Categories[BuiltInCategory.OST_DuctCurves].Id);
                categoryIds.Add(document.Settings.Categories[BuiltInCategory.OST_DuctFitting].Id);

                categoryIds.Add(document.Settings.Categories[BuiltInCategory.OST_PipeCurves].Id);
                categoryIds.Add(document.Settings.Categories[BuiltInCategory.OST_PipeFitting].Id);

                categoryIds.Add(document.Settings.Categories[BuiltInCategory.OST_FabricationDuctwork].Id);
                categoryIds.Add(document.Settings.Categories[BuiltInCategory.OST_FabricationPipework].Id);

                // Three rules: HangerSpacingResult not equal to empty text, PartWeight equal to 0,
                // and HangerSpacingResult equal to the marker text written for elements without a
                // system mapping.
                var v1 = FilterHelper.CreateFilter(document, "Hanger Spacing Result BRATERIO", categoryIds, ParameterName.HangerSpacingResult, string.Empty, 0, 0D, FilterHelper.RuleFilterType.String, FilterHelper.RuleFilterComparison.NotEqual, BuiltInCategory.OST_ConduitFitting);
                var v2 = FilterHelper.CreateFilter(document, "Part Weight Invalid BRATERIO", categoryIds, ParameterName.PartWeight, string.Empty, 0, 0D, FilterHelper.RuleFilterType.Double, FilterHelper.RuleFilterComparison.Equal, BuiltInCategory.OST_ConduitFitting);
                var v3 = FilterHelper.CreateFilter(document, "System Mapping Invalid BRATERIO", categoryIds, ParameterName.HangerSpacingResult, "No System Mapping", 0, 0D, FilterHelper.RuleFilterType.String, FilterHelper.RuleFilterComparison.Equal, BuiltInCategory.OST_ConduitFitting);
                // The key is stored only when all three calls succeed, so a partial failure leaves
                // no entry and the next call retries all three.
                if (v1 && v2 && v3)
                {
                    _FiltersCreatedForDocuments.Add(key);
                    return true;
                }
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception);
                if (!createFilterAssertThrown)
                {
                    createFilterAssertThrown = true;
                }
            }

            return false;
        }

        /// <summary>
        /// Builds an embedded workbook name under the Systems reference folder from the system type
        /// plus one more segment, and returns null when there is nothing to look up. Unknown
        /// systems give null. For other non-duct systems the segment is the mapping material; for
        /// example, system Pipe with material "Copper" gives "...Systems.Pipe.Copper.xlsx".
        /// </summary>
        public static EmbeddedResource GetXlsResourceForSystemMappingMaterial(this SystemMapping systemMapping)
        {
            EmbeddedResource result = null;
            if (systemMapping.System == SystemType.Duct)
            {
                var sName = "";
                // Duct shape is taken from the family name, tested in the order Rectangular,
                // Round, Oval with case-sensitive Contains. A name holding both "Round" and "Oval"
                // resolves to Round, and a name with none of them leaves the result null.
                if (systemMapping.Family.Contains("Rectangular"))
                {
                    sName = "Rectangular";
                }
                else if (systemMapping.Family.Contains("Round"))
                {
                    sName = "Round";
                }
                else if (systemMapping.Family.Contains("Oval"))
                {
                    sName = "Oval";
                }

                if (!string.IsNullOrEmpty(sName))
                {
                    result = EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Systems." + systemMapping.System.ToString() + "." + sName + ".xlsx");
                }
            }
            else if (systemMapping.System != SystemType.Unknown)
            {
                result = EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Systems." + systemMapping.System.ToString() + "." + systemMapping.Material + ".xlsx");
            }

            return result;
        }

        /// <summary>
        /// All values are defined here and should not be overridden... anywhere else.
        /// </summary>
        public static void SetAllSharedParameters(ConnectableBase connectable)
        {
            // Three outcomes follow from the mapping. With no mapping, only the no-mapping marker
            // is written. An Unknown system is priced from the project's cable-tray spacing rules.
            // Any other system is priced from the workbook, and nothing at all is written when no
            // workbook resource is found for it.
            var systemMapping = SystemMappingManager.Instance(connectable.Element.Document).GetSystemMappingForElement(connectable.Element);
            if (systemMapping != null)
            {
                if (systemMapping.System == SystemType.Unknown)
                {
                    // Any stored material specification on the element steers the rule search
                    // below; it stays empty when the parameter is missing or has no value.
                    var material = string.Empty;
                    var pMaterialSpecification = ParameterHelper.LookupParameter(connectable.Element, ParameterName.MaterialSpecification);
                    if (pMaterialSpecification != null && pMaterialSpecification.HasValue)
                    {
                        material = pMaterialSpecification.AsString();
                    }

                    // The 0.0 defaults make sure PartWeight and the fill keys exist even when no
                    // rule matches, because the writer reads PartWeight with the indexer, which
                    // throws KeyNotFoundException on a missing key.
                    IDictionary<string, object> outputValueDict = new Dictionary<string, object>();
                    outputValueDict[ParameterName.PartWeight] = 0.0;
                    outputValueDict[ParameterName.FillWeight] = 0.0;
                    outputValueDict[ParameterName.FillWeightPerLength] = 0.0;

                    // The first rule matching width and height whose tray type text equals the
                    // mapping material is kept; with no stored material the search ends there.
                    // Otherwise a size-matching rule whose Material equals the stored material
                    // replaces it and ends the search. For example, with stored "X", rule A (tray
                    // type match) followed by rule B (Material "X") picks B; with nothing stored,
                    // A wins.
                    HangerSpacingRulesCableTray currentTrayRule = null;
                    foreach (var rule in ProjectSettings.Instance(connectable.Element.Document).MaterialSettings.CableTrayHangerSpacingRules)
                    {
                        if (currentTrayRule == null && rule.WidthAndHeightMatch(connectable.Width, connectable.Height) && systemMapping.Material == rule.TrayType.ToString())
                        {
                            // A standard wireway has generated a valid rule.
                            currentTrayRule = rule;

                            // If it's a standard wireway, and the previous value is empty,
                            // then the new standard wireway rule will replace it.
                            if (string.IsNullOrEmpty(material))
                            {
                                break;
                            }
                        }

                        // Small wireways will be simpler to check for a material.
                        if (rule.Material.Equals(material) && rule.WidthAndHeightMatch(connectable.Width, connectable.Height))
                        {
                            currentTrayRule = rule;
                            break;
                        }
                    }
                    if (currentTrayRule != null)
                    {
                        // The chosen rule's material overwrites the mapping material, which the
                        // writer stores in MaterialSpecification; with no rule the mapping
                        // material is cleared to empty.
                        systemMapping.Material = currentTrayRule.Material;

                        var length = connectable.Length;
                        // Part weight is the rule's per-length value times length, and
                        // non-straight fittings take 1.15 times that. For example, rule weight 2.0
                        // and length 5 give 10 for a straight and 11.5 for a fitting. Fill weight
                        // has no multiplier, and the per-length fill is stored unscaled.
                        if (systemMapping.Fitting == FittingType.Straight)
                        {
                            outputValueDict[ParameterName.PartWeight] = currentTrayRule.PartWeight * length;
                        }
                        else
                        {
                            outputValueDict[ParameterName.PartWeight] = currentTrayRule.PartWeight * length * 1.15;
                        }
                        outputValueDict[ParameterName.FillWeight] = currentTrayRule.FillWeight * length;
                        outputValueDict[ParameterName.FillWeightPerLength] = currentTrayRule.FillWeight;
                    }
                    else
                    {
                        systemMapping.Material = string.Empty;
                    }

                    // A positive Weight value among the element's parameters replaces the computed
                    // part weight. Zero, negative or unparsable text leaves the computed value,
                    // since TryParse sets dValue to 0 on failure.
                    if (connectable.ParameterDict.ContainsKey(ParameterName.Weight))
                    {
                        double dValue = 0;
                        double.TryParse(connectable.ParameterDict[ParameterName.Weight].ToString(), out dValue);
                        if (dValue > 0)
                        {
                            outputValueDict[ParameterName.PartWeight] = dValue;
                        }
                    }

                    SetAllSharedParameters(connectable, systemMapping, outputValueDict);
                }
                else
                {
                    var xlsResource = GetXlsResourceForSystemMappingMaterial(systemMapping);
                    if (xlsResource != null)
                    {
                        // Empty text and int.MinValue act as "not found" markers, so the duct test
                        // further down can tell whether a usable material and gauge came from the
                        // stored specification.
                        var sMaterial = string.Empty;
                        var iGauge = int.MinValue;
                        if (connectable.Element != null)
                        {
                            var pMaterialSpecification = ParameterHelper.LookupParameter(connectable.Element, ParameterName.MaterialSpecification);
                            // A non-empty stored specification becomes the mapping material. For
                            // ducts it is split at the last space: "Galvanized 22" gives material
                            // "Galvanized" and gauge 22. "Galvanized X" gives gauge 0, because
                            // TryParse writes 0 on failure, and "Stainless" with no space leaves
                            // both markers unset.
                            if (pMaterialSpecification != null && pMaterialSpecification.HasValue && !string.IsNullOrEmpty(pMaterialSpecification.AsString()))
                            {
                                var sCurrentMaterial = pMaterialSpecification.AsString();
                                systemMapping.Material = sCurrentMaterial;
                                if (systemMapping.System == SystemType.Duct)
                                {
                                    var iMaterialIndex = sCurrentMaterial.LastIndexOf(' ');
                                    if (iMaterialIndex > -1)
                                    {
                                        sMaterial = sCurrentMaterial.Substring(0, iMaterialIndex);
                                        int.TryParse(sCurrentMaterial.Substring(iMaterialIndex + 1), out iGauge);
                                    }

                                    // The parsed values are dropped one at a time when they
                                    // disagree with the element. A non-empty Revit material that
                                    // differs clears the material, and a numeric Gauge parameter
                                    // that differs resets the gauge. The default routine below
                                    // then refills them from the element itself.
                                    var sDuctMaterial = GetDuctMaterial(connectable.Element);
                                    var sGauge = string.Empty;
                                    var iCurrentGauge = 0;

                                    if (!string.IsNullOrEmpty(sDuctMaterial) && !sDuctMaterial.Equals(sMaterial))
                                    {
                                        // This material doesn't match the duct material in the project...
                                        // Let it be set to default later.
                                        sMaterial = string.Empty;
                                    }
                                    if (ParameterHelper.LookupParameterValue(connectable.Element, "Gauge", true, out sGauge) && int.TryParse(sGauge, out iCurrentGauge) && !iCurrentGauge.Equals(iGauge))
                                    {
                                        // This gauge doesn't match the duct gauge in the project...
                                        // Let it be set to default later.
                                        iGauge = int.MinValue;
                                    }
                                }
                            }

                            // This also runs for ducts that had no stored specification; a missing
                            // material or a gauge below 1 sends both through
                            // SetDefaultMaterialAndGaugeForDuct, which also rewrites the mapping
                            // material as "material gauge".
                            if (systemMapping.System == SystemType.Duct)
                            {
                                if (string.IsNullOrEmpty(sMaterial) || iGauge < 1)
                                {
                                    SetDefaultMaterialAndGaugeForDuct(connectable.Element, systemMapping, xlsResource, out sMaterial, out iGauge);
                                }
                            }
                        }

                        // Surface area stays 0 unless the input definitions contain a duct
                        // "Surface Area" entry with no mapped value; duct insulation and lining
                        // weights multiply by it, so without that entry both come out 0.
                        var surfaceArea = 0D;

                        // Pipes use the Straight definitions whatever their fitting type. The same
                        // sFitting also chooses the outputs file at the Calculate call, so inputs
                        // and outputs stay paired.
                        var sFitting = systemMapping.Fitting.ToString();
                        if (systemMapping.System == SystemType.Pipe)
                        {
                            sFitting = "Straight";
                        }
                        var inputPropertyDefinitions = ContentManager.GetInputPropertyDefinitions(EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Systems." + systemMapping.System.ToString() + ".Inputs." + sFitting + ".json"));
                        // Each input definition is filled first from the mapping's field list, and
                        // the first mapping whose Field matches the name decides. "Nominal
                        // Diameter 1" also feeds "Nominal Diameter". If the element lacks that
                        // field, the inner loop stops without a value and the fallbacks below
                        // apply.
                        foreach (var propertyDefinition in inputPropertyDefinitions.PropertyDefinitionList)
                        {
                            var modified = false;
                            foreach (var parameterMapping in systemMapping.ParameterMappings)
                            {
                                if (propertyDefinition.Name == parameterMapping.Field || (propertyDefinition.Name == "Nominal Diameter" && parameterMapping.Field == "Nominal Diameter 1"))
                                {
                                    if (!connectable.ParameterDict.ContainsKey(parameterMapping.Field))
                                    {
                                        break;
                                    }

                                    propertyDefinition.Value = connectable.ParameterDict[parameterMapping.Field];
                                    modified = true;
                                    break;
                                }
                            }

                            // Fallbacks are chosen by definition name and system type; a
                            // definition that matches none of them is left unchanged.
                            if (!modified)
                            {
                                if (propertyDefinition.Name.Equals("Fill Density") && connectable.SystemType.Equals(SystemType.Pipe))
                                {
                                    propertyDefinition.Value = 1000D;
                                    continue;
                                }
                                else if (propertyDefinition.Name.Equals("Length"))
                                {
                                    propertyDefinition.Value = connectable.Length;
                                    continue;
                                }
                                else if (propertyDefinition.Name.Equals("Gauge") && connectable.SystemType.Equals(SystemType.Duct))
                                {
                                    // Duct gauge falls back to 22 and duct material to
                                    // "Galvanized", the same defaults
                                    // SetDefaultMaterialAndGaugeForDuct starts from.
                                    if (iGauge > 0)
                                    {
                                        propertyDefinition.Value = iGauge;
                                        continue;
                                    }

                                    propertyDefinition.Value = 22;
                                    continue;
                                }
                                else if (propertyDefinition.Name.Equals("Material") && connectable.SystemType.Equals(SystemType.Duct))
                                {
                                    if (!string.IsNullOrEmpty(sMaterial))
                                    {
                                        propertyDefinition.Value = sMaterial;
                                        continue;
                                    }

                                    propertyDefinition.Value = "Galvanized";
                                    continue;
                                }
                                else if (propertyDefinition.Name.Equals("Shape 1") && connectable.SystemType.Equals(SystemType.Duct) && connectable.FittingType.Equals(FittingType.Transition))
                                {
                                    // Transition shapes come from the end connectors sorted by id:
                                    // Shape 1 from the first and Shape 2 from the last, cast to
                                    // their integer enum value. The value is 0 when the element
                                    // isn't a FamilyInstance or has no end connector, and a single
                                    // end connector gives both shapes the same value.
                                    var value = 0;

                                    if (connectable.Element is FamilyInstance familyInstance)
                                    {
                                        var connector = Connectors.GetConnectorsSortedById(familyInstance, true).FirstOrDefault(c => c.ConnectorType.Equals(ConnectorType.End));
                                        if (connector != null)
                                        {
                                            value = (int)connector.Shape;
                                        }
                                    }

                                    propertyDefinition.Value = value;
                                    continue;
                                }
                                else if (propertyDefinition.Name.Equals("Shape 2") && connectable.SystemType.Equals(SystemType.Duct) && connectable.FittingType.Equals(FittingType.Transition))
                                {
                                    var value = 0;

                                    if (connectable.Element is FamilyInstance familyInstance)
                                    {
                                        var connector = Connectors.GetConnectorsSortedById(familyInstance, true).LastOrDefault(c => c.ConnectorType.Equals(ConnectorType.End));
                                        if (connector != null)
                                        {
                                            value = (int)connector.Shape;
                                        }
                                    }

                                    propertyDefinition.Value = value;
                                    continue;
                                }
                                else if (propertyDefinition.Name.Equals("Surface Area") && connectable.SystemType.Equals(SystemType.Duct))
                                {
                                    // The computed area is kept in surfaceArea so the insulation
                                    // and lining weights below reuse it.
                                    surfaceArea = GeometryHelper.GetSurfaceArea(connectable.Element);
                                    propertyDefinition.Value = surfaceArea;
                                    continue;
                                }
                                else if (propertyDefinition.Name.Equals("Volume") && connectable.SystemType.Equals(SystemType.Pipe))
                                {
                                    propertyDefinition.Value = GeometryHelper.GetVolume(connectable.Element);
                                    continue;
                                }
                                else if (propertyDefinition.Name.Equals("Seam Connector Allowance") && connectable.SystemType.Equals(SystemType.Duct))
                                {
                                    propertyDefinition.Value = 0.1;
                                    continue;
                                }
                                else if  (propertyDefinition.Name.Equals("Angle"))
                                {               
                                    // Angle is given a fixed ninety degrees in radians, whatever
                                    // the element's geometry, whenever no mapping supplied it.
                                    propertyDefinition.Value = BradeLia.Maths.Constants.NinetyDegrees_Radians;
                                    continue;
                                }
                            }
                        }

                        // Calculate receives the workbook, the filled input definitions and the
                        // outputs file for the same system and fitting, and returns the dictionary
                        // the writer consumes; the final string is passed as a caller label.
                        var outputValueDict = ExcelHelper.Calculate(xlsResource, inputPropertyDefinitions, 
                                    EmbeddedResource.GetResourceByName("BIM_Resources_HW.Resources.ReferenceFiles.Systems." + systemMapping.System.ToString() + ".Outputs." + sFitting + ".json"),
                                    "SystemParameterDefinition.SetAllSharedParameters");

                        // Weight rules apply in order. A positive element Weight replaces the part
                        // weight. Only when the element has no Weight entry at all do non-straight
                        // pipe fittings get the 1.15 increase; for example, a computed 4.0 becomes
                        // 4.6. A pipe elbow with Weight 0 therefore gets neither adjustment.
                        if (connectable.ParameterDict.ContainsKey(ParameterName.Weight))
                        {
                            double dValue = 0;
                            double.TryParse(connectable.ParameterDict[ParameterName.Weight].ToString(), out dValue);
                            if (dValue > 0)
                            {
                                outputValueDict[ParameterName.PartWeight] = dValue;
                            }
                        }
                        // Pipe only
                        // Increasing weight by 15% for connectors.
                        else if (connectable.SystemType == SystemType.Pipe && connectable.FittingType != FittingType.Straight && outputValueDict.ContainsKey(ParameterName.PartWeight))
                        {
                            double dValue = 0.0;
                            double.TryParse(outputValueDict[ParameterName.PartWeight].ToString(), out dValue);
                            if (dValue > 0)
                            {
                                outputValueDict[ParameterName.PartWeight] = dValue * 1.15;
                            }
                        }
                        // Duct & Pipe Cap Fix
                        // These cap fittings will have a generic point load value from the content.
                        if (connectable.FittingType == FittingType.Cap)
                        {
                            // Fill can't be set for these parts successfully since they don't contain fill...
                            if (outputValueDict.ContainsKey(ParameterName.FillWeight))
                            {
                                outputValueDict[ParameterName.FillWeight] = 0.0;
                            }
                            if (outputValueDict.ContainsKey(ParameterName.FillWeightPerLength))
                            {
                                outputValueDict[ParameterName.FillWeightPerLength] = 0.0;
                            }
                        }

                        // Insulation is added for duct and pipe and lining for duct only. Tray and
                        // conduit dictionaries lack these keys, so the writer leaves those
                        // parameters alone, which matters because their categories were never
                        // bound to them.
                        if (connectable.Element != null && connectable.Element.Document != null)
                        {
                            if (connectable.SystemType == SystemType.Duct || connectable.SystemType == SystemType.Pipe)
                            {
                                outputValueDict[ParameterName.InsulationWeight] = CalculateInsulationWeight(connectable, surfaceArea);
                                if (connectable.SystemType == SystemType.Duct)
                                {
                                    outputValueDict[ParameterName.LiningWeight] = CalculateLiningWeight(connectable, surfaceArea);
                                }
                            }
                        }

                        SetAllSharedParameters(connectable, systemMapping, outputValueDict);
                        return;
                    }
                }
            }
            else
            {
                // Without a mapping only the marker text is written, and that text matches the
                // third filter from CreateFilters. A missing parameter throws instead, which means
                // CreateSharedParameters must run before this method.
                var pHangerSpacingResult = ParameterHelper.LookupParameter(connectable.Element, ParameterName.HangerSpacingResult);
                if (pHangerSpacingResult == null)
                {
                    throw new Exception(string.Format("The \"{0}\" shared parameter has not been defined.", ParameterName.HangerSpacingResult));
                }
                ParameterHelper.SetParameterValueWithRetry(pHangerSpacingResult, "No System Mapping");
            }
        }

        /// <summary>
        /// Returns 0 unless the element has a positive insulation thickness and a non-empty
        /// insulation type naming an entry in the project's details. Duct weight is density times
        /// the caller's surface area times thickness. Pipe weight is density times π(width +
        /// thickness) times length times thickness.
        /// </summary>
        static double CalculateInsulationWeight(ConnectableBase connectable, double dDuctSurfaceArea)
        {
            var result = 0D;
            if (connectable != null && connectable.Element != null && connectable.Element.Document != null)
            {
                if (connectable.SystemType == SystemType.Duct || connectable.SystemType == SystemType.Pipe)
                {
                    if (connectable.ParameterDict.ContainsKey(DuctConnectable.InsulationThicknessParameterName))
                    {
                        // The thickness entry must hold a boxed double, because it is unboxed
                        // directly rather than parsed.
                        var dThickness = (double)connectable.ParameterDict[DuctConnectable.InsulationThicknessParameterName];
                        if (dThickness > 0 && connectable.ParameterDict.ContainsKey(DuctConnectable.InsulationTypeParameterName))
                        {
                            var sInsulationName = connectable.ParameterDict[DuctConnectable.InsulationTypeParameterName].ToString();
                            if (!string.IsNullOrEmpty(sInsulationName))
                            {
                                var projectSettingsMaterial = ProjectSettings.Instance(connectable.Element.Document);
                                if (connectable.SystemType == SystemType.Duct)
                                {
                                    var insulationIncluded = projectSettingsMaterial.DuctInsulationDetails.FirstOrDefault(x => x.Name == sInsulationName);
                                    if (insulationIncluded == null)
                                    {
                                        // An unknown name triggers one validation of the project's
                                        // duct insulation details against the document, followed
                                        // by a single second search; if that also fails the weight
                                        // stays 0.
                                        projectSettingsMaterial.ValidateDuctInsulationDetails(connectable.Element.Document);
                                        insulationIncluded = projectSettingsMaterial.DuctInsulationDetails.FirstOrDefault(x => x.Name == sInsulationName);
                                    }

                                    if (insulationIncluded != null)
                                    {
                                        result = insulationIncluded.Density * dDuctSurfaceArea * dThickness;
                                    }
                                }
                                else if (connectable.SystemType == SystemType.Pipe)
                                {
                                    var insulationIncluded = projectSettingsMaterial.PipeInsulationDetails.FirstOrDefault(x => x.Name == sInsulationName);
                                    if (insulationIncluded == null)
                                    {
                                        projectSettingsMaterial.ValidatePipeInsulationDetails(connectable.Element.Document);
                                        insulationIncluded = projectSettingsMaterial.PipeInsulationDetails.FirstOrDefault(x => x.Name == sInsulationName);
                                    }

                                    if (insulationIncluded != null)
                                    {
                                        var dDiameter = connectable.Width;
                                        var dLength = connectable.Length;

                                        // Width acts as the diameter here. For example, width 0.5,
                                        // thickness 0.1, length 10 and density 2 give area π × 0.6
                                        // × 10 ≈ 18.85 and weight ≈ 3.77.
                                        var dArea = Math.PI * (dDiameter + dThickness) * dLength;
                                        result = insulationIncluded.Density * dArea * dThickness;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Duct-only; returns 0 unless there is a positive lining thickness and a non-empty lining
        /// type. The name is searched in the project's duct insulation details list, which is
        /// validated and searched once more if needed, and the weight is density times surface area
        /// times thickness.
        /// </summary>
        static double CalculateLiningWeight(ConnectableBase connectable, double dDuctSurfaceArea)
        {
            var result = 0D;
            if (connectable != null && connectable.Element != null && connectable.Element.Document != null && connectable.SystemType == SystemType.Duct)
            {
                if (connectable.ParameterDict.ContainsKey(DuctConnectable.LiningThicknessParameterName))
                {
                    // As with insulation, the thickness entry is unboxed directly and must be
                    // stored as a double.
                    var dThickness = (double)connectable.ParameterDict[DuctConnectable.LiningThicknessParameterName];
                    if (dThickness > 0 && connectable.ParameterDict.ContainsKey(DuctConnectable.LiningTypeParameterName))
                    {
                        var sLiningName = connectable.ParameterDict[DuctConnectable.LiningTypeParameterName].ToString();
                        if (!string.IsNullOrEmpty(sLiningName))
                        {
                            var projectSettings = ProjectSettings.Instance(connectable.Element.Document);
                            var liningIncluded = projectSettings.DuctInsulationDetails.FirstOrDefault(x => x.Name == sLiningName);
                            if (liningIncluded == null)
                            {
                                projectSettings.ValidateDuctInsulationDetails(connectable.Element.Document);
                                liningIncluded = projectSettings.DuctInsulationDetails.FirstOrDefault(x => x.Name == sLiningName);
                            }

                            if (liningIncluded != null)
                            {
                                result = liningIncluded.Density * dDuctSurfaceArea * dThickness;
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the element's Material parameter text, replacing any value that contains the
        /// uppercase "GALV" with "Galvanized"; for example, "GALV STEEL" becomes "Galvanized",
        /// while "galv steel" is returned as is.
        /// </summary>
        static string GetDuctMaterial(Element element)
        {
            var sRevitMaterial = string.Empty;
            if (ParameterHelper.LookupParameterValue(element, "Material", true, out sRevitMaterial) && sRevitMaterial != null)
            {
                if (sRevitMaterial.Contains("GALV"))
                {
                    sRevitMaterial = "Galvanized";
                }
            }
            return sRevitMaterial;
        }

        /// <summary>
        /// Starts from Galvanized gauge 22 and replaces each with the element's material and
        /// numeric Gauge when present, then writes "material gauge" to the mapping. A null element
        /// or resource returns those defaults without touching the mapping. For fabrication parts
        /// the workbook's SheetMetal sheet is then scanned for the best matching row.
        /// </summary>
        static void SetDefaultMaterialAndGaugeForDuct(Element element, SystemMapping systemMapping, EmbeddedResource xlsResource, out string sMaterial, out int iGauge)
        {
            sMaterial = "Galvanized";
            iGauge = 22;

            if (element == null || xlsResource == null)
            {
                return;
            }

            string sRevitMaterial = GetDuctMaterial(element);
            string sRevitGauge = string.Empty;
            var iRevitGauge = 0;
            if (!string.IsNullOrEmpty(sRevitMaterial))
            {
                sMaterial = sRevitMaterial;
            }
            if (ParameterHelper.LookupParameterValue(element, "Gauge", true, out sRevitGauge) && int.TryParse(sRevitGauge, out iRevitGauge))
            {
                iGauge = iRevitGauge;
            }

            systemMapping.Material = sMaterial + " " + iGauge;

            // Non-fabrication elements stop here, keeping the Revit material and gauge chosen
            // above.
            var part = element as FabricationPart;
            if (part == null)
            {
                return;
            }

            var config = FabricationConfiguration.GetFabricationConfiguration(part.Document);
            if (config == null)
            {
                return;
            }

            var materialName = config.GetMaterialName(part.Material);

            double dMaterialThickness = 0;
            // Starting at MaxValue lets the first qualifying row win. The strict less-than keeps
            // the earlier row on ties.
            double dClosestThickness = double.MaxValue;

            // Revit stores lengths internally in feet, so multiplying by 12 gives inches to
            // compare with the "Thickness (in)" column; for example, 0.0025 ft becomes 0.03 in.
            dMaterialThickness = part.MaterialThickness * 12;

            foreach (var dataRow in ExcelHelper.ExportSheetByName(xlsResource, "SheetMetal"))
            {
                string sExcelMaterial = "";
                int iExcelGauge = int.MinValue;
                double dExcelMaterialThickness = 0;

                foreach (var kvp in dataRow)
                {
                    var colName = kvp.Key;
                    switch (colName)
                    {
                        case "Material":
                            sExcelMaterial = kvp.Value.ToString();
                            break;
                        case "Gauge":
                            // int.Parse and double.Parse throw on non-numeric cells, and the
                            // exception propagates out of the public SetAllSharedParameters.
                            iExcelGauge = int.Parse(kvp.Value.ToString());
                            break;
                        case "Thickness (in)":
                            dExcelMaterialThickness = double.Parse(kvp.Value.ToString());
                            break;
                    }
                }

                // Rows missing a material, or with a non-positive gauge or thickness, are skipped.
                // A row matches when the configuration's material name contains the row's
                // material, for example "Galvanized" within "Galvanized Steel". Each closer match
                // overwrites both outputs and the mapping material.
                if (!string.IsNullOrEmpty(sExcelMaterial) &&
                    iExcelGauge > 0 &&
                    dExcelMaterialThickness > 0 &&
                    materialName.Contains(sExcelMaterial))
                {
                    if (Math.Abs(dMaterialThickness - dExcelMaterialThickness) < dClosestThickness)
                    {
                        sMaterial = sExcelMaterial;
                        iGauge = iExcelGauge;
                        dClosestThickness = Math.Abs(dMaterialThickness - dExcelMaterialThickness);
                        systemMapping.Material = sMaterial + " " + iGauge;
                    }
                }
            }
        }

        /// <summary>
        /// Removes a document key so the next CreateFilters call for that document builds the
        /// filters again; an unknown key is ignored.
        /// </summary>
        internal static void RemoveKey(string key)
        {
            if (_FiltersCreatedForDocuments.Contains(key))
            {
                _FiltersCreatedForDocuments.Remove(key);
            }
        }

        /// <summary>
        /// Writes, in order: material specification, hanger spacing result, hanger spacing rule,
        /// the four weights, total weight, then the seismic factors. Every non-seismic lookup
        /// throws when its parameter is missing, which stops the remaining writes and keeps the
        /// ones already made.
        /// </summary>
        static void SetAllSharedParameters(ConnectableBase connectable, SystemMapping systemMapping, IDictionary<string, object> outputValueDict)
        {
            var document = connectable.Element.Document;

            var pMaterialSpecification = LookupSharedParameter(connectable.Element, ParameterName.MaterialSpecification);
            ParameterHelper.SetParameterValueWithRetry(pMaterialSpecification, systemMapping.Material);

            var pHangerSpacingResult = LookupSharedParameter(connectable.Element, ParameterName.HangerSpacingResult);
            ParameterHelper.SetParameterValueWithRetry(pHangerSpacingResult, "Hanger span failure");

            // Read only for conduit and used only in the exception message when PartWeight cannot
            // be parsed.
            var nominalDiameter = 0D;
            if (connectable.SystemType == SystemType.Conduit && connectable.ParameterDict.ContainsKey("Nominal Diameter"))
            {
                double.TryParse(connectable.ParameterDict["Nominal Diameter"].ToString(), out nominalDiameter);
            }

            // 8 is the starting spacing; ApplyHangerSpacingRule may change it through ref, and the
            // final value is written.
            var hangerSpacing = 8D;
            var pHangerSpacingRule = LookupSharedParameter(connectable.Element, ParameterName.HangerSpacingRule);
            var projectSettings = ProjectSettings.Instance(document);
            projectSettings.MaterialSettings.ApplyHangerSpacingRule(connectable, ref hangerSpacing);
            ParameterHelper.SetParameterValueWithRetry(pHangerSpacingRule, hangerSpacing);

            // Fill weight per length and fill weight share the fill weight override.
            var fillWeightPerLength = ParseOutputValue(outputValueDict, ParameterName.FillWeightPerLength);
            var pFillWeightPerLength = LookupSharedParameter(connectable.Element, ParameterName.FillWeightPerLength);
            var pFillWeightOverride = LookupSharedParameter(connectable.Element, ParameterName.FillWeightOverride);
            // The per-length write's return value is discarded; only fillWeight below feeds the
            // total.
            SetWeightUnlessOverridden(pFillWeightPerLength, pFillWeightOverride, fillWeightPerLength);

            var fillWeight = ParseOutputValue(outputValueDict, ParameterName.FillWeight);
            var pFillWeight = LookupSharedParameter(connectable.Element, ParameterName.FillWeight);
            // SetWeightUnlessOverridden returns the parameter's current value, so an overridden
            // weight, not the computed one, flows into the total.
            fillWeight = SetWeightUnlessOverridden(pFillWeight, pFillWeightOverride, fillWeight);

            // When a key is absent its weight contributes 0 to the total and its parameters are
            // not looked up, so elements whose categories lack them don't throw.
            var insulationWeight = 0D;
            if (outputValueDict.ContainsKey(ParameterName.InsulationWeight))
            {
                insulationWeight = ParseOutputValue(outputValueDict, ParameterName.InsulationWeight);
                var pInsulationWeight = LookupSharedParameter(connectable.Element, ParameterName.InsulationWeight);
                var pInsulationWeightOverride = LookupSharedParameter(connectable.Element, ParameterName.InsulationWeightOverride);
                insulationWeight = SetWeightUnlessOverridden(pInsulationWeight, pInsulationWeightOverride, insulationWeight);
            }

            var liningWeight = 0D;
            if (outputValueDict.ContainsKey(ParameterName.LiningWeight))
            {
                liningWeight = ParseOutputValue(outputValueDict, ParameterName.LiningWeight);
                var pLiningWeight = LookupSharedParameter(connectable.Element, ParameterName.LiningWeight);
                var pLiningWeightOverride = LookupSharedParameter(connectable.Element, ParameterName.LiningWeightOverride);
                liningWeight = SetWeightUnlessOverridden(pLiningWeight, pLiningWeightOverride, liningWeight);
            }

            var partWeight = 0D;
            // PartWeight must both exist and parse. The unknown-system path and the workbook path
            // supply it, and a missing key throws KeyNotFoundException before this message can be
            // built.
            if (!double.TryParse(outputValueDict[ParameterName.PartWeight].ToString(), out partWeight))
            {
                throw new Exception(string.Format("The \"{0}\" diameter is not defined for the \"{1}\" family in the Excel lookup table.", nominalDiameter * 12D, connectable.FamilyName));
            }
            var pPartWeight = LookupSharedParameter(connectable.Element, ParameterName.PartWeight);
            var pPartWeightOverride = LookupSharedParameter(connectable.Element, ParameterName.PartWeightOverride);
            partWeight = SetWeightUnlessOverridden(pPartWeight, pPartWeightOverride, partWeight);

            var pTotalWeight = LookupSharedParameter(connectable.Element, ParameterName.TotalWeight);
            // For example, fill 10, insulation 2, lining 0 and part 5 give a total of 17.
            ParameterHelper.SetParameterValueWithRetry(pTotalWeight, fillWeight + insulationWeight + liningWeight + partWeight);

            // Seismic lookups return null when the parameter is absent and seismic calculations
            // are off, and the guard then skips the write. A value is written only if the
            // parameter is empty or the UpdateWeight command is active, so a user-entered factor
            // survives ordinary recalculations.
            var pAmplificationFactor = LookupSeismicParameter(connectable.Element, ParameterName.SeismicAmplificationFactor, projectSettings);
            if (ShouldSetSeismicParameter(pAmplificationFactor))
            {
                ParameterHelper.SetParameterValueWithRetry(pAmplificationFactor, "2.5");
            }

            var pImportanceFactor = LookupSeismicParameter(connectable.Element, ParameterName.SeismicImportanceFactor, projectSettings);
            if (ShouldSetSeismicParameter(pImportanceFactor))
            {
                // Importance factor is 1.5 for risk category IV projects or fire protection
                // systems, otherwise 1.0.
                if (projectSettings.IsSeismicRiskCategoryIV || connectable.IsFireProtectionSystem())
                {
                    ParameterHelper.SetParameterValueWithRetry(pImportanceFactor, "1.5");
                }
                else
                {
                    ParameterHelper.SetParameterValueWithRetry(pImportanceFactor, "1.0");
                }
            }

            var pOverstrengthFactor = LookupSeismicParameter(connectable.Element, ParameterName.SeismicOverstrengthFactor, projectSettings);
            if (ShouldSetSeismicParameter(pOverstrengthFactor))
            {
                ParameterHelper.SetParameterValueWithRetry(pOverstrengthFactor, "2.5");
            }

            var pResponseModificationFactor = LookupSeismicParameter(connectable.Element, ParameterName.SeismicResponseModificationFactor, projectSettings);
            if (ShouldSetSeismicParameter(pResponseModificationFactor))
            {
                // Uses the mapping material as updated earlier in this run. Pipe materials
                // starting with "Cast Iron" or containing "PVC" get 3.0, and everything else,
                // including an empty material, gets 6.0.
                if (systemMapping.System == SystemType.Pipe && (systemMapping.Material.StartsWith("Cast Iron") || systemMapping.Material.Contains("PVC")))
                {
                    ParameterHelper.SetParameterValueWithRetry(pResponseModificationFactor, "3.0");
                }
                else
                {
                    ParameterHelper.SetParameterValueWithRetry(pResponseModificationFactor, "6.0");
                }
            }
        }

        /// <summary>
        /// Throws with the parameter name when the element lacks it; callers rely on this to stop
        /// before writing into a null parameter.
        /// </summary>
        static Parameter LookupSharedParameter(Element element, string parameterName)
        {
            var parameter = ParameterHelper.LookupParameter(element, parameterName);
            if (parameter == null)
            {
                throw new Exception(string.Format("The \"{0}\" shared parameter has not been defined.", parameterName));
            }
            return parameter;
        }

        /// <summary>
        /// Throws only when seismic calculations are enabled; otherwise a missing parameter comes
        /// back as null for ShouldSetSeismicParameter to skip.
        /// </summary>
        static Parameter LookupSeismicParameter(Element element, string parameterName, ProjectSettings projectSettings)
        {
            var parameter = ParameterHelper.LookupParameter(element, parameterName);
            if (parameter == null && projectSettings.IsEnableSeismicCalculations)
            {
                throw new Exception(string.Format("The \"{0}\" shared parameter has not been defined.", parameterName));
            }
            return parameter;
        }

        /// <summary>
        /// True only for an existing parameter that either has no value yet or is being refreshed
        /// while the UpdateWeight command runs.
        /// </summary>
        static bool ShouldSetSeismicParameter(Parameter parameter)
        {
            return parameter != null && (!parameter.HasValue || UpdateWeight.CommandIsActive);
        }

        /// <summary>
        /// An absent key yields 0, while a present key whose text doesn't parse throws. For
        /// example, "3.5" gives 3.5 and "abc" throws. Parsing goes through ToString with
        /// double.TryParse's default culture handling.
        /// </summary>
        static double ParseOutputValue(IDictionary<string, object> outputValueDict, string parameterName)
        {
            var value = 0D;
            if (outputValueDict.ContainsKey(parameterName) && !double.TryParse(outputValueDict[parameterName].ToString(), out value))
            {
                throw new Exception(string.Format("The \"{0}\" shared parameter value cannot be parsed as a numeric value.", parameterName));
            }
            return value;
        }

        /// <summary>
        /// The computed weight is written unless the weight already has a value and the override
        /// flag is set to 1. The return value is read back from the parameter after any write. For
        /// example, override 1 with an existing 12 returns 12 even when 9 was computed. On the
        /// first run, with the weight still unset, the computed value is written despite the flag.
        /// </summary>
        static double SetWeightUnlessOverridden(Parameter pWeight, Parameter pOverride, double weight)
        {
            if (!pWeight.HasValue || !pOverride.HasValue || pOverride.AsInteger() != 1)
            {
                ParameterHelper.SetParameterValueWithRetry(pWeight, weight);
            }
            return pWeight.AsDouble();
        }

        #region Private Members
        /// <summary>
        /// These GUIDs are passed to CreateParameter, and shared parameters in Revit are identified
        /// by GUID, so each value has to stay paired with its parameter name.
        /// </summary>
        static readonly Guid FillWeightParameterGuid = new Guid("1C156396-7A9D-4DF8-AA52-9200558C25E2");
        static readonly Guid FillWeightOverrideParameterGuid = new Guid("1F159462-F62F-45B2-AD69-755B3465AE5B");
        static readonly Guid FillWeightPerLengthParameterGuid = new Guid("39FAC4B1-EB43-4D0D-B4C8-23D3F53C893A");
        static readonly Guid HangerSpacingResultParameterGuid = new Guid("49E11D97-44E8-40F2-8C19-4A5851CF22B6");
        static readonly Guid HangerSpacingRuleParameterGuid = new Guid("CE17674B-676D-43B9-8097-7DC7FEB9A5A6");
        static readonly Guid InsulationWeightParameterGuid = new Guid("7C1647F9-6D11-4728-993C-76E90C3003A7");
        static readonly Guid InsulationWeightOverrideParameterGuid = new Guid("86EC860E-AC77-444E-A74F-B1A27E13593C");
        static readonly Guid LiningWeightParameterGuid = new Guid("9A7E7002-C6AA-4E08-94AB-3226D385C5C3");
        static readonly Guid LiningWeightOverrideParameterGuid = new Guid("0B6C7CA1-5759-4C51-810C-0E4C59D51B02");
        /// <summary>
        /// This is the only public GUID, so code outside the class can refer to the material
        /// specification parameter by it.
        /// </summary>
        public static readonly Guid MaterialSpecificationParameterGuid = new Guid("F3F0FB0B-9C8F-48C9-B2AF-346E25152A5F");
        static readonly Guid PartWeightParameterGuid = new Guid("2F2F8805-AB9B-4C27-80B7-7D73E70095A5");
        static readonly Guid PartWeightOverrideParameterGuid = new Guid("72D5814F-7FFE-4EE5-81BA-1635F03F13F8");
        static readonly Guid SeismicAmplificationFactorGuid = new Guid("4EBAC75A-3F67-462B-860E-CA9C83D5CF10");
        static readonly Guid SeismicImportanceFactorGuid = new Guid("88B3652C-C7FB-48B1-8CB6-26AF36EA56B7");
        static readonly Guid SeismicOverstrengthFactorGuid = new Guid("172AB931-3A6D-46C6-934A-B3190DBF7392");
        static readonly Guid SeismicResponseModificationFactorGuid = new Guid("3362A36A-4559-451E-A21F-8A32EFB6A6BF");
        static readonly Guid TotalWeightParameterGuid = new Guid("2E21D6A5-B48C-4119-9E0E-05420EE9C02C");
        static readonly Guid HangersParameterGuid = new Guid("FAE65C81-3F75-4BE0-BF47-DC51D551DB23");

        /// <summary>
        /// Holds the path-plus-UniqueId keys of documents whose filters were created. CreateFilters
        /// adds to it and RemoveKey removes from it, and it lives for the whole process across all
        /// documents.
        /// </summary>
        static List<string> _FiltersCreatedForDocuments = new List<string>();
        static bool createFilterAssertThrown = false;
        #endregion
    }
}
