/*
 * Extracts help pages embedded under a fixed resource prefix into a folder in the user's roaming
 * application data, then opens the main page with the shell. A JSON marker file in that folder
 * records the product version that was extracted. OpenHelpInBrowser re-extracts everything
 * whenever the marker is missing, unreadable or names another version. Extraction rebuilds the
 * folder tree from the dotted resource names and writes the marker last.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BradeLia.Logging;
using Newtonsoft.Json;

namespace SydeNor.Help
{
    public class HelpBrowser
    {
        static string _HelpResourceBaseName = "SydeNor.Resources.Help.Content.";
        static string _HelpFolder = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "BRATERIO HangerWorks", 
            "Help"
            );


        static string _HelpExtractedFile = Path.Combine(_HelpFolder , "HelpExtracted.json");
        static string _HelpFile = Path.Combine(_HelpFolder , "Help.html");

        public static void OpenHelpInBrowser()
        {
            if (!CurrentHelpFilesExist())
            {
                CreateLocalHelpFiles();
            }

            try
            {
                if (File.Exists(_HelpFile))
                {
                    // Process.Start on a file path lets the shell open it with the program
                    // associated with .html; failures are only logged.
                    System.Diagnostics.Process.Start(_HelpFile);
                }
            }
            catch (Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e);
            }
        }

        static bool CurrentHelpFilesExist()
        {
            try
            {
                if (File.Exists(_HelpExtractedFile))
                {
                    string sRead = string.Empty;
                    using (StreamReader sr = new StreamReader(_HelpExtractedFile))
                    {
                        sRead = sr.ReadToEnd();
                        sr.Close();
                    }

                    if (!string.IsNullOrEmpty(sRead))
                    {
                        var helpExtracted = HelpExtracted.CreateFromJsonString(sRead);
                        // Compares the product versions as plain strings, so any change of version
                        // forces a fresh extraction at the next open.
                        if (helpExtracted != null && helpExtracted.Version == HelpExtracted.CurrentVersion())
                        {
                            return true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e);
            }
            // A missing, empty, unparseable or unreadable marker ends up here, and that triggers
            // extraction.
            return false;
        }

        private static void SaveResourceToFile(Stream resourceStream, string filePath)
        {
            try
            {
                using (var readStream = new BinaryReader(resourceStream))
                {
                    using (FileStream writeStream = new FileStream(filePath, FileMode.Create))
                    {
                        using (BinaryWriter writerStream = new BinaryWriter(writeStream))
                        {
                            // Copies the resource with one Read sized to its full length;
                            // FileMode.Create overwrites any existing file.
                            byte[] b = new byte[resourceStream.Length];
                            resourceStream.Read(b, 0, b.Length);
                            writerStream.Write(b);
                        }
                    }

                }
            }
            catch (Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e);
            }
        }

        private static void CreateLocalHelpFiles()
        {
            try
            {
                if (Directory.Exists(_HelpFolder))
                {
                    // Deleting the whole folder first removes pages left from an older version
                    // that the new resources no longer contain.
                    Directory.Delete(_HelpFolder, true);
                }

                if (!Directory.Exists(_HelpFolder))
                {
                    Directory.CreateDirectory(_HelpFolder);
                }

                var assembly = Assembly.GetExecutingAssembly();
                foreach (var resourceName in assembly.GetManifestResourceNames().Where(name => name.StartsWith(_HelpResourceBaseName)))
                {
                    var remainingName = resourceName.Replace(_HelpResourceBaseName, "");
                    var currentFolder = _HelpFolder;
                    // Every dot except the last marks a folder. A remaining name of
                    // "images.logo.png" creates folder "images" and leaves file "logo.png", and a
                    // name such as "a.min.js" becomes folder "a" and file "min.js".
                    while (remainingName.IndexOf(".") != remainingName.LastIndexOf("."))
                    {
                        var folderName = remainingName.Substring(0, remainingName.IndexOf("."));
                        currentFolder = currentFolder + @"\" + folderName;
                        if (folderName.IndexOf("_") != -1)
                        {
                            // The catch below handles this throw, which stops extraction of the
                            // remaining resources and skips writing the marker, so the next open
                            // tries again.
                            throw new Exception("underscores and spaces are not supported in folder names");
                        }

                        if (!Directory.Exists(currentFolder))
                        {
                            Directory.CreateDirectory(currentFolder);
                        }

                        remainingName = remainingName.Substring(remainingName.IndexOf(".") + 1);
                    }

                    var currentFilePath = currentFolder + @"\" + remainingName;
                    using (Stream resourceStream = assembly.GetManifestResourceStream(resourceName))
                    {
                        if (resourceStream != null)
                        {
                            SaveResourceToFile(resourceStream, currentFilePath);
                        }
                    }
                }

                // The marker is written only after the loop finishes. SaveResourceToFile logs its
                // own failures, so a single file that fails to copy does not stop the marker from
                // being written.
                using (var sw = new StreamWriter(_HelpExtractedFile))
                {
                    var e = new HelpExtracted();
                    sw.Write(e.GetJson());
                }
            }
            catch (Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e);
            }
        }
    }

    class HelpExtracted
    {
        public string Version { get; set; }

        public HelpExtracted()
        {
            Version = HelpExtracted.CurrentVersion();
        }

        public static string CurrentVersion()
        {
            string version = "0.0.0.0";
            try
            {
                version = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location).ProductVersion;
            }
            catch (Exception e)
            {
                BradeLia.Logging.Log.Instance.Error(e);
                version = "0.0.0.0";

            }

            return version;
        }

        public static HelpExtracted CreateFromJsonString(string sJson)
        {
            var settings = new Newtonsoft.Json.JsonSerializerSettings
            {
                TypeNameHandling = Newtonsoft.Json.TypeNameHandling.None
            };

            // Reading does not use type names, although GetJson writes them.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<HelpExtracted>(sJson, settings);
        }

        public string GetJson(bool useIndentFormatting = false)
        {
            var settings = new Newtonsoft.Json.JsonSerializerSettings
            {
                ReferenceLoopHandling = Newtonsoft.Json.ReferenceLoopHandling.Ignore,
                TypeNameHandling = Newtonsoft.Json.TypeNameHandling.All
            };

            Newtonsoft.Json.Formatting formatting = Newtonsoft.Json.Formatting.None;
            if (useIndentFormatting)
                formatting = Newtonsoft.Json.Formatting.Indented;

            return Newtonsoft.Json.JsonConvert.SerializeObject(this, formatting, settings);
        }
    }
}
