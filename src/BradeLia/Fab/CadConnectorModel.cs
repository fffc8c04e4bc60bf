using System.Collections.Generic;
using Autodesk.Revit.DB;
using Newtonsoft.Json;

namespace BradeLia.Fab
{
    /// <summary>
    /// A connector of an item that came from the fabrication data without a model part (a
    /// FabPro_MissingItem instance), as its "Connectors" parameter keeps it in JSON.
    /// </summary>
    public class CadConnectorModel
    {
        public int Index { get; set; }

        /// <summary> The connector's point, from the record's X, Y and Z (in feet). </summary>
        [JsonIgnore]
        public XYZ CoordinateXYZ => new XYZ(X, Y, Z);

        [JsonProperty] private double X { get; set; }
        [JsonProperty] private double Y { get; set; }
        [JsonProperty] private double Z { get; set; }

        public string InfoName { get; set; }

        public string InfoLibraryType { get; set; }

        public string InfoDomainType { get; set; }

        /// <summary> The connectors a JSON array holds; none for an empty text. </summary>
        public static List<CadConnectorModel> DeSerializeMany(string json)
            => string.IsNullOrWhiteSpace(json) ? new List<CadConnectorModel>() : JsonConvert.DeserializeObject<List<CadConnectorModel>>(json) ?? new List<CadConnectorModel>();
    }
}
