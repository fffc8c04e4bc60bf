/*
 * A property definition backed by a reflected PropertyInfo.
 */
using System.Reflection;

namespace BradeLia.PropertyData.PropertyDefinitions
{
    public interface IClass_PropertyDefintion : IPropertyDefinition
    {
        PropertyInfo PropertyInfo { get; }
    }
}
