using System;

namespace SelectAllLike.Model
{
    /// <summary>
    /// A data contract defining the recorded details of a previous search action made in Select All Like (Performed in Revit, externally recorded).
    /// </summary>
    public interface ISelectAllLike_History
    {
        /// <summary>
        /// Get the action performed.
        /// </summary>
        string Action { get; }

        /// <summary>
        /// Get the name of the search.
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Get the number of items effected.
        /// </summary>
        int Count { get; }
    }
}
