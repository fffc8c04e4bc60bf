/*
 * Keeps per-system tables of hanger spacing overrides for cable tray, conduit, duct and pipe, and
 * answers spacing queries for one connectable element at a time. GetHangerSpacingRules gives four
 * spacings from fixed fallbacks, then a numeric element parameter, then a table row matched by
 * material specification, then a global cap on straight spacing. ApplyHangerSpacingRule first sets
 * the caller's rule to type defaults for the element's fitting type, then replaces it with a
 * positive value from a row matched on material and size. ExtractOverrideValuesFromSettings fills
 * the conduit, duct and pipe lists with only the edited rows that differ from defaults read from
 * embedded spreadsheets. LoadDefaultsAndApplyOverrides goes the other way: it rebuilds the full
 * default list and puts the stored overrides back in place. The lists are shared state, so lookups
 * and the reverse merge see overrides only after extraction has run.
 */
namespace MelleVik.HELPERS.Reports.Models
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Data;
    using System.Collections.ObjectModel;
    using System;

    using EvteRex.Extensions;

    using MepSystems;
    using Common;
    using SydeNor.Excel;
    using MelleVik.HELPERS.Extensions;

    /// <summary>
    /// A new instance starts with all four lists empty, so every lookup falls back to type defaults
    /// until overrides are extracted into it.
    /// </summary>
    public class MaterialSpecificationSettings
    {
        #region constructors

        /// <summary>
        /// Getter-only, so the list objects stay the same for the life of the instance.
        /// ExtractOverrideValuesFromSettings changes their contents in place with Clear and Add,
        /// and any caller holding a reference sees those changes.
        /// </summary>
        public List<HangerSpacingRulesCableTray> CableTrayHangerSpacingRules { get; }

        public List<HangerSpacingRulesConduit> ConduitHangerSpacingRules { get; }

        public List<HangerSpacingRulesDuct> DuctHangerSpacingRules { get; }

        public List<HangerSpacingRulesPipe> PipeHangerSpacingRules { get; }

        public MaterialSpecificationSettings()
        {
            CableTrayHangerSpacingRules = new List<HangerSpacingRulesCableTray>();
            ConduitHangerSpacingRules = new List<HangerSpacingRulesConduit>();
            DuctHangerSpacingRules = new List<HangerSpacingRulesDuct>();
            PipeHangerSpacingRules = new List<HangerSpacingRulesPipe>();
        }

        #endregion

        #region business logic

        /// <summary>
        /// Each step can overwrite the one before it. With no connectable the result is the fixed
        /// values. A numeric HangerSpacingRule parameter sets straight, union and transition but
        /// leaves cap at 2. A non-empty material specification on one of the four system types then
        /// replaces all four values, and when no row matches, a default-constructed rule supplies
        /// them, which discards the parameter values. Example: a parameter of 10 and no material
        /// gives 10, 2, 10, 10.
        /// </summary>
        public void GetHangerSpacingRules(ConnectableBase connectable, out double dStraightSpacing, out double dCapSpacing, out double dUnionSpacing, out double dTransitionSpacing)
        {
            // Fallbacks returned unchanged for a null connectable, or when neither parameter is
            // present and no global cap applies.
            dStraightSpacing = 8.0;
            dCapSpacing = 2.0;
            dUnionSpacing = 8.0;
            dTransitionSpacing = 8.0;

            if (connectable != null)
            {
                // The "is double" test means a value stored under this key as an int or a string
                // is ignored rather than converted.
                if (connectable.ParameterDict.ContainsKey(ParameterName.HangerSpacingRule) && connectable.ParameterDict[ParameterName.HangerSpacingRule] is double)
                {
                    dStraightSpacing = (double)connectable.ParameterDict[ParameterName.HangerSpacingRule];
                    dUnionSpacing = dStraightSpacing;
                    dTransitionSpacing = dStraightSpacing;
                }

                // The value must be a non-empty string. Any other type stored under the key skips
                // the table lookup entirely.
                if (connectable.ParameterDict.ContainsKey(ParameterName.MaterialSpecification) && connectable.ParameterDict[ParameterName.MaterialSpecification] is string && !string.IsNullOrEmpty(connectable.ParameterDict[ParameterName.MaterialSpecification].ToString()))
                {
                    string sMaterialSpecification = connectable.ParameterDict[ParameterName.MaterialSpecification].ToString();

                    // A system type outside the four cases keeps the values set by the earlier
                    // steps.
                    switch (connectable.SystemType)
                    {
                        case SystemType.CableTray:
                            {
                                // Uses exact, case-sensitive string equality on Material only;
                                // when several rows share a material, the first one wins.
                                HangerSpacingRulesCableTray hangerSpacingRules = CableTrayHangerSpacingRules.Where(x => x.Material.Equals(sMaterialSpecification)).FirstOrDefault();
                                // A missing row is replaced by a new instance, so the type's own
                                // defaults overwrite any values taken from the HangerSpacingRule
                                // parameter.
                                if (hangerSpacingRules == null) hangerSpacingRules = new HangerSpacingRulesCableTray();

                                dStraightSpacing = hangerSpacingRules.Straight;
                                // For cable trays the cap spacing is taken from the horizontal
                                // bend value.
                                dCapSpacing = hangerSpacingRules.HorizontalBend;
                                dUnionSpacing = hangerSpacingRules.Union;
                                dTransitionSpacing = hangerSpacingRules.Transition;
                            }
                            break;
                        case SystemType.Conduit:
                            {
                                HangerSpacingRulesConduit hangerSpacingRules = ConduitHangerSpacingRules.Where(x => x.Material.Equals(sMaterialSpecification)).FirstOrDefault();
                                if (hangerSpacingRules == null) hangerSpacingRules = new HangerSpacingRulesConduit();

                                dStraightSpacing = hangerSpacingRules.Straight;
                                dCapSpacing = hangerSpacingRules.Bend;
                                dUnionSpacing = hangerSpacingRules.Union;
                                // For conduit the transition spacing is taken from the Union
                                // value.
                                dTransitionSpacing = hangerSpacingRules.Union;
                            }
                            break;
                        case SystemType.Duct:
                            {
                                HangerSpacingRulesDuct hangerSpacingRules = null;

                                // The specification must split on single spaces into exactly two
                                // tokens, material then gauge. "Galvanized 26" matches Material
                                // "Galvanized" and Size "26". "Stainless Steel 20" gives three
                                // tokens and falls to the defaults. CrossSection is not compared
                                // here, so the first row with that material and gauge wins,
                                // whatever its cross section.
                                var split = sMaterialSpecification.Split(new char[] { ' ' });
                                switch (split.Length)
                                {
                                    case 2:
                                        string material = split[0];
                                        string gauge = split[1];

                                        hangerSpacingRules = DuctHangerSpacingRules.Where(x => x.Material.Equals(material) && x.Size.Equals(gauge)).FirstOrDefault();
                                        break;
                                    default:
                                        break;
                                }

                                if (hangerSpacingRules == null) hangerSpacingRules = new HangerSpacingRulesDuct();

                                dStraightSpacing = hangerSpacingRules.Straight;
                                dCapSpacing = hangerSpacingRules.Cap;
                                dUnionSpacing = hangerSpacingRules.Union;
                                dTransitionSpacing = hangerSpacingRules.Transition;
                            }
                            break;
                        case SystemType.Pipe:
                            {
                                HangerSpacingRulesPipe hangerSpacingRules = PipeHangerSpacingRules.Where(x => x.Material.Equals(sMaterialSpecification)).FirstOrDefault();
                                if (hangerSpacingRules == null) hangerSpacingRules = new HangerSpacingRulesPipe();

                                dStraightSpacing = hangerSpacingRules.Straight;
                                dCapSpacing = hangerSpacingRules.Cap;
                                dUnionSpacing = hangerSpacingRules.Union;
                                dTransitionSpacing = hangerSpacingRules.Transition;
                            }
                            break;
                        default:
                            break;
                    }
                }
            }

            // A global override above 0.1 only lowers the straight spacing and never raises it;
            // cap, union and transition are left alone. With straight 8, an override of 6 gives 6
            // and an override of 10 keeps 8. Zero or anything up to 0.1 turns the cap off.
            if (ConnectableBaseExtensions.HangerSpacingOverride > 0.1)
            {

                if (dStraightSpacing > ConnectableBaseExtensions.HangerSpacingOverride)
                    dStraightSpacing = ConnectableBaseExtensions.HangerSpacingOverride;

            }
        }

        /// <summary>
        /// If the connectable, its element or its system type is missing or invalid, the method
        /// returns early and leaves rule exactly as passed in. Otherwise the first switch
        /// overwrites rule with the type default for the fitting type, and fitting types not listed
        /// keep the incoming value. The second switch then replaces rule only with a positive value
        /// from a matching table row.
        /// </summary>
        public void ApplyHangerSpacingRule(ConnectableBase connectable, ref double rule)
        {
            if (connectable == null || connectable.Element == null || !connectable.Element.IsValidObject || connectable.SystemType == SystemType.Unknown)
                return;

            // Sentinel value: the result reaches rule only if a matched row supplies a value above
            // zero. A row value of 0, a missing row or an unlisted fitting type therefore all
            // leave the type default in place.
            double result = -1.0;

            switch (connectable.SystemType)
            {
                case SystemType.CableTray:
                    {
                        // Defaults come from a freshly constructed rule object, not from the
                        // override list, so this stage ignores any stored overrides.
                        HangerSpacingRulesCableTray defaults = new HangerSpacingRulesCableTray();

                        switch (connectable.FittingType)
                        {
                            case FittingType.Straight: rule = defaults.Straight; break;
                            case FittingType.Elbow:
                            case FittingType.Bend:
                            case FittingType.HorizontalBend: rule = defaults.HorizontalBend; break;
                            case FittingType.Tee: rule = defaults.Tee; break;
                            case FittingType.Cross: rule = defaults.Cross; break;
                            case FittingType.Transition: rule = defaults.Transition; break;
                            case FittingType.Union: rule = defaults.Union; break;
                            case FittingType.VerticalInsideBend:
                            case FittingType.VerticalOutsideBend: rule = defaults.VerticalBend; break;
                            default:
                                break;
                        }
                    }
                    break;
                case SystemType.Conduit:
                    {
                        HangerSpacingRulesConduit defaults = new HangerSpacingRulesConduit();

                        switch (connectable.FittingType)
                        {
                            case FittingType.Straight: rule = defaults.Straight; break;
                            case FittingType.Elbow:
                            case FittingType.Bend:
                            case FittingType.HorizontalBend: rule = defaults.Bend; break;
                            case FittingType.Union: rule = defaults.Union; break;
                            // Flange and Junction are listed with default, so for conduit they
                            // keep whatever value the caller passed in.
                            case FittingType.Flange:
                            case FittingType.Junction:
                            default:
                                break;
                        }
                    }
                    break;
                case SystemType.Duct:
                    {
                        HangerSpacingRulesDuct defaults = new HangerSpacingRulesDuct();

                        switch (connectable.FittingType)
                        {
                            case FittingType.Straight: rule = defaults.Straight; break;
                            case FittingType.Elbow:
                            case FittingType.Bend:
                            case FittingType.HorizontalBend: rule = defaults.Elbow; break;
                            case FittingType.Cap: rule = defaults.Cap; break;
                            case FittingType.Cross: rule = defaults.Cross; break;
                            case FittingType.Junction: rule = defaults.Junction; break;
                            case FittingType.Tap: rule = defaults.Tap; break;
                            case FittingType.Transition: rule = defaults.Transition; break;
                            case FittingType.Union: rule = defaults.Union; break;
                            default:
                                break;
                        }
                    }
                    break;
                case SystemType.Pipe:
                    {
                        HangerSpacingRulesPipe defaults = new HangerSpacingRulesPipe();

                        switch (connectable.FittingType)
                        {
                            case FittingType.Straight: rule = defaults.Straight; break;
                            case FittingType.Elbow:
                            case FittingType.Bend:
                            case FittingType.HorizontalBend: rule = defaults.Elbow; break;
                            case FittingType.Cap: rule = defaults.Cap; break;
                            case FittingType.Cross: rule = defaults.Cross; break;
                            case FittingType.Junction: rule = defaults.Junction; break;
                            case FittingType.Tap: rule = defaults.Tap; break;
                            case FittingType.Transition: rule = defaults.Transition; break;
                            case FittingType.Union: rule = defaults.Union; break;
                            default:
                                break;
                        }
                    }
                    break;
                default:
                    break;
            }

            string material = string.Empty;
            // Material is read from the element's parameters, not from ParameterDict as in
            // GetHangerSpacingRules, so the two methods can see different material strings for the
            // same element.
            ParameterHelper.LookupParameterValue(connectable.Element, ParameterName.MaterialSpecification, true, out material);

            // With no material the caller keeps the type default set by the first switch.
            if (string.IsNullOrEmpty(material))
                return;

            string size = string.Empty;

            switch (connectable.SystemType)
            {
                case SystemType.CableTray:
                    {
                        // Cable tray rows are matched on material plus width and height, each
                        // within Tolerance.Length, instead of on a size string.
                        HangerSpacingRulesCableTray entry = CableTrayHangerSpacingRules.FirstOrDefault(x => x.Material.Equals(material) && Math.Abs(x.Width - connectable.Width) < Tolerance.Length && Math.Abs(x.Height - connectable.Height) < Tolerance.Length);

                        if (entry != null)
                        {
                            switch (connectable.FittingType)
                            {
                                case FittingType.Straight: result = entry.Straight; break;
                                case FittingType.Elbow:
                                case FittingType.Bend:
                                case FittingType.HorizontalBend: result = entry.HorizontalBend; break;
                                case FittingType.Tee: result = entry.Tee; break;
                                case FittingType.Cross: result = entry.Cross; break;
                                case FittingType.Transition: result = entry.Transition; break;
                                case FittingType.Union: result = entry.Union; break;
                                case FittingType.VerticalInsideBend:
                                case FittingType.VerticalOutsideBend: result = entry.VerticalBend; break;
                                default:
                                    break;
                            }
                        }
                    }
                    break;
                case SystemType.Conduit:
                    {
                        // The size key is the trade size times 12, formatted with two decimals;
                        // for example 0.0625 becomes "0.75". Rows match only on exact string
                        // equality, so this format has to stay in step with the "F2" format used
                        // when defaults are loaded. Both sides use the current culture's decimal
                        // separator.
                        size = (connectable.TradeSize * 12.0).ToString("F2");
                        HangerSpacingRulesConduit entry = ConduitHangerSpacingRules.FirstOrDefault(x => x.Material.Equals(material) && x.Size.Equals(size));

                        if (entry != null)
                        {
                            switch (connectable.FittingType)
                            {
                                case FittingType.Straight: result = entry.Straight; break;
                                case FittingType.Elbow:
                                case FittingType.Bend:
                                case FittingType.HorizontalBend: result = entry.Bend; break;
                                case FittingType.Union: result = entry.Union; break;
                                case FittingType.Flange:
                                case FittingType.Junction:
                                default:
                                    break;
                            }
                        }
                    }
                    break;
                case SystemType.Duct:
                    {
                        SystemType systemType;
                        FittingType fittingType;
                        bool bHasExplicitlyDefinedSize;
                        string sFamily;
                        // Only sFamily is used from this call. Family names are reduced to the
                        // three cross-section names that the duct defaults are loaded under. Other
                        // names are left as they are, so only a row with that exact cross section
                        // could match.
                        SystemMappingManager.DetermineSystemMappingLookupsForElement(connectable.Element, out systemType, out sFamily, out fittingType, out bHasExplicitlyDefinedSize);
                        if (sFamily.Contains("Rectangular")) sFamily = "Rectangular";
                        else if (sFamily.Contains("Round")) sFamily = "Round";
                        else if (sFamily.Contains("Oval")) sFamily = "Oval";

                        // Unlike GetHangerSpacingRules, this splits at the last space, so
                        // multi-word materials work: "Stainless Steel 20" gives material
                        // "Stainless Steel" and size "20". With no space the index is -1, and both
                        // materialName and size become the whole string.
                        int nSpaceIndex = material.LastIndexOf(" ");
                        string materialName = nSpaceIndex >= 0 ? material.Substring(0, nSpaceIndex) : material;
                        size = material.Substring(nSpaceIndex + 1);

                        HangerSpacingRulesDuct entry = DuctHangerSpacingRules.FirstOrDefault(x => x.CrossSection.Equals(sFamily) && x.Material.Equals(materialName) && x.Size.Equals(size));

                        if (entry != null)
                        {
                            switch (connectable.FittingType)
                            {
                                case FittingType.Straight: result = entry.Straight; break;
                                case FittingType.Elbow:
                                case FittingType.Bend:
                                case FittingType.HorizontalBend: result = entry.Elbow; break;
                                case FittingType.Cap: result = entry.Cap; break;
                                case FittingType.Cross: result = entry.Cross; break;
                                case FittingType.Junction: result = entry.Junction; break;
                                case FittingType.Tap: result = entry.Tap; break;
                                case FittingType.Transition: result = entry.Transition; break;
                                case FittingType.Union: result = entry.Union; break;
                                default:
                                    break;
                            }
                        }
                    }
                    break;
                case SystemType.Pipe:
                    {
                        size = (connectable.TradeSize * 12.0).ToString("F2");
                        HangerSpacingRulesPipe entry = PipeHangerSpacingRules.FirstOrDefault(x => x.Material.Equals(material) && x.Size.Equals(size));

                        if (entry != null)
                        {
                            switch (connectable.FittingType)
                            {
                                case FittingType.Straight: result = entry.Straight; break;
                                case FittingType.Elbow:
                                case FittingType.Bend:
                                case FittingType.HorizontalBend: result = entry.Elbow; break;
                                case FittingType.Cap: result = entry.Cap; break;
                                case FittingType.Cross: result = entry.Cross; break;
                                case FittingType.Junction: result = entry.Junction; break;
                                case FittingType.Tap: result = entry.Tap; break;
                                case FittingType.Transition: result = entry.Transition; break;
                                case FittingType.Union: result = entry.Union; break;
                                default:
                                    break;
                            }
                        }
                    }
                    break;
                default:
                    break;
            }

            // Only a positive table value replaces the default; see the sentinel above.
            if (result > 0.0)
                rule = result;
        }

        /// <summary>
        /// Clears the conduit, duct and pipe lists and leaves the cable tray list untouched. It
        /// keeps each incoming row that either has no default with the same key or differs from
        /// that default according to Matches. Rows are added by reference, not copied, and
        /// duplicate keys in the input are each kept.
        /// </summary>
        public void ExtractOverrideValuesFromSettings(ObservableCollection<HangerSpacingRulesConduit> conduit, ObservableCollection<HangerSpacingRulesDuct> duct, ObservableCollection<HangerSpacingRulesPipe> pipe)
        {
            ConduitHangerSpacingRules.Clear();
            DuctHangerSpacingRules.Clear();
            PipeHangerSpacingRules.Clear();

            // Defaults load into new local collections, so the caller's collections are only read,
            // never changed.
            ObservableCollection<HangerSpacingRulesConduit> hangerSpacingRulesConduitDefaults = new ObservableCollection<HangerSpacingRulesConduit>();
            ObservableCollection<HangerSpacingRulesDuct> hangerSpacingRulesDuctDefaults = new ObservableCollection<HangerSpacingRulesDuct>();
            ObservableCollection<HangerSpacingRulesPipe> hangerSpacingRulesPipeDefaults = new ObservableCollection<HangerSpacingRulesPipe>();

            LoadDefaults(hangerSpacingRulesConduitDefaults);
            LoadDefaults(hangerSpacingRulesDuctDefaults);
            LoadDefaults(hangerSpacingRulesPipeDefaults);

            foreach (HangerSpacingRulesConduit entry in conduit)
            {
                // Conduit and pipe rows are keyed by material and size; duct rows also include
                // cross section.
                HangerSpacingRulesConduit defaultEntry = hangerSpacingRulesConduitDefaults.FirstOrDefault(x => x.Material.Equals(entry.Material) && x.Size.Equals(entry.Size));

                if (defaultEntry != null)
                {

                    if (!defaultEntry.Matches(entry))
                        ConduitHangerSpacingRules.Add(entry);

                }
                else
                {
                    // Rows with no default counterpart are kept as added entries.
                    ConduitHangerSpacingRules.Add(entry);
                }
            }

            foreach (HangerSpacingRulesDuct entry in duct)
            {
                HangerSpacingRulesDuct defaultEntry = hangerSpacingRulesDuctDefaults.FirstOrDefault(x => x.CrossSection.Equals(entry.CrossSection) && x.Material.Equals(entry.Material) && x.Size.Equals(entry.Size));

                if (defaultEntry != null)
                {

                    if (!defaultEntry.Matches(entry))
                        DuctHangerSpacingRules.Add(entry);

                }
                else
                {
                    DuctHangerSpacingRules.Add(entry);
                }
            }

            foreach (HangerSpacingRulesPipe entry in pipe)
            {
                HangerSpacingRulesPipe defaultEntry = hangerSpacingRulesPipeDefaults.FirstOrDefault(x => x.Material.Equals(entry.Material) && x.Size.Equals(entry.Size));

                if (defaultEntry != null)
                {

                    if (!defaultEntry.Matches(entry))
                        PipeHangerSpacingRules.Add(entry);

                }
                else
                {
                    PipeHangerSpacingRules.Add(entry);
                }
            }
        }

        /// <summary>
        /// Reads the "Straight" sheet of the named conduit workbook and makes one row per
        /// spreadsheet row with a positive "Inputs" value. Only Material and Size are set, so
        /// spacing values come from the type's constructor. For example, 0.5 gives Size "0.50". A
        /// missing resource adds nothing.
        /// </summary>
        private static void LoadDefaultsConduitHelper(string name, ObservableCollection<HangerSpacingRulesConduit> conduit)
        {
            EmbeddedResource embeddedResource = EmbeddedResource.GetResourceByName(@"BIM_Resources_HW.Resources.ReferenceFiles.Systems.Conduit." + name + @".xlsx");

            if (embeddedResource != null)
            {
                List<Dictionary<string, object>> data = ExcelHelper.ExportSheetByName(embeddedResource, "Straight");

                foreach (Dictionary<string, object> dKeyPair in data)
                {
                    double dTemp = 0.0;

                    foreach (KeyValuePair<string, object> dObject in dKeyPair)
                    {
                        if (dObject.Key == "Inputs")
                        {
                            // A failed parse sets dTemp to 0, so the row is skipped by the
                            // positive check below.
                            double.TryParse(dObject.Value.ToString(), out dTemp);
                        }
                    }

                    if (dTemp > 0)
                    {
                        HangerSpacingRulesConduit entry = new HangerSpacingRulesConduit
                        {
                            Material = name,
                            Size = dTemp.ToString("F2")
                        };

                        conduit.Add(entry);
                    }
                }
            }
        }

        /// <summary>
        /// Clears the collection, then appends the seven workbooks in this fixed order. That order
        /// sets the positions that LoadDefaultsAndApplyOverrides keeps when it swaps rows.
        /// </summary>
        private static void LoadDefaults(ObservableCollection<HangerSpacingRulesConduit> conduit)
        {
            conduit.Clear();

            LoadDefaultsConduitHelper("ALRMC", conduit);
            LoadDefaultsConduitHelper("EMT", conduit);
            LoadDefaultsConduitHelper("IMC", conduit);
            LoadDefaultsConduitHelper("PVCR40", conduit);
            LoadDefaultsConduitHelper("PVCR80", conduit);
            LoadDefaultsConduitHelper("RMC", conduit);
            LoadDefaultsConduitHelper("SSRMC", conduit);
        }

        /// <summary>
        /// Reads the "SheetMetal" sheet of a duct workbook. Each row needs both a non-empty
        /// Material and Gauge, and its CrossSection is the workbook name, which is the same name
        /// ApplyHangerSpacingRule reduces family names to.
        /// </summary>
        private static void LoadDefaultsDuctHelper(string name, ObservableCollection<HangerSpacingRulesDuct> duct)
        {
            EmbeddedResource embeddedResource = EmbeddedResource.GetResourceByName(@"BIM_Resources_HW.Resources.ReferenceFiles.Systems.Duct." + name + @".xlsx");

            if (embeddedResource != null)
            {
                List<Dictionary<string, object>> data = ExcelHelper.ExportSheetByName(embeddedResource, "SheetMetal");

                foreach (Dictionary<string, object> dKeyPair in data)
                {
                    string sMaterial = "";
                    string sGauge = "";

                    foreach (KeyValuePair<string, object> dObject in dKeyPair)
                    {
                        switch (dObject.Key)
                        {
                            case "Material":
                                sMaterial = dObject.Value.ToString();
                                break;
                            case "Gauge":
                                sGauge = dObject.Value.ToString();
                                break;
                            default:
                                break;
                        }

                    }

                    // Rows missing either column are dropped, so a gauge without a material never
                    // becomes a key.
                    if (!string.IsNullOrEmpty(sMaterial) && !string.IsNullOrEmpty(sGauge))
                    {
                        HangerSpacingRulesDuct entry = new HangerSpacingRulesDuct
                        {
                            CrossSection = name,
                            Material = sMaterial,
                            Size = sGauge
                        };

                        duct.Add(entry);
                    }
                }
            }
        }

        /// <summary>
        /// One workbook per cross section; appended in this order after the clear.
        /// </summary>
        private static void LoadDefaults(ObservableCollection<HangerSpacingRulesDuct> duct)
        {
            duct.Clear();

            LoadDefaultsDuctHelper("Rectangular", duct);
            LoadDefaultsDuctHelper("Round", duct);
            LoadDefaultsDuctHelper("Oval", duct);
        }

        private static void LoadDefaultsPipeHelper(string name, ObservableCollection<HangerSpacingRulesPipe> pipe)
        {
            EmbeddedResource embeddedResource = EmbeddedResource.GetResourceByName(@"BIM_Resources_HW.Resources.ReferenceFiles.Systems.Pipe." + name + @".xlsx");

            if (embeddedResource != null)
            {
                List<Dictionary<string, object>> data = ExcelHelper.ExportSheetByName(embeddedResource, "Straight");

                foreach (Dictionary<string, object> dKeyPair in data)
                {
                    double dTemp = 0.0;

                    foreach (KeyValuePair<string, object> dObject in dKeyPair)
                    {
                        if (dObject.Key == "Inputs")
                        {
                            double.TryParse(dObject.Value.ToString(), out dTemp);
                        }
                    }

                    if (dTemp > 0)
                    {
                        HangerSpacingRulesPipe entry = new HangerSpacingRulesPipe
                        {
                            Material = name,
                            Size = dTemp.ToString("F2")
                        };

                        pipe.Add(entry);
                    }
                }

            }
        }

        /// <summary>
        /// Pipe workbooks are named by SystemMappingManager.PipeLibraryNames, one per name, in the
        /// order it returns them; missing resources add nothing.
        /// </summary>
        private static void LoadDefaults(ObservableCollection<HangerSpacingRulesPipe> pipe)
        {
            pipe.Clear();

            foreach (string sFileName in SystemMappingManager.PipeLibraryNames())
            {
                LoadDefaultsPipeHelper(sFileName, pipe);
            }
        }

        /// <summary>
        /// Rebuilds the caller's collection from defaults, then swaps each stored override into the
        /// index of the default row with the same material and size. Order is kept. Overrides whose
        /// key has no default row are not inserted, so added rows kept by the extract method do not
        /// appear here.
        /// </summary>
        public void LoadDefaultsAndApplyOverrides(ObservableCollection<HangerSpacingRulesConduit> conduit)
        {
            LoadDefaults(conduit);

            foreach (HangerSpacingRulesConduit entry in ConduitHangerSpacingRules)
            {
                HangerSpacingRulesConduit replacementEntry = conduit.FirstOrDefault(x => x.Material.Equals(entry.Material) && x.Size.Equals(entry.Size));

                if (replacementEntry != null)
                {
                    // RemoveAt followed by Insert at the same index puts the override exactly
                    // where the default was, at the cost of two change notifications instead of
                    // one.
                    int nIndex = conduit.IndexOf(replacementEntry);
                    conduit.RemoveAt(nIndex);
                    conduit.Insert(nIndex, entry);
                }
            }
        }

        /// <summary>
        /// Same merge as the conduit overload, except that rows are also keyed by cross section.
        /// </summary>
        public void LoadDefaultsAndApplyOverrides(ObservableCollection<HangerSpacingRulesDuct> duct)
        {
            LoadDefaults(duct);
            
            foreach (HangerSpacingRulesDuct entry in DuctHangerSpacingRules)
            {
                HangerSpacingRulesDuct replacementEntry = duct.FirstOrDefault(x => x.CrossSection.Equals(entry.CrossSection) && x.Material.Equals(entry.Material) && x.Size.Equals(entry.Size));

                if (replacementEntry != null)
                {
                    int nIndex = duct.IndexOf(replacementEntry);
                    duct.RemoveAt(nIndex);
                    duct.Insert(nIndex, entry);
                }
            }
        }

        /// <summary>
        /// Same merge as the conduit overload, over the default list built from the pipe library
        /// names.
        /// </summary>
        public void LoadDefaultsAndApplyOverrides(ObservableCollection<HangerSpacingRulesPipe> pipe)
        {
            LoadDefaults(pipe);

            foreach (HangerSpacingRulesPipe entry in PipeHangerSpacingRules)
            {
                HangerSpacingRulesPipe replacementEntry = pipe.FirstOrDefault(x => x.Material.Equals(entry.Material) && x.Size.Equals(entry.Size));

                if (replacementEntry != null)
                {
                    int nIndex = pipe.IndexOf(replacementEntry);
                    pipe.RemoveAt(nIndex);
                    pipe.Insert(nIndex, entry);
                }
            }
        }

        #endregion
    }
}
