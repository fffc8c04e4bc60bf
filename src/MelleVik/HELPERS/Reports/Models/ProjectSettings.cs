/*
 * Holds per-project hanger settings for a Revit document, keeps them as one JSON string in an
 * extensible storage entity on the document's project information, and caches one instance per
 * open document. Instance is the entry point: it returns a cached object or loads one through Load
 * and CreateFromJson, falling back to defaults from ApplyDefaultValues. It then runs the Validate
 * methods to reconcile decks, system families, insulation details and detail sheets with what the
 * document currently contains. Store serializes the object back to the entity only when the JSON
 * differs, and Instance calls it only while the document is modifiable and the load did not fail.
 * Two static dictionaries hold the cache state and are cleared per document through
 * NotifyDocumentIsClosing, while dropdown choice lists are read lazily from embedded workbooks and
 * SaveToFile and CreateFromFile move the same JSON to and from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Electrical;
using Autodesk.Revit.DB.ExtensibleStorage;
using Autodesk.Revit.DB.Mechanical;
using Autodesk.Revit.DB.Plumbing;
using ObroLix.HELPERS.Application;
using BradeLia.Logging;
using BradeLia.Revit.Utilities;
using EvteRex.Extensions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SydeNor.Data;
using SydeNor.Excel;
using MelleVik.Common;
using MelleVik.MepSystems;

namespace MelleVik.HELPERS.Reports.Models
{
    /// <summary>
    /// Opt-in serialization: only members marked JsonProperty go into the stored JSON, so the
    /// lazily loaded dropdown lists, their backing fields and isLoadFailed are never written or
    /// read.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public class ProjectSettings : IProjectSettings
    {
        #region private properties

        /// <summary>
        /// Name of the single string field in the storage schema; Store writes the whole serialized
        /// object into it and Load reads it back.
        /// </summary>
        private static readonly string fieldName = "JSON";

        /// <summary>
        /// Built on first use by the Schema property and then shared by all instances for the rest
        /// of the process.
        /// </summary>
        private static Schema schema = null;

        private static readonly string schemaDescription = "BIMPro Hangers Project Settings";

        /// <summary>
        /// Load and Store accept an existing entity only when its schema GUID equals this value;
        /// otherwise the document is treated as having no stored settings.
        /// </summary>
        private static readonly Guid schemaID = new Guid("CC075CDE-4C57-4167-B8A9-E5F77F326F5A");

        private static readonly string vendorID = "FP1I";
        private static readonly string schemaName = "BIMProHangersProjectSettings";
        /// <summary>
        /// Cache of loaded settings, keyed by the document path name concatenated with the project
        /// information UniqueId; for an unsaved document the path name is empty, so the key is the
        /// UniqueId alone.
        /// </summary>
        private static Dictionary<string, ProjectSettings> _ProjectSettings = new Dictionary<string, ProjectSettings>();
        /// <summary>
        /// Parallel to the cache under the same keys, true once the cached settings have been
        /// written to the document. Both dictionaries are always updated together, which Instance
        /// relies on when it indexes this one without a ContainsKey check.
        /// </summary>
        private static Dictionary<string, bool> _ProjectSettingsStored = new Dictionary<string, bool>();
        /// <summary>
        /// Set by CreateFromJson when the stored JSON could not be deserialized; Instance then
        /// never calls Store, so the unreadable data in the document is not overwritten with
        /// defaults.
        /// </summary>
        private bool isLoadFailed;

        #endregion private properties

        #region Public Properties

        /// <summary>
        /// Rebuilt by ValidateColorMappings from Decks and MechanicalSystemFamilies whenever that
        /// runs, so values read from JSON or assigned here are replaced at the next validation or
        /// Store.
        /// </summary>
        [JsonProperty] public List<ColorMapping> ColorMappings { get; set; }

        /// <summary>
        /// Filled with two default label definitions by ValidateReportDefinitions when empty.
        /// </summary>
        [JsonProperty] public List<ReportDefinition> LabelTemplateDefinitions { get; set; }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// With a null document the validators called from ApplyDefaultValues only make sure their
        /// lists exist, so decks, families, insulation details and detail sheets start empty.
        /// </summary>
        private ProjectSettings()
        {
            ApplyDefaultValues(null);
        }

        /// <summary>
        /// this() runs the defaults with no document, so these two calls are what fill Decks and
        /// MechanicalSystemFamilies from the document's levels and system types; insulation details
        /// and detail sheets stay empty until Instance validates them. Load uses this when the
        /// document has no usable stored entity.
        /// </summary>
        private ProjectSettings(Document document) : this()
        { Log.Instance.Debug("ProjectSettings.ProjectSettings(Document document = " + document?.PathName + ")");
            ValidateDecks(document);
            ValidateMechanicalSystemFamilies(document);
        }

        /// <summary>
        /// Drops both cache entries for the document so that reopening it reloads settings from its
        /// stored entity instead of returning the old object. A null document, missing project
        /// information or empty UniqueId leaves the cache untouched.
        /// </summary>
        public static void NotifyDocumentIsClosing(Document document)
        {
            if (document != null)
                if (document.ProjectInformation != null)
                    if (!string.IsNullOrEmpty(document.ProjectInformation.UniqueId))
                    {
                        // Must build the key exactly as Instance does, or the entries would never
                        // be found.
                        var projectSettingsKey = document.PathName + document.ProjectInformation.UniqueId;
                        if (_ProjectSettings.ContainsKey(projectSettingsKey))
                        {
                            _ProjectSettings.Remove(projectSettingsKey);
                        }

                        if (_ProjectSettingsStored.ContainsKey(projectSettingsKey))
                        {
                            _ProjectSettingsStored.Remove(projectSettingsKey);
                        }
                    }
        }

        /// <summary>
        /// Returns the cached settings for the document, or loads, validates, caches and, when
        /// possible, stores them. Returns null for a null or invalid document, missing project
        /// information or an empty UniqueId.
        /// </summary>
        public static ProjectSettings Instance(Document document)
        {
            ProjectSettings projectSettings = null;

            if (document != null)
                if(document.IsValidObject)
                if (document.ProjectInformation != null)
                    if (!string.IsNullOrEmpty(document.ProjectInformation.UniqueId))
                    {
                        var projectSettingsKey = document.PathName + document.ProjectInformation.UniqueId;

                        if (_ProjectSettings.ContainsKey(projectSettingsKey))
                        {
                            projectSettings = _ProjectSettings[projectSettingsKey];
                            // A cached object that could not be stored earlier because the
                            // document was read-only is written now, on the first call made while
                            // the document is modifiable; failed loads are never stored.
                            if (projectSettings != null && !_ProjectSettingsStored[projectSettingsKey] && document.IsModifiable && !projectSettings.isLoadFailed)
                            {
                                projectSettings.Store(document);
                                _ProjectSettingsStored[projectSettingsKey] = true;
                            }
                        }

                        // Reached on a cache miss.
                        if (projectSettings == null)
                        {
                            // Load returns either the deserialized stored settings or a default
                            // object built for this document.
                            projectSettings = ProjectSettings.Load(document);
                            // Must run before any Store, because Store overwrites PluginVersion
                            // with the running assembly version and the stored version would be
                            // lost.
                            projectSettings.ValidatePluginVersion(document);
                            projectSettings.ValidateDecks(document);
                            projectSettings.ValidateMechanicalSystemFamilies(document);
                            projectSettings.ValidateDuctInsulationDetails(document);
                            projectSettings.ValidatePipeInsulationDetails(document);
                            projectSettings.ValidateHangerDetailSheets(document);
                            // Runs after ValidateDecks and ValidateMechanicalSystemFamilies
                            // because it rebuilds the mappings from their lists.
                            projectSettings.ValidateColorMappings();
                            projectSettings.ValidateReportDefinitions();
                            _ProjectSettings[projectSettingsKey] = projectSettings;
                            // Marked unstored first so that if the document is read-only now, a
                            // later call while it is modifiable performs the write.
                            _ProjectSettingsStored[projectSettingsKey] = false;

                            if (document.IsModifiable && !projectSettings.isLoadFailed)
                            {
                                projectSettings.Store(document);
                                _ProjectSettingsStored[projectSettingsKey] = true;
                            }
                        }
                    }

            return projectSettings;
        }

        #endregion Private Methods

        #region Create From File

        /// <summary>
        /// Reads settings saved by SaveToFile. Any failure, including a missing file or bad JSON,
        /// is logged, shown in an error message box and yields null. The result is not validated
        /// against any document and not cached; ApplySettings can copy it onto an instance.
        /// </summary>
        public static ProjectSettings CreateFromFile(string filename)
        {
            ProjectSettings projectSettings = null;

            try
            {
                using (var file = new StreamReader(filename))
                {
                    var json = file.ReadToEnd();
                    // Same serializer settings as SaveToFile, so type names written with
                    // TypeNameHandling.Auto on save are honored on load.
                    var serializerSettings = new JsonSerializerSettings
                    {
                        ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                        TypeNameHandling = TypeNameHandling.Auto
                    };

                    projectSettings = JsonConvert.DeserializeObject<ProjectSettings>(json, serializerSettings);
                }
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
                FabPro1.MessageBoxShow("Error reading settings file.\r\n" + e, MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }

            return projectSettings;
        }

        /// <summary>
        /// Writes indented JSON to the file, replacing any existing file; errors are logged and
        /// shown in a message box rather than thrown.
        /// </summary>
        public void SaveToFile(string filename)
        {
            try
            {
                var serializerSettings = new JsonSerializerSettings
                {
                    Formatting = Newtonsoft.Json.Formatting.Indented,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    TypeNameHandling = TypeNameHandling.Auto
                };

                var json = JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented, serializerSettings);
                File.WriteAllText(filename, json);
            }
            catch (Exception e)
            {
                Log.Instance.Error(e);
                FabPro1.MessageBoxShow("Error writing settings file.\r\n" + e, MessageBoxButton.OK,
                    MessageBoxImage.Error);
            }
        }

        #endregion

        #region Apply Settings

        /// <summary>
        /// Writes the serialized settings into the document's project information entity, which
        /// needs an open transaction; Instance checks IsModifiable before calling. PluginVersion is
        /// stamped with the running assembly version and color mappings are rebuilt before
        /// serializing.
        /// </summary>
        public void Store(Document document)
        {
        Log.Instance.Debug("ProjectSettings.Store(Document document = " + document?.PathName + ")" + " projectSettings = "+ this ?.ToString());

            var executingAssemblyName = typeof(ProjectSettings).Assembly.GetName();
            var version = executingAssemblyName.Version;
            PluginVersion = version.ToString();
            ValidateColorMappings();

            // Reading the existing entity first lets the write be skipped when nothing changed.
            var existingEntity = document.ProjectInformation.GetEntity(Schema);

            var existingJson = string.Empty;
            // An entity of another schema GUID counts as absent, leaving existingJson empty so the
            // new JSON differs and is written.
            if (existingEntity != null)
                if (existingEntity.SchemaGUID == schemaID)
                {
                    existingJson = existingEntity.Get<string>(fieldName);
                }

            var entity = new Entity(Schema);

            var field = Schema.GetField(fieldName);

            var serializerSettings = new JsonSerializerSettings
            {
                ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                TypeNameHandling = TypeNameHandling.Auto
            };

            // Compact JSON, unlike SaveToFile; the comparison below is plain string equality, so
            // any changed serialized value, including the version stamp, causes a write.
            var json = JsonConvert.SerializeObject(this, serializerSettings);

            if (!json.Equals(existingJson))
            {
                entity.Set<string>(field, json);
                document.ProjectInformation.SetEntity(entity);
            }
        }

        #endregion Apply Settings

        #region General

        private void ValidatePluginVersion(Document document)
        {
         Log.Instance.Debug("ProjectSettings.ValidatePluginVersion(Document document = " + document?.PathName + ")");

            var pluginVersion = System.Reflection.Assembly.GetExecutingAssembly()?.GetName()?.Version;
            if (!Version.TryParse(PluginVersion, out var version))
            {
                version = new Version(1, 0, 0, 0);
            }
            
            Log.Instance.Info($"Initial plugin version for document {document.PathName}:  {PluginVersion}.");
            if (BradeLia.Fab.Authentication.BradeLiaFabRestClient.Instance.IsHangerWorksUser
                && pluginVersion != version)
            {
                if (version > pluginVersion)
                {
                    FabPro1.MessageBoxShow($"This project contains resources from HangerWorks version {version}.\nYou need to upgrade HangerWorks to avoid version incompatibility issues.", MessageBoxButton.OK, MessageBoxImage.Warning);
                }
                else if (pluginVersion.Major > version.Major)
                {
                    FamilyHelper.UpgradeFamilies(document);
                }

                // Updated in every mismatch case, including after the warning.
                PluginVersion = pluginVersion.ToString();
                Log.Instance.Info($"Current plugin version:  {PluginVersion}.");
            }
        }
        #endregion general

        #region Default Values

        internal void ApplyDefaultValues(Document document)
        {
            // First entry of the list loaded from the embedded workbook; null if that sheet yields
            // no rows.
            AllowableDeflection = AllowableDeflections.FirstOrDefault();
            BuildingHeight = 50.0;
            FieldLaborRate = 40.0;
            HangerHorizontalProximity = 0.5;
            // Pi / 4 radians, that is 45 degrees.
            HangerInclineLimit = Math.PI / 4;
            HangerMaximumHangerHorizontalWidth = 3.0;
            HangerMinimumRunCount = 1;
            HangerStraightSpanRule = HangerStraightSpanRule.SpacedEqually;
            HangerVerticalProximity = 1.0 / 12.0;
            IsEnableSeismicCalculations = false;
            IsSeismicRiskCategoryIV = false;
            MaximumDeflection = 1.0 / 48.0;
            MinimumStrutExtension = 1.0 / 12.0;
            MinimumRodGap = 0.125;
            AdditionalSupportMaterialLength = 0.125;
            // First of the fixed categories, "A".
            SeismicDesignCategory = SeismicDesignCategories.First();
            ConsiderDeflectionLimit = false;
            SeismicDeflectonLimit = 1.0 / 48.0;
            SeismicMaximumTransverseSpacing = 40.0;
            SeismicMaximumParallelOffset = 10.0;
            ShopLaborRate = 40.0;
            SpectralAcceleration = 0.684;
            MinimumRodExtension = 1.0 / 6.0;
            DoubleSupportRoundStrapPrefix = "DSR";
            SingleSupportClampPrefix = "CLP";
            SingleSupportClevisPrefix = "CLV";
            SingleSupportRollerClevisPrefix = "RCLV";
            SingleSupportTeardropPrefix = "TDP";
            StrapPrefix = "STP";
            RoundStrapPrefix = "RSTP";
            Trapeze1TierPrefix = "TPZ1";
            Trapeze2TierPrefix = "TPZ2";
            Trapeze3TierPrefix = "TPZ3";
            Trapeze4TierPrefix = "TPZ4";
            Trapeze5TierPrefix = "TPZ5";
            SeismicSupportPrefix = "SPT";
            SeparatorHangerFamilyType = "-";
            NumberingHangerFamilyType = "01";
            SeparatorPrefabID = "-";
            IncludeServiceAbbreviation = false;
            NumberingPrefabID = "001";
            PrefabIDIncludeLevelID = true;
            NumberingMark = "0001";
            HangerMarkAssignAnchorLetters = false;
            VisiblePrefabIdColumnNames = BrateRioHangerInfo.GetColumnNames();
            
            CutLengthPrecision = 1.0 / 4.0;
            StrutCutLengthPrecision = 1.0 / 4.0;
            CatalogSettings = new HangerComponentCatalogSettings();
            MaterialSettings = new MaterialSpecificationSettings();

            // Decks and MechanicalSystemFamilies must exist before ValidateColorMappings, which
            // iterates both and would throw on a null list.
            ValidateDecks(document);
            ValidateMechanicalSystemFamilies(document);
            ValidateColorMappings();
            // The insulation lists are reset before validation, so defaults hold only entries
            // found in the document.
            DuctInsulationDetails = new List<InsulationDetail>();
            ValidateDuctInsulationDetails(document);
            PipeInsulationDetails = new List<InsulationDetail>();
            ValidatePipeInsulationDetails(document);
            ValidateHangerDetailSheets(document);
            LabelTemplateDefinitions = new List<ReportDefinition>();
            PluginVersion = string.Empty;
            SystemComponentRules = new SystemComponentRules(this);
            PreferCableSeismicSupports = true;
            DetectStructuralIn2dViews = false;
            
        }

        /// <summary>
        ///     assign properties by given projectsettings
        /// </summary>
        internal void ApplySettings(ProjectSettings projectSettings)
        {
            // Reference-type values such as the lists, CatalogSettings, MaterialSettings and
            // SystemComponentRules are assigned, not cloned, so both objects share them
            // afterwards. Decks, MechanicalSystemFamilies, HangerDetailSheets, TrapezeRodsSizeSame
            // and PointVisibilityShouldBeCheckedWhenPlacingHangers are not copied and keep this
            // object's values.
            AllowableDeflection = projectSettings.AllowableDeflection;
            BuildingHeight = projectSettings.BuildingHeight;
            FieldLaborRate = projectSettings.FieldLaborRate;
            HangerHorizontalProximity = projectSettings.HangerHorizontalProximity;
            HangerInclineLimit = projectSettings.HangerInclineLimit;
            HangerStraightSpanRule = projectSettings.HangerStraightSpanRule;
            HangerVerticalProximity = projectSettings.HangerVerticalProximity;
            HangerMaximumHangerHorizontalWidth = projectSettings.HangerMaximumHangerHorizontalWidth;
            HangerMinimumRunCount = projectSettings.HangerMinimumRunCount;
            IsEnableSeismicCalculations = projectSettings.IsEnableSeismicCalculations;
            IsSeismicRiskCategoryIV = projectSettings.IsSeismicRiskCategoryIV;
            MaximumDeflection = projectSettings.MaximumDeflection;
            MinimumStrutExtension = projectSettings.MinimumStrutExtension;
            MinimumRodGap = projectSettings.MinimumRodGap;
            AdditionalSupportMaterialLength = projectSettings.AdditionalSupportMaterialLength;
            SeismicDesignCategory = projectSettings.SeismicDesignCategory;
            ConsiderDeflectionLimit = projectSettings.ConsiderDeflectionLimit;
            SeismicDeflectonLimit = projectSettings.SeismicDeflectonLimit;
            SeismicMaximumTransverseSpacing = projectSettings.SeismicMaximumTransverseSpacing;
            SeismicMaximumParallelOffset = projectSettings.SeismicMaximumParallelOffset;
            ShopLaborRate = projectSettings.ShopLaborRate;
            SpectralAcceleration = projectSettings.SpectralAcceleration;
            MinimumRodExtension = projectSettings.MinimumRodExtension;
            DoubleSupportRoundStrapPrefix = projectSettings.DoubleSupportRoundStrapPrefix;
            SingleSupportClampPrefix = projectSettings.SingleSupportClampPrefix;
            SingleSupportClevisPrefix = projectSettings.SingleSupportClevisPrefix;
            SingleSupportRollerClevisPrefix = projectSettings.SingleSupportRollerClevisPrefix;
            SingleSupportTeardropPrefix = projectSettings.SingleSupportTeardropPrefix;
            StrapPrefix = projectSettings.StrapPrefix;
            RoundStrapPrefix = projectSettings.RoundStrapPrefix;
            Trapeze1TierPrefix = projectSettings.Trapeze1TierPrefix;
            Trapeze2TierPrefix = projectSettings.Trapeze2TierPrefix;
            Trapeze3TierPrefix = projectSettings.Trapeze3TierPrefix;
            Trapeze4TierPrefix = projectSettings.Trapeze4TierPrefix;
            Trapeze5TierPrefix = projectSettings.Trapeze5TierPrefix;
            SeismicSupportPrefix = projectSettings.SeismicSupportPrefix;
            SeparatorHangerFamilyType = projectSettings.SeparatorHangerFamilyType;
            NumberingHangerFamilyType = projectSettings.NumberingHangerFamilyType;
            IncludeServiceAbbreviation = projectSettings.IncludeServiceAbbreviation;
            SeparatorPrefabID = projectSettings.SeparatorPrefabID;
            NumberingPrefabID = projectSettings.NumberingPrefabID;
            PrefabIDIncludeLevelID = projectSettings.PrefabIDIncludeLevelID;
            NumberingMark = projectSettings.NumberingMark;
            HangerMarkAssignAnchorLetters = projectSettings.HangerMarkAssignAnchorLetters;
            VisiblePrefabIdColumnNames = projectSettings.VisiblePrefabIdColumnNames;
            CutLengthPrecision = projectSettings.CutLengthPrecision;
            StrutCutLengthPrecision = projectSettings.StrutCutLengthPrecision;

            ColorMappings = projectSettings.ColorMappings;
            // The assigned mappings are replaced here by ones rebuilt from this object's own Decks
            // and MechanicalSystemFamilies.
            ValidateColorMappings();
            LabelTemplateDefinitions = projectSettings.LabelTemplateDefinitions;

            CatalogSettings = projectSettings.CatalogSettings;
            MaterialSettings = projectSettings.MaterialSettings;
            DuctInsulationDetails = projectSettings.DuctInsulationDetails;
            PipeInsulationDetails = projectSettings.PipeInsulationDetails;


            // Copies the source's version stamp; Store overwrites it with the running assembly
            // version on the next write.
            PluginVersion = projectSettings.PluginVersion;
            SystemComponentRules = projectSettings.SystemComponentRules;
            PreferCableSeismicSupports = projectSettings.PreferCableSeismicSupports;
            DetectStructuralIn2dViews = projectSettings.DetectStructuralIn2dViews;
        }

        #endregion Default Values

        #region Validate

        /// <summary>
        /// Discards any existing mappings and builds exactly two: a Section mapping keyed by deck
        /// level name and a Service mapping keyed by system family name. Colors lose their '#', so
        /// "#BD3503" becomes "BD3503". Throws if Decks or MechanicalSystemFamilies is null, so
        /// callers validate those first.
        /// </summary>
        private void ValidateColorMappings()
        {
            ColorMappings = new List<ColorMapping>();
            var colorMappingSection = new ColorMapping();
            colorMappingSection.ColorMappingMode = ColorMappingMode.Section;
            foreach (var itm in Decks)
            {
                colorMappingSection.Map.Add(new ColorMappingItem
                { Key = itm.LevelName, Value = itm.LabelColor.Replace("#", string.Empty) });
            }
            ColorMappings.Add(colorMappingSection);
            
            var colorMappingService = new ColorMapping();
            colorMappingService.ColorMappingMode = ColorMappingMode.Service;
            foreach (var itm in MechanicalSystemFamilies)
            {
                colorMappingService.Map.Add(new ColorMappingItem { Key = itm.Name, Value = itm.LabelColor.Replace("#", string.Empty) });
            }
            ColorMappings.Add(colorMappingService);
        }

        /// <summary>
        /// Adds the two default label definitions only when the list is empty, so any stored
        /// definitions, even a single one, are kept unchanged. Template paths are built under the
        /// global resource folder at call time.
        /// </summary>
        public void ValidateReportDefinitions()
        {
            if (LabelTemplateDefinitions.Count == 0)
            {
                // The two defaults differ in template and copy count: 2 copies per item for small
                // labels, 1 for large.
                LabelTemplateDefinitions.Add(new ReportDefinition
                {
                    Name = "Small Labels",
                    TemplatePath = Path.Combine(GlobalSettings.Instance.ResourceFolderPath, "Templates\\SmallLabel2x10Template.docx"),
                    ReportProcessorType = ReportProcessorType.WordHangerLabelProcessor,
                    ColorMappingMode = ColorMappingMode.Section,
                    ItemCopyCount = 2
                });
                LabelTemplateDefinitions.Add(new ReportDefinition
                {
                    Name = "Large Labels",
                    TemplatePath = Path.Combine(GlobalSettings.Instance.ResourceFolderPath, "Templates\\LargeLabel2x5Template.docx"),
                    ReportProcessorType = ReportProcessorType.WordHangerLabelProcessor,
                    ColorMappingMode = ColorMappingMode.Section,
                    ItemCopyCount = 1
                });
            }
        }

        /// <summary>
        ///     validate deck levels
        /// </summary>
        public void ValidateDecks(Document document)
        {
            // Adds a deck for each document level that has none and removes decks whose level is
            // gone. With a null document it only guarantees the list exists.
            if (Decks == null)
            {
                Decks = new List<Deck>();
            }

            if (document == null)
            {
                return;
            }

            var levels = LevelUtils.GetLevels(document);

            foreach (var level in levels)
            {
                if (!Decks.Any(x => x.LevelUniqueId == level.UniqueId))
                {
                    // New decks take the first base material type, the last concrete state, the
                    // first concrete strength and the first deck profile, which is "Wood Formed"
                    // because DeckProfiles always puts it first.
                    Decks.Add(new Deck(BaseMaterialTypes.First(), ConcreteStates.Last(),
                        ConcreteStrengths.First(), 0.0, DeckProfiles.First(), false,
                        false, string.Empty, level.UniqueId,
                        0.0, true, true, document));
                }
            }

            for (var i = 0; i < Decks.Count; i++)
            {
                if (!levels.Any(x => x.UniqueId == Decks[i].LevelUniqueId))
                {
                    // i-- keeps the index on the element that shifts into the removed slot: with
                    // decks A, B, C and B's level gone, B is removed at 1, i becomes 0, the loop
                    // increments it back to 1 and C is checked next.
                    Decks.RemoveAt(i--);
                }
            }
        }

        /// <summary>
        ///     validate mechical system families (DuctType, PipeType, FablicationService)
        /// </summary>
        public void ValidateMechanicalSystemFamilies(Document document)
        {
            // Rebuilds the whole list from the document on each call: duct system types, piping
            // system types, one fixed Electrical entry and every loaded fabrication service. Only
            // the label color of a matching earlier entry survives; entries whose type no longer
            // exists disappear.
            var mechanicalSystemFamilyDuctLabelColor = "#BD3503"; // 189, 53, 3
            var mechanicalSystemFamilyPipingLabelColor = "#45698C"; // 69, 105, 140

            if (MechanicalSystemFamilies == null)
            {
                MechanicalSystemFamilies = new List<MechanicalSystemFamily>();
            }

            // With no document the existing list is left untouched, only created if null.
            if (document == null)
            {
                return;
            }

            var mechanicalSystemFamilies = new List<MechanicalSystemFamily>();
            // Only MEPSystemType elements from the category are taken.
            var ductTypes = ElementSelections.GetElements(document,
                BuiltInCategory.OST_DuctSystem).Where(e => e is MEPSystemType);
            foreach (var ductType in ductTypes)
            {
                mechanicalSystemFamilies.Add(new MechanicalSystemFamily
                {
                    Name = ductType.Name,
                    MechanicalSystemFamilyType = MechanicalSystemFamilyType.Duct,
                    LabelColor = mechanicalSystemFamilyDuctLabelColor
                });
            }
            var pipeTypes = ElementSelections.GetElements(document,
                BuiltInCategory.OST_PipingSystem).Where(e => e is MEPSystemType);
            foreach (var pipeType in pipeTypes)
            {
                mechanicalSystemFamilies.Add(new MechanicalSystemFamily
                {
                    Name = pipeType.Name,
                    MechanicalSystemFamilyType = MechanicalSystemFamilyType.Piping,
                    LabelColor = mechanicalSystemFamilyPipingLabelColor
                });
            }

            var mechanicalSystemFamilyElectricalLabelColor = "#6890FF"; // 104, 144, 255

            // Added unconditionally, so the list always has an Electrical entry when a document is
            // given.
            mechanicalSystemFamilies.Add(new MechanicalSystemFamily
            {
                Name = "Electrical",
                MechanicalSystemFamilyType = MechanicalSystemFamilyType.Electrical,
                LabelColor = mechanicalSystemFamilyElectricalLabelColor
            });

            var fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration(document);
            if (fabricationConfiguration != null)
            {
                var loadedServices = fabricationConfiguration.GetAllLoadedServices();
                foreach (var loadedService in loadedServices)
                {
                    var paletteCount = loadedService.PaletteCount;

                    var mechanicalSystemFamilyFabricationLabelColor = "#CEA64B"; // 206, 166, 75

                    mechanicalSystemFamilies.Add(new MechanicalSystemFamily
                    {
                        Name = loadedService.Name,
                        MechanicalSystemFamilyType = MechanicalSystemFamilyType.Fabrication,
                        LabelColor = mechanicalSystemFamilyFabricationLabelColor
                    });
                }
            }

            // Matching is by type and name together, so a duct and a piping type with the same
            // name keep separate colors.
            foreach (var mechanicalSystemFamily in mechanicalSystemFamilies)
            {
                var existing = MechanicalSystemFamilies.FirstOrDefault(x =>
                    x.MechanicalSystemFamilyType == mechanicalSystemFamily.MechanicalSystemFamilyType &&
                    x.Name == mechanicalSystemFamily.Name);
                if (existing != null)
                {
                    mechanicalSystemFamily.LabelColor = existing.LabelColor;
                }
            }

            // Cleared and refilled in place rather than replaced, so other holders of the same
            // list reference see the new contents.
            MechanicalSystemFamilies.Clear();
            MechanicalSystemFamilies.AddRange(mechanicalSystemFamilies);
        }

        /// <summary>
        ///     validate duct insulation details
        /// </summary>
        public void ValidateDuctInsulationDetails(Document document)
        {
            // Adds one detail per duct insulation type, duct lining type and fabrication
            // insulation specification, named "Insulation: ", "Lining: " or "group: name". It only
            // adds: details for types removed from the document stay, and existing details are
            // matched by name alone.
            if (DuctInsulationDetails == null)
            {
                DuctInsulationDetails = new List<InsulationDetail>();
            }

            if (document == null)
            {
                return;
            }

            var ductInsulationTypes = ElementSelections.GetElements(document, typeof(DuctInsulationType));

            foreach (var ductInsulationType in ductInsulationTypes)
            {
                var name = $"Insulation: {ductInsulationType.Name}";
                if (DuctInsulationDetails.FirstOrDefault(x => x.Name == name) == null)
                {
                    DuctInsulationDetails.Add(new InsulationDetail
                    { Name = name });
                }
            }

            var ductLiningTypes = ElementSelections.GetElements(document, typeof(DuctLiningType));

            foreach (var ductLiningType in ductLiningTypes)
            {
                var name = $"Lining: {ductLiningType.Name}";
                if (DuctInsulationDetails.FirstOrDefault(x => x.Name == name) == null)
                {
                    DuctInsulationDetails.Add(new InsulationDetail
                    { Name = name });
                }
            }
            var fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration(document);
            if (fabricationConfiguration != null)
            {
                // Fabrication specifications are scanned by index from 1 until five consecutive
                // slots are empty or "Not Set*". Example: slots 1, 2 and 4 filled and 3 empty:
                // slot 3 counts 1, slot 4 resets to 0, slots 5 to 9 count up to 5 and the scan
                // stops after slot 9.
                var emptyInsulationCount = 0;
                var i = 1;

                while (emptyInsulationCount < 5)
                {
                    var specificationGroup = fabricationConfiguration.GetInsulationSpecificationGroup(i);
                    var specificationName = fabricationConfiguration.GetInsulationSpecificationName(i);
                    if (string.IsNullOrEmpty(specificationGroup)
                        || string.IsNullOrEmpty(specificationName)
                        || specificationName.Equals("Not Set*"))
                    {
                        emptyInsulationCount++;
                    }
                    else
                    {
                        // A filled slot resets the count, so gaps shorter than five do not end the
                        // scan.
                        emptyInsulationCount = 0;

                        var name = $"{specificationGroup}: {specificationName}";
                        if (DuctInsulationDetails.FirstOrDefault(x => x.Name == name) == null)
                        {
                            DuctInsulationDetails.Add(new InsulationDetail
                            { Name = name });
                        }
                    }

                    i++;
                }
            }
        }

        /// <summary>
        /// Keeps one sheet per distinct title block name: adds a sheet for each new name and
        /// removes sheets whose title block is no longer in the document. With a null document it
        /// only ensures the list exists.
        /// </summary>
        internal void ValidateHangerDetailSheets(Document document)
        {
            if (HangerDetailSheets == null)
            {
                HangerDetailSheets = new List<HangerDetailSheet>();
            }

            if (document == null)
            {
                return;
            }

            var titleBlockNames = new List<string>();
            var titleBlockElements = document.GetTitleBlockElements();
            foreach (var titleBlockElement in titleBlockElements)
            {
                var titleBlockName = titleBlockElement.Name;
                titleBlockNames.Add(titleBlockName);

                if (!HangerDetailSheets.Any(x => x.TitleBlockName == titleBlockName))
                {
                    HangerDetailSheets.Add(new HangerDetailSheet(titleBlockName));
                }
            }

            // Removals are collected into a separate list first because removing from
            // HangerDetailSheets while enumerating it would throw.
            var removingHangerDetailSheets = HangerDetailSheets
                .Where(x => !titleBlockNames.Contains(x.TitleBlockName)).ToList();

            foreach (var removingHangerDetailSheet in removingHangerDetailSheets)
            {
                HangerDetailSheets.Remove(removingHangerDetailSheet);
            }
        }

        /// <summary>
        /// Same scheme as the duct version without linings; the fabrication insulation
        /// specifications are added here as well, so both lists receive the same "group: name"
        /// entries.
        /// </summary>
        public void ValidatePipeInsulationDetails(Document document)
        {
            if (PipeInsulationDetails == null)
            {
                PipeInsulationDetails = new List<InsulationDetail>();
            }

            if (document == null)
            {
                return;
            }

            var pipeInsulationTypes = ElementSelections.GetElements(document, typeof(PipeInsulationType));

            foreach (var pipeInsulationType in pipeInsulationTypes)
            {
                var name = $"Insulation: {pipeInsulationType.Name}";
                if (PipeInsulationDetails.FirstOrDefault(x => x.Name == name) == null)
                {
                    PipeInsulationDetails.Add(new InsulationDetail
                    { Name = name });
                }
            }
            var fabricationConfiguration = FabricationConfiguration.GetFabricationConfiguration(document);
            if (fabricationConfiguration != null)
            {
                var emptyInsulationCount = 0;
                var i = 1;

                // Same stop rule as the duct scan: five consecutive empty or "Not Set*" slots end
                // it.
                while (emptyInsulationCount < 5)
                {
                    var specificationGroup = fabricationConfiguration.GetInsulationSpecificationGroup(i);
                    var specificationName = fabricationConfiguration.GetInsulationSpecificationName(i);
                    if (string.IsNullOrEmpty(specificationGroup)
                        || string.IsNullOrEmpty(specificationName)
                        || specificationName.Equals("Not Set*"))
                    {
                        emptyInsulationCount++;
                    }
                    else
                    {
                        emptyInsulationCount = 0;

                        var name = $"{specificationGroup}: {specificationName}";
                        if (PipeInsulationDetails.FirstOrDefault(x => x.Name == name) == null)
                        {
                            PipeInsulationDetails.Add(new InsulationDetail
                            { Name = name });
                        }
                    }

                    i++;
                }
            }
        }

        #endregion Validate

        #region Create

        /// <summary>
        /// A default object is created first so that when deserialization throws, the caller still
        /// gets usable defaults, marked by isLoadFailed.
        /// </summary>
        internal static ProjectSettings CreateFromJson(string json)
        {
            var projectSettings = new ProjectSettings();

            try
            {
                var serializerSettings = new JsonSerializerSettings
                {
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
                    TypeNameHandling = TypeNameHandling.Auto
                };
                // On success the default object is discarded and the deserialized one is returned
                // with isLoadFailed false.
                projectSettings = JsonConvert.DeserializeObject<ProjectSettings>(json, serializerSettings);
            }
            catch (Exception exception)
            {
                Log.Instance.Error(exception);
                projectSettings.isLoadFailed = true;
            }

            return projectSettings;
        }

        /// <summary>
        /// Reads stored settings from the project information entity; with no entity or one of
        /// another schema GUID it builds defaults for the document instead.
        /// </summary>
        private static ProjectSettings Load(Document document)
        {
           Log.Instance.Debug("ProjectSettings.Load(Document document = " + document?.PathName + ")");

            ProjectSettings projectSettings = null;

            var entity = document.ProjectInformation.GetEntity(Schema);

            if (entity != null)
                if (entity.SchemaGUID == schemaID)
                {
                    var json = entity.Get<string>(fieldName);
                    projectSettings = CreateFromJson(json);
                    // Decks read from JSON get the current document assigned.
                    foreach (var deck in projectSettings.Decks)
                    {
                        deck.Document = document;
                    }

                    // For rules with no component shape, the shape becomes "Round" when the rule's
                    // service name matches a system family whose SystemType is "Piping"; other
                    // such rules stay empty.
                    var ruleItems = projectSettings.SystemComponentRules.Rules.Where(
                        r =>
                            string.IsNullOrEmpty(r.ComponentShape));
                    foreach (var rule in ruleItems)
                    {
                        var mechanicalSystemFamily =
                            projectSettings.MechanicalSystemFamilies.FirstOrDefault(f =>
                                f.Name.Equals(rule.ServiceName));
                        if (mechanicalSystemFamily != null)
                            if (mechanicalSystemFamily.SystemType.Equals("Piping"))
                            {
                                rule.ComponentShape = "Round";
                            }
                    }
                }

                else
                {
                    projectSettings = new ProjectSettings(document);
                }
            else
            {
                projectSettings = new ProjectSettings(document);
            }

            return projectSettings;
        }

        #endregion Create

        #region Properties

        /// <summary>
        /// Level UniqueIds of enabled decks in deck order, skipping decks with no level id.
        /// </summary>
        public List<string> EnabledLevelUniqueIds()
        {
            var result = new List<string>();
            var decks = Decks.Where(d => d.IsEnabled && !string.IsNullOrEmpty(d.LevelUniqueId));
            foreach (var deck in decks)
            {
                result.Add(deck.LevelUniqueId);
            }

            return result;
        }

        /// <summary>
        /// Lazily built schema with one string field, readable and writable only under the vendor
        /// id.
        /// </summary>
        private static Schema Schema
        {
            get
            {
                if (schema == null)
                {
                    var schemaBuilder = new SchemaBuilder(schemaID);
                    schemaBuilder.SetReadAccessLevel(AccessLevel.Vendor);
                    schemaBuilder.SetWriteAccessLevel(AccessLevel.Vendor);
                    schemaBuilder.SetVendorId(vendorID);

                    schemaBuilder.SetSchemaName(schemaName);
                    schemaBuilder.AddSimpleField(fieldName, typeof(string))
                        .SetDocumentation(schemaDescription);

                    schema = schemaBuilder.Finish();
                }

                return schema;
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        ///     get deck by given level
        /// </summary>
        public Deck GetDeck(Level level, bool enabledOnly = true)
        {
            // A null level returns null before anything is logged.
            if (level == null)
            {
                return null;
            }

            Log.Instance.Debug($"ProjectSettings.GetDeck(Level level = {level?.Name}, bool enabledOnly = {enabledOnly})");
            Deck deck = null;

            try
            {
                // With enabledOnly, a disabled deck for the level gives null just like a missing
                // one; errors during the search are logged and also give null.
                deck = Decks.FirstOrDefault(d => d.LevelUniqueId == level.UniqueId && (enabledOnly ? d.IsEnabled : true));
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            return deck;
        }

        public override string ToString()
        {
            // Only the type name, so logging an instance, as Store does, does not write out its
            // settings.
            return GetType()?.FullName;
        }

        #endregion Methods

     
        #region Properties

        #region Dropdowns

        [JsonProperty]
        public string AllowableDeflection { get; set; }

        /// <summary>
        /// Number after the slash in AllowableDeflection: "L/360" gives 360. With no slash or an
        /// unparseable remainder it returns 0.
        /// </summary>
        public double AllowableDeflectionDenominator
        {
            get
            {
                double allowableDeflection = 0;
                var slashIndex = AllowableDeflection.IndexOf('/');
                if (slashIndex != -1)
                {
                    double.TryParse(AllowableDeflection.Substring(slashIndex + 1), out allowableDeflection);
                }

                return allowableDeflection;
            }
        }

        /// <summary>
        /// Loaded once per instance from an embedded workbook through an export map, each row's
        /// Limits value prefixed with "L/". Not serialized, so each new instance reads it again.
        /// </summary>
        public List<string> AllowableDeflections
        {
            get
            {
                if (allowableDeflections == null)
                {
                    allowableDeflections = new List<string>();
                    var listAllowableDeflections = ExcelHelper.ExportSheet(
                        EmbeddedResource.GetResourceByName(
                            "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.PDARevitDemandCalculations_rev28.xlsx"),
                        EmbeddedResource.GetResourceByName(
                            "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Exports.DeflectionLimits.json"));

                    foreach (var itm in listAllowableDeflections)
                    {
                        allowableDeflections.Add($"L/{itm["Limits"].ToString()}");
                    }
                }

                return allowableDeflections;
            }
        }

        private List<string> allowableDeflections;

        /// <summary>
        /// Read once per instance from the Base Material Type column of the anchor calculation
        /// workbook; ValidateDecks takes its first entry as the default for new decks.
        /// </summary>
        public List<string> BaseMaterialTypes
        {
            get
            {
                if (baseMaterialTypes == null)
                {
                    baseMaterialTypes = new List<string>();

                    var listBaseMaterialTypesDictionary = ExcelHelper.ExportSheet(
                        EmbeddedResource.GetResourceByName(
                            "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.RevitPluginSingleAnchorCalcWorksheet_10.24.2017.xlsx"),
                        EmbeddedResource.GetResourceByName(
                            "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Exports.BaseMaterialTypes.json"));

                    foreach (var itm in listBaseMaterialTypesDictionary)
                    {
                        baseMaterialTypes.Add(itm["Base Material Type"].ToString());
                    }
                }

                return baseMaterialTypes;
            }
        }

        private List<string> baseMaterialTypes;

        [JsonProperty]
        public double BuildingHeight { get; set; }

        [JsonProperty]
        public HangerComponentCatalogSettings CatalogSettings { get; set; }

        [JsonProperty]
        public MaterialSpecificationSettings MaterialSettings { get; set; }

        /// <summary>
        /// Concrete State column of the same workbook; new decks default to its last entry.
        /// </summary>
        public List<string> ConcreteStates
        {
            get
            {
                if (concreteStates == null)
                {
                    concreteStates = new List<string>();

                    var listConcreteStatesDictionary = ExcelHelper.ExportSheet(
                        EmbeddedResource.GetResourceByName(
                            "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.RevitPluginSingleAnchorCalcWorksheet_10.24.2017.xlsx"),
                        EmbeddedResource.GetResourceByName(
                            "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Exports.ConcreteStates.json"));

                    foreach (var itm in listConcreteStatesDictionary)
                    {
                        concreteStates.Add(itm["Concrete State"].ToString());
                    }
                }

                return concreteStates;
            }
        }

        private List<string> concreteStates;

        public List<double> ConcreteStrengths
        {
            get
            {
                if (concreteStrengths == null)
                {
                    concreteStrengths = new List<double>();

                    var listConcreteStrengthsDictionary = ExcelHelper.ExportSheet(
                        EmbeddedResource.GetResourceByName(
                            "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.RevitPluginSingleAnchorCalcWorksheet_10.24.2017.xlsx"),
                        EmbeddedResource.GetResourceByName(
                            "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Exports.ConcreteStrengths.json"));

                    foreach (var itm in listConcreteStrengthsDictionary)
                    {
                        concreteStrengths.Add(Convert.ToDouble(itm["Concrete Strength"]));
                    }
                }

                return concreteStrengths;
            }
        }

        private List<double> concreteStrengths;

        /// <summary>
        /// "Wood Formed" is inserted before the workbook rows, so it is the first profile and the
        /// default for new decks.
        /// </summary>
        public List<string> DeckProfiles
        {
            get
            {
                if (deckProfiles == null)
                {
                    deckProfiles = new List<string>();
                    deckProfiles.Add("Wood Formed");
                    var listDeckProfilesDictionary = ExcelHelper.ExportSheet(
                        EmbeddedResource.GetResourceByName(
                            "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.RevitPluginSingleAnchorCalcWorksheet_10.24.2017.xlsx"),
                        EmbeddedResource.GetResourceByName(
                            "BIM_Resources_HW.Resources.ReferenceFiles.Calculations.Exports.DeckProfiles.json"));

                    foreach (var itm in listDeckProfilesDictionary)
                    {
                        deckProfiles.Add(itm["Deck Profile"].ToString());
                    }
                }

                return deckProfiles;
            }
        }

        private List<string> deckProfiles;

        /// <summary>
        /// Decks matched to document levels by LevelUniqueId; synchronized by ValidateDecks and
        /// read by GetDeck and EnabledLevelUniqueIds.
        /// </summary>
        [JsonProperty]
        public List<Deck> Decks { get; set; }

        [JsonProperty]
        public double FieldLaborRate { get; set; }

        [JsonProperty]
        public List<HangerDetailSheet> HangerDetailSheets { get; set; }

        [JsonProperty]
        public double HangerHorizontalProximity { get; set; }

        [JsonProperty]
        public double HangerInclineLimit { get; set; }

        [JsonProperty]
        public HangerStraightSpanRule HangerStraightSpanRule { get; set; }

        [JsonProperty]
        public double HangerVerticalProximity { get; set; }

        [JsonProperty]
        public int HangerMinimumRunCount { get; set; }
       
        [JsonProperty]
        public double HangerMaximumHangerHorizontalWidth { get; set; }

        /// <summary>
        /// Fixed categories A through F, created on first access.
        /// </summary>
        public List<string> SeismicDesignCategories
        {
            get
            {
                if (seismicDesignCategories == null)
                {
                    seismicDesignCategories = new List<string> { "A", "B", "C", "D", "E", "F" };
                }

                return seismicDesignCategories;
            }
        }

        private List<string> seismicDesignCategories;

        #endregion dropdowns

        #region Switches

        [JsonProperty]
        public bool IsEnableSeismicCalculations { get; set; }

        [JsonProperty]
        public bool IsSeismicRiskCategoryIV { get; set; }
        
        [JsonProperty]
        public double MaximumDeflection { get; set; }

        [JsonProperty]
        public double MinimumStrutExtension { get; set; }

        /// <summary>
        /// Rebuilt from the document by ValidateMechanicalSystemFamilies; only label colors carry
        /// over between rebuilds.
        /// </summary>
        [JsonProperty]
        public List<MechanicalSystemFamily> MechanicalSystemFamilies { get; set; }

        [JsonProperty]
        public double MinimumRodGap { get; set; }

        [JsonProperty]
        public double AdditionalSupportMaterialLength { get; set; }

        [JsonProperty]
        public double ShopLaborRate { get; set; }

        /// <summary>
        /// One of SeismicDesignCategories; defaults to "A".
        /// </summary>
        [JsonProperty]
        public string SeismicDesignCategory { get; set; }

        [JsonProperty]
        public double SpectralAcceleration { get; set; }

        #endregion switches

        #region Seismic

        [JsonProperty]
        public bool ConsiderDeflectionLimit { get; set; }

        [JsonProperty]
        public double SeismicDeflectonLimit { get; set; }

        [JsonProperty]
        public double SeismicMaximumTransverseSpacing { get; set; }

        [JsonProperty]
        public double SeismicMaximumParallelOffset { get; set; }

        /// <summary>
        /// Not set in ApplyDefaultValues, so it stays false unless read from stored JSON.
        /// </summary>
        [JsonProperty]
        public bool TrapezeRodsSizeSame { get; set; }

        [JsonProperty]
        public double MinimumRodExtension { get; set; }

        #endregion Seismic

        #region Prefixes

        [JsonProperty]
        public string DoubleSupportRoundStrapPrefix { get; set; }

        [JsonProperty]
        public string SingleSupportClampPrefix { get; set; }

        [JsonProperty]
        public string SingleSupportClevisPrefix { get; set; }

        [JsonProperty]
        public string SingleSupportRollerClevisPrefix { get; set; }

        [JsonProperty]
        public string SingleSupportTeardropPrefix { get; set; }

        [JsonProperty]
        public string StrapPrefix { get; set; }

        [JsonProperty]
        public string RoundStrapPrefix { get; set; }

        [JsonProperty]
        public string Trapeze1TierPrefix { get; set; }

        [JsonProperty]
        public string Trapeze2TierPrefix { get; set; }

        [JsonProperty]
        public string Trapeze3TierPrefix { get; set; }

        [JsonProperty]
        public string Trapeze4TierPrefix { get; set; }

        [JsonProperty]
        public string Trapeze5TierPrefix { get; set; }

        [JsonProperty]
        public string SeismicSupportPrefix { get; set; }

        [JsonProperty]
        public string SeparatorHangerFamilyType { get; set; }

        [JsonProperty]
        public string NumberingHangerFamilyType { get; set; }

        [JsonProperty]
        public bool IncludeServiceAbbreviation { get; set; }

        [JsonProperty]
        public string SeparatorPrefabID { get; set; }

        [JsonProperty]
        public string NumberingPrefabID { get; set; }

        [JsonProperty]
        public bool PrefabIDIncludeLevelID { get; set; }

        [JsonProperty]
        public string NumberingMark { get; set; }

        [JsonProperty]
        public bool HangerMarkAssignAnchorLetters { get; set; }

        /// <summary>
        /// Replace makes the deserialized list take the place of the list already on the object, so
        /// stored names are not appended to names already present.
        /// </summary>
        [JsonProperty(ObjectCreationHandling = ObjectCreationHandling.Replace)]
        public List<string> VisiblePrefabIdColumnNames { get; set; } = new List<string>();

        #endregion Prefixes

        #region Measures

        [JsonProperty]
        public double CutLengthPrecision { get; set; }

        [JsonProperty]
        public double StrutCutLengthPrecision { get; set; }

        /// <summary>
        /// Not set in ApplyDefaultValues, so it stays false unless read from stored JSON.
        /// </summary>
        [JsonProperty]
        public bool PointVisibilityShouldBeCheckedWhenPlacingHangers { get; set; }
        #endregion Measures

        [JsonProperty]
        public bool PreferCableSeismicSupports { get; set; }

        [JsonProperty]
        public List<InsulationDetail> DuctInsulationDetails { get; set; }

        [JsonProperty]
        public List<InsulationDetail> PipeInsulationDetails { get; set; }

        /// <summary>
        /// Written by Store from the running assembly version and compared by ValidatePluginVersion
        /// on load; empty by default, which that method reads as 1.0.0.0.
        /// </summary>
        [JsonProperty]
        public string PluginVersion { get; set; }

        /// <summary>
        /// Load fills missing component shapes in these rules after deserialization.
        /// </summary>
        [JsonProperty]
        public SystemComponentRules SystemComponentRules { get; set; }

        [JsonProperty]
        public bool DetectStructuralIn2dViews { get; set; }
        #endregion
    }
}
