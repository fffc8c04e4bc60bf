using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace BradeLia.Revit.ElementSets
{
    /// <summary>
    /// Package Layered Architecture.
    /// </summary>
    /// <remarks>
    /// Modular Architecture.
    /// </remarks>
    internal interface IElementSet
    {
        // Public Member(s)
        #region Properties
        Element Element { get; }

        /// <summary>
        /// Elements that go with Element, kept with it as one set.
        /// </summary>
        List<Element> RelatedElements { get; }
        #endregion Properties
    }
}
