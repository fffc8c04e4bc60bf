using BradeLia.PropertyData.PropertyDefinitions;

namespace BradeLia.Data
{
    /// <summary> A property read from a fabrication part's custom data; CustomPartId is the custom data field's id. </summary>
    public class ItemProperty_FabCustomData : ItemProperty
    {
        public ItemProperty_FabCustomData(IPropertyDefinition propertyDefinition, object sourceObject, int customPartId, PropertyDirector director = null)
            : base(propertyDefinition, sourceObject, director)
        {
            CustomPartId = customPartId;
        }

        public int CustomPartId { get; }
    }
}
