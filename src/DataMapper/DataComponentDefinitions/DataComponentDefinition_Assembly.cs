using Autodesk.Revit.DB;

using Data = BradeLia.Data;

namespace DataMapper.DataComponentDefinitions
{
    /// <summary>
    /// An abstract record that represents assemblies.
    /// </summary>
    abstract class DataComponentDefinition_Assembly : DataComponentDefinition
    {
        /// <summary>
        /// Shared by all assembly definitions; the display name below stays paired with this
        /// component.
        /// </summary>
        public override Data.DataComponent Component { get; } = Data.DataComponent.Assembly;

        public override string Name { get; } = "Assembly";
    }
}
