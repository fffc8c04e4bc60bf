using Autodesk.Revit.DB;

using Data = BradeLia.Data;

namespace DataMapper.DataComponentDefinitions
{
    /// <summary>
    /// An abstract record that represents a hanger.
    /// </summary>
    abstract class DataComponentDefinition_Hanger : DataComponentDefinition
    {
        /// <summary>
        /// Every subclass inherits this fixed component value; a derived hanger definition cannot
        /// change it without overriding again.
        /// </summary>
        public override Data.DataComponent Component { get; } = Data.DataComponent.Hanger;

        public override string Name { get; } = "Hanger";
    }
}
