using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;

namespace MelleVik.Common
{
    /// <summary>
    /// Looks up, reads, writes and creates the parameters of the add-in. The add-in's own
    /// parameters are project parameters: shared parameters it creates and binds to categories,
    /// which may carry the same name as a family parameter.
    /// </summary>
    public static class ParameterHelper
    {
        /// <summary>
        /// Ids of the definitions bound as project parameters, per document. Cleared on every idle
        /// tick, so bindings added since are seen.
        /// </summary>
        static readonly Dictionary<Document, HashSet<ElementId>> _ProjectParameterIds = new Dictionary<Document, HashSet<ElementId>>();

        public static void ClearProjectParameterIdsCache()
        {
            _ProjectParameterIds.Clear();
        }

        static HashSet<ElementId> GetProjectParameterIds(Document document)
        {
            if (!_ProjectParameterIds.TryGetValue(document, out var ids))
            {
                ids = new HashSet<ElementId>();
                var iterator = document.ParameterBindings.ForwardIterator();
                iterator.Reset();
                while (iterator.MoveNext())
                {
                    if (iterator.Key is InternalDefinition definition)
                    {
                        ids.Add(definition.Id);
                    }
                }
                _ProjectParameterIds[document] = ids;
            }
            return ids;
        }

        /// <summary>
        /// With autocreate the name is one of the project parameters the add-in creates, and the
        /// parameter bound as a project parameter is preferred over a family parameter of the same
        /// name. With assert a missing parameter fails a debug assertion.
        /// </summary>
        public static Parameter LookupParameter(this Element element, string parameterName, bool autocreate = false, bool assert = false)
        {
            Parameter parameter = null;
            if (element != null && !string.IsNullOrEmpty(parameterName))
            {
                if (autocreate && element.Document != null)
                {
                    var projectParameterIds = GetProjectParameterIds(element.Document);
                    parameter = element.GetParameters(parameterName)
                        .FirstOrDefault(p => p.Definition is InternalDefinition definition && projectParameterIds.Contains(definition.Id));
                }
                parameter = parameter ?? element.LookupParameter(parameterName);
            }
            Debug.Assert(!assert || parameter != null, $"The \"{parameterName}\" parameter was not found.");
            return parameter;
        }

        public static Parameter LookupParameterAssert(this Element element, string parameterName, bool autocreate = false, bool assert = true)
        {
            return LookupParameter(element, parameterName, autocreate, assert);
        }

        /// <summary>
        /// True when the parameter exists, whatever its value; the value comes as text (see
        /// GetParameterValue), empty when the parameter is missing.
        /// </summary>
        public static bool LookupParameterValue(Element element, string parameterName, bool autocreate, out string value)
        {
            var parameter = LookupParameter(element, parameterName, autocreate);
            value = parameter == null ? string.Empty : GetParameterValue(parameter);
            return parameter != null;
        }

        /// <summary>
        /// The four typed lookups are true only when the parameter exists and has a value; the
        /// value is 0 otherwise.
        /// </summary>
        public static bool LookupParameterValueAsDouble(Element element, string parameterName, bool autocreate, out double value)
        {
            var parameter = LookupParameter(element, parameterName, autocreate);
            value = parameter != null && parameter.HasValue ? parameter.AsDouble() : 0;
            return parameter != null && parameter.HasValue;
        }

        public static bool LookupParameterValueAsInteger(Element element, string parameterName, bool autocreate, out int value)
        {
            var parameter = LookupParameter(element, parameterName, autocreate);
            value = parameter != null && parameter.HasValue ? parameter.AsInteger() : 0;
            return parameter != null && parameter.HasValue;
        }

        public static bool LookupParameterValueAsWeight(Element element, string parameterName, bool autocreate, out double value)
        {
            var parameter = LookupParameter(element, parameterName, autocreate);
            value = parameter != null && parameter.HasValue ? parameter.AsWeightInKg() : 0;
            return parameter != null && parameter.HasValue;
        }

        public static bool LookupParameterValueAsBendingMoment(Element element, string parameterName, bool autocreate, out double value)
        {
            var parameter = LookupParameter(element, parameterName, autocreate);
            value = parameter != null && parameter.HasValue ? parameter.AsBendingMoment() : 0;
            return parameter != null && parameter.HasValue;
        }

        /// <summary>
        /// The stored value as text: strings as they are, numbers in internal units, element ids
        /// as their integer value.
        /// </summary>
        public static string GetParameterValue(Parameter parameter)
        {
            if (parameter == null || !parameter.HasValue)
            {
                return string.Empty;
            }
            switch (parameter.StorageType)
            {
                case StorageType.String:
                    return parameter.AsString() ?? string.Empty;
                case StorageType.Double:
                    return parameter.AsDouble().ToString(CultureInfo.CurrentCulture);
                case StorageType.Integer:
                    return parameter.AsInteger().ToString(CultureInfo.CurrentCulture);
                case StorageType.ElementId:
                    return parameter.AsElementId().IntegerValue.ToString(CultureInfo.CurrentCulture);
                default:
                    return parameter.AsValueString() ?? string.Empty;
            }
        }

        /// <summary>
        /// Writes the value converted to the parameter's storage type. A missing or read-only
        /// parameter is skipped (false). A failed write is tried again up to retries times, and the
        /// last failure is thrown.
        /// </summary>
        public static bool SetParameterValueWithRetry(this Parameter parameter, object value, int retries = 4)
        {
            if (parameter == null || parameter.IsReadOnly)
            {
                return false;
            }
            for (int attempt = 1; ; attempt++)
            {
                try
                {
                    return SetParameterValue(parameter, value);
                }
                catch (Exception) when (attempt < retries)
                {
                }
            }
        }

        static bool SetParameterValue(Parameter parameter, object value)
        {
            switch (parameter.StorageType)
            {
                case StorageType.String:
                    return parameter.Set(Convert.ToString(value, CultureInfo.CurrentCulture) ?? string.Empty);
                case StorageType.Double:
                    return parameter.Set(value is string text ? double.Parse(text, CultureInfo.CurrentCulture) : Convert.ToDouble(value ?? 0d, CultureInfo.CurrentCulture));
                case StorageType.Integer:
                    return parameter.Set(value is string number ? int.Parse(number, CultureInfo.CurrentCulture) : Convert.ToInt32(value ?? 0, CultureInfo.CurrentCulture));
                case StorageType.ElementId:
                    return parameter.Set(value as ElementId ?? (value == null ? ElementId.InvalidElementId : new ElementId(Convert.ToInt32(value, CultureInfo.CurrentCulture))));
                default:
                    return false;
            }
        }

        /// <summary>
        /// Creates the shared parameter (in the group of a temporary shared parameter file) and
        /// binds it to the categories as an instance parameter. False when a parameter of this
        /// name is already bound in the document or the binding fails.
        /// </summary>
        public static bool CreateParameter(Document document, string parameterName, string groupName, ForgeTypeId parameterType, Guid parameterGuid,
            string parameterDescription, bool isUserModifiable, bool isVisible, CategorySet categorySet)
        {
            var iterator = document.ParameterBindings.ForwardIterator();
            iterator.Reset();
            while (iterator.MoveNext())
            {
                if (iterator.Key.Name == parameterName)
                {
                    return false;
                }
            }
            var application = document.Application;
            string originalFile = application.SharedParametersFilename;
            string temporaryFile = Path.GetTempFileName();
            try
            {
                application.SharedParametersFilename = temporaryFile;
                DefinitionFile definitionFile = application.OpenSharedParameterFile();
                DefinitionGroup group = definitionFile.Groups.get_Item(groupName) ?? definitionFile.Groups.Create(groupName);
                Definition definition = group.Definitions.get_Item(parameterName) ?? group.Definitions.Create(
                    new ExternalDefinitionCreationOptions(parameterName, parameterType)
                    {
                        GUID = parameterGuid,
                        Description = parameterDescription,
                        UserModifiable = isUserModifiable,
                        Visible = isVisible
                    });
                bool created = document.ParameterBindings.Insert(definition, new InstanceBinding(categorySet));
                ClearProjectParameterIdsCache();
                return created;
            }
            finally
            {
                application.SharedParametersFilename = originalFile;
                File.Delete(temporaryFile);
            }
        }
    }
}
