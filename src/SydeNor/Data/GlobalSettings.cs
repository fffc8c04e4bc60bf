/*
 * Holds application-wide settings as one lazily created shared instance, loaded from and written
 * back to a JSON file in a fixed subfolder of the roaming application data folder. Only the
 * calculation flag and the support path are serialized. Every other path is derived from the
 * support path plus a folder named after the assembly version. The first read of Instance loads or
 * creates the settings file. It then extracts embedded family files, images and report templates
 * into that version folder, writing only files that don't exist yet. Store serializes the instance
 * and, by default, repeats that extraction.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;

using BIM_Resources_5_2;

using BIM_Resources_HW.Properties;

using BradeLia.Logging;
using BradeLia.UI.Extensions;

using Newtonsoft.Json;

using SydeNor.Families;

namespace SydeNor.Data
{
    /// <summary>
    /// Opt-in serialization writes only the two JsonProperty members. EngineeringReportPath and the
    /// derived paths are never stored; they are rebuilt whenever the deserializer assigns
    /// SupportPath.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class GlobalSettings
    {
        private string _SupportPath;
        private const string reportSpreadsheetFile = "Report.xlsx";
        private const string systemMappingsFile = "SystemMappings.json";

        /// <summary>
        /// Assigning through the setter means EngineeringReportPath is never null, even for the
        /// fallback instance Retrieve builds after a failure. With an empty support path,
        /// ResourceFolderPath is just "v" plus the version, a relative path.
        /// </summary>
        public GlobalSettings()
        {
            SupportPath = string.Empty;
        }

        /// <summary>
        /// Chaining to the public constructor runs the SupportPath setter twice: once with an empty
        /// string, then with supportPath. The second EngineeringReportPath replaces the first.
        /// </summary>
        private GlobalSettings(string supportPath) : this()
        {
            SupportPath = supportPath;
        }

        /// <summary>
        /// Stays true when the settings file lacks this property, because the deserializer only
        /// overwrites what it finds.
        /// </summary>
        private bool isCalculationEnabled = true;
        [JsonProperty]
        public bool IsCalculationEnabled
        {
            get { return isCalculationEnabled; }
            set { isCalculationEnabled = value; }
        }

        /// <summary>
        /// Only the Instance getter assigns this field. Retrieve declares a local of the same name,
        /// so the field is still null while Retrieve runs.
        /// </summary>
        private static GlobalSettings settings = null;

        /// <summary>
        /// The order matters. The field is assigned before extraction because
        /// SaveSupportFilesIfNecessary reads it through settings.EngineeringReportPath and
        /// ReportTemplateFolderPath.
        /// </summary>
        public static GlobalSettings Instance
        {
            get
            {
                if (settings == null)
                {
                    settings = Retrieve();
                    settings.SaveSupportFilesIfNecessary();
                }

                return settings;
            }
        }

        [JsonProperty]
        public string SupportPath
        {
            get { return _SupportPath; }
            set
            {
                _SupportPath = value;
                // Runs after the field is stored, so ResourceFolderPath is computed from the new
                // value. Report image paths therefore follow every change of SupportPath.
                EngineeringReportPath = new EngineeringReportPath(ResourceFolderPath);
            }
        }

        public string ResourceFolderPath
        {
            get
            {
                var resourceVersionName = $"v{GetType().Assembly.GetName().Version}";
                return Path.Combine(SupportPath, resourceVersionName);
            }
        }

        public EngineeringReportPath EngineeringReportPath { get; private set; }

        /// <summary>
        /// Builds the path the same way as the extraction loop in SaveSupportFilesIfNecessary, so
        /// callers find the file that was written there.
        /// </summary>
        public string GetFamilyFileLocalPath(FamilyFileType familyType)
        {
            return FamilyFilePath.GetLocalPath(ResourceFolderPath, familyType);
        }

        public string ReportSpreadsheetFilePath => Path.Combine(ReportTemplateFolderPath, reportSpreadsheetFile);

        /// <summary>
        /// Reads the shared static instance rather than this one. On any instance it resolves
        /// against the shared folder, and it throws a NullReferenceException if read before
        /// Instance has assigned the field.
        /// </summary>
        public string ReportTemplateFolderPath => Path.Combine(settings.ResourceFolderPath, "Templates");

        /// <summary>
        /// Lies directly in SupportPath rather than in the version folder, so the mappings file is
        /// shared by every assembly version.
        /// </summary>
        public string SystemMappingsFilePath => Path.Combine(SupportPath, systemMappingsFile);

        /// <summary>
        /// All the hanger and seismic detail image paths sit in the Templates folder of the version
        /// folder. The last block of SaveSupportFilesIfNecessary writes each one from the matching
        /// image resource.
        /// </summary>
        public string HangerDetailClampFilePath => Path.Combine(ResourceFolderPath, "Templates",
                                                                "HangerDetailClamp.png");

        public string HangerDoubleVerticalSupportDetailFilePath => Path.Combine(ResourceFolderPath, "Templates",
                                                                                "HangerDetailDoubleVerticalSupport.png");

        public string HangerDetailClevisFilePath => Path.Combine(ResourceFolderPath, "Templates",
                                                                 "HangerDetailClevis.png");

        public string HangerDetailRollerClevisFilePath => Path.Combine(ResourceFolderPath, "Templates",
                                                                       "HangerDetailRollerClevis.png");

        public string HangerDetailTeardropFilePath => Path.Combine(ResourceFolderPath, "Templates",
                                                                   "HangerDetailTeardrop.png");

        public string HangerDetailTrapeze1TierFilePath => Path.Combine(ResourceFolderPath, "Templates",
                                                                       "HangerDetailTrapeze1Tier.png");

        public string HangerDetailTrapeze2TierFilePath => Path.Combine(ResourceFolderPath, "Templates",
                                                                       "HangerDetailTrapeze2Tier.png");

        public string HangerDetailTrapeze3TierFilePath => Path.Combine(ResourceFolderPath, "Templates",
                                                                       "HangerDetailTrapeze3Tier.png");

        public string HangerDetailTrapeze4TierFilePath => Path.Combine(ResourceFolderPath, "Templates",
                                                                       "HangerDetailTrapeze4Tier.png");

        public string HangerDetailTrapeze5TierFilePath => Path.Combine(ResourceFolderPath, "Templates",
                                                                       "HangerDetailTrapeze5Tier.png");

        public string SeismicDetailRodSupportFilePath => Path.Combine(ResourceFolderPath, "Templates",
                                                                      "SeismicDetailRodSupport.png");

        public string SeismicDetailGripleSupportFilePath => Path.Combine(ResourceFolderPath, "Templates",
                                                                         "SeismicDetailGrippleSupport.png");

        public string HangerDetailDoubleStrapFilePath => Path.Combine(ResourceFolderPath, "Templates",
                                                                      "HangerDetailDoubleStrap.png");

        public string HangerDetailSingleStrapFilePath => Path.Combine(ResourceFolderPath, "Templates",
                                                                      "HangerDetailSingleStrap.png");

        /// <summary>
        /// CreateDirectory does nothing when the folder already exists. An existing file is never
        /// overwritten, even if its content differs from the resource.
        /// </summary>
        private static void SaveSupportFileIfNecessary(byte[] byteArray, string filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            if (!File.Exists(filePath))
            {
                using (var stream = File.Create(filePath))
                {
                    using (var memStream = new MemoryStream(byteArray))
                    {
                        memStream.WriteTo(stream);
                    }
                }
            }
        }

        /// <summary>
        /// Overload resolution picks this version for resources typed as Bitmap and the byte
        /// version for byte arrays. Like that version, it only writes when the file is missing.
        /// </summary>
        private static void SaveSupportFileIfNecessary(Bitmap bitmap, string filePath)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(filePath));
            if (!File.Exists(filePath))
            {
                bitmap.Save(filePath);
            }
        }

        /// <summary>
        /// Extraction runs in this order: family files, images, embedded reference files, report
        /// templates, then hanger detail images. Several calls go through the static field instead
        /// of this, so Instance must already have assigned it.
        /// </summary>
        private void SaveSupportFilesIfNecessary()
        {
            // revit family files
            var familyTypes = Enum.GetValues(typeof (FamilyFileType));
            // Walks every FamilyFileType value. Values whose file name is null or empty have no
            // family file and are skipped.
            foreach (FamilyFileType familyType in familyTypes)
            {
                var fileName = FamilyFilePath.GetFileName(familyType);
                if (string.IsNullOrEmpty(fileName))
                {
                    continue;
                }

                var localPath = FamilyFilePath.GetLocalPath(ResourceFolderPath, familyType);
                RevitFamilyHelper.SaveRevitFamilyFileIfNecessary(fileName, localPath);
            }

            // pictures
            SaveSupportFileIfNecessary(Resources.ComponentCrossSectionCableTray,
                                       settings.EngineeringReportPath.ImageComponentCrossSectionCableTray);
            // These image targets come from the shared instance's EngineeringReportPath. When
            // called from Instance, that is the same object as this.
            SaveSupportFileIfNecessary(Resources.ComponentCrossSectionCircularPipe,
                                       settings.EngineeringReportPath.ImageComponentCrossSectionCircularPipe);
            SaveSupportFileIfNecessary(Resources.ComponentCrossSectionCircularDuct,
                                       settings.EngineeringReportPath.ImageComponentCrossSectionCircularDuct);
            SaveSupportFileIfNecessary(Resources.ComponentCrossSectionFlatOvalDuct,
                                       settings.EngineeringReportPath.ImageComponentCrossSectionFlatOvalDuct);
            SaveSupportFileIfNecessary(Resources.ComponentCrossSectionRectangularDuct,
                                       settings.EngineeringReportPath.ImageComponentCrossSectionRectangularDuct);
            SaveSupportFileIfNecessary(Resources.PDA_details_bangit,
                                       settings.EngineeringReportPath.ImageAnchorBangItDetail);
            SaveSupportFileIfNecessary(Resources.DDI_detail,
                                       settings.EngineeringReportPath.ImageAnchorDdiDetail);
            SaveSupportFileIfNecessary(Resources.hangermate_female_detail,
                                       settings.EngineeringReportPath.ImageAnchorHangermateInteriorDetail);
            SaveSupportFileIfNecessary(Resources.hangermate_male_detail,
                                       settings.EngineeringReportPath.ImageAnchorHangermateExteriorDetail);
            SaveSupportFileIfNecessary(Resources.miniundercut_detail,
                                       settings.EngineeringReportPath.ImageAnchorMiniUndercutDetail);
            SaveSupportFileIfNecessary(Resources.PDA_details_SD1_SD2_SD4_SD6,
                                       settings.EngineeringReportPath.ImageAnchorPowerStudDetail);
            SaveSupportFileIfNecessary(Resources.screw_bolt_detail,
                                       settings.EngineeringReportPath.ImageAnchorScrewBoltDetail);
            SaveSupportFileIfNecessary(Resources.shot_fired_pin_detail,
                                       settings.EngineeringReportPath.ImageShotFiredPinDetail);
            SaveSupportFileIfNecessary(Resources.PDA_details_snake,
                                       settings.EngineeringReportPath.ImageAnchorSnakeDetail);
            SaveSupportFileIfNecessary(Resources.PDA_details_vertigo,
                                       settings.EngineeringReportPath.ImageAnchorVertigoDetail);
            SaveSupportFileIfNecessary(Resources.wkII_detail,
                                       settings.EngineeringReportPath.ImageAnchorWoodKnockerIIDetail);

            // Keeps manifest resources whose names contain both "ReferenceFiles" and "SER" but not
            // ".rfa". These are case-sensitive substring tests. Sorting by name makes the
            // extraction order repeatable.
            var fullResourcePath =
                typeof (BIM_ResourceLoader).Assembly.GetManifestResourceNames()
                                           .OrderBy(p => p)
                                           .Where(x => x.Contains("ReferenceFiles") && x.Contains("SER") &&
                                                       !x.Contains(".rfa"));
            foreach (var fr in fullResourcePath.ToList())
            {
                var embeddedResource = EmbeddedResource.GetResourceByName(fr);
                if (embeddedResource != null)
                {
                    // Takes the dot-separated segment before the extension. For
                    // "A.ReferenceFiles.SER.Trapeze.png" the reversed segments start png, Trapeze,
                    // so Skip(1) yields "Trapeze". A name with no dot yields null and is skipped.
                    var resourceName = fr.Split('.').Reverse().Skip(1).FirstOrDefault();
                    if (!string.IsNullOrWhiteSpace(resourceName))
                    {
                        var outputPath = string.Empty;
                        EngineeringReportPath.ReportComponent enumResult;
                        // Writes a resource only when its name parses as a ReportComponent member
                        // and that member has a mapped path. Anything else leaves outputPath empty
                        // and is skipped.
                        if (Enum.TryParse(resourceName, out enumResult) &&
                            this.EngineeringReportPath.ReportComponentPathMappings.ContainsKey(enumResult))
                        {
                            outputPath = this.EngineeringReportPath.ReportComponentPathMappings[enumResult];
                        }

                        if (!string.IsNullOrWhiteSpace(outputPath))
                        {
                            SaveSupportFileIfNecessary(embeddedResource.ByteArray, outputPath);
                        }
                    }
                }
            }

            // reports
            SaveSupportFileIfNecessary(Resources.Report, settings.ReportSpreadsheetFilePath);
            // The label templates go to the same Templates folder as the report workbook.
            SaveSupportFileIfNecessary(Resources.LargeLabel2x5Template,
                                       Path.Combine(ReportTemplateFolderPath, "LargeLabel2x5Template.docx"));
            SaveSupportFileIfNecessary(Resources.SmallLabel2x10Template,
                                       Path.Combine(ReportTemplateFolderPath, "SmallLabel2x10Template.docx"));

            //hanger detail images
            SaveSupportFileIfNecessary(Resources.HangerDetailClamp, settings.HangerDetailClampFilePath);
            SaveSupportFileIfNecessary(Resources.HangerDetailClevis, settings.HangerDetailClevisFilePath);
            SaveSupportFileIfNecessary(Resources.HangerDetailDoubleStrap, settings.HangerDetailDoubleStrapFilePath);
            SaveSupportFileIfNecessary(Resources.HangerDetailDoubleVerticalSupport,
                                       settings.HangerDoubleVerticalSupportDetailFilePath);
            SaveSupportFileIfNecessary(Resources.HangerDetailRollerClevis, settings.HangerDetailRollerClevisFilePath);
            SaveSupportFileIfNecessary(Resources.HangerDetailSingleStrap, settings.HangerDetailSingleStrapFilePath);
            SaveSupportFileIfNecessary(Resources.HangerDetailTeardrop, settings.HangerDetailTeardropFilePath);
            SaveSupportFileIfNecessary(Resources.HangerDetailTrapeze1Tier, settings.HangerDetailTrapeze1TierFilePath);
            SaveSupportFileIfNecessary(Resources.HangerDetailTrapeze2Tier, settings.HangerDetailTrapeze2TierFilePath);
            SaveSupportFileIfNecessary(Resources.HangerDetailTrapeze3Tier, settings.HangerDetailTrapeze3TierFilePath);
            SaveSupportFileIfNecessary(Resources.HangerDetailTrapeze4Tier, settings.HangerDetailTrapeze4TierFilePath);
            SaveSupportFileIfNecessary(Resources.HangerDetailTrapeze5Tier, settings.HangerDetailTrapeze5TierFilePath);
            SaveSupportFileIfNecessary(Resources.SeismicDetailRodSupport, settings.SeismicDetailRodSupportFilePath);
            SaveSupportFileIfNecessary(Resources.SeismicDetailGrippleSupport, settings.SeismicDetailGripleSupportFilePath);
        }

        /// <summary>
        /// Write failures are logged rather than thrown, so the caller cannot tell whether the file
        /// was saved. ReferenceLoopHandling.Ignore skips any property that would loop back to an
        /// object already being written.
        /// </summary>
        public void Store(bool createBackup = true)
        {
            var jsonSettings = new JsonSerializerSettings
                               {
                                   ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                                   TypeNameHandling = TypeNameHandling.Auto
                               };
            var json = JsonConvert.SerializeObject(this, Formatting.Indented, jsonSettings);

            try
            {
                // SettingsFilePath is null until Retrieve has run, so an earlier Store throws here
                // and only logs the error. File.Create replaces any existing file.
                using (var stream = File.Create(SettingsFilePath))
                {
                    using (var writer = new StreamWriter(stream))
                    {
                        writer.Write(json);
                    }
                }
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception);
            }

            // With the default true this re-runs extraction, which reads the static field.
            // Retrieve passes false and so avoids that call while the field is still null.
            if (createBackup)
            {
                SaveSupportFilesIfNecessary();
            }
        }

        /// <summary>
        /// Retrieve sets this to Default.setup inside the settings folder; until then it stays
        /// null.
        /// </summary>
        internal static string SettingsFilePath = null;

        /// <summary>
        /// Reads Default.setup when it exists. Otherwise it creates an instance whose support path
        /// is the settings folder itself and writes it out at once. Any exception is logged. A null
        /// result, for example from an empty file or the JSON text null, is replaced by a
        /// parameterless instance with an empty SupportPath.
        /// </summary>
        private static GlobalSettings Retrieve()
        {
            GlobalSettings settings = null;

            // This runs outside the try block, so a failure to create the folder propagates to
            // whoever first read Instance.
            if (!Directory.Exists(defaultSettingsPath))
            {
                Directory.CreateDirectory(defaultSettingsPath);
            }

            try
            {
                SettingsFilePath = Path.Combine(defaultSettingsPath, "Default.setup");
                if (File.Exists(SettingsFilePath))
                {
                    // FileShare.ReadWrite lets the file be read even while another handle has it
                    // open for writing.
                    using (var stream = File.Open(SettingsFilePath, FileMode.Open, FileAccess.Read,
                                                       FileShare.ReadWrite))
                    {
                        using (var reader = new StreamReader(stream))
                        {
                            var json = reader.ReadToEnd();
                            var jsonSettings = new JsonSerializerSettings
                                               {
                                                   TypeNameHandling = TypeNameHandling.Auto
                                               };
                            // The deserializer runs the public constructor and then the setters. A
                            // support path edited in the file therefore moves the whole version
                            // folder with it.
                            settings = JsonConvert.DeserializeObject<GlobalSettings>(json, jsonSettings);
                        }
                    }
                }
                else
                {
                    settings = new GlobalSettings(defaultSettingsPath);
                    settings.Store(false);
                }
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception);
            }

            if (settings == null)
            {
                settings = new GlobalSettings();
            }

            return settings;
        }

        /// <summary>
        /// Static initializers run before any static member is used, so this path is ready when
        /// Retrieve first reads it.
        /// </summary>
        private static readonly string defaultSettingsPath = Path.Combine(
                                                                          Environment.GetFolderPath(
                                                                                                    Environment
                                                                                                        .SpecialFolder
                                                                                                        .ApplicationData),
                                                                          "BRATERIO HangerWorks");
    }
}
