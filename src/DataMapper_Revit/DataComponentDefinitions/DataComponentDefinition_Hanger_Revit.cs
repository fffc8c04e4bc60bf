using DataMapper.DataComponentDefinitions;

namespace DataMapper_Revit.DataComponentDefinitions
{
    /// <summary> The model's form of a hanger for the data mapper. </summary>
    internal class DataComponentDefinition_Hanger_Revit : DataComponentDefinition_Hanger
    {
    }
}
