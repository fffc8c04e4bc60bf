/*
 * Holds a color mapping as a mode plus a list of string key/value pairs, each member marked for
 * Json.NET serialization.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace SydeNor.Data
{
    public class ColorMapping
    {
        [JsonProperty]
        public List<ColorMappingItem> Map { get; private set; }
        [JsonProperty]
        public ColorMappingMode ColorMappingMode { get; set; }

        /// <summary>
        /// A new instance starts with mode None and an empty, non-null Map list.
        /// </summary>
        public ColorMapping()
        {
            ColorMappingMode = ColorMappingMode.None;
            Map = new List<ColorMappingItem>();
        }
    }
    public class ColorMappingItem
    {
        [JsonProperty]
        public string Key { get; set; }
        [JsonProperty]
        public string Value { get; set; }
    }
}
