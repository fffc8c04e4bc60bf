using System.Collections.Generic;
using Autodesk.Revit.DB;
using BradeLia.Data;

namespace DataMapper
{
    /// <summary> Which parts of what the data mapper maps a model element's data can stand for. </summary>
    public class DataComponentRetriever_Revit
    {
        private const string fieldPointFamilyName = "FabPro_FieldPoint";
        private const string attachmentFamilyName = "FabPro_Attachment";

        /// <summary>
        /// An assembly is the Assembly; an element in one is one of the Assembly Elements. A
        /// fabrication hanger is a Hanger, the attachment and field point families are Hanger
        /// Attachments and Field Points, and a pipe, duct, conduit or tray length (or a straight
        /// fabrication part) is a Supported Straight. Anything else stands for none.
        /// </summary>
        public List<DataComponent> GetItemDataComponents(ItemDataSet itemDataSet)
        {
            var components = new List<DataComponent>();
            if (!(itemDataSet?.Item is Element element))
                return components;

            if (element is AssemblyInstance)
                components.Add(DataComponent.Assembly);
            else if (element.AssemblyInstanceId != null && element.AssemblyInstanceId != ElementId.InvalidElementId)
                components.Add(DataComponent.AssemblyElements);

            string familyName = (element as FamilyInstance)?.Symbol?.FamilyName;
            if (element.Category?.Id.IntegerValue == (int)BuiltInCategory.OST_FabricationHangers)
                components.Add(DataComponent.Hanger);
            else if (familyName == attachmentFamilyName)
                components.Add(DataComponent.HangerAttachments);
            else if (familyName == fieldPointFamilyName)
                components.Add(DataComponent.FieldPoints);
            else if (element is MEPCurve || (element is FabricationPart part && part.IsAStraight()))
                components.Add(DataComponent.SupportedStraights);
            return components;
        }
    }
}
