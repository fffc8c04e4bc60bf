using System.Windows;
using System.Windows.Controls;

namespace ObroLix.BRADELIA.WPF.Controls
{
    /// <summary>
    /// Template selector for ComboBox item templates
    /// </summary>
    public class ListBoxItemTemplateSelector : DataTemplateSelector
    {

        /// <summary>
        /// Every non-null item gets this one template, so all items share the same check box
        /// layout.
        /// </summary>
        private readonly DataTemplate _defaultItemTemplate;

        /// <summary>
        /// Initializes a new instance of the <see cref="ListBoxItemTemplateSelector"/> class
        /// </summary>
        /// <param name="selectedItemsItemTemplate">Data template to use for the items</param>
        public ListBoxItemTemplateSelector(DataTemplate selectedItemsItemTemplate)
        {
            // A null template is stored as given, and SelectTemplate would then return null for
            // every non-null item.
            _defaultItemTemplate = selectedItemsItemTemplate;
        }

        /// <summary>
        /// Uses the item template for the items bound to the <see cref="MultiSelectComboBox"/>
        /// </summary>
        /// <param name="item">An item</param>
        /// <param name="container">Its visual container</param>
        /// <returns>A data template to use for the item</returns>
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Use item template for the actual items in the combobox
            return item != null ? _defaultItemTemplate : base.SelectTemplate(null, container);
        }
    }
}
