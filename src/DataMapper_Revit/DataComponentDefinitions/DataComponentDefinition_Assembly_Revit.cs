using DataMapper.DataComponentDefinitions;

namespace DataMapper_Revit.DataComponentDefinitions
{
    /// <summary> The model's form of an assembly (spool) for the data mapper. </summary>
    internal class DataComponentDefinition_Assembly_Revit : DataComponentDefinition_Assembly
    {
    }
}
