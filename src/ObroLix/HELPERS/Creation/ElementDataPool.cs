using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Data;

namespace ObroLix.HELPERS.Creation
{
    /// <summary>
    /// The property data of model elements: one ItemDataSet per element, made the first time the
    /// element is asked for, with the kinds of properties the pool was made to include.
    /// </summary>
    public class ElementDataPool : global::Creation.ObjectPool<ItemDataSet>
    {
        [Flags]
        public enum Include
        {
            None = 0,
            Parameters = 1,
            ClassProperties = 2,
            FabCustomData = 4,
            HangerCalculatedProperties = 8,
        }

        /// <summary> What a property director reads from the elements. </summary>
        public class Options
        {
            public Include Include { get; }

            public Options(Include include)
            {
                Include = include;
            }
        }

        public Document Doc { get; }

        public PropertyDirector_Revit PropertyDirector { get; }

        /// <summary> A pool of every kind of property, filled as elements are asked for. </summary>
        public ElementDataPool(Document doc) : this(doc, Include.Parameters | Include.ClassProperties | Include.FabCustomData | Include.HangerCalculatedProperties, null) { }

        /// <summary> A pool of the included kinds of properties, filled with elements at once. </summary>
        public ElementDataPool(Document doc, Include include, IEnumerable<Element> elements)
        {
            Doc = doc;
            PropertyDirector = new PropertyDirector_Revit(doc, new Options(include), FabricationConfiguration.GetFabricationConfiguration(doc), new List<int>());
            foreach (Element element in elements ?? Enumerable.Empty<Element>())
                GetElementDataSet(element);
        }

        public ItemDataSet GetElementDataSet(Element element) => element == null ? null : Get(element.Id);

        /// <summary> The properties found on the pooled elements, each once. </summary>
        public List<ItemProperty> UniqueProperties => Objects.SelectMany(x => x.ItemProperties).Distinct().ToList();

        protected override ItemDataSet Create(object uniqueId)
        {
            Element element = uniqueId as Element
                ?? (uniqueId is ElementId id ? Doc.GetElement(id) : uniqueId is string uid ? Doc.GetElement(uid) : null);
            return element == null ? null : new ItemDataSet(PropertyDirector, element, element.Id.ToString());
        }
    }
}
