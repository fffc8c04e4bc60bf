/*
 * Extension methods for reading, writing and finding Revit parameters and for checking
 * shared-parameter bindings. Each setter first asks UpdateRequired, which compares the new display
 * value with a string built from the current stored value. Only then does it hand off to a
 * lower-level SetParameterValue overload, and it returns false when nothing is written. Lookups go
 * through ParameterHelper, and the binding checks walk the document's parameter binding map.
 */
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Creation;
using MelleVik.Common;
using System;
using System.Collections.Generic;
using System.Linq;


namespace ObroLix.HELPERS.Parameters
{
    /// <summary>
    /// Checking, setting and getting parameters
    /// </summary>
    /// <remarks>
    /// Updates only when the value has indeed changed to avoid dirty
    /// Human readable display value: easier and safer to compare when the underlying value is for example double
    /// </remarks>
    [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
    static internal class ParameterHelpers
    {
        #region Get Existing value strings
        /// <summary>
        /// Builds the comparison string from the stored value: a null parameter or a double of
        /// exactly 0 gives empty, strings come back as stored, and every other storage type uses
        /// Revit's formatted value string.
        /// </summary>
        static string GetExistingValueStringForValidation(this Parameter parameter)
        {
            if (parameter == null)
            {
                return string.Empty;
            }
            switch (parameter.StorageType)
            {
                case StorageType.Double:
                    // A non-zero double is formatted with the default ToString of the current
                    // culture, not with the parameter's display units.
                    var val = parameter.AsDouble();
                    if (val != 0)
                    {
                        return val.ToString();
                    }
                    else
                    {
                        return string.Empty;
                    }
                case StorageType.String:
                    return parameter.AsString();
                default:
                    return parameter.AsValueString();
            }
        }
        #endregion

        #region Check for value update
        /// <summary>
        /// True when there is nothing worth keeping (no parameter, no value, or a blank existing
        /// string); otherwise true only when overriding is allowed and the strings differ ignoring
        /// case. Example: existing "Level 1" and new "LEVEL 1" with override true gives false, and
        /// any non-blank existing value with override false gives false.
        /// </summary>
        static bool UpdateRequired(this Parameter parameter, string displayValue, bool overrideExistingValue)
        {
            // A null display value is compared as empty, so with override on it still counts as
            // different from any non-blank existing value.
            string newDisplayValue = displayValue ?? string.Empty;
            var existingDisplayValue = parameter != null ? GetExistingValueStringForValidation(parameter) : null;
            return (parameter == null || !parameter.HasValue ||
                string.IsNullOrWhiteSpace(existingDisplayValue) ||
                (overrideExistingValue && !existingDisplayValue.Equals(newDisplayValue, StringComparison.InvariantCultureIgnoreCase)));
        }
        #endregion

        #region Set Parameter Value
        #region String
        [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
        static public bool SetParameterValue(this Parameter parameter, string value, string displayValue, bool overrideExistingValue)
        {
            // False here means the write was skipped, not that it failed; otherwise the result
            // comes from the overload called next.
            if (!parameter.UpdateRequired(displayValue, overrideExistingValue))
            {
                return false;
            }
            return parameter.SetParameterValue(value);
        }
        #endregion

        #region Element
        [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
        static public bool SetParameterValue(this Parameter parameter, ElementId value, string displayValue, bool overrideExistingValue)
        {
            if (!parameter.UpdateRequired(displayValue, overrideExistingValue))
            {
                return false;
            }
            return parameter.SetParameterValue(value, displayValue);
        }
        #endregion

        #region Double
        [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
        static public bool SetParameterValue(this Parameter parameter, double? value, string displayValue, bool overrideExistingValue)
        {
            // A null value skips the write before the existing value is even examined.
            if (!value.HasValue || !parameter.UpdateRequired(displayValue, overrideExistingValue))
            {
                return false;
            }
            return parameter.SetParameterValue(value.Value, displayValue);
        }

        [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
        static public bool SetParameterValue(this Parameter parameter, double value, string displayValue, bool overrideExistingValue)
        {
            if (!parameter.UpdateRequired(displayValue, overrideExistingValue))
            {
                return false;
            }
            return parameter.SetParameterValue(value, displayValue);
        }
        #endregion
        #region Integer

       

		[Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
		static public bool SetParameterValue(this Parameter parameter, int value, string displayValue, bool overrideExistingValue)
        {
            if (!parameter.UpdateRequired(displayValue, overrideExistingValue))
            {
                return false;
            }
            return parameter.SetParameterValue(value, displayValue);
        }

        #endregion
        #endregion

        #region Get Parameter
        [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
        static public bool IsProjectParameter(this Parameter parameter, HashSet<ElementId> projectParams)
        {
            // Membership is checked by definition element id, which is read here only from an
            // InternalDefinition, so a parameter with any other kind of definition is reported as
            // not a project parameter.
            var internalDefintion = parameter.Definition as InternalDefinition;
            if (internalDefintion == null)
            {
                return false;
            }
            return projectParams.Contains(internalDefintion.Id);
        }

        [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
        static public Parameter GetParameter(this Element element, string parameterName, bool isProjectParameter = false)
        {
            return ParameterHelper.LookupParameter(element, parameterName, isProjectParameter);
        }

        [Obsolete("Use ElementDataPool so that we can move all these methods to ItemProperty_Parameter")]
        static public string GetParameterDisplayValue(this Element element, string parameterName, bool isProjectParameter = false)
        {
            // Both a null element and a parameter that cannot be found give null, so callers
            // cannot tell the two apart.
            if (element == null)
            {
                return null;
            }
            var parameter = element.GetParameter(parameterName, isProjectParameter);
            if (parameter != null)
            {
                return parameter.GetParameterDisplayValue();
            }
            return null;
        }
        #endregion

        #region Has parameter
        /// <summary>
        /// Determines whether parameters are binded to a category
        /// </summary>
        /// <param name="document"></param>
        /// <param name="category"></param>
        /// <param name="paramNames"></param>
        /// <returns></returns>
        static public bool HasSharedParameter(this Document document, ElementId category, params string[] paramNames)
        {
            // Every name must be bound to the category; an empty name list gives true because All
            // holds for no items.
            return paramNames.All(name => document.HasSharedParameter(category, name));
        }

        /// <summary>
        /// Determines whether parameter is binded to a category
        /// </summary>
        /// <param name="document"></param>
        /// <param name="category"></param>
        /// <param name="paramName"></param>
        /// <returns></returns>
        static public bool HasSharedParameter(this Document document, ElementId category, string paramName)
        {
            if (document == null)
            {
                return false;
            }
            BindingMap map = document.ParameterBindings;
            var iter = map.ForwardIterator();
            // Reset puts the iterator before the first binding so that MoveNext starts at the
            // beginning of the map.
            iter.Reset();
            while (iter.MoveNext())
            {
                var def = iter.Key;
                // Names match ignoring case.
                if (string.Compare(def.Name, paramName, true) == 0)
                {
                    // Only instance bindings can give true; a type binding for the name reaches
                    // the break and the method returns false.
                    var ins = map[def] as InstanceBinding;

                    if (ins != null)
                    {
                        foreach (Category cat in ins.Categories)
                        {
                            if (category == cat.Id)
                            {
                                return true;
                            }
                        }
                    }
                    // Stopping at the first matching name means a later binding with the same name
                    // is never examined.
                    break;
                }
            }
            return false;
        }
        #endregion
    }
}
