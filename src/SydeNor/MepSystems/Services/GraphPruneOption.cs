/*
 * Either keeps the whole graph or drops nodes not between the first and last selection.
 */
namespace SydeNor.MepSystems.Services
{
    public enum GraphPruneOption
    {
        NoPruning,
        PruneNodesNotBetweenFirstAndLastSelection
    }
}
