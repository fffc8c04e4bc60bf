using BradeLia.Common.Enumerations;
using BradeLia.Data;
using BradeLia.Geometry;
using System.Collections.Generic;

namespace ZalraVel.Data
{
    /// <summary>
    /// Handles critical functionality of the Bim Elements.
    /// </summary>
    ///<remarks>
    ///Modular Architecture
    ///</remarks>
    internal interface IEndPrepsComputable : ITraversable
    {
        #region Properties

        /// <summary>
        /// Property for the Component Categories.
        /// </summary>
        /// <value>
        /// The categories.
        /// </value>
        string CategoryName { get; }
        FormType FormType { get; }

        int? Id { get; }
        /// <summary>
        /// The MEP type of the item.
        /// </summary>
        MepType MepType { get; }
        RevitElementType RevitElementType { get; }
        /// <summary>
        /// Connector data for the element.
        /// </summary>
        List<ConnectorData> ConnectorDatas { get; }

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
