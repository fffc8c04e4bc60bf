/*
 * Captures a parameter's identity once from a sample Parameter, then finds the matching parameter
 * on each element by that identity, preferring the GUID, then the built-in id, then the name. The
 * Parameter that RetrieveProperty returns is the prop that ReadValue, ReadDisplayValue and
 * WriteValue expect, so a caller retrieves first and then reads or writes. ToParameterDefinition
 * wraps the constructor.
 */
using System;
using System.Globalization;
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.PropertyData.PropertyDefinitions;
using ObroLix.HELPERS.Creation;

namespace ObroLix.HELPERS.Parameters
{
    /// <summary>
    /// A parameter as a property of elements: which parameter (shared by GUID, built-in, or by
    /// name), whether it sits on the instance or on the element's type, and how its value is read
    /// and written. The property is found on each element afresh.
    /// </summary>
    internal class ParameterDefinition : IPropertyDefinition
    {
        internal ParameterDefinition(Parameter parameter, bool isInstance)
        {
            Name = parameter.Definition.Name;
            IsInstance = isInstance;
            // Guid.Empty marks a non-shared parameter, both here and in RetrieveProperty.
            Guid = parameter.IsShared ? parameter.GUID : Guid.Empty;
            BuiltInParameter = (parameter.Definition as InternalDefinition)?.BuiltInParameter ?? BuiltInParameter.INVALID;
            // -1 when the definition is not an InternalDefinition.
            DefinitionId = (parameter.Definition as InternalDefinition)?.Id.IntegerValue ?? -1;
            StorageType = parameter.StorageType;
            // The source follows the same order as the lookup: shared, then built-in, else a
            // family parameter.
            PropertySource source = Guid != Guid.Empty ? PropertySource.RevitSharedParameter
                : BuiltInParameter != BuiltInParameter.INVALID ? PropertySource.RevitBuiltInParameter
                : PropertySource.RevitFamilyParameter;
            PropertyKey = new PropertyKey(KeyDefinition.ParameterKey(Guid, Name), Name, source);
        }

        internal string Name { get; }
        internal bool IsInstance { get; }
        internal Guid Guid { get; }
        internal BuiltInParameter BuiltInParameter { get; }
        internal int DefinitionId { get; }
        internal StorageType StorageType { get; }

        public PropertyKey PropertyKey { get; }

        /// <summary> The parameter on the element (or on its type for a type parameter); null when it has none. </summary>
        public object RetrieveProperty(object sourceObject)
        {
            Element element = sourceObject as Element;
            // A type parameter asked of an instance is read from its type; an ElementType passed
            // in is read directly.
            if (element != null && !IsInstance && !(element is ElementType))
                element = element.Document.GetElement(element.GetTypeId());
            if (element == null)
                return null;
            // Name lookup is the last resort, so two parameters with the same name on one element
            // can be confused.
            return Guid != Guid.Empty ? element.get_Parameter(Guid)
                : BuiltInParameter != BuiltInParameter.INVALID ? element.get_Parameter(BuiltInParameter)
                : element.LookupParameter(Name);
        }

        /// <summary>
        /// source is ignored; prop must be the Parameter from RetrieveProperty.
        /// </summary>
        public object ReadValue(object source, object prop) => ParameterPropertyExtensions.GetValue(prop as Parameter);

        public string ReadDisplayValue(object source, object prop)
        {
            if (!(prop is Parameter parameter) || !parameter.HasValue)
                return null;
            switch (parameter.StorageType)
            {
                case StorageType.String: return parameter.AsString();
                case StorageType.ElementId:
                    // An id is shown as the name of the element it points to, else as Revit's own
                    // value string.
                    Element element = parameter.Element?.Document.GetElement(parameter.AsElementId());
                    return element?.Name ?? parameter.AsValueString();
                default: return parameter.AsValueString();
            }
        }

        /// <summary> Writes value (a number, text, id, or text the parameter parses) unless the parameter is read-only. </summary>
        public void WriteValue(object source, object prop, object value)
        {
            // Writes nothing, and reports nothing, for a non-Parameter or a read-only parameter.
            if (!(prop is Parameter parameter) || parameter.IsReadOnly)
                return;
            switch (parameter.StorageType)
            {
                case StorageType.String:
                    parameter.Set(Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
                case StorageType.ElementId:
                    // Takes an ElementId, or a number converted to an id.
                    parameter.Set(value as ElementId ?? new ElementId(Convert.ToInt32(value, CultureInfo.InvariantCulture)));
                    break;
                case StorageType.Integer:
                    // Integer text such as "12" is set as 12; any other text is parsed by Revit as
                    // a display value.
                    if (value is string text && !int.TryParse(text, out _))
                        parameter.SetValueString(text);
                    else
                        parameter.Set(Convert.ToInt32(value, CultureInfo.InvariantCulture));
                    break;
                case StorageType.Double:
                    // "2.5" is set as 2.5 in internal units, while text such as 2' 6" fails the
                    // invariant parse and goes to SetValueString, which reads it in the document's
                    // units.
                    if (value is string s && !double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out _))
                        parameter.SetValueString(s);
                    else
                        parameter.Set(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    break;
            }
        }
    }

    internal static class ParameterDefinitionExtensions
    {
        internal static ParameterDefinition ToParameterDefinition(this Parameter parameter, bool isInstance)
            => new ParameterDefinition(parameter, isInstance);
    }
}
