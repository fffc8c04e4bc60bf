using Newtonsoft.Json;
using System.Collections.Generic;

namespace SydeNor.MepSystems.Electrical
{
    // SourceInformationBase
    //
    // The source information is used to track the origin of a particular element.  A particular element can have multiple references
    // stored through inheritor classes of SourceInformation. Each element will have one ore more SourceInformationBase objects. SourceInformationNode is
    // one such reference.
    public abstract class SourceInformationBase
    {
        public SourceInformationBase()
        {
            // Owner is not serialized and stays null until the owning element assigns it.
            Owner = null;
            // Excel records usually carry no ids; Revit records may hold several ids when one
            // match spans several elements.
            UniqueIds = new List<string>();
        }

        // Owner - The object owner of this source information.
        [JsonIgnore]
        public EquipmentBase Owner { get; internal set; }

        // SourceType - Revit or Excel.  This indicates the source of this information.
        public SourceType SourceType { get; set; }

        // Which document is this information from?
        // Excel is index 0
        public int SourceDocumentIndex { get; set; }

        // The unique id is used for revit source information to reference a particular element.
        // > If there are multiple elements that make up the source of this information, the
        //   unique key would be stored as multiple values in this collection.
        public List<string> UniqueIds { get; set; }
    }
}
