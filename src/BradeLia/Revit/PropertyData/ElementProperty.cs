using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Revit.PropertyData.PropertyDefinitions;

namespace BradeLia.Revit.PropertyData
{
    /// <summary> One property of one model element. </summary>
    public class ElementProperty : ItemProperty
    {
        public ElementProperty(IElementPropertyDefinition definition, Element element) : base(definition, element)
        {
            Element = element;
        }

        public Element Element { get; }

        /// <summary> Writes value to the element, in a transaction of its own when inTransaction is true. </summary>
        public void WriteValue(object value, bool inTransaction)
        {
            if (!inTransaction)
            {
                SetModelValue(value, false);
                return;
            }
            using (var transaction = new Transaction(Element.Document, "Set " + PropertyName))
            {
                transaction.Start();
                SetModelValue(value, false);
                transaction.Commit();
            }
        }
    }
}
