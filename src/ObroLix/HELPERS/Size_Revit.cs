/*
 * Wraps a Revit element with the classification data used for size computation: category name,
 * Revit element type, form type, MEP type and connector data. The single-argument constructor
 * derives these from the element. The other constructors take them from the caller and leave
 * CategoryName and ElementData unset.
 */
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using Elements;
using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using ZalraVel.Data;
using System.Collections.Generic;
using Element = Autodesk.Revit.DB.Element;

namespace ObroLix.HELPERS
{
    internal class Size_Revit : ISizeComputable
    {
        public Element Element;

        public string CategoryName { get; set; }
        public FormType FormType { get; }
        public MepType MepType { get; set; }
        public RevitElementType RevitElementType { get; set; }
        public ItemDataSet ElementData { get; set; }
        public List<ConnectorData> ConnectorDatas { get; set; } = new List<ConnectorData>();



        internal Size_Revit(Element element)
        {
            Element = element;
            // Missing or invalid categories give an empty name; any other id is cast to
            // BuiltInCategory, so an id with no matching enum member prints as its number.
            CategoryName = element == null || 
                element.Category == null || 
                element.Category.Id == ElementId.InvalidElementId || 
                element.Category.Id.IntegerValue == -1 ? string.Empty: ((BuiltInCategory)element.Category.Id.IntegerValue).ToString();
            // The order matters: the form type needs the Revit element type, and the MEP type
            // needs the form type and the category name.
            RevitElementType = BIMProElement_Revit.GetRevitElementType(Element);
            FormType = ElementUtils.GetFormType(Element, RevitElementType, false);
            MepType = BIMProElement.GetMepType(FormType, CategoryName);
        }

        internal Size_Revit(Element element, FormType formType, MepType mepType, RevitElementType revitElementType, List<ConnectorData> connectorDatas) : this(element, formType, mepType, revitElementType)
        {
            ConnectorDatas = connectorDatas;
        }

        internal Size_Revit(Element element, FormType formType, MepType mepType, RevitElementType revitElementType )
        {
            Element = element;
            FormType = formType;
            MepType = mepType;
            RevitElementType = revitElementType;
        }
    }
}
