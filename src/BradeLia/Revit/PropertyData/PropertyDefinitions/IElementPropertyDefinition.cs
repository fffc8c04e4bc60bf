using Autodesk.Revit.DB;
using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Revit.PropertyData.PropertyDefinitions
{
    /// <summary> A property definition of model elements. </summary>
    public interface IElementPropertyDefinition : IPropertyDefinition
    {
        /// <summary> The property on element; null when element doesn't have it. </summary>
        ElementProperty GetProperty(Element element);

        IElementPropertyDefinition Clone();
    }
}
