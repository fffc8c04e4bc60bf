using System;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;

namespace BradeLia.XMLSettings
{
    /// <summary>
    /// Settings of type T kept as an XML file in a folder: the file is read when this is made (a
    /// new T when there is none or it can't be read) and written by SerializeToXML. The file is
    /// named after T and the non-empty name parts, e.g. HangerClashesSettings_Model_View_Clashes.xml.
    /// A file saved by a version older than T's MiniumCompatibleVersion is read as the older type
    /// and converted (IClassForwardsCompatible).
    /// </summary>
    public class SettingsXML<T> where T : class, new()
    {
        public SettingsXML(string folderPath, params string[] nameParts)
        {
            FolderPath = folderPath ?? string.Empty;
            string name = string.Join("_", new[] { typeof(T).Name }.Concat((nameParts ?? new string[0]).Where(p => !string.IsNullOrWhiteSpace(p))));
            FilePath = Path.Combine(FolderPath, string.Concat(name.Split(Path.GetInvalidFileNameChars())) + ".xml");
            XMLSettings = read() ?? new T();
        }

        public string FolderPath { get; }

        public string FilePath { get; }

        public T XMLSettings { get; set; }

        public static BRADELIA_Version CurrentVersion => new BRADELIA_Version(typeof(T).Assembly.GetName().Version);

        public void SerializeToXML()
        {
            if (XMLSettings is ISettingsXML versioned)
                versioned.SettingsVersion = CurrentVersion;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(FilePath)));
            using (var writer = new StreamWriter(FilePath))
                new XmlSerializer(typeof(T)).Serialize(writer, XMLSettings);
        }

        private T read()
        {
            if (!File.Exists(FilePath))
                return null;
            try
            {
                var settings = (T)deserialize(typeof(T));
                if (settings is IClassForwardsCompatible compatible && settings is ISettingsXML versioned
                    && (versioned.SettingsVersion?.CompareTo(compatible.MiniumCompatibleVersion) ?? -1) < 0)
                {
                    Type previousType = compatible.GetPreviousType(versioned.SettingsVersion);
                    if (previousType == null)
                        return new T();
                    var converted = new T();
                    ((IClassForwardsCompatible)converted).BuildFromOldVersion(deserialize(previousType, true), FolderPath);
                    return converted;
                }
                return settings;
            }
            catch (Exception e) when (e is InvalidOperationException || e is XmlException)
            {
                // not readable as T (damaged or of another shape): start from the defaults
                return null;
            }
        }

        /// <param name="underFileRoot">read the root element whatever its name (an older class under the same file)</param>
        private object deserialize(Type type, bool underFileRoot = false)
        {
            using (var reader = XmlReader.Create(FilePath))
            {
                reader.MoveToContent();
                var serializer = underFileRoot ? new XmlSerializer(type, new XmlRootAttribute(reader.LocalName)) : new XmlSerializer(type);
                return serializer.Deserialize(reader);
            }
        }
    }
}
