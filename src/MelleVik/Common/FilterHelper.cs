/*
 * Creates a Revit parameter filter from a single rule on a named parameter, or leaves an existing
 * filter of the same name untouched. CreateFilter first calls FilterExists, then finds a sample
 * family instance to resolve the parameter name to a parameter id. It builds one rule from the
 * chosen comparison and value type, then creates the filter over the given categories. It returns
 * true when the filter already exists or is created, and false when no sample element or parameter
 * is found.
 */
using Autodesk.Revit.DB;
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelleVik.Common
{
    public static class FilterHelper
    {
        /// <summary>
        /// Selects which of the three value arguments of CreateFilter is used to build the rule;
        /// the other two are ignored.
        /// </summary>
        public enum RuleFilterType
        {
            String,
            Integer,
            Double
        }

        public enum RuleFilterComparison
        {
            NotEqual,
            Equal,
            GreaterThan,
        }

        /// <summary>
        /// The name check alone decides reuse, so an existing filter with this name returns true
        /// even if its rules or categories differ from these arguments.
        /// </summary>
        public static bool CreateFilter(Document document, string filterName, List<ElementId> categoryElementIds, string projectParameterName, string ruleValueString, int ruleValueInteger, double ruleValueDouble, RuleFilterType ruleFilterType, RuleFilterComparison ruleFilterComparison, BuiltInCategory builtInCategory)
        {
            if (FilterExists(document, filterName))
                return true;

            ElementId elementId = ElementId.InvalidElementId;
            // A sample instance is needed only to turn projectParameterName into a parameter id.
            // The builtInCategory is tried first, then each entry of categoryElementIds in order,
            // and the first category with any family instance is used.
            IEnumerable<Element> elements = document.GetElements(builtInCategory, typeof(FamilyInstance), null, true);
            if (!elements.Any())
            {
                foreach (ElementId categoryElementId in categoryElementIds)
                {
                    // Each category id's integer value is cast back to a BuiltInCategory, so the
                    // list is expected to hold built-in category ids.
                    elements = document.GetElements((BuiltInCategory)categoryElementId.IntegerValue, typeof(FamilyInstance), null, true);
                    if (elements.Any())
                        break;
                }
            }
            if (elements.Any())
            {
                Parameter param = ParameterHelper.LookupParameter(elements.First(), projectParameterName, true);
                // The parameter id comes from the first sample element only; if that element lacks
                // the parameter, the method returns false without trying others.
                if (param != null)
                    elementId = param.Id;
                else return false;

                IList<FilterRule> filterRules = new List<FilterRule>();

                switch (ruleFilterComparison)
                {
                    case RuleFilterComparison.NotEqual:
                        switch (ruleFilterType)
                        {
                            case RuleFilterType.String:
                                // The last argument of the string overloads is case sensitivity,
                                // so string rules match case exactly.
                                filterRules.Add(ParameterFilterRuleFactory.CreateNotEqualsRule(elementId, ruleValueString, true));
                                break;
                            case RuleFilterType.Integer:
                                filterRules.Add(ParameterFilterRuleFactory.CreateNotEqualsRule(elementId, ruleValueInteger));
                                break;
                            case RuleFilterType.Double:
                                // Double comparisons use a tolerance of 0.0001, so with a rule
                                // value of 2.5 a stored 2.50005 counts as equal.
                                filterRules.Add(ParameterFilterRuleFactory.CreateNotEqualsRule(elementId, ruleValueDouble, .0001));
                                break;
                        }
                        break;
                    case RuleFilterComparison.Equal:
                        switch (ruleFilterType)
                        {
                            case RuleFilterType.String:
                                filterRules.Add(ParameterFilterRuleFactory.CreateEqualsRule(elementId, ruleValueString, true));
                                break;
                            case RuleFilterType.Integer:
                                filterRules.Add(ParameterFilterRuleFactory.CreateEqualsRule(elementId, ruleValueInteger));
                                break;
                            case RuleFilterType.Double:
                                filterRules.Add(ParameterFilterRuleFactory.CreateEqualsRule(elementId, ruleValueDouble, .0001));
                                break;
                        }
                        break;
                    case RuleFilterComparison.GreaterThan:
                        switch (ruleFilterType)
                        {
                            case RuleFilterType.String:
                                filterRules.Add(ParameterFilterRuleFactory.CreateGreaterRule(elementId, ruleValueString, true));
                                break;
                            case RuleFilterType.Integer:
                                filterRules.Add(ParameterFilterRuleFactory.CreateGreaterRule(elementId, ruleValueInteger));
                                break;
                            case RuleFilterType.Double:
                                filterRules.Add(ParameterFilterRuleFactory.CreateGreaterRule(elementId, ruleValueDouble, .0001));
                                break;
                        }
                        break;
                }

                ElementFilter elementFilter = new ElementParameterFilter(filterRules);
                // The filter covers every category in categoryElementIds, not only the one the
                // sample element came from.
                if (ParameterFilterElement.Create(document, filterName, categoryElementIds, elementFilter) != null)
                {
                    return true;
                }
            }

            // Reached when no category has a family instance, or when Create returns null.
            return false;
        }

        public static bool FilterExists(Document document, string filterName)
        {
            // Linear scan with ordinal, case-sensitive name comparison; returns on the first
            // match.
            foreach (ParameterFilterElement parameterFilterElement in document.GetParameterFilterElements())
            {
                if (parameterFilterElement.Name == filterName)
                {
                    return true;
                }
            }

            return false;
        }
    }
}
