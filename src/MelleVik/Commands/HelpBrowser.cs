/*
 * Copies help content embedded as resources in a companion assembly into a help folder under the
 * user's application data, then passes the html page to Process.Start. A JSON marker in that
 * folder records the product version of the executing assembly. Extraction is skipped when that
 * version matches the current one; otherwise the whole folder is deleted and rebuilt. Every dot in
 * a resource name except the last becomes a folder separator. Exceptions are caught throughout, so
 * a failure only means no help page opens.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace MelleVik.Commands
{
    public class HelpBrowser
    {
        /// <summary>
        /// Only resources whose names start with this prefix are extracted, and the prefix is
        /// removed before the name is turned into a path.
        /// </summary>
        private static string _HelpResourceBaseName = "BIM_Resources_HW.Resources.Help.Content.";
        private static string _HelpFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "BRATERIO HangerWorks", "Help");
        /// <summary>
        /// The marker sits inside the help folder, so deleting the folder for re-extraction removes
        /// it too until it is written again.
        /// </summary>
        private static string _HelpExtractedFile = Path.Combine(_HelpFolder, "HelpExtracted.json");
        private static string _HelpFile = Path.Combine(_HelpFolder, "Help.html");

        public static void OpenHelpInBrowser()
        {
            // Extraction runs when the marker is missing, empty or unreadable, or carries another
            // version.
            if (!CurrentHelpFilesExist())
            {
                CreateLocalHelpFiles();
            }

            try
            {
                if (File.Exists(_HelpFile))
                {
                    Process.Start(_HelpFile);
                }
                else
                {
                    // A valid marker with the html file gone triggers one more extraction; if the
                    // page is still absent, the exception from Process.Start is caught.
                    CreateLocalHelpFiles();
                    Process.Start(_HelpFile);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Returns true only if the marker exists, has content, parses to a non-null object and its
        /// version equals CurrentVersion; any exception yields false.
        /// </summary>
        private static bool CurrentHelpFilesExist()
        {
            try
            {
                if (File.Exists(_HelpExtractedFile))
                {
                    string sHelpExtractedFileContents = "";
                    using (System.IO.StreamReader streamReader = new StreamReader(_HelpExtractedFile))
                    {
                        sHelpExtractedFileContents = streamReader.ReadToEnd();
                        streamReader.Close();
                    }

                    if (!string.IsNullOrEmpty(sHelpExtractedFileContents))
                    {
                        HelpExtracted helpExtracted = HelpExtracted.CreateFromJsonString(sHelpExtractedFileContents);

                        if (helpExtracted != null && helpExtracted.Version == HelpExtracted.CurrentVersion())
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception) { }
            return false;
        }

        private static void CreateLocalHelpFiles()
        {
            try
            {
                //if folder exists delete it
                if (Directory.Exists(_HelpFolder))
                {
                    // Deleting recursively removes files left by an older version before the new
                    // set is written.
                    Directory.Delete(_HelpFolder, true);
                }

                //Create folder
                if (!Directory.Exists(_HelpFolder))
                {
                    Directory.CreateDirectory(_HelpFolder);
                }

                // Get the assembly that contains the embedded files
                Assembly asm = Assembly.LoadFile(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "BIM_Resources_HW.dll"));

                //Get all embedded help files
                List<string> embeddedHelpFileNames = asm.GetManifestResourceNames().Where(name => name.StartsWith(_HelpResourceBaseName)).ToList();

                foreach (string resourceName in embeddedHelpFileNames)
                {
                    // Trim the base namespace/folder structure from the name
                    var remaining_resourceName = resourceName.Replace(_HelpResourceBaseName, "");

                    //Process all the folders - note: there is a limitation that a computer cannot handle a underscore in a folder name
                    string currentFolder = _HelpFolder;
                    // Loops while more than one dot remains, taking the text before the first dot
                    // as a folder; for example, "Images.Icons.logo.png" yields folders Images then
                    // Icons and leaves "logo.png" as the file name.
                    while (remaining_resourceName.IndexOf(".") != remaining_resourceName.LastIndexOf("."))
                    {
                        currentFolder += @"\" + remaining_resourceName.Substring(0, remaining_resourceName.IndexOf("."));

                        // Only the part of the path below the help folder is checked; the
                        // exception reaches the outer catch, ending the loop before the marker is
                        // written.
                        if (currentFolder.Substring(_HelpFolder.Length).IndexOf("_") != -1)
                        {
                            throw new Exception("underscores and spaces are not supported in folder names");
                        }

                        if (!Directory.Exists(currentFolder))
                        {
                            Directory.CreateDirectory(currentFolder);
                        }
                        remaining_resourceName = remaining_resourceName.Substring(remaining_resourceName.IndexOf(".") + 1);
                    }

                    //Get the result
                    string sHelpFilePath = currentFolder + @"\" + remaining_resourceName;

                    // Save the resource to the local drive.
                    using (Stream stream = asm.GetManifestResourceStream(resourceName))
                    {
                        SaveResourceToFile(stream, sHelpFilePath);
                    }
                }


                //Save a file that has the current assembly version so we can tell if the files need to be redownloaded
                using (System.IO.StreamWriter streamWriter = new StreamWriter(_HelpExtractedFile))
                {
                    HelpExtracted helpExtracted = new HelpExtracted();
                    streamWriter.Write(helpExtracted.GetJson(false));
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Copies the whole resource stream to filePath; FileMode.Create replaces an existing file,
        /// and errors are caught so the caller's loop continues with the next resource.
        /// </summary>
        private static void SaveResourceToFile(Stream resourceStream, string filePath)
        {
            try
            {
                using (BinaryReader binaryReader = new BinaryReader(resourceStream))
                {
                    using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
                    {
                        using (BinaryWriter binaryWriter = new BinaryWriter(fileStream))
                        {
                            byte[] allBytes = new byte[resourceStream.Length];
                            int bytesRead = resourceStream.Read(allBytes, 0, allBytes.Length);
                            binaryWriter.Write(allBytes);
                        }
                    }
                }
            }
            catch (Exception) { }
        }
    }

    /// <summary>
    /// The contents of the version marker file, which is written by GetJson and read by
    /// CreateFromJsonString.
    /// </summary>
    internal class HelpExtracted
    {

        public string Version { get; set; }

        /// <summary>
        /// Stamping the current version in the constructor makes every new instance match
        /// CurrentVersion.
        /// </summary>
        public HelpExtracted()
        {
            this.Version = CurrentVersion();
        }

        public static string CurrentVersion()
        {
            string sCurrentVersion = "0.0.0.0";

            try
            {
                sCurrentVersion = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).ProductVersion;
            }
            catch (Exception) { sCurrentVersion = "0.0.0.0"; }

            return sCurrentVersion;
        }

        public static HelpExtracted CreateFromJsonString(string sJson)
        {
            HelpExtracted helpExtracted = new HelpExtracted();

            try
            {
                JsonSerializerSettings settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.None // The file only ever holds a HelpExtracted, so the $type written by GetJson is not needed to pick the class.
                };
                helpExtracted = JsonConvert.DeserializeObject<HelpExtracted>(sJson, settings);
            }
            catch (Exception exception)
            {
                // The exception is logged, and the instance built above is returned in place of a
                // parsed one.
                BradeLia.Logging.Log.Instance.Error(exception);
            }

            return helpExtracted;
        }

        public string GetJson(bool useIndentFormatting = false)
        {
            JsonSerializerSettings settings = new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore
            };
            // Type names are written into the marker; the reading side ignores them.
            settings.TypeNameHandling = TypeNameHandling.All;

            var indentFormatting = useIndentFormatting ? Formatting.Indented : Formatting.None;
            return JsonConvert.SerializeObject(this, indentFormatting, settings);
        }
    }
}
