using BradeLia.Data;
using DataMapper;

namespace DataMapper_Revit.DataComponentDefinitions
{
    /// <summary> The model's form of an assembly's member elements for the data mapper. </summary>
    internal class DataComponentDefinition_AssemblyElements_Revit : DataComponentDefinition
    {
        public override DataComponent Component { get; } = DataComponent.AssemblyElements;

        public override string Name { get; } = "Assembly Elements";
    }
}
