using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace BradeLia.Revit.Utilities
{
    public static class FabPartUtils
    {
        /// <summary> The length of a straight along its centreline (decimal feet); 0 for fittings. </summary>
        public static double GetLength(FabricationPart fabPart) => fabPart?.CenterlineLength ?? 0;

        /// <summary> The diameter of the part's first round connector (decimal feet); 0 when it has none. </summary>
        public static double GetDiameter(FabricationPart fabPart)
        {
            Connector round = GetConnectors(fabPart)?.Cast<Connector>().FirstOrDefault(x => x.Shape == ConnectorProfileType.Round);
            return round == null ? 0 : round.Radius * 2;
        }

        public static ConnectorSet GetConnectors(FabricationPart fabPart) => fabPart?.ConnectorManager?.Connectors;

        /// <summary> The fabrication (ITM) parts of doc. </summary>
        public static List<FabricationPart> GetITMParts(Document doc)
            => new FilteredElementCollector(doc).OfClass(typeof(FabricationPart)).Cast<FabricationPart>().ToList();
    }
}
