/*
 * Copies a file embedded in the assembly that defines BIM_ResourceLoader onto disk.
 * GetResourceByName finds a manifest resource whose name ends with the requested name and buffers
 * its bytes. SaveRevitFamilyFileIfNecessary creates the target folder and writes those bytes only
 * when no file already exists at the path.
 */
using System;
using System.IO;
using System.Linq;
using BradeLia.Logging;
using BIM_Resources_5_2;

namespace SydeNor.Families
{
    internal class EmbeddedRevitFamilyResource
    {

        public static EmbeddedRevitFamilyResource GetResourceByName(string name)
        {
            EmbeddedRevitFamilyResource resource = null;
            try
            {
                var assembly = typeof(BIM_ResourceLoader).Assembly;


                // Names are sorted before the suffix match, so when several end with the same
                // text, the first in sort order is chosen.
                var matchResourceByName = assembly.GetManifestResourceNames().OrderBy(p => p).ToList().FirstOrDefault(p => p.EndsWith(name));

                if (string.IsNullOrWhiteSpace(matchResourceByName))
                {
                    Log.Instance.Error("Failed to locate resource: " + name);
                    // Lookup failures are logged and return null rather than throwing.
                    return null;
                }

                using (var stream = assembly.GetManifestResourceStream(matchResourceByName))
                {
                    if (stream != null) resource = new EmbeddedRevitFamilyResource(stream);
                    else Log.Instance.Error("Failed to load resource: " + name);
                }
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
                resource = null;
            }
           
            return resource;
        }

        public EmbeddedRevitFamilyResource(Stream stream)
        {
            
            ByteArray = new byte[stream.Length];
            // Reads the whole stream with a single Read call into a buffer sized to the stream's
            // length.
            stream.Read(ByteArray, 0, (int)stream.Length);
        }

        public byte[] ByteArray { get; private set; }
    }



    /// <summary>
    /// RevitFamilyHelper saves embedded Revit family files to disk.
    /// </summary>
    public class RevitFamilyHelper
    {
        public static void SaveRevitFamilyFileIfNecessary(string revitFilename, string saveToPath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(saveToPath));
            if (!File.Exists(saveToPath))
            {
                // The bytes are fetched before File.Create, so a missing resource throws here and
                // leaves no empty file behind.
                byte[] familyBytes = EmbeddedRevitFamilyResource.GetResourceByName(revitFilename).ByteArray;
                using (FileStream fs = File.Create(saveToPath))
                {
                    using (MemoryStream sourceStream = new MemoryStream(familyBytes))
                    {
                        sourceStream.WriteTo(fs);
                    }
                }
            }
        }

    }
}
