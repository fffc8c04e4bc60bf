using System.Collections.Generic;
using Newtonsoft.Json;

namespace BradeLia.Fab
{
    /// <summary>
    /// A named value of an item from the fabrication data, e.g. a dimension of a FabPro_MissingItem
    /// instance as its "Dimensions" parameter keeps it in JSON (lengths in inches).
    /// </summary>
    public class ValueModel
    {
        public string Name { get; set; }

        public double Value { get; set; }

        /// <summary> The values a JSON array holds; none for an empty text. </summary>
        public static List<ValueModel> DeSerializeMany(string json)
            => string.IsNullOrWhiteSpace(json) ? new List<ValueModel>() : JsonConvert.DeserializeObject<List<ValueModel>>(json) ?? new List<ValueModel>();
    }
}
