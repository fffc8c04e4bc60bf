using DataMapper.DataComponentDefinitions;

namespace DataMapper_Revit.DataComponentDefinitions
{
    /// <summary> The model's form of the straights a hanger supports for the data mapper. </summary>
    internal class DataComponentDefinition_SupportedStraights_Revit : DataComponentDefinition_SupportedStraights
    {
    }
}
