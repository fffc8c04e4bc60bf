using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ObroLix.HELPERS.Creation
{
    /// <summary>
    /// Parameter values read as plain objects: a string, double (internal units), int or ElementId,
    /// or null when the element has no such parameter or it holds no value.
    /// </summary>
    public static class ParameterPropertyExtensions
    {
        /// <summary>
        /// The ids of the parameters bound to the document as project or shared parameters.
        /// </summary>
        public static HashSet<ElementId> GetAllProjectParameterIds(Document doc)
        {
            var ids = new HashSet<ElementId>();
            DefinitionBindingMapIterator iterator = doc.ParameterBindings.ForwardIterator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                if (iterator.Key is InternalDefinition definition)
                    ids.Add(definition.Id);
            }
            return ids;
        }

        public static object GetParameterValue(this Element element, string parameterName)
        {
            return GetParameterValue(element, parameterName, false);
        }

        /// <param name="includeType">also look on the element's type when the instance lacks the parameter</param>
        public static object GetParameterValue(this Element element, string parameterName, bool includeType)
        {
            Parameter parameter = element?.LookupParameter(parameterName);
            if (parameter == null && includeType && element.GetTypeId() != ElementId.InvalidElementId)
                parameter = element.Document.GetElement(element.GetTypeId())?.LookupParameter(parameterName);
            return GetValue(parameter);
        }

        public static object GetParameterValue(this ElementId elementId, string parameterName, Document doc)
        {
            return GetParameterValue(doc.GetElement(elementId), parameterName, false);
        }

        internal static object GetValue(Parameter parameter)
        {
            if (parameter == null || !parameter.HasValue)
                return null;
            switch (parameter.StorageType)
            {
                case StorageType.String: return parameter.AsString();
                case StorageType.Double: return parameter.AsDouble();
                case StorageType.Integer: return parameter.AsInteger();
                case StorageType.ElementId: return parameter.AsElementId();
                default: return null;
            }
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
