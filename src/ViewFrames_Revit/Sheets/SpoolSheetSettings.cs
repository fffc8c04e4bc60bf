using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using BradeLia.XMLSettings;
using Dimensions;
using Dimensions.Common.Enumerations;
using Dimensions_Revit;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Families;
using ObroLix.HELPERS.Sheets;
using ObroLix.MvvmFramework.Bindings;
using ObroLix.Spools.Views;
using Tags.Model;
using ViewFrames.Sheets;
using ViewFrames_Revit.Views;

namespace ViewFrames_Revit.Sheets
{
    /// <summary>
    /// How spool sheets are made: the title block and the area inside it (sheet feet), the views,
    /// the schedules (BOM, cut list, joint tracking) and where they go, the tag rules, node
    /// numbering and the dimension rules. Kept as an XML file in the model's or the user's settings.
    /// </summary>
    public class SpoolSheetSettings
    {
        /// <summary> The title block parameters that spool data can be mapped to. </summary>
        public static List<string> TitleblockCategoryParameters { get; } = new List<string> { "Sheet Name", "Sheet Number", "Drawn By", "Checked By", "Designed By", "Approved By", "Sheet Issue Date" };

        /// <summary> The custom title block ("Family: Type"), used with LoadCustomTitleblock; else the add-in's title block of UserSizeSelect. </summary>
        public string TitleblockName { get; set; }
        public bool LoadCustomTitleblock { get; set; }
        public TitleBlockSize UserSizeSelect { get; set; } = TitleBlockSize.ElevenBySeventeen;
        public string LogoFilePath { get; set; }
        /// <summary> The spool data written into the title block's parameters (ParameterName; "&lt;None&gt;" for none). </summary>
        public List<ParameterMap> TitleblockParameterMaps { get; set; } = new List<ParameterMap>();
        public double? TitleblockMinX { get; set; } = 0;
        public double? TitleblockMinY { get; set; } = 0;
        public double? TitleblockMaxX { get; set; } = 2.75;
        public double? TitleblockMaxY { get; set; } = 1.75;

        public List<ViewCreationIsometricSetting> IsometricViewSettings { get; set; } = new List<ViewCreationIsometricSetting>();
        public List<ViewCreationPlanSetting> PlanViewSettings { get; set; } = new List<ViewCreationPlanSetting>();
        public List<ViewCreationElevationSetting> ElevationViewSettings { get; set; } = new List<ViewCreationElevationSetting>();

        public bool ShowBom { get; set; } = true;
        public SheetPositionType BomLocation { get; set; } = SheetPositionType.TopRight;
        public bool GroupBom { get; set; } = true;
        public bool SortBom { get; set; } = true;
        public string BomSortOrder { get; set; }
        public string BomViewTemplateName { get; set; }
        public string CutListViewTemplateName { get; set; }
        public string JointTrackingViewTemplateName { get; set; }
        public bool ShowCutList { get; set; } = true;
        public SheetPositionType CutListLocation { get; set; } = SheetPositionType.Right;
        public bool ShowJointTracking { get; set; }
        public SheetPositionType JointTrackingLocation { get; set; } = SheetPositionType.BottomRight;
        public bool JointsOnlyShowWelds { get; set; }

        public bool TreatNonBoughtOutCapsAsCuts { get; set; }
        public bool TreatNonBoughtOutNipplesAsCuts { get; set; }
        public bool TreatNonBoughtOutOLetsAsCuts { get; set; }
        public bool UseInterpretedEndPreps { get; set; }

        public SpoolSheetTagRule CutTagRule { get; set; } = new SpoolSheetTagRule();
        public SpoolSheetTagRule MaterialTagRule { get; set; } = new SpoolSheetTagRule();
        public SpoolSheetTagRule JointTagRule { get; set; } = new SpoolSheetTagRule();
        public SpoolSheetTagRule SizeTagRule { get; set; } = new SpoolSheetTagRule();
        public SpoolSheetTagRule ContinuationTagRule { get; set; } = new SpoolSheetTagRule();
        public List<QuickTagRule> QuickTagRules { get; set; } = new List<QuickTagRule>();
        public NumberingApproach NodeTagNumberingApproach { get; set; } = NumberingApproach.SetEmptyValuesOnly;

        public bool AlreadyConvertedToBetaDimensionSettings { get; set; }
        public DimensionSettings_4_4_2_2 Beta_DimensionSettings { get; set; } = new DimensionSettings_4_4_2_2();

        [XmlIgnore] public FamilySymbolSize CutTagSymbol { get; private set; }
        [XmlIgnore] public FamilySymbolSize MaterialTagSymbol { get; private set; }
        [XmlIgnore] public FamilySymbolSize JointTagSymbol { get; private set; }
        [XmlIgnore] public FamilySymbolSize SizeTagSymbol { get; private set; }

        /// <summary>
        /// The settings in the file (the model's settings file when no path is given); null when the
        /// file is missing or can't be read.
        /// </summary>
        public static SpoolSheetSettings GetFromModelOrUser(Document doc, string path = null)
        {
            path = string.IsNullOrWhiteSpace(path) ? DocUtils.GetModelOrUserSettingsPathName(SettingsType.SpoolSheetSettings, doc?.Title) : path;
            if (!File.Exists(path))
                return null;
            try
            {
                using (var reader = new StreamReader(path))
                    return (SpoolSheetSettings)new XmlSerializer(typeof(SpoolSheetSettings)).Deserialize(reader);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        public void SerializeToXml(string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
            using (var writer = new StreamWriter(path))
                new XmlSerializer(typeof(SpoolSheetSettings)).Serialize(writer, this);
        }

        /// <summary> Finds the tag types the tag rules name ("Family: Type") in the model. </summary>
        public void LoadFamilySymbols(Document doc)
        {
            var symbols = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).Cast<FamilySymbol>().ToList();
            FamilySymbolSize find(SpoolSheetTagRule rule) => symbols.Where(s => ObroLix.HELPERS.Families.BIMProFamilyName.GetFullName(s.FamilyName, s.Name) == rule?.TagName).Select(s => new FamilySymbolSize(s)).FirstOrDefault();
            CutTagSymbol = find(CutTagRule);
            MaterialTagSymbol = find(MaterialTagRule);
            JointTagSymbol = find(JointTagRule);
            SizeTagSymbol = find(SizeTagRule);
        }

        /// <summary> The title block type: the custom one the settings name ("Family: Type") or the add-in's of the sheet size; else the model's first one. </summary>
        public FamilySymbol LoadTitleblock(Document doc)
        {
            var titleblocks = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_TitleBlocks).OfType<FamilySymbol>().ToList();
            string sizeName = BIMProFamilyName.GetTitleblockName(UserSizeSelect);
            string name = LoadCustomTitleblock ? TitleblockName : BIMProFamilyName.GetFullName(sizeName, sizeName);
            return titleblocks.FirstOrDefault(s => BIMProFamilyName.GetFullName(s.FamilyName, s.Name) == name) ?? titleblocks.FirstOrDefault();
        }

        /// <summary>
        /// The dimension rules to edit; settings that have none yet get one rule for each kind of
        /// dimension.
        /// </summary>
        public IDimensionDataModel_4_4_2_2 ConvertToDataModel(Document doc)
        {
            if (Beta_DimensionSettings.DimensionRules.Count == 0)
                foreach (BradeLiaDimensions kind in Enum.GetValues(typeof(BradeLiaDimensions)))
                    if (kind != BradeLiaDimensions.None)
                        Beta_DimensionSettings.DimensionRules.Add(new DimensionRule_4_4_2_2 { BradeLiaDimension = kind });
            return new DimensionDataModel_Revit_4_4_2_2(doc, this);
        }
    }
}
