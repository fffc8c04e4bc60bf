using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.PropertyData.PropertyDefinitions;
using ObroLix.HELPERS.Parameters;

namespace ObroLix.HELPERS.Creation
{
    /// <summary>
    /// The property director of Revit elements: their parameters (instance and type, pooled per
    /// element type) as properties, read and written on the elements of one document.
    /// </summary>
    public class PropertyDirector_Revit : PropertyDirector
    {
        private readonly ParameterDefinitionPool _parameterDefinitions = new ParameterDefinitionPool();

        public Document Doc { get; }
        public ElementDataPool.Options Options { get; }
        public FabricationConfiguration FabricationConfiguration { get; }
        /// <summary> The fabrication custom data fields to read from fabrication parts. </summary>
        public List<int> CustomDataFieldIds { get; }

        public PropertyDirector_Revit(Document doc, ElementDataPool.Options options, FabricationConfiguration fabricationConfiguration, List<int> customDataFieldIds)
        {
            Doc = doc;
            Options = options ?? new ElementDataPool.Options(ElementDataPool.Include.Parameters);
            FabricationConfiguration = fabricationConfiguration;
            CustomDataFieldIds = customDataFieldIds ?? new List<int>();
        }

        public override IEnumerable<IPropertyDefinition> GetPropertyDefinitions(object item)
        {
            if (!(item is Element element) || !Options.Include.HasFlag(ElementDataPool.Include.Parameters))
                return Enumerable.Empty<IPropertyDefinition>();
            _parameterDefinitions.AddIfMissing(new[] { element });
            return _parameterDefinitions.TypeIdParameterDefinitions.TryGetValue(element.GetTypeId().IntegerValue, out var definitions)
                ? definitions.GroupBy(x => x.PropertyKey.Key).Select(x => x.First()).ToList()
                : Enumerable.Empty<IPropertyDefinition>();
        }

        /// <summary> A parameter the element (or its type) has, also when the pooled definitions of its type lack it. </summary>
        public override IPropertyDefinition GetPropertyDefinition(object item, KeyDefinition key)
        {
            IPropertyDefinition definition = base.GetPropertyDefinition(item, key);
            if (definition != null || key == null || !(item is Element element))
                return definition;
            Parameter parameter = findParameter(element, key);
            Element type = element.Document.GetElement(element.GetTypeId());
            if (parameter == null && type != null && (parameter = findParameter(type, key)) != null)
                return parameter.ToParameterDefinition(false);
            return parameter?.ToParameterDefinition(true);
        }

        private static Parameter findParameter(Element element, KeyDefinition key)
        {
            if (key.GUID != Guid.Empty)
                return element.get_Parameter(key.GUID);
            if (key.BuiltInParameter != null && Enum.TryParse(key.BuiltInParameter, out BuiltInParameter bip))
                return element.get_Parameter(bip);
            return element.LookupParameter(key.ParameterName);
        }

        /// <summary> Runs write, in a transaction of its own when inTransaction. </summary>
        public override void Write(Action write, bool inTransaction)
        {
            if (!inTransaction)
            {
                write();
                return;
            }
            using (Transaction transaction = new Transaction(Doc, "Set Properties"))
            {
                transaction.Start();
                write();
                transaction.Commit();
            }
        }
    }
}
