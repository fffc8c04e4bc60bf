using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.Data;

namespace ObroLix.HELPERS.Creation
{
    /// <summary>
    /// The elements of a document as BIMProElement_Revit, one per element id, made the first time
    /// an id is asked for; their connectors link to the pool's other elements. ElementDataPool holds
    /// the property data of the elements the pool was made with.
    /// </summary>
    public class BIMProElementPool : global::Creation.ObjectPool<ITraversable>
    {
        public Document Doc { get; }

        public ElementDataPool ElementDataPool { get; }

        public BIMProElementPool(Document doc) : this(doc, null) { }

        public BIMProElementPool(Document doc, IEnumerable<Element> elements)
            : this(doc, ElementDataPool.Include.Parameters | ElementDataPool.Include.ClassProperties | ElementDataPool.Include.FabCustomData | ElementDataPool.Include.HangerCalculatedProperties, elements) { }

        public BIMProElementPool(Document doc, ElementDataPool.Include include, IEnumerable<Element> elements)
        {
            Doc = doc;
            ElementDataPool = new ElementDataPool(doc, include, elements);
        }

        /// <summary> uniqueId: an ElementId, an Element, or an element's UniqueId. </summary>
        protected override ITraversable Create(object uniqueId)
        {
            Element element = uniqueId as Element
                ?? (uniqueId is ElementId id ? Doc.GetElement(id) : uniqueId is string uid ? Doc.GetElement(uid) : null);
            return BIMProElement_Revit.Create(element, this);
        }
    }
}
