using System.Collections.Generic;
using ObroLix.HELPERS.Views;

namespace Tags.Model
{
    /// <summary>
    /// Defines an interface form model for Quick Tag.
    /// </summary>
    public interface IQuickTagFormData
    {
        /// <summary>
        /// A list of selected tags in the current model.
        /// </summary>
        List<string> ModelTags { get; set; }

        /// <summary>
        /// A list of selected item properties in the current model.
        /// </summary>
        List<PropertyView> ModelParameters { get; set; }

        /// <summary>
        /// Determine if the provided tag name currently exists in the model.
        /// </summary>
        /// <param name="tagName">A new tag name not currently in the model.</param>
        /// <returns></returns>
        bool TagExists(string tagName);

        /// <summary>
        /// Determine if the provided property exists in the model.
        /// </summary>
        /// <param name="view">A new item property not currently in the model.</param>
        /// <returns></returns>
        bool ParameterExists(PropertyView view);
    }
}
