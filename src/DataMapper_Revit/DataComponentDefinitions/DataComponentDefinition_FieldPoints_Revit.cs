using DataMapper.DataComponentDefinitions;

namespace DataMapper_Revit.DataComponentDefinitions
{
    /// <summary> The model's form of a hanger's field points for the data mapper. </summary>
    internal class DataComponentDefinition_FieldPoints_Revit : DataComponentDefinition_FieldPoints
    {
    }
}
