/*
 * Direction a branch takes: Straight, Left or Right, with Straight as the default zero value.
 */
namespace SydeNor.MepSystems.Model
{
    public enum BranchDirection
    {
        Straight,
        Left,
        Right
    }
}
