using BradeLia.Data;
using DataMapper;

namespace DataMapper_Revit.DataComponentDefinitions
{
    /// <summary> The model's form of a hanger's attachments for the data mapper. </summary>
    internal class DataComponentDefinition_HangerAttachments_Revit : DataComponentDefinition
    {
        public override DataComponent Component { get; } = DataComponent.HangerAttachments;

        public override string Name { get; } = "Hanger Attachments";
    }
}
