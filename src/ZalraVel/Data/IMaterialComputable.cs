using BradeLia.Common.Enumerations;
using BradeLia.Data;

namespace ZalraVel.Data
{
    /// <summary>
    /// Handles critical functionality of the Bim Elements.
    /// </summary>
    public interface IMaterialComputable
    {
        #region Properties

        /// <summary>
        /// Property for the Component Categories.
        /// </summary>
        /// <value>
        /// The categories.
        /// </value>
        string CategoryName { get; set; }

        /// <summary>
        /// Settable here, unlike in the other computable interfaces.
        /// </summary>
        RevitElementType RevitElementType { get; set; }

        FormType FormType { get; }

        MepType MepType { get; set; }

        /// <summary>
        /// Gets the component data that has been captured for each element.
        /// </summary>
        /// <value>
        /// The scope data.
        /// </value>
        ItemDataSet ElementData { get; }

        #endregion Properties
    }
}
