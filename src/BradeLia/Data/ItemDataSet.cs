using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Data
{
    /// <summary> The properties of one item (e.g. a model element), as its director gives them. </summary>
    public class ItemDataSet
    {
        private readonly PropertyDirector _director;
        private List<ItemProperty> _itemProperties;

        public ItemDataSet(PropertyDirector director, object item, string id)
        {
            _director = director;
            Item = item;
            Id = id;
        }

        public object Item { get; }

        public string Id { get; }

        public List<ItemProperty> ItemProperties
            => _itemProperties ?? (_itemProperties = (_director?.GetPropertyDefinitions(Item) ?? Enumerable.Empty<PropertyData.PropertyDefinitions.IPropertyDefinition>())
                                                     .Select(x => new ItemProperty(x, Item, _director)).ToList());

        /// <summary>
        /// The property key names; null when the set doesn't hold it. With lookUpIfMissing, a
        /// property outside the set (one its director wasn't asked to collect) is looked up on the
        /// item too.
        /// </summary>
        public ItemProperty GetProperty(KeyDefinition key, bool lookUpIfMissing = false)
        {
            if (key == null)
                return null;
            ItemProperty property = ItemProperties.FirstOrDefault(x => x.Key == key.Key);
            if (property != null || !lookUpIfMissing || _director == null)
                return property;
            var definition = _director.GetPropertyDefinition(Item, key);
            return definition == null ? null : new ItemProperty(definition, Item, _director);
        }
    }
}
