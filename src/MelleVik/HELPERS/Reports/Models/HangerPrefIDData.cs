using Autodesk.Revit.DB;
using System.Collections.Generic;

namespace MelleVik.HELPERS.Reports.Models
{
    //Class that holds info about the hanger ID's for hangers placed in the model
    public class PrefabIDData
    {
        public string PrefabID { get; set; }
        public int NumericValue { get; set; }
        public List<double> HangerDimensions { get; set; }
        public List<ElementId> HangerInstanceElementIds { get; set; }

        /// <summary>
        /// Starts the instance list with the one hanger that created this ID; later hangers sharing
        /// the ID are appended to the list.
        /// </summary>
        public PrefabIDData(string prefabId, int numericValue, List<double> hangerDimensions, ElementId hangerInstanceElementId)
        {
            PrefabID = prefabId;
            NumericValue = numericValue;
            HangerDimensions = hangerDimensions;
            HangerInstanceElementIds = new List<ElementId>();
            HangerInstanceElementIds.Add(hangerInstanceElementId);
        }
    }
    
    //Class that holds info about the FamilySymbols found/created as well as a list of associated HangerInstances
    public class FamilySymbolData
    {
        public string Name { get; set; }
        public ElementId ElementId { get; set; }
        public Dictionary<string, PrefabIDData> PrefabIDs { get; set; }

        public FamilySymbolData(string name, ElementId elementId)
        {
            Name = name;
            ElementId = elementId;
            // Keyed by prefab ID string, so each ID appears at most once per family symbol.
            PrefabIDs = new Dictionary<string, PrefabIDData>();
        }
    }

}
