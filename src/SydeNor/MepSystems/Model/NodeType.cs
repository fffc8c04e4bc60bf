/*
 * Kinds of graph node: Normal, Branch, TapBranch or Termination, with Normal as zero.
 */
namespace SydeNor.MepSystems.Model
{
    public enum NodeType
    {
        Normal,
        Branch,
        TapBranch,
        Termination
    }        
}
