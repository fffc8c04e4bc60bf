/*
 * Where a symbol is used: titleblock, node and diameter tags, or north arrow; Default is zero.
 */
namespace ObroLix.Spools
{
    public enum SymbolUsageType
    {
        Default,
        Titleblock,
        PipeStraightNodeTag,
        PipeFittingNodeTag,
        PipeJointNodeTag,
        FabPipeStraightNodeTag,
        FabPipeFittingNodeTag,
        FabPipeJointNodeTag,
        PipeDiameterTag,
        NorthArrowAnnotation
    }
}
