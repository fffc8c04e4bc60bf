using Autodesk.Revit.DB;

using Data = BradeLia.Data;

namespace DataMapper.DataComponentDefinitions
{
    /// <summary>
    /// An abstract record that represents a hanger field point.
    /// </summary>
    abstract class DataComponentDefinition_FieldPoints : DataComponentDefinition
    {
        /// <summary>
        /// The getter is initialized once per instance, so every concrete field point definition
        /// reports the same component without overriding it.
        /// </summary>
        public override Data.DataComponent Component { get; } = Data.DataComponent.FieldPoints;

        public override string Name { get; } = "Hanger Field Points";
    }
}
