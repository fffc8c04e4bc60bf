using System.Collections.Generic;

namespace BradeLia.Interfaces
{
    /// <summary> A list of hangers derived from a package. </summary>
    /// <typeparam name="T"> Generic type parameter. </typeparam>
    internal interface IQueryableByPackage<T>
    {
        /// <summary> Retrieves a list of <see cref="{T}"/> based on package id. </summary>
        /// <param name="packageID"> Identifier for the package. </param>
        /// <returns> List of <see cref="{T}"/>. </returns>
        List<T> GetAll(int packageID);

        /// <summary>
        /// Retrieves a single instance of <see cref="{T}"/> by the item's packageID and ItemID.
        /// </summary>
        /// <param name="packageID"> Identifier for the package. </param>
        /// <param name="id"> The identifier. </param>
        /// <returns> <see cref="{T}"/>. </returns>
        T GetOne(int packageID, int id);
    }
}
