using Autodesk.Revit.DB;
using BradeLia.Data;

namespace ObroLix.HELPERS.Creation
{
    /// <summary> Parameters found through the add-in's property keys. </summary>
    public static class ParameterExtensions
    {
        /// <summary>
        /// The element's parameter of key: the shared parameter by its GUID, else, in families
        /// made before the parameter was shared, the family parameter of the same name.
        /// </summary>
        public static Parameter GetPotentiallyDepricatedFamilyParameter(this KeyDefinition key, Element element)
        {
            if (element == null || key == null)
                return null;
            return (key.GUID != System.Guid.Empty ? element.get_Parameter(key.GUID) : null) ?? element.LookupParameter(key.ParameterName);
        }

        /// <summary> The value as the user sees it: the text of a text parameter, else Revit's formatted value; null without a value. </summary>
        public static string GetParameterDisplayValue(this Parameter parameter)
        {
            if (parameter == null || !parameter.HasValue)
                return null;
            return parameter.StorageType == StorageType.String ? parameter.AsString() : parameter.AsValueString();
        }

        /// <summary> Writes text to the parameter (through its value string when it isn't a text parameter); false when it is missing or read-only. </summary>
        public static bool SetParameterValue(this Parameter parameter, string value)
        {
            if (parameter == null || parameter.IsReadOnly)
                return false;
            return parameter.StorageType == StorageType.String ? parameter.Set(value ?? string.Empty) : parameter.SetValueString(value);
        }

        public static bool SetParameterValue(this Parameter parameter, ElementId value, string displayValue)
            => set(parameter, StorageType.ElementId, () => parameter.Set(value), displayValue);

        public static bool SetParameterValue(this Parameter parameter, double value, string displayValue)
            => set(parameter, StorageType.Double, () => parameter.Set(value), displayValue);

        public static bool SetParameterValue(this Parameter parameter, int value, string displayValue)
            => set(parameter, StorageType.Integer, () => parameter.Set(value), displayValue);

        /// <summary> The typed value when the parameter holds that type, else its display value as text; false when missing or read-only. </summary>
        private static bool set(Parameter parameter, StorageType storageType, System.Func<bool> setTyped, string displayValue)
        {
            if (parameter == null || parameter.IsReadOnly)
                return false;
            return parameter.StorageType == storageType ? setTyped() : SetParameterValue(parameter, displayValue);
        }
    }
}
