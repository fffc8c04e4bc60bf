using System.Collections.Generic;
using ObroLix.HELPERS.Annotations;
using ObroLix.HELPERS.Views;
using SelectAllLike;
using BradeLia.Data;
using SelectAllLike.Model;

namespace Tags.Model
{
    /// <summary>
    /// Controller for Quick Tag subscribed interactions
    /// </summary>
    public interface IQuickTagInteractionController
    {
        /// <summary>
        /// Quick Tag settings and collections.
        /// </summary>
        IQuickTagFormData QuickTagFormData { get; }

        /// <summary>
        /// Select all like settings and collections.
        /// 
        /// Facilitates the partial view to import a search from SAL.
        /// </summary>
        ISelectAllLike_FormData SALFormData { get; }

        /// <summary>
        /// Place tags in the Revit model.
        /// </summary>
        /// <param name="rules">The tag parameter rules that define the placement of tags in the model for the provided parameters.</param>
        void PlaceTags(List<QuickTagRule> rules);

        /// <summary>
        /// Compert a search definition from SAL into a QuickTag search definitionl.
        /// 
        /// Facilitates the partial view to import a search from SAL.
        /// </summary>
        /// <returns></returns>
        SelectAllLike.Model.Search ImportSearch();

        /// <summary>
        /// Gets a list of distinct parameters provided from a search results.
        /// </summary>
        /// <param name="search"></param>
        /// <returns></returns>
        List<PropertyView> GetParametersBySearch(SelectAllLike.Model.Search search);
    }
}
