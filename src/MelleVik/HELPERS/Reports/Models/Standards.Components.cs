/*
 * Resolves catalog hanger components to Revit family types and selects anchors, as part of the
 * Standards class. GetHangerComponentElement is the shared path: when a component's generic-model
 * type is absent, it duplicates the family's Default type through DuplicateSymbol_Safe, writes
 * catalog data onto the copy, and then looks the type up. The lower-attachment and anchor helpers
 * both call it to turn a chosen component into an element id. GetAnchorElementId takes deck
 * settings from the project defaults or from an existing deck on the level above, rates each
 * candidate anchor with the engineering calculations, and keeps the cheapest passing one. The
 * remaining methods build category filter lists, record hanger-to-straight links as delimited id
 * strings, and pick a double-support family name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Policy;
using Autodesk.Revit.Attributes;
using Autodesk.Revit.DB;
using EvteRex.Extensions;
using SydeNor.Excel;
using MelleVik.Common;
using MelleVik.MepSystems;

using SydeNor.MepSystems.Model;

using MelleVik.HELPERS.Reports.Models.EngineeringInfo;


namespace MelleVik.HELPERS.Reports.Models
{
    internal partial class Standards
    {

        private static Dictionary<string, Standards> _Standards = new Dictionary<string, Standards>();

        /// <summary>
        /// Returns the generic-model family type for the component, creating and filling it first
        /// if the model lacks it. A null component gives null.
        /// </summary>
        public static Element GetHangerComponentElement(Document document, HangerComponent hangerComponent)
        {
            Element result = null;
            if (hangerComponent != null)
            {
                // Catalog data is written only when the type is newly created, so a type that
                // already exists keeps its current parameter values.
                if (!document.DoesFamilySymbolExist(BuiltInCategory.OST_GenericModel, hangerComponent.Family, hangerComponent.FamilyTypeName))
                {
                    // Duplicating family Symbols within a family that is not yet loaded in the model, duplicate then lookup
                    FamilySymbol fs = DuplicateSymbol_Safe(FamilyHelper.Activate(document, hangerComponent.Family, "Default"), hangerComponent.FamilyTypeName);
                    // If duplication failed, the method returns null before any parameter is
                    // written and skips the final lookup.
                    if (fs == null) { return result; }

                    // Type Comments receives the family name rather than the type name.
                    fs.LookupParameterAssert(ParameterName.TypeComments, false).SetParameterValueWithRetry(hangerComponent.Family);


                    // Manufacturer is written only when the type has the parameter and the
                    // component has both a sheet and a catalog.
                    Parameter manufacturerParameter = fs.LookupParameter("Manufacturer", false);
                    if (manufacturerParameter != null)
                    {
                        if (hangerComponent.Sheet != null && hangerComponent.Sheet.Catalog != null)
                        {
                            manufacturerParameter.SetParameterValueWithRetry(hangerComponent.Sheet.Catalog.Name);
                        }
                    }
                    Parameter costParameter = fs.LookupParameter(ParameterName.Cost, false);
                    if (costParameter != null)
                    {
                        costParameter.SetParameterValueWithRetry(hangerComponent.Cost);
                    }
                    // The component name is matched against the workbook's Part Number column
                    // below, and it is also the part number in the two special cases.
                    string tempName = hangerComponent.Name;
                    // A component without a sheet or catalog skips the catalog-based fill below.
                    if ("Gripple".Equals(hangerComponent.Sheet?.Catalog?.Name) && hangerComponent.ComponentType.Equals(HangerComponentType.Bracket) && tempName == "GSE4")
                    {
                        // For the catalog named in the condition, a bracket named GSE4 gets a
                        // fixed part number, and no workbook row is read for it.
                        Parameter partNumberParameter = fs.LookupParameter("Part Number", false);
                        if (partNumberParameter != null)
                        {
                            partNumberParameter.SetParameterValueWithRetry("GSE4");
                        }
                    }
                    // Figure out if the hanger component type is a stiffener or stiffened item, and if so set the Part Number to the type name
                    else if ("Gripple".Equals(hangerComponent.Sheet?.Catalog?.Name) && (hangerComponent.ComponentType.Equals(HangerComponentType.RodStiffener) || hangerComponent.ComponentType.Equals(HangerComponentType.RodStiffened)))
                    {
                        // Rod stiffener and rod stiffened components from that same catalog use
                        // their own name as the part number, again without reading the workbook.
                        Parameter partNumberParameter = fs.LookupParameter("Part Number", false);
                        if (partNumberParameter != null)
                        {
                            partNumberParameter.SetParameterValueWithRetry(hangerComponent.Name);
                        }
                    }
                    else if (hangerComponent.Sheet?.Catalog != null)
                    {
                        // Each catalog has its own embedded workbook, found by building the
                        // resource name from the catalog name.
                        EmbeddedResource resource = EmbeddedResource.GetResourceByName($"BIM_Resources_HW.Resources.ReferenceFiles.Types.{hangerComponent.Sheet.Catalog.Name}.xlsx");
                        // The sheet is chosen by the component type's enum name, and the row by an
                        // exact Part Number match. When no row matches, componentRow is null and
                        // no columns are copied.
                        Dictionary<string, object> componentRow = ExcelHelper.ExportSheetByName(resource, hangerComponent.ComponentType.ToString()).FirstOrDefault((Dictionary<string, object> x) => x["Part Number"].ToString().Equals(tempName));
                        if (componentRow != null)
                        {
                            // Lastly, fill in parameter data (might get overridden later on if an override is set on the hanger component element)
                            foreach (KeyValuePair<string, object> column in componentRow)
                            {
                                // Each column header is used directly as the parameter name on the
                                // new type. Columns with no matching writable parameter are
                                // skipped.
                                string key = $"{column.Key}";
                                Parameter p = fs.LookupParameter(key, false);

                                // Skip if parameter wasn't found, or was read only
                                if (p == null || p.IsReadOnly) { continue; }

                                // These columns are text and are copied as strings without
                                // conversion.
                                if (key.Equals("Description") || key.Equals("Part Number") || key.Equals("HPH") || key.Equals("UPC") || key.Equals("URL") || key.Equals("Hole Saw Drilling Speed RPM") || key.Equals("Hole Saw Diameter") || key.Equals("Manufacturer"))
                                {
                                    p.SetParameterValueWithRetry(column.Value.ToString());
                                }
                                else
                                {
                                    if (key.Equals(ParameterName.DoubleStrut))
                                    {
                                        // The double-strut column is stored as an integer flag. An
                                        // empty or unparseable cell leaves it at 0, while "1" sets
                                        // 1.
                                        int val = 0;
                                        if (!string.IsNullOrEmpty(column.Value.ToString())) { int.TryParse(column.Value.ToString(), out val); }
                                        p.SetParameterValueWithRetry(val);
                                    }
                                    else
                                    {
                                        // Every other column is treated as a length in inches and
                                        // divided by 12 to get Revit's internal feet. For example,
                                        // "3.5" becomes 0.29167, and an empty or unparseable cell
                                        // becomes 0.
                                        double val = 0.0;
                                        if (!string.IsNullOrEmpty(column.Value.ToString())) { double.TryParse(column.Value.ToString(), out val); }
                                        p.SetParameterValueWithRetry(val / 12.0);
                                    }
                                }
                            }
                        }
                    }
                }

                // Both paths end here, so a type that already existed and a type just created are
                // returned through the same lookup.
                result = document.GetFirstOrDefaultFamilySymbol(BuiltInCategory.OST_GenericModel, hangerComponent.Family, hangerComponent.FamilyTypeName);
            }
            return result;
        }


        /// <summary>
        /// Returns the concrete categories followed by the steel categories, as a new combined
        /// list.
        /// </summary>
        internal static List<BuiltInCategory> GetFilterCategoriesForElementAbove()
        {
            return GetFilterCategoriesForConcrete().Concat(GetFilterCategoriesForStructuralSteel()).ToList();
        }

        /// <summary>
        /// Each call builds a fresh list, so callers may modify the result without affecting later
        /// calls.
        /// </summary>
        internal static List<BuiltInCategory> GetFilterCategoriesForStructuralSteel()
        {
            List<BuiltInCategory> categories = new List<BuiltInCategory>();
            categories.Add(BuiltInCategory.OST_StructuralFraming);
            categories.Add(BuiltInCategory.OST_StructuralTruss);
            return categories;
        }

        /// <summary>
        /// Two of these entries are cast from raw numeric category values rather than named enum
        /// members.
        /// </summary>
        internal static List<BuiltInCategory> GetFilterCategoriesForConcrete()
        {
            List<BuiltInCategory> categories = new List<BuiltInCategory>();
            categories.Add(BuiltInCategory.OST_Floors);
            categories.Add(BuiltInCategory.OST_Roofs);
            categories.Add((BuiltInCategory)(-2000601));
            categories.Add((BuiltInCategory)(-2000591));
            categories.Add(BuiltInCategory.OST_StructuralFoundation);
            return categories;
        }


        /// <summary>
        /// Resolves the lower attachment's family type and reports its profile height in internal
        /// units. When the component or type is missing, it returns InvalidElementId with a height
        /// of 0.
        /// </summary>
        public static ElementId GetMultipleHangerLowerAttachmentElementId(Document document, HangerComponent lowerAttachmentComponent, out double profileHeight)
        {
            profileHeight = 0;
            ElementId result = ElementId.InvalidElementId;
            if (lowerAttachmentComponent != null)
            {
                Element element = GetHangerComponentElement(document, lowerAttachmentComponent);
                if (element != null)
                {
                    result = element.Id;
                    // When DoubleStrut is 1, two struts are stacked, so the height doubles; for
                    // example, 0.125 becomes 0.25.
                    Parameter profileHeightParameter = element.LookupParameterAssert(ParameterName.ProfileHeight, false);
                    profileHeight = profileHeightParameter.AsDouble();
                    Parameter doubleStrutParameter = element.LookupParameterAssert(ParameterName.DoubleStrut, false);
                    if (doubleStrutParameter.AsInteger() == 1)
                    {
                        profileHeight *= 2;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Picks an anchor for the given demands and rod diameter, then returns its family type id.
        /// isOverloaded remains true unless some candidate has a DCR of at most 1.
        /// </summary>
        private static ElementId GetAnchorElementId(ProjectSettings projectSettings, Document document, double anchorShearDemand, double anchorTensionDemand, double hangerAttachmentElevation, double hangerRodDiameter, out HangerComponent selectedAnchorComponent, out bool isOverloaded, out AnchorInfoBase anchorInfo)
        {
            ElementId result = ElementId.InvalidElementId;
            isOverloaded = true;
            anchorInfo = null;
            selectedAnchorComponent = null;

            // The rod diameter arrives in feet and is turned into inches, so it can be compared
            // exactly with each anchor's Diameter property.
            hangerRodDiameter *= 12;

            // Note: These parameters assume MEP mounted on New Concrete slab
            string deckProfile = projectSettings.DeckProfiles.First();
            // The deck type stays at this default unless an existing deck's profile contains
            // "Steel Deck Soffit".
            string deckType = "Wood Formed";
            string baseMaterialType = projectSettings.BaseMaterialTypes.First();
            string concreteState = projectSettings.ConcreteStates.First();
            double concreteStrength = projectSettings.ConcreteStrengths.First();
            string hasTensionReinforcement = "No (Condition B)";
            string hasShearReinforcement = "No (Condition B)";
            // Deck thickness is converted from feet to inches for the anchor calculation.
            double deckThickness = Deck.AllDeckThicknesses.First() * 12;
            // For new decks this stays 0 and is passed unchanged to the capacity calculation.
            double maximumAnchorCapacity = 0;

            LevelHelper lh = new LevelHelper(document, projectSettings);
            // Uses the deck on the nearest level above the attachment point.
            Level levelAbove = lh.GetLevelAbove(hangerAttachmentElevation);

            string anchorConstructionType = "New";

            if (levelAbove != null)
            {
                Deck deck = projectSettings.GetDeck(levelAbove, true);
                if (deck != null)
                {
                    // Only an existing deck overrides the defaults. With a new deck or no deck,
                    // the first entries of the project settings lists apply and the construction
                    // type stays "New".
                    if (deck.IsNew.Equals(false))
                    {
                        anchorConstructionType = "Existing";

                        deckProfile = deck.DeckProfile;
                        if (deckProfile.Contains("Steel Deck Soffit"))
                        {
                            deckType = "Steel Deck Soffit";
                        }
                        baseMaterialType = deck.BaseMaterialType;
                        concreteState = deck.ConcreteState;
                        concreteStrength = deck.ConcreteStrength;
                        hasTensionReinforcement = deck.HasTensionReinforcement ? "Yes (Condition A)" : "No (Condition B)";
                        hasShearReinforcement = deck.HasShearReinforcement ? "Yes (Condition A)" : "No (Condition B)";
                        deckThickness = deck.DeckThickness * 12;
                        maximumAnchorCapacity = deck.MaximumAnchorCapacity;
                    }
                }
            }

            // Go thru all anchors to find best available
            IEnumerable<HangerComponent> anchors = HangerComponentCatalogManager.Instance.GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Anchor).Where(c => c.GetPropertyAsStringList(PropertyNameType.DeckType).Contains(deckType) && anchorConstructionType.Equals(c.GetPropertyAsString(PropertyNameType.ConstructionType)) && hangerRodDiameter.Equals(c.GetPropertyAsDouble(PropertyNameType.Diameter)));
            // We have situations where the deck's construction type is new and for some reason there's no matching anchors because
            // of limited options, fall back to existing supporting structures items. 
            if (anchors.Count().Equals(0) && anchorConstructionType.Equals("New"))
            {
                // This retry happens only for new construction. The same deck type and diameter
                // filters apply, but only anchors marked "Existing" are allowed.
                anchors = HangerComponentCatalogManager.Instance.GetEnabledComponentsWithOverridesAppliedOfType(document, HangerComponentType.Anchor).Where(c => c.GetPropertyAsStringList(PropertyNameType.DeckType).Contains(deckType) && c.GetPropertyAsString(PropertyNameType.ConstructionType).Equals("Existing") && hangerRodDiameter.Equals(c.GetPropertyAsDouble(PropertyNameType.Diameter)));
            }


            // Passing anchors are collected here, while upToDateAnchor tracks the strongest anchor
            // regardless of whether it passes, to serve as the fallback.
            List<SeismicAnchorCollection> safeSeismicAnchors = new List<SeismicAnchorCollection>();
            SeismicAnchorCollection upToDateAnchor = null;
            double tensionCapacityToBeat = 0;
            double diameterToBeat = 0;
            foreach (HangerComponent anchor in anchors)
            {
                anchorInfo = EngineeringCalculations.GetConcreteAnchorInfo(anchor, baseMaterialType, concreteState, concreteStrength, deckProfile, deckThickness, "None or < #4 bars", projectSettings.IsEnableSeismicCalculations, maximumAnchorCapacity, anchorShearDemand, hasShearReinforcement, "ASTM A36 Grade 36", "No", anchorTensionDemand, hasTensionReinforcement);

                // If we don't have a safe option (either there are no safe ones, or if it's a recycled object no safe ones were found in the new settings, begin to use any option we can
                double aDiameter = anchor.GetPropertyAsDouble(PropertyNameType.Diameter);
                // Higher tension capacity wins, and equal capacity is broken by larger diameter.
                // For example, two anchors at 1200 with diameters 0.375 and 0.5 leave the 0.5
                // anchor as the fallback.
                if (anchorInfo.TensionCapacity > tensionCapacityToBeat || (anchorInfo.TensionCapacity.Equals(tensionCapacityToBeat) && aDiameter > diameterToBeat))
                {
                    // This is the highest-capacity anchor we've yet discovered
                    tensionCapacityToBeat = anchorInfo.TensionCapacity;
                    diameterToBeat = aDiameter;
                    upToDateAnchor = new SeismicAnchorCollection() { Anchor = anchor, AnchorInfo = anchorInfo };
                }
                // A demand-to-capacity ratio at or below 1 means the anchor carries the load, so
                // it joins the passing list and clears isOverloaded.
                if (anchorInfo.DCR <= 1.0)
                {
                    isOverloaded = false;
                    safeSeismicAnchors.Add(new SeismicAnchorCollection() { Anchor = anchor, AnchorInfo = anchorInfo });
                }
            }
            // Ranks passing anchors by material cost plus labor minutes converted to hours times
            // each labor rate. For example, cost 5 with 30 field minutes at rate 80 and no shop
            // labor scores 5 + 0.5 × 80 = 45.
            SeismicAnchorCollection bestOption = safeSeismicAnchors.OrderBy(c => c.Anchor.Cost + (c.Anchor.FieldLabor / 60 * projectSettings.FieldLaborRate) + (c.Anchor.ShopLabor / 60 * projectSettings.ShopLaborRate)).FirstOrDefault();
            // When nothing passes, the strongest anchor is used and isOverloaded stays true, so
            // callers still receive an anchor.
            if (bestOption == null && upToDateAnchor != null)
            {
                bestOption = upToDateAnchor;
            }

            if (bestOption != null && bestOption.Anchor != null)
            {
                selectedAnchorComponent = bestOption.Anchor;
                anchorInfo = bestOption.AnchorInfo;
            }


            // The chosen component is turned into a family type, creating it if needed. If that
            // fails, InvalidElementId is returned even though selectedAnchorComponent is set.
            if (selectedAnchorComponent != null)
            {
                Element element = GetHangerComponentElement(document, selectedAnchorComponent);
                if (element != null)
                {
                    result = element.Id;
                }
            }

            return result;
        }

        /// <summary>
        /// Duplicates a family type under the given name, retrying once with a generated name. A
        /// null symbol or a blank name returns null without trying.
        /// </summary>
        internal static FamilySymbol DuplicateSymbol_Safe(FamilySymbol originalSymbol, string name)
        {
            if (originalSymbol == null || string.IsNullOrWhiteSpace(name)) { return null; }

            // The original name is captured only for use in the log messages.
            string _symbolName = originalSymbol?.Name ?? string.Empty;

            FamilySymbol fs = null;

            try
            {
                // A failed duplicate is logged and not rethrown, so execution falls through to the
                // retry with a generated name.
                fs = originalSymbol.Duplicate(name) as FamilySymbol;
            }
            catch (Exception ex)
            { BradeLia.Logging.Log.Instance.Error(ex, $"Could not duplicate symbol named: {_symbolName} with Name: {name}"); }

            if (fs == null)
            {
                // could not duplicate, may have had invalid name or something, so use next name
                string newName = string.Empty;
                try
                {
                    Document _doc = originalSymbol.Document;
                    // Collects the names of every existing type in the family, so the name builder
                    // can avoid them.
                    List<string> nameList = originalSymbol.Family?.GetFamilySymbolIds().Select(p => _doc.GetElement(p) as FamilySymbol).Select(p => p.Name).ToList() ?? new List<string>();
                    // Splits off the trailing digits: "Rod12" gives digits "12", base "Rod" and a
                    // digit length of 2, while "Clamp" gives base "Clamp" and a length of 0.
                    string digits = string.Join(string.Empty, name.Reverse().TakeWhile(c => char.IsDigit(c)).Reverse());
                    string baseName = name.Substring(0, name.Length - digits.Length);
                    newName = new BradeLia.Net.Utilities.NextNameBuilder(nameList)
                    {
                        BaseName = baseName,
                        TrailingDigitLength = digits.Length,
                        AlwaysAppendTrailingNumber = true
                    }.GetNextAvailableName();

                    // If this second attempt also fails, the error is logged and null is returned.
                    fs = originalSymbol.Duplicate(newName) as FamilySymbol;
                }
                catch (Exception ex)
                { BradeLia.Logging.Log.Instance.Error(ex, $"Could not duplicate symbol named: {_symbolName} with new Next Name: {newName}"); }
            }
            return fs;
        }

        /// <summary>
        /// Records two-way links as '|'-separated element id strings: the hanger id is appended to
        /// each supported straight, and the straights' ids are appended to the hanger.
        /// </summary>
        private void mapHangersToConnectedStraights(Element hanger, HangerDefinition hangerDefinition)
        {
            char delimiter = '|';
            // Flattens the connectables from every tier into one list before filtering.
            List<IConnectable> connectables = hangerDefinition.ConnectablesByTierDict.Values.SelectMany(c => c).ToList();
            List<Element> straights = new List<Element>();
            foreach (IConnectable connectable in connectables)
            {
                Element element = (connectable as ConnectableBase).Element;
                // Only elements that carry the Hangers parameter count as straights, which is why
                // the later write to that parameter has no null check.
                if (element.LookupParameter(ParameterName.Hangers) != null)
                {
                    straights.Add(element);
                }
            }

            foreach (Element straight in straights)
            {
                Parameter hangersParameter = straight.LookupParameter(ParameterName.Hangers);
                string hangerData = hangersParameter?.AsString();
                if (string.IsNullOrWhiteSpace(hangerData))
                {
                    // With no existing data, the string starts with the bare hanger id.
                    hangerData = hanger.Id.IntegerValue.ToString();
                }
                else
                {
                    // Existing data is kept, and the hanger id is appended; for example, "101"
                    // with hanger 205 becomes "101|205".
                    hangerData = $"{hangerData}{delimiter}{hanger.Id.IntegerValue}";
                }
                hangersParameter.SetParameterValueWithRetry(hangerData);
            }

            Parameter supportedStraightsParameter = hanger.LookupParameter(ParameterName.SupportedStraights);
            // Starts from the hanger's current value, so earlier links are preserved and new
            // straight ids are appended after them.
            string straightData = supportedStraightsParameter?.AsString();
            foreach (Element straight in straights)
            {
                if (string.IsNullOrWhiteSpace(straightData))
                {
                    straightData = straight.Id.IntegerValue.ToString();
                }
                else
                {
                    straightData = $"{straightData}{delimiter}{straight.Id.IntegerValue}";
                }
            }
            // Throws if the hanger lacks the SupportedStraights parameter, because it is used
            // without a null check.
            supportedStraightsParameter.SetParameterValueWithRetry(straightData);
        }


        /// <summary>
        /// Returns a double-support family name, or an empty string when none applies.
        /// </summary>
        public static void GetSingleHangerDoubleSupportFamilyInfo(ProjectSettings projectSettings, ConnectableBase connectable, out string familyName)
        {
            familyName = "";

            if (connectable.SystemType == SystemType.Duct)
            {
                // Round ducts get this family regardless of the strap rule. Other duct shapes, and
                // all non-duct systems, get the strap family only when UseStrap allows it.
                if ((connectable as DuctConnectable).DuctShape.Equals(DuctShape.Round))
                {
                    familyName = "BRATERIO DVS";
                }
                else if (projectSettings.SystemComponentRules.UseStrap(connectable))
                {
                    
                        familyName = "BRATERIO DST";
                    
                }
            }
            else if (projectSettings.SystemComponentRules.UseStrap(connectable))
            {
                familyName = "BRATERIO DST";
            }
        }


    }
}
