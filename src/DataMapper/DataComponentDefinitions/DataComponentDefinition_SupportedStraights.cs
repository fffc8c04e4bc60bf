using Autodesk.Revit.DB;

using Data = BradeLia.Data;

namespace DataMapper.DataComponentDefinitions
{
    /// <summary>
    /// An abstract record that represents a hanger supported straight.
    /// </summary>
    abstract class DataComponentDefinition_SupportedStraights : DataComponentDefinition
    {
        /// <summary>
        /// Fixed for all supported straight definitions, so concrete subclasses only need to supply
        /// what the base leaves abstract.
        /// </summary>
        public override Data.DataComponent Component { get; } = Data.DataComponent.SupportedStraights;

        public override string Name { get; } = "Hanger Supported Straights";
    }
}
