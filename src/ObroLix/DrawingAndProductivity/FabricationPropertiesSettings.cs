/*
 * Holds an ordered list of fabrication property names and reads it from or writes it to an XML
 * file.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace ObroLix.DrawingAndProductivity
{
    /// <summary> The fabrication part properties shown as columns of the fabrication properties table, in order. </summary>
    public class FabricationPropertiesSettings
    {
        /// <summary>
        /// The list order is the column order.
        /// </summary>
        public List<string> WantedFabPartProps { get; set; } = new List<string>();

        public static FabricationPropertiesSettings DeserializeFromXML(string path)
        {
            // A missing file makes StreamReader throw.
            using (var reader = new StreamReader(path))
                return (FabricationPropertiesSettings)new XmlSerializer(typeof(FabricationPropertiesSettings)).Deserialize(reader);
        }

        public void SerializeToXml(string path)
        {
            // Creates the target folder first, so the writer does not fail on a missing directory;
            // GetFullPath makes a bare file name still yield a folder.
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            // Overwrites any existing file.
            using (var writer = new StreamWriter(path))
                new XmlSerializer(typeof(FabricationPropertiesSettings)).Serialize(writer, this);
        }
    }
}
