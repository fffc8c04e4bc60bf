/*
 * Model values an anchor needs: structure family type, thickness and rod cut length.
 */
namespace HangerWorksPro.AnchorPlacement
{
    internal interface IAnchorModelData
    {
        string StructureFamilyType { get; }
        double StructureThickness { get; }
        double RodCutLength { get; }
    }
}
