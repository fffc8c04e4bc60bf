using BradeLia.Data;

namespace DataMapper
{
    /// <summary> A part of what the data mapper maps (an assembly, a hanger, its supported straights, ...), by its component and name. </summary>
    public abstract class DataComponentDefinition
    {
        public abstract DataComponent Component { get; }

        public abstract string Name { get; }

        public override string ToString() => Name;
    }
}
