/*
 * Clone is redeclared with new so that it returns this narrower type.
 */
namespace BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters
{
    public interface IParameter_PropDefinition :
        IElementPropertyDefinition
    {
        new IParameter_PropDefinition Clone();
    }
}
