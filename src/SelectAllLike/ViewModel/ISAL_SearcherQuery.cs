/*
 * Bundles Search items with a UnionResults flag into one selection query.
 */
using System.Collections.Generic;
using SelectAllLike.Model;

namespace SelectAllLike.ViewModel
{
    public interface ISAL_SearcherQuery
    {
        bool UnionResults { get; }
        IEnumerable<Search> Searches { get; }
    }
}
