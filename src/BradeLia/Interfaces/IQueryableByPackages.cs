using System.Collections.Generic;

namespace BradeLia.Interfaces
{
    /// <summary> A list of hangers derived from a package. </summary>
    /// <typeparam name="T"> Generic type parameter. </typeparam>
    internal interface IQueryableByPackages<T>
    {
        /// <summary> Retrieves a list of <see cref="{T}"/> based on package id. </summary>
        /// <param name="packageIDs"> Container of package Ids. </param>
        /// <returns> List of <see cref="{T}"/>. </returns>
        List<T> GetAll(List<int> packageIDs);

        /// <summary>
        /// Retrieves a single instance of <see cref="{T}"/> by the item's packageIDs and ItemID.
        /// </summary>
        /// <param name="packageIDs"> Container of package Ids. </param>
        /// <param name="id"> The identifier. </param>
        /// <returns> <see cref="{T}"/>. </returns>
        T GetOne(List<int> packageIDs, int id);
    }
}
