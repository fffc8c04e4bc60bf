using BradeLia.Common.Enumerations;
using BradeLia.Data;

namespace ZalraVel.Data
{
    /// <summary>
    /// Handles critical functionality of the Bim Elements.
    /// </summary>
    internal interface IConduitBendsComputable 
    {
        /// <summary>
        /// Settable and nullable, so it may be unset until assigned.
        /// </summary>
        int? Id { get; set; }

        /// <summary>
        /// Property for the Component Categories.
        /// </summary>
        /// <value>
        /// The categories.
        /// </value>
        string CategoryName { get; }

        /// <summary>
        /// The item's form type.
        /// </summary>
        FormType FormType { get; }

        /// <summary>
        /// Gets the component data that has been captured for each element.
        /// </summary>
        /// <value>
        /// The scope data.
        /// </value>
        ItemDataSet ElementData { get; }
    }
}
