/*
 * Cached readers for parameters of a ConnectableBase. Each getter first checks
 * connectable.ParameterDict; on a miss it looks the parameter up on the element, throws if it is
 * not defined, calls SystemParameterDefinition.SetAllSharedParameters when the value is missing
 * (or, for most numeric ones, zero), and then caches what parameter.AsDouble() or AsString()
 * returns after that call. Cached numbers are read back through ToString and double.TryParse, so
 * an entry that does not parse yields 0. The seismic getters return 0 without touching the cache
 * when the project's seismic calculations are off. Hanger spacing can be capped by a static
 * override, and GetApparentTradeSize converts sizes from feet to inches by system type.
 */
using System;
using System.Linq;
using Autodesk.Revit.DB;
using MelleVik.Common;
using MelleVik.MepSystems;
using MelleVik.HELPERS.Reports;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.HELPERS.Reports.ParameterDefinitions;

namespace MelleVik.HELPERS.Extensions
{
    internal static class ConnectableBaseExtensions
    {
        /// <summary>
        /// Once cached, the value is reused for this connectable, so later calls skip the element
        /// lookup even if the model parameter changes.
        /// </summary>
        public static double GetFillWeight(this ConnectableBase connectable)
        {
            if (!connectable.ParameterDict.ContainsKey(ParameterName.FillWeight))
            {
                var parameter = ParameterHelper.LookupParameter(connectable.Element, ParameterName.FillWeight, true);

                if (parameter == null)
                {
                    throw new System.Exception(string.Format("The \"{0}\" parameter has not been defined.", ParameterName.FillWeight));
                }

                // Zero is treated like a missing value, so a fill weight that really is 0 triggers
                // SetAllSharedParameters on every uncached read.
                if (!parameter.HasValue || parameter.AsDouble().Equals(0))
                {
                    SystemParameterDefinition.SetAllSharedParameters(connectable);
                }

                connectable.ParameterDict.Add(ParameterName.FillWeight, parameter.AsDouble());
            }

            double value = 0.0;
            // The stored double is formatted to a string and parsed back with the current culture;
            // if parsing fails, value stays 0.
            double.TryParse(connectable.ParameterDict[ParameterName.FillWeight].ToString(), out value);

            return value;
        }

        /// <summary>
        /// Static, so one override applies to every connectable for the life of the process; 0
        /// means no override.
        /// </summary>
        private static double _HangerSpacingOverride = 0; // feet

        public static double HangerSpacingOverride
        {
            get { return _HangerSpacingOverride; }
            set
            {
                // Anything below 1, negatives included, clears the override: setting 0.5 stores 0,
                // setting 4 stores 4.
                if(value < 1)
                {
                    _HangerSpacingOverride = 0;
                }
                else
                {
                    _HangerSpacingOverride = value;
                }
            }
        }

        public static double GetHangerSpacingRule(this ConnectableBase connectable)
        {
            if (!connectable.ParameterDict.ContainsKey(ParameterName.HangerSpacingRule))
            {
                var parameter = ParameterHelper.LookupParameter(connectable.Element, ParameterName.HangerSpacingRule, true);

                if (parameter == null)
                {
                    throw new System.Exception(string.Format("The \"{0}\" parameter has not been defined.", ParameterName.HangerSpacingRule));
                }

                // Unlike the weight getters, only a missing value triggers SetAllSharedParameters
                // here; a stored 0 is cached as is.
                if (!parameter.HasValue)
                {
                    SystemParameterDefinition.SetAllSharedParameters(connectable);
                }

                connectable.ParameterDict.Add(ParameterName.HangerSpacingRule, parameter.AsDouble());
            }

            double value = 0.0;
            double.TryParse(connectable.ParameterDict[ParameterName.HangerSpacingRule].ToString(), out value);

            // The override can only lower the result: a rule of 10 with an override of 6 returns
            // 6, a rule of 5 returns 5. The cache keeps the unclamped rule.
            if (HangerSpacingOverride >= 1 && value > HangerSpacingOverride)
            {
                return HangerSpacingOverride;
            }

            return value;
        }

        /// <summary>
        /// A missing value caches an empty string and does not call SetAllSharedParameters; a null
        /// cached entry, for example from AsString, is returned as an empty string.
        /// </summary>
        public static string GetMaterialSpecification(this ConnectableBase connectable)
        {
            if (!connectable.ParameterDict.ContainsKey(ParameterName.MaterialSpecification))
            {
                var parameter = ParameterHelper.LookupParameter(connectable.Element, ParameterName.MaterialSpecification, true);

                if (parameter == null)
                {
                    throw new System.Exception(string.Format("The \"{0}\" parameter has not been defined.", ParameterName.MaterialSpecification));
                }

                if (!parameter.HasValue)
                {
                    connectable.ParameterDict.Add(ParameterName.MaterialSpecification, "");
                }
                else
                {
                    connectable.ParameterDict.Add(ParameterName.MaterialSpecification, parameter.AsString());
                }
            }

            var materialSpecification = connectable.ParameterDict[ParameterName.MaterialSpecification];
            if (materialSpecification == null)
            {
                return string.Empty;
            }

            return connectable.ParameterDict[ParameterName.MaterialSpecification].ToString();
        }

        public static double GetPartWeight(this ConnectableBase connectable)
        {
            if (!connectable.ParameterDict.ContainsKey(ParameterName.PartWeight))
            {
                var parameter = ParameterHelper.LookupParameter(connectable.Element, ParameterName.PartWeight, true);

                if (parameter == null)
                {
                    throw new System.Exception(string.Format("The \"{0}\" parameter has not been defined.", ParameterName.PartWeight));
                }

                // Same pattern as GetFillWeight: a missing or zero part weight calls
                // SetAllSharedParameters before the value is cached.
                if (!parameter.HasValue || parameter.AsDouble().Equals(0))
                {
                    SystemParameterDefinition.SetAllSharedParameters(connectable);
                }

                connectable.ParameterDict.Add(ParameterName.PartWeight, parameter.AsDouble());
            }

            double value = 0.0;
            double.TryParse(connectable.ParameterDict[ParameterName.PartWeight].ToString(), out value);

            return value;
        }

        public static double GetSeismicComponentAmplificationFactor(this ConnectableBase connectable)
        {
            double value = 0;

            // With seismic calculations off, the method returns 0 without any lookup, so an
            // undefined parameter does not throw; a value cached earlier is ignored while the
            // setting stays off.
            if (ProjectSettings.Instance(connectable.Element.Document).IsEnableSeismicCalculations)
            {
                if (!connectable.ParameterDict.ContainsKey(ParameterName.SeismicAmplificationFactor))
                {
                    var parameter = ParameterHelper.LookupParameter(connectable.Element, ParameterName.SeismicAmplificationFactor, true);

                    if (parameter == null)
                    {
                        throw new System.Exception(string.Format("The \"{0}\" parameter has not been defined.", ParameterName.SeismicAmplificationFactor));
                    }

                    if (!parameter.HasValue || parameter.AsDouble().Equals(0))
                    {
                        SystemParameterDefinition.SetAllSharedParameters(connectable);
                    }

                    connectable.ParameterDict.Add(ParameterName.SeismicAmplificationFactor, parameter.AsDouble());
                }

                double.TryParse(connectable.ParameterDict[ParameterName.SeismicAmplificationFactor].ToString(), out value);
            }

            return value;
        }

        public static double GetSeismicComponentImportanceFactor(this ConnectableBase connectable)
        {
            double value = 0;

            // Same gating and caching as the amplification factor.
            if (ProjectSettings.Instance(connectable.Element.Document).IsEnableSeismicCalculations)
            {
                if (!connectable.ParameterDict.ContainsKey(ParameterName.SeismicImportanceFactor))
                {
                    var parameter = ParameterHelper.LookupParameter(connectable.Element, ParameterName.SeismicImportanceFactor, true);

                    if (parameter == null)
                    {
                        throw new System.Exception(string.Format("The \"{0}\" parameter has not been defined.", ParameterName.SeismicImportanceFactor));
                    }

                    if (!parameter.HasValue || parameter.AsDouble().Equals(0))
                    {
                        SystemParameterDefinition.SetAllSharedParameters(connectable);
                    }

                    connectable.ParameterDict.Add(ParameterName.SeismicImportanceFactor, parameter.AsDouble());
                }

                double.TryParse(connectable.ParameterDict[ParameterName.SeismicImportanceFactor].ToString(), out value);
            }

            return value;
        }

        public static double GetSeismicOverstrengthFactor(this ConnectableBase connectable)
        {
            double value = 0;

            // Same gating and caching as the amplification factor.
            if (ProjectSettings.Instance(connectable.Element.Document).IsEnableSeismicCalculations)
            {
                if (!connectable.ParameterDict.ContainsKey(ParameterName.SeismicOverstrengthFactor))
                {
                    var parameter = ParameterHelper.LookupParameter(connectable.Element, ParameterName.SeismicOverstrengthFactor, true);

                    if (parameter == null)
                    {
                        throw new System.Exception(string.Format("The \"{0}\" parameter has not been defined.", ParameterName.SeismicOverstrengthFactor));
                    }

                    if (!parameter.HasValue || parameter.AsDouble().Equals(0))
                    {
                        SystemParameterDefinition.SetAllSharedParameters(connectable);
                    }

                    connectable.ParameterDict.Add(ParameterName.SeismicOverstrengthFactor, parameter.AsDouble());
                }

                double.TryParse(connectable.ParameterDict[ParameterName.SeismicOverstrengthFactor].ToString(), out value);
            }

            return value;
        }

        public static double GetSeismicResponseModificationFactor(this ConnectableBase connectable)
        {
            double value = 0;

            // Same gating and caching as the amplification factor.
            if (ProjectSettings.Instance(connectable.Element.Document).IsEnableSeismicCalculations)
            {
                if (!connectable.ParameterDict.ContainsKey(ParameterName.SeismicResponseModificationFactor))
                {
                    var parameter = ParameterHelper.LookupParameter(connectable.Element, ParameterName.SeismicResponseModificationFactor, true);

                    if (parameter == null)
                    {
                        throw new System.Exception(string.Format("The \"{0}\" parameter has not been defined.", ParameterName.SeismicResponseModificationFactor));
                    }

                    if (!parameter.HasValue || parameter.AsDouble().Equals(0))
                    {
                        SystemParameterDefinition.SetAllSharedParameters(connectable);
                    }

                    connectable.ParameterDict.Add(ParameterName.SeismicResponseModificationFactor, parameter.AsDouble());
                }

                double.TryParse(connectable.ParameterDict[ParameterName.SeismicResponseModificationFactor].ToString(), out value);
            }

            return value;
        }

        public static double GetTotalWeight(this ConnectableBase connectable)
        {
            if (!connectable.ParameterDict.ContainsKey(ParameterName.TotalWeight))
            {
                var parameter = ParameterHelper.LookupParameter(connectable.Element, ParameterName.TotalWeight, true);
                if (parameter == null)
                {
                    throw new System.Exception(string.Format("The \"{0}\" parameter has not been defined.", ParameterName.TotalWeight));
                }

                // A missing or zero total weight calls SetAllSharedParameters before the value is
                // cached.
                if (!parameter.HasValue || parameter.AsDouble().Equals(0))
                {
                    SystemParameterDefinition.SetAllSharedParameters(connectable);
                }

                connectable.ParameterDict.Add(ParameterName.TotalWeight, parameter.AsDouble());
            }

            double value = 0.0;
            double.TryParse(connectable.ParameterDict[ParameterName.TotalWeight].ToString(), out value);

            return value;
        }

        /// <summary>
        /// Dimensions are multiplied by 12 to go from Revit's internal feet to inches; rectangular
        /// shapes use width plus height. For example, a cable tray 1 ft wide and 0.5 ft high gives
        /// 18. System types not listed give 0, and the result is rounded to four decimals.
        /// </summary>
        public static double GetApparentTradeSize(this ConnectableBase connectable, ProjectSettings projectSettings, bool includeInsulationThicknessInCalculation)
        {
            double tradeSize = 0;

            switch (connectable.SystemType)
            {
                case SystemType.CableTray:
                    tradeSize = (connectable.Width + connectable.Height) * 12;
                    break;
                case SystemType.Conduit:
                    tradeSize = connectable.TradeSize * 12;
                    break;
                case SystemType.Duct:
                    DuctConnectable duct = connectable as DuctConnectable;
                    // A duct that is not a DuctConnectable keeps a trade size of 0.
                    if (duct != null)
                    {
                        if (duct.DuctShape.Equals(DuctShape.Round))
                        {
                            tradeSize = connectable.TradeSize * 12;
                        }
                        else
                        {
                            tradeSize = (connectable.Width + connectable.Height) * 12;
                        }

                        // Insulation adds the wrap thickness on both sides, and only when the
                        // insulation name matches an entry in DuctInsulationDetails. For example,
                        // a 1 ft round duct with a 0.125 ft wrap gives 12 + 3 = 15.
                        if (includeInsulationThicknessInCalculation)
                        {
                            var ductInsulationName = connectable.ParameterDict[DuctConnectable.InsulationTypeParameterName].ToString();
                            if (!string.IsNullOrEmpty(ductInsulationName))
                            {
                                if (projectSettings.DuctInsulationDetails.FirstOrDefault(i => i.Name.Equals(ductInsulationName)) != null)
                                {
                                    tradeSize = tradeSize + (connectable.WrapThickness * 12 * 2);
                                }
                            }
                        }
                    }
                    break;
                case SystemType.Pipe:
                    tradeSize = connectable.TradeSize * 12;
                    // Pipes check that the insulation key exists before reading it, and match the
                    // name against PipeInsulationDetails, although the key constant comes from
                    // DuctConnectable.
                    if (includeInsulationThicknessInCalculation && connectable.ParameterDict.ContainsKey(DuctConnectable.InsulationTypeParameterName))
                    {
                        var pipeInsulationName = connectable.ParameterDict[DuctConnectable.InsulationTypeParameterName].ToString();
                        if (!string.IsNullOrEmpty(pipeInsulationName))
                        {
                            if (projectSettings.PipeInsulationDetails.FirstOrDefault(i => i.Name.Equals(pipeInsulationName)) != null)
                            {
                                tradeSize = tradeSize + (connectable.WrapThickness * 12 * 2);
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
            return Math.Round(tradeSize, 4);
        }
    }
}
