/*
 * Defines a property as a shared parameter that is found on elements by a GUID computed from its
 * name. It converts values between the parameter's storage type and plain objects. GetProperty
 * first checks through RetrieveProperty that the element has the parameter, then wraps it in an
 * ElementProperty. The read and write methods take the Parameter that RetrieveProperty returned.
 */
using System;
using System.Globalization;
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters
{
    /// <summary>
    /// A shared parameter of the add-in, found on elements by its GUID (made from its name, see
    /// KeyDefinition.SharedParameterGuid): reads its value as the parameter stores it and writes
    /// a value of any type, converted to the storage type.
    /// </summary>
    public class SharedParameterDefinition : IParameter_PropDefinition
    {
        public SharedParameterDefinition(string parameterName, PropertySource source = PropertySource.BIMProSharedParameter)
        {
            ParameterName = parameterName;
            Guid = KeyDefinition.SharedParameterGuid(parameterName);
            // Guid is set before this line because the key is built from it together with the
            // name.
            PropertyKey = new PropertyKey(KeyDefinition.ParameterKey(Guid, parameterName), parameterName, source);
        }

        public string ParameterName { get; }

        public Guid Guid { get; }

        public PropertyKey PropertyKey { get; }

        public ElementProperty GetProperty(Element element)
            => element != null && RetrieveProperty(element) != null ? new ElementProperty(this, element) : null;

        /// <summary>
        /// A source that is not an Element gives null. An element without the parameter also gives
        /// null, which GetProperty treats as not having the property.
        /// </summary>
        public object RetrieveProperty(object sourceObject) => (sourceObject as Element)?.get_Parameter(Guid);

        public object ReadValue(object source, object prop)
        {
            // A parameter without a value reads as null rather than as zero or an empty string.
            if (!(prop is Parameter parameter) || !parameter.HasValue)
                return null;
            switch (parameter.StorageType)
            {
                case StorageType.Double: return parameter.AsDouble();
                case StorageType.Integer: return parameter.AsInteger();
                case StorageType.ElementId: return parameter.AsElementId();
                // String storage and any other storage type fall through to AsString.
                default: return parameter.AsString();
            }
        }

        /// <summary>
        /// When AsValueString gives null, the stored string is used instead.
        /// </summary>
        public string ReadDisplayValue(object source, object prop)
            => prop is Parameter parameter ? parameter.AsValueString() ?? parameter.AsString() : null;

        /// <summary> Sets the parameter from value; text is read into a number parameter. A null value empties a text parameter and leaves others. </summary>
        public void WriteValue(object source, object prop, object value)
        {
            if (!(prop is Parameter parameter) || parameter.IsReadOnly)
                return;
            switch (parameter.StorageType)
            {
                case StorageType.String:
                    // A null value clears the text. Numbers are written in invariant culture, so
                    // 1.5 becomes "1.5" whatever the user's locale.
                    parameter.Set(value == null ? string.Empty : Convert.ToString(value, CultureInfo.InvariantCulture));
                    break;
                case StorageType.Double:
                    // Text is parsed by the parameter as a value string, not converted here.
                    if (value is string text) parameter.SetValueString(text);
                    else if (value != null) parameter.Set(Convert.ToDouble(value, CultureInfo.InvariantCulture));
                    break;
                case StorageType.Integer:
                    // Text that does not parse as an integer, such as "12a", leaves the parameter
                    // unchanged.
                    if (value is string digits) { if (int.TryParse(digits, out int number)) parameter.Set(number); }
                    else if (value != null) parameter.Set(Convert.ToInt32(value, CultureInfo.InvariantCulture));
                    break;
                case StorageType.ElementId:
                    // Any value that is not an ElementId is ignored for this storage type.
                    if (value is ElementId id) parameter.Set(id);
                    break;
            }
        }

        IElementPropertyDefinition IElementPropertyDefinition.Clone() => Clone();

        /// <summary>
        /// The copy is shallow, so the clone shares the same PropertyKey object.
        /// </summary>
        public IParameter_PropDefinition Clone() => (SharedParameterDefinition)MemberwiseClone();
    }
}
