/*
 * Backs a WPF settings dialog for a Revit document, holding global settings (support path,
 * calculation switch) and per-document project settings in local fields and collections that the
 * dialog binds to. The constructor reads GlobalSettings.Instance and
 * ProjectSettings.Instance(document) into private fields, and builds the dialog's own instances of
 * decks, insulation details, detail sheets, system families and label templates with copy
 * constructors or Clone. Several collections (catalogs, material names, system mappings, spacing
 * rules) are built lazily on first get through SystemMappingManager, HangerComponentCatalogManager
 * and ProjectSettings. Validate checks the hanger prefixes and every spacing rule and stops at the
 * first problem. Store writes every value back and persists both settings objects; it does not
 * call Validate itself.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Autodesk.Revit.DB;
using ObroLix.HELPERS.Application;
using CydeVio;
using SydeNor.Data;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;

namespace MelleVik.HELPERS.ViewModels
{
    /// <summary>
    /// Every settable property follows one pattern: write the backing field, then raise
    /// PropertyChanged with the property's name as a literal string. Renaming a property without
    /// updating its string silently breaks the binding.
    /// </summary>
    internal class SettingsVM : INotifyPropertyChanged
    {
        /// <summary>
        /// Used by every lazy getter that calls SystemMappingManager.Instance(document), and by
        /// Store. The constructor assigns it first, before any of those getters can run.
        /// </summary>
        public Document document;

        /// <summary>
        /// The shared GlobalSettings instance. Only SupportPath and IsCalculationEnabled are read
        /// from it and written back to it.
        /// </summary>
        private GlobalSettings globalSettings;

        /// <summary>
        /// Per-document settings obtained in the constructor. The pass-through lists, the lazy
        /// spacing rules and the catalogs all read from it, so it must be set before any of them is
        /// touched.
        /// </summary>
        private ProjectSettings projectSettings;

        private bool isCalculationEnabled;
        /// <summary>
        /// These two properties belong to the global settings; their backing fields are loaded from
        /// globalSettings rather than projectSettings.
        /// </summary>
        public string SupportPath { get => supportPath; set { supportPath = value; OnPropertyChanged("SupportPath"); } }
        public bool IsCalculationEnabled { get => isCalculationEnabled; set { isCalculationEnabled = value; OnPropertyChanged("IsCalculationEnabled"); } }

        private double buildingHeight;
        public double BuildingHeight { get => buildingHeight; set { buildingHeight = value; OnPropertyChanged("BuildingHeight"); } }

        private double shopLaborRate;
        public double ShopLaborRate { get => shopLaborRate; set { shopLaborRate = value; OnPropertyChanged("ShopLaborRate"); } }

        private double fieldLaborRate;
        public double FieldLaborRate { get => fieldLaborRate; set { fieldLaborRate = value; OnPropertyChanged("FieldLaborRate"); } }

        private List<Deck> decks;
        /// <summary>
        /// Each get builds a new list sorted by LevelElevation, highest first. Adding or removing
        /// items in the returned list leaves the stored decks list unchanged, but the Deck objects
        /// themselves are shared, so edits to a deck's properties do reach the list that Store
        /// saves.
        /// </summary>
        public List<Deck> Decks { get { return decks.OrderByDescending(d => d.LevelElevation).ToList(); } }

        /// <summary>
        /// These four option lists, like AllowableDeflections and SeismicDesignCategories, return
        /// whatever ProjectSettings returns. No local copy is made here, and they are never written
        /// back by Store.
        /// </summary>
        public List<string> BaseMaterialTypes { get { return projectSettings.BaseMaterialTypes; } }

        public List<string> ConcreteStates { get { return projectSettings.ConcreteStates; } }

        public List<double> ConcreteStrengths { get { return projectSettings.ConcreteStrengths; } }

        public List<string> DeckProfiles { get { return projectSettings.DeckProfiles; } }

        private HangerStraightSpanRule hangerStraightSpanRule;
        /// <summary>
        /// Copied from ProjectSettings in the constructor and written back unchanged in Store.
        /// Nothing in this class inspects or validates the rule.
        /// </summary>
        public HangerStraightSpanRule HangerStraightSpanRule { get => hangerStraightSpanRule; set { hangerStraightSpanRule = value; OnPropertyChanged("HangerStraightSpanRule"); } }

        private double hangerHorizontalProximity;
        public double HangerHorizontalProximity { get => hangerHorizontalProximity; set { hangerHorizontalProximity = value; OnPropertyChanged("HangerHorizontalProximity"); } }

        private double hangerInclineLimit;
        public double HangerInclineLimit { get => hangerInclineLimit; set { hangerInclineLimit = value; OnPropertyChanged("HangerInclineLimit"); } }

        private double hangerVerticalProximity;
        public double HangerVerticalProximity { get => hangerVerticalProximity; set { hangerVerticalProximity = value; OnPropertyChanged("HangerVerticalProximity"); } }

        private double minimumStrutExtension;
        public double MinimumStrutExtension { get => minimumStrutExtension; set { minimumStrutExtension = value; OnPropertyChanged("MinimumStrutExtension"); } }

        private double minimumRodGap;
        public double MinimumRodGap { get => minimumRodGap; set { minimumRodGap = value; OnPropertyChanged("MinimumRodGap"); } }

        private double additionalSupportMaterialLength;
        public double AdditionalSupportMaterialLength { get => additionalSupportMaterialLength; set { additionalSupportMaterialLength = value; OnPropertyChanged("AdditionalSupportMaterialLength"); } }

        private double minimumRodExtension;
        public double MinimumRodExtension { get => minimumRodExtension; set { minimumRodExtension = value; OnPropertyChanged("MinimumRodExtension"); } }

        /// <summary>
        /// The initializer only holds until the constructor replaces it with
        /// globalSettings.SupportPath. Store compares the two values to decide whether the support
        /// path changed.
        /// </summary>
        private string supportPath = String.Empty;

        /// <summary>
        /// The literal defaults on these prefix fields are all overwritten in the constructor by
        /// the ProjectSettings values. They only matter if the constructor's assignments are
        /// removed.
        /// </summary>
        private string doubleSupportRoundStrapPrefix = "DSR";
        public string DoubleSupportRoundStrapPrefix { get => doubleSupportRoundStrapPrefix; set { doubleSupportRoundStrapPrefix = value; OnPropertyChanged("DoubleSupportRoundStrapPrefix"); } }

        private string singleSupportClampPrefix = "CLP";
        public string SingleSupportClampPrefix { get => singleSupportClampPrefix; set { singleSupportClampPrefix = value; OnPropertyChanged("SingleSupportClampPrefix"); } }

        private string singleSupportClevisPrefix = "CLV";
        public string SingleSupportClevisPrefix { get => singleSupportClevisPrefix; set { singleSupportClevisPrefix = value; OnPropertyChanged("SingleSupportClevisPrefix"); } }

        private string singleSupportRollerClevisPrefix = "RCLV";
        public string SingleSupportRollerClevisPrefix { get => singleSupportRollerClevisPrefix; set { singleSupportRollerClevisPrefix = value; OnPropertyChanged("SingleSupportRollerClevisPrefix"); } }

        private string singleSupportTeardropPrefix = "TDP";
        public string SingleSupportTeardropPrefix { get => singleSupportTeardropPrefix; set { singleSupportTeardropPrefix = value; OnPropertyChanged("SingleSupportTeardropPrefix"); } }

        private string strapPrefix = "STP";
        public string StrapPrefix { get => strapPrefix; set { strapPrefix = value; OnPropertyChanged("StrapPrefix"); } }

        private string roundStrapPrefix = "RSTP";
        public string RoundStrapPrefix { get => roundStrapPrefix; set { roundStrapPrefix = value; OnPropertyChanged("RoundStrapPrefix"); } }

        private string trapeze1TierPrefix = "TPZ1";
        public string Trapeze1TierPrefix { get => trapeze1TierPrefix; set { trapeze1TierPrefix = value; OnPropertyChanged("Trapeze1TierPrefix"); } }

        private string trapeze2TierPrefix = "TPZ2";
        public string Trapeze2TierPrefix { get => trapeze2TierPrefix; set { trapeze2TierPrefix = value; OnPropertyChanged("Trapeze2TierPrefix"); } }

        private string trapeze3TierPrefix = "TPZ3";
        public string Trapeze3TierPrefix { get => trapeze3TierPrefix; set { trapeze3TierPrefix = value; OnPropertyChanged("Trapeze3TierPrefix"); } }

        private string trapeze4TierPrefix = "TPZ4";
        public string Trapeze4TierPrefix { get => trapeze4TierPrefix; set { trapeze4TierPrefix = value; OnPropertyChanged("Trapeze4TierPrefix"); } }

        private string trapeze5TierPrefix = "TPZ5";
        public string Trapeze5TierPrefix { get => trapeze5TierPrefix; set { trapeze5TierPrefix = value; OnPropertyChanged("Trapeze5TierPrefix"); } }

        private bool trapezeRodsSizeSame;
        /// <summary>
        /// TrapezeRodsSizeSame and TrapezeRodsSizeIndependently are two views of one bool, suited
        /// to a pair of radio buttons. Each setter raises both names so both buttons refresh. For
        /// example, setting Independently to true stores false here, and both getters then report
        /// the new state.
        /// </summary>
        public bool TrapezeRodsSizeSame
        {
            get => trapezeRodsSizeSame;
            set
            {
                trapezeRodsSizeSame = value;
                OnPropertyChanged("TrapezeRodsSizeSame");
                OnPropertyChanged("TrapezeRodsSizeIndependently");
            }
        }
        public bool TrapezeRodsSizeIndependently
        {
            // Always the negation of trapezeRodsSizeSame, so the two properties can never both be
            // true.
            get => !trapezeRodsSizeSame;
            set
            {
                trapezeRodsSizeSame = !value;
                OnPropertyChanged("TrapezeRodsSizeSame");
                OnPropertyChanged("TrapezeRodsSizeIndependently");
            }
        }

        private string seismicSupportPrefix = "SPT";
        public string SeismicSupportPrefix { get => seismicSupportPrefix; set { seismicSupportPrefix = value; OnPropertyChanged("SeismicSupportPrefix"); } }

        private string separatorHangerFamilyType = "-";
        /// <summary>
        /// The separator is one of "", " " or "-" when chosen through the three flag properties
        /// below. Setting it raises all three flag names, so the radio buttons follow any change
        /// made directly to this property.
        /// </summary>
        public string SeparatorHangerFamilyType
        {
            get => separatorHangerFamilyType;
            set
            {
                separatorHangerFamilyType = value;
                OnPropertyChanged("SeparatorHangerFamilyType");
                OnPropertyChanged("SeparatorHangerFamilyTypeIsNone");
                OnPropertyChanged("SeparatorHangerFamilyTypeIsSpace");
                OnPropertyChanged("SeparatorHangerFamilyTypeIsDash");
            }
        }

        /// <summary>
        /// The setters act only on true, because a radio group also pushes false to the button
        /// being deselected; acting on false would overwrite the value the newly chosen button just
        /// set. These setters write the field directly, so no PropertyChanged is raised from this
        /// path.
        /// </summary>
        public bool SeparatorHangerFamilyTypeIsNone
        {
            get => separatorHangerFamilyType == "";
            set { if (value) separatorHangerFamilyType = ""; }
        }
        public bool SeparatorHangerFamilyTypeIsSpace
        {
            get => separatorHangerFamilyType == " ";
            set { if (value) separatorHangerFamilyType = " "; }
        }
        public bool SeparatorHangerFamilyTypeIsDash
        {
            get => separatorHangerFamilyType == "-";
            set { if (value) separatorHangerFamilyType = "-"; }
        }

        private string numberingHangerFamilyType = "01";
        /// <summary>
        /// Stored and saved as a string exactly as entered; nothing in this class parses or checks
        /// it.
        /// </summary>
        public string NumberingHangerFamilyType { get => numberingHangerFamilyType; set { numberingHangerFamilyType = value; OnPropertyChanged("NumberingHangerFamilyType"); } }

        private bool includeServiceAbbreviation = false;
        public bool IncludeServiceAbbreviation { get => includeServiceAbbreviation; set { includeServiceAbbreviation = value; OnPropertyChanged("IncludeServiceAbbreviation"); } }


        private string separatorPrefabID = "-";
        /// <summary>
        /// Same scheme as SeparatorHangerFamilyType: one string field exposed as three radio flags.
        /// </summary>
        public string SeparatorPrefabID
        {
            get => separatorPrefabID;
            set
            {
                separatorPrefabID = value;
                OnPropertyChanged("SeparatorPrefabID");
                OnPropertyChanged("SeparatorPrefabIDIsNone");
                OnPropertyChanged("SeparatorPrefabIDIsSpace");
                OnPropertyChanged("SeparatorPrefabIDIsDash");
            }
        }

        /// <summary>
        /// Unlike the hanger family type flags, these setters go through the SeparatorPrefabID
        /// property, so choosing a button raises all four property names.
        /// </summary>
        public bool SeparatorPrefabIDIsNone
        {
            get => SeparatorPrefabID == "";
            set { if (value) SeparatorPrefabID = ""; }
        }
        public bool SeparatorPrefabIDIsSpace
        {
            get => SeparatorPrefabID == " ";
            set { if (value) SeparatorPrefabID = " "; }
        }
        public bool SeparatorPrefabIDIsDash
        {
            get => SeparatorPrefabID == "-";
            set { if (value) SeparatorPrefabID = "-"; }
        }

        private string numberingPrefabID = "001";
        /// <summary>
        /// Like NumberingMark and NumberingHangerFamilyType, this is kept and saved as a plain
        /// string; this class does no parsing or validation of it.
        /// </summary>
        public string NumberingPrefabID { get => numberingPrefabID; set { numberingPrefabID = value; OnPropertyChanged("NumberingPrefabID"); } }

        private bool prefabIDIncludeLevelID = false;
        public bool PrefabIDIncludeLevelID { get => prefabIDIncludeLevelID; set { prefabIDIncludeLevelID = value; OnPropertyChanged("PrefabIDIncludeLevelID"); } }

        private string numberingMark = "0001";
        public string NumberingMark { get => numberingMark; set { numberingMark = value; OnPropertyChanged("NumberingMark"); } }

        private bool hangerMarkAssignAnchorLetters = false;
        public bool HangerMarkAssignAnchorLetters { get => hangerMarkAssignAnchorLetters; set { hangerMarkAssignAnchorLetters = value; OnPropertyChanged("HangerMarkAssignAnchorLetters"); } }

        private List<ManagedDataGridColumn> _prefabIdColumnNames;
        /// <summary>
        /// The columns are built on first get, and rebuilt whenever the list is null or empty.
        /// Every column starts hidden; the constructor then marks the saved ones visible, and Store
        /// saves the headers of the visible ones back.
        /// </summary>
        public List<ManagedDataGridColumn> PrefabIdColumnNames
        {
            get
            {
                if (_prefabIdColumnNames == null || _prefabIdColumnNames.Count == 0)
                {
                    // These two headers are removed from the list
                    // BrateRioHangerInfo.GetColumnNames returns, so they can never be selected or
                    // hidden. If only these headers come back, the list stays empty and is rebuilt
                    // on every get.
                    HashSet<string> _invalidColumns = new HashSet<string>() { "✔", "Prefab ID" };
                    _prefabIdColumnNames = BrateRioHangerInfo.GetColumnNames().Where(p => !_invalidColumns.Contains(p)).Select(p => new ManagedDataGridColumn() { Header = p }).ToList();
                }
                return _prefabIdColumnNames;
            }
        }

        /// <summary>
        /// Filled in the constructor with cloned sheets sorted by TitleBlockName. Store clears
        /// ProjectSettings' list and adds these very instances, so edits made to them in the dialog
        /// are what gets saved.
        /// </summary>
        public ObservableCollection<HangerDetailSheet> HangerDetailSheets { get; set; }

        private HangerDetailSheet selectedHangerDetailSheet;
        /// <summary>
        /// Set in the constructor to the first sheet after sorting, or null when there are none.
        /// </summary>
        public HangerDetailSheet SelectedHangerDetailSheet { get => selectedHangerDetailSheet; set { selectedHangerDetailSheet = value; OnPropertyChanged("SelectedHangerDetailSheet"); } }

        /// <summary>
        /// Cloned and sorted in the constructor; Store hands these same instances back to
        /// ProjectSettings.
        /// </summary>
        public ObservableCollection<MechanicalSystemFamily> MechanicalSystemFamilies { get; set; }

        /// <summary>
        /// ReportItemVM wrappers over the label template definitions. Store converts them back into
        /// new ReportDefinition objects.
        /// </summary>
        public ObservableCollection<ReportItemVM> LabelTemplateItems { get; set; }

        private ObservableCollection<HangerComponentCatalog> _Catalogs;
        /// <summary>
        /// In practice the first get happens inside the constructor, because SystemComponentRulesVM
        /// receives Catalogs. After that the same collection is returned for the life of the
        /// dialog.
        /// </summary>
        public ObservableCollection<HangerComponentCatalog> Catalogs
        {
            get
            {
                // Retrieve a copy local to this dialog, such that changes made within the dialog do not affect the instances
                // produced by the manager, until the settings are explicitly saved back to the manager.
                if (_Catalogs == null)
                {
                    _Catalogs = new ObservableCollection<HangerComponentCatalog>();
                    foreach (HangerComponentCatalog catalog in HangerComponentCatalogManager.Instance.HangerComponentCatalogs)
                    {
                        _Catalogs.Add(catalog.Clone());
                    }

                    // The project's saved catalog settings are applied to the cloned catalogs, not
                    // to the manager's instances. Store reverses the step with
                    // ExtractSettingsFromCatalogs.
                    projectSettings.CatalogSettings.ApplySettingsToCatalogs(_Catalogs);

                    // Each sheet of every cloned catalog reports through this handler when the
                    // user tries to disable the last enabled component.
                    foreach (HangerComponentCatalog catalog in _Catalogs)
                    {
                        foreach (HangerComponentSheet sheet in catalog.Sheets)
                        {
                            // Unregister the old if any.
                            sheet.SetComponentDisabledCancelled -= Sheet_SetComponentDisabledCancelled;
                            // Register with the new instance
                            sheet.SetComponentDisabledCancelled += Sheet_SetComponentDisabledCancelled;
                        }
                    }
                }
                return _Catalogs;
            }
        }
        /// <summary>
        /// Builds the warning text. When the sender is a sheet with a catalog, the message names
        /// both the catalog and the sheet; otherwise the generic sentence is shown.
        /// </summary>
        private void Sheet_SetComponentDisabledCancelled(object sender, EventArgs e)
        {
            string message = "At least one component must be enabled for this sheet.";
            HangerComponentSheet sheet = sender as HangerComponentSheet;
            // The null checks cover a sender that is not a HangerComponentSheet, and a sheet
            // without a catalog. Either case falls back to the generic text rather than throwing.
            if (sheet != null && sheet.Catalog != null)
            {
                message = string.Format("At least one component must be enabled for Catalog '{0}' Sheet '{1}'.", sheet.Catalog.Name, sheet.Name);
            }

            MessageBox.Show(message, "BRATERIO HangerWorks", MessageBoxButton.OK, MessageBoxImage.Warning);
        }
        /// <summary>
        /// Built once, at the end of the constructor; Store asks it for the rules to save.
        /// </summary>
        public SystemComponentRulesVM SystemComponentRulesVM { get; private set; }


        private ObservableCollection<string> _CableTrayTypes;
        /// <summary>
        /// Material names for cable trays, loaded once from SystemMappingManager for this document.
        /// Later edits to the mappings do not refresh this list.
        /// </summary>
        public ObservableCollection<string> CableTrayTypes
        {
            get
            {
                if (_CableTrayTypes == null)
                {
                    _CableTrayTypes = new ObservableCollection<string>();

                    foreach (var materialName in SystemMappingManager.Instance(document).GetMaterialSpecificationNamesForType(SystemType.CableTray, ""))
                    {
                        _CableTrayTypes.Add(materialName);
                    }
                }
                return _CableTrayTypes;
            }
        }

        private ObservableCollection<SystemMapping> _CableTraySystemMappings;
        /// <summary>
        /// Built on first get. The defaults are loaded into the collection first, then the Revit
        /// model's mappings are loaded into the same collection. Store saves this collection
        /// together with the other three system types.
        /// </summary>
        public ObservableCollection<SystemMapping> CableTraySystemMappings
        {
            get
            {
                if (_CableTraySystemMappings == null)
                {
                    _CableTraySystemMappings = new ObservableCollection<SystemMapping>();

                    SystemMappingManager.Instance(document).LoadDefaults(_CableTraySystemMappings, SystemType.CableTray);
                    SystemMappingManager.Instance(document).LoadFromRevitModel(document, _CableTraySystemMappings, SystemType.CableTray);
                }
                return _CableTraySystemMappings;
            }
            // The setter replaces the cached collection without raising PropertyChanged. Assigning
            // null makes the next get reload from defaults and the model.
            set { _CableTraySystemMappings = value; }
        }


        private ObservableCollection<HangerSpacingRulesCableTray> _CableTrayHangerSpacingRules;
        /// <summary>
        /// The dialog works on copies made with the HangerSpacingRulesCableTray copy constructor.
        /// Store clears ProjectSettings' list and adds fresh copies of these, so the list is
        /// replaced as a whole rather than merged.
        /// </summary>
        public ObservableCollection<HangerSpacingRulesCableTray> CableTrayHangerSpacingRules
        {
            get
            {
                if (_CableTrayHangerSpacingRules == null)
                {
                    _CableTrayHangerSpacingRules = new ObservableCollection<HangerSpacingRulesCableTray>();
                    foreach (HangerSpacingRulesCableTray rules in projectSettings.MaterialSettings.CableTrayHangerSpacingRules)
                    {
                        _CableTrayHangerSpacingRules.Add(new HangerSpacingRulesCableTray(rules));
                    }
                }

                return _CableTrayHangerSpacingRules;
            }
        }

        /// <summary>
        /// Appends a rule built with the parameterless constructor. Validate later checks it with
        /// IsValid and for a duplicate material name.
        /// </summary>
        public void AddCableTrayMaterial()
        {
            CableTrayHangerSpacingRules.Add(new HangerSpacingRulesCableTray());
        }

        /// <summary>
        /// Does nothing when the argument is null or not a HangerSpacingRulesCableTray. The bound
        /// DataGrid can hand over other item types, such as its placeholder row.
        /// </summary>
        public void RemoveCableTrayMaterial(Object itemToDelete)
        {
            if (itemToDelete != null)
            {
                HangerSpacingRulesCableTray tray = itemToDelete as HangerSpacingRulesCableTray;
                if (tray != null)
                {
                    // ObservableCollection.Remove removes the first matching item and raises a
                    // change event, so the grid updates without any further call.
                    CableTrayHangerSpacingRules.Remove(tray);
                }
            }
        }


        private ObservableCollection<string> _ConduitMaterials;
        /// <summary>
        /// Same loading as CableTrayTypes, for the Conduit system type.
        /// </summary>
        public ObservableCollection<string> ConduitMaterials
        {
            get
            {
                if (_ConduitMaterials == null)
                {
                    _ConduitMaterials = new ObservableCollection<string>();

                    foreach (var materialName in SystemMappingManager.Instance(document).GetMaterialSpecificationNamesForType(SystemType.Conduit, ""))
                    {
                        _ConduitMaterials.Add(materialName);
                    }
                }
                return _ConduitMaterials;
            }
        }

        private ObservableCollection<SystemMapping> _ConduitSystemMappings;
        /// <summary>
        /// Same default-then-model loading as CableTraySystemMappings, for conduit.
        /// </summary>
        public ObservableCollection<SystemMapping> ConduitSystemMappings
        {
            get
            {
                if (_ConduitSystemMappings == null)
                {
                    _ConduitSystemMappings = new ObservableCollection<SystemMapping>();

                    SystemMappingManager.Instance(document).LoadDefaults(_ConduitSystemMappings, SystemType.Conduit);
                    SystemMappingManager.Instance(document).LoadFromRevitModel(document, _ConduitSystemMappings, SystemType.Conduit);
                }
                return _ConduitSystemMappings;
            }
            set { _ConduitSystemMappings = value; }
        }

        private ObservableCollection<HangerSpacingRulesConduit> _ConduitHangerSpacingRules;
        /// <summary>
        /// Conduit, duct and pipe rules are built through LoadDefaultsAndApplyOverrides rather than
        /// copied one by one. Store turns them back into overrides with
        /// ExtractOverrideValuesFromSettings instead of storing the list itself.
        /// </summary>
        public ObservableCollection<HangerSpacingRulesConduit> ConduitHangerSpacingRules
        {
            get
            {
                if (_ConduitHangerSpacingRules == null)
                {
                    _ConduitHangerSpacingRules = new ObservableCollection<HangerSpacingRulesConduit>();

                    projectSettings.MaterialSettings.LoadDefaultsAndApplyOverrides(_ConduitHangerSpacingRules);
                }

                return _ConduitHangerSpacingRules;
            }
        }


        private ObservableCollection<SystemMapping> _DuctSystemMappings;
        /// <summary>
        /// Same default-then-model loading as the other mapping collections. It is first read in
        /// the constructor, where it is handed to SystemComponentRulesVM.
        /// </summary>
        public ObservableCollection<SystemMapping> DuctSystemMappings
        {
            get
            {
                if (_DuctSystemMappings == null)
                {
                    _DuctSystemMappings = new ObservableCollection<SystemMapping>();

                    SystemMappingManager.Instance(document).LoadDefaults(_DuctSystemMappings, SystemType.Duct);
                    SystemMappingManager.Instance(document).LoadFromRevitModel(document, _DuctSystemMappings, SystemType.Duct);
                }
                return _DuctSystemMappings;
            }
            set { _DuctSystemMappings = value; }
        }

        private ObservableCollection<InsulationDetail> _DuctInsulationDetails;
        /// <summary>
        /// Filled in the constructor, unlike the lazy collections, from a copy of each validated
        /// ProjectSettings entry.
        /// </summary>
        public ObservableCollection<InsulationDetail> DuctInsulationDetails { get { return _DuctInsulationDetails; } }

        private ObservableCollection<HangerSpacingRulesDuct> _DuctHangerSpacingRules;
        /// <summary>
        /// Loaded like ConduitHangerSpacingRules, on first get.
        /// </summary>
        public ObservableCollection<HangerSpacingRulesDuct> DuctHangerSpacingRules
        {
            get
            {
                if (_DuctHangerSpacingRules == null)
                {
                    _DuctHangerSpacingRules = new ObservableCollection<HangerSpacingRulesDuct>();

                    projectSettings.MaterialSettings.LoadDefaultsAndApplyOverrides(_DuctHangerSpacingRules);
                }
                return _DuctHangerSpacingRules;
            }
        }


        private ObservableCollection<string> _PipeMaterials;
        /// <summary>
        /// Same loading as CableTrayTypes, for the Pipe system type.
        /// </summary>
        public ObservableCollection<string> PipeMaterials
        {
            get
            {
                if (_PipeMaterials == null)
                {
                    _PipeMaterials = new ObservableCollection<string>();

                    foreach (var materialName in SystemMappingManager.Instance(document).GetMaterialSpecificationNamesForType(SystemType.Pipe, ""))
                    {
                        _PipeMaterials.Add(materialName);
                    }
                }
                return _PipeMaterials;
            }
        }

        private ObservableCollection<SystemMapping> _PipeSystemMappings;
        /// <summary>
        /// Same default-then-model loading as the duct mappings; it is also handed to
        /// SystemComponentRulesVM in the constructor.
        /// </summary>
        public ObservableCollection<SystemMapping> PipeSystemMappings
        {
            get
            {
                if (_PipeSystemMappings == null)
                {
                    _PipeSystemMappings = new ObservableCollection<SystemMapping>();

                    SystemMappingManager.Instance(document).LoadDefaults(_PipeSystemMappings, SystemType.Pipe);
                    SystemMappingManager.Instance(document).LoadFromRevitModel(document, _PipeSystemMappings, SystemType.Pipe);
                }
                return _PipeSystemMappings;
            }
            set { _PipeSystemMappings = value; }
        }

        private ObservableCollection<InsulationDetail> _PipeInsulationDetails;
        /// <summary>
        /// Built eagerly in the constructor, like the duct insulation details.
        /// </summary>
        public ObservableCollection<InsulationDetail> PipeInsulationDetails { get { return _PipeInsulationDetails; } }

        private ObservableCollection<HangerSpacingRulesPipe> _PipeHangerSpacingRules;
        /// <summary>
        /// Loaded like ConduitHangerSpacingRules, on first get.
        /// </summary>
        public ObservableCollection<HangerSpacingRulesPipe> PipeHangerSpacingRules
        {
            get
            {
                if (_PipeHangerSpacingRules == null)
                {
                    _PipeHangerSpacingRules = new ObservableCollection<HangerSpacingRulesPipe>();

                    projectSettings.MaterialSettings.LoadDefaultsAndApplyOverrides(_PipeHangerSpacingRules);
                }
                return _PipeHangerSpacingRules;
            }
        }

        private string allowableDeflection = string.Empty;
        /// <summary>
        /// Holds the chosen entry, which the view takes from AllowableDeflections. Nothing here
        /// checks that it is one of those entries.
        /// </summary>
        public string AllowableDeflection { get => allowableDeflection; set { allowableDeflection = value; OnPropertyChanged("AllowableDeflection"); } }

        public List<string> AllowableDeflections { get => projectSettings.AllowableDeflections; }

        bool isEnableSeismicCalculations;
        public bool IsEnableSeismicCalculations { get => isEnableSeismicCalculations; set { isEnableSeismicCalculations = value; OnPropertyChanged("IsEnableSeismicCalculations"); } }

        bool isSeismicRiskCategoryIV;
        public bool IsSeismicRiskCategoryIV { get => isSeismicRiskCategoryIV; set { isSeismicRiskCategoryIV = value; OnPropertyChanged("IsSeismicRiskCategoryIV"); } }

        bool considerDeflectionLimit;
        public bool ConsiderDeflectionLimit { get => considerDeflectionLimit; set { considerDeflectionLimit = value; OnPropertyChanged("ConsiderDeflectionLimit"); } }

        bool preferCableSeismicSupports;
        public bool PreferCableSeismicSupports { get => preferCableSeismicSupports; set { preferCableSeismicSupports = value; OnPropertyChanged("PreferCableSeismicSupports"); } }

        double seismicDeflectonLimit;
        public double SeismicDeflectonLimit { get => seismicDeflectonLimit; set { seismicDeflectonLimit = value; OnPropertyChanged("SeismicDeflectonLimit"); } }

        double seismicMaximumTransverseSpacing;
        public double SeismicMaximumTransverseSpacing { get => seismicMaximumTransverseSpacing; set { seismicMaximumTransverseSpacing = value; OnPropertyChanged("SeismicMaximumTransverseSpacing"); } }

        double seismicMaximumParallelOffset;
        public double SeismicMaximumParallelOffset { get => seismicMaximumParallelOffset; set { seismicMaximumParallelOffset = value; OnPropertyChanged("SeismicMaximumParallelOffset"); } }

        double maximumDeflection;
        public double MaximumDeflection { get => maximumDeflection; set { maximumDeflection = value; OnPropertyChanged("MaximumDeflection"); } }

        double spectralAcceleration;
        public double SpectralAcceleration { get => spectralAcceleration; set { spectralAcceleration = value; OnPropertyChanged("SpectralAcceleration"); } }

        private string seismicDesignCategory = string.Empty;
        public string SeismicDesignCategory { get => seismicDesignCategory; set { seismicDesignCategory = value; OnPropertyChanged("SeismicDesignCategory"); } }

        public List<string> SeismicDesignCategories { get => projectSettings.SeismicDesignCategories; }

        private double rodCutLengthPrecision = 0.25;
        /// <summary>
        /// The setter raises the string form as well, so a combo box bound to
        /// RodCutLengthPrecisionString shows the new fraction.
        /// </summary>
        public double RodCutLengthPrecision { get => rodCutLengthPrecision; set { rodCutLengthPrecision = value; OnPropertyChanged("RodCutLengthPrecision"); OnPropertyChanged("RodCutLengthPrecisionString"); } }

        /// <summary>
        /// Maps between the numeric precision in inches and a fraction label for display. The
        /// getter picks the label; the setter parses a label back into a number.
        /// </summary>
        public string RodCutLengthPrecisionString
        {
            get
            {
                string rodCutPresicionString = string.Empty;
                // The number is formatted with four decimals in the invariant culture, so the
                // match does not depend on the user's decimal separator. For example, 0.125
                // becomes "0.1250", which yields 1/8".
                switch (rodCutLengthPrecision.ToString("F4", CultureInfo.InvariantCulture))
                {
                    case "0.0625":
                        rodCutPresicionString = "1/16\"";
                        break;
                    case "0.1250":
                        rodCutPresicionString = "1/8\"";
                        break;
                    case "0.2500":
                        rodCutPresicionString = "1/4\"";
                        break;
                    case "0.5000":
                        rodCutPresicionString = "1/2\"";
                        break;
                    case "1.0000":
                        rodCutPresicionString = "1\"";
                        break;
                    // Any value outside the five known ones, such as 0.3, is shown as 1/4" while
                    // the field keeps 0.3.
                    default:
                        rodCutPresicionString = "1/4\"";
                        break;
                }
                return rodCutPresicionString;
            }
            set
            {
                // An unchanged label is ignored. With the field at 0.3 (shown as 1/4"), picking
                // 1/4" therefore leaves 0.3 in place.
                if (!RodCutLengthPrecisionString.Equals(value))
                {
                    switch (value)
                    {
                        // Assigning through the property rather than the field raises both the
                        // numeric and the string notifications.
                        case "1/16\"":
                            RodCutLengthPrecision = 0.0625;
                            break;
                        case "1/8\"":
                            RodCutLengthPrecision = 0.125;
                            break;
                        case "1/4\"":
                            RodCutLengthPrecision = 0.25;
                            break;
                        case "1/2\"":
                            RodCutLengthPrecision = 0.5;
                            break;
                        case "1\"":
                            RodCutLengthPrecision = 1.0;
                            break;
                        // An unknown label falls back to 0.25, matching the getter's fallback
                        // display.
                        default:
                            RodCutLengthPrecision = 0.25;
                            break;
                    }
                }
            }
        }

        private double strutCutLengthPrecision = 0.25;
        /// <summary>
        /// Also raises the string form, like RodCutLengthPrecision.
        /// </summary>
        public double StrutCutLengthPrecision { get => strutCutLengthPrecision; set { strutCutLengthPrecision = value; OnPropertyChanged("StrutCutLengthPrecision"); OnPropertyChanged("StrutCutLengthPrecisionString"); } }

        /// <summary>
        /// Same mapping as RodCutLengthPrecisionString, with three extra whole-inch steps (2", 4"
        /// and 6") that only the strut precision offers.
        /// </summary>
        public string StrutCutLengthPrecisionString
        {
            get
            {
                string strutCutPresicionString = string.Empty;
                // For example, 4.0 formats as "4.0000" and shows 4". Unknown values display as
                // 1/4".
                switch (strutCutLengthPrecision.ToString("F4", CultureInfo.InvariantCulture))
                {
                    case "0.0625":
                        strutCutPresicionString = "1/16\"";
                        break;
                    case "0.1250":
                        strutCutPresicionString = "1/8\"";
                        break;
                    case "0.2500":
                        strutCutPresicionString = "1/4\"";
                        break;
                    case "0.5000":
                        strutCutPresicionString = "1/2\"";
                        break;
                    case "1.0000":
                        strutCutPresicionString = "1\"";
                        break;
                    case "2.0000":
                        strutCutPresicionString = "2\"";
                        break;
                    case "4.0000":
                        strutCutPresicionString = "4\"";
                        break;
                    case "6.0000":
                        strutCutPresicionString = "6\"";
                        break;
                    default:
                        strutCutPresicionString = "1/4\"";
                        break;
                }
                return strutCutPresicionString;
            }
            set
            {
                // An unchanged label is ignored; any other label, including an unknown one, goes
                // through the StrutCutLengthPrecision property and raises both notifications.
                if (!StrutCutLengthPrecisionString.Equals(value))
                {
                    switch (value)
                    {
                        case "1/16\"":
                            StrutCutLengthPrecision = 0.0625;
                            break;
                        case "1/8\"":
                            StrutCutLengthPrecision = 0.125;
                            break;
                        case "1/4\"":
                            StrutCutLengthPrecision = 0.25;
                            break;
                        case "1/2\"":
                            StrutCutLengthPrecision = 0.5;
                            break;
                        case "1\"":
                            StrutCutLengthPrecision = 1.0;
                            break;
                        case "2\"":
                            StrutCutLengthPrecision = 2.0;
                            break;
                        case "4\"":
                            StrutCutLengthPrecision = 4.0;
                            break;
                        case "6\"":
                            StrutCutLengthPrecision = 6.0;
                            break;
                        default:
                            StrutCutLengthPrecision = 0.25;
                            break;
                    }
                }
            }
        }

        bool pointVisibilityShouldBeCheckedWhenPlacingHangers;
        public bool PointVisibilityShouldBeCheckedWhenPlacingHangers { get => pointVisibilityShouldBeCheckedWhenPlacingHangers; set { pointVisibilityShouldBeCheckedWhenPlacingHangers = value; OnPropertyChanged("PointVisibilityShouldBeCheckedWhenPlacingHangers"); } }

        bool detectStructuralIn2dViews;
        public bool DetectStructuralIn2dViews { get => detectStructuralIn2dViews; set { detectStructuralIn2dViews = value; OnPropertyChanged("DetectStructuralIn2dViews"); } }

        /// <summary>
        /// Loads everything by assigning backing fields directly, so no PropertyChanged fires
        /// during construction. The order matters: document and projectSettings must be set before
        /// the lazy getters reached near the end (PrefabIdColumnNames, Catalogs, the duct and pipe
        /// mappings) run.
        /// </summary>
        public SettingsVM(Document document)
        {
            this.document = document;

            // Only SupportPath and IsCalculationEnabled come from the global settings; everything
            // else in the constructor comes from projectSettings.
            globalSettings = GlobalSettings.Instance;
            supportPath = globalSettings.SupportPath;
            isCalculationEnabled = globalSettings.IsCalculationEnabled;

            // From here on, every field is read from this per-document instance, and Store writes
            // each one back to it.
            projectSettings = ProjectSettings.Instance(document);
            allowableDeflection = projectSettings.AllowableDeflection;
            buildingHeight = projectSettings.BuildingHeight;
            fieldLaborRate = projectSettings.FieldLaborRate;
            hangerHorizontalProximity = projectSettings.HangerHorizontalProximity;
            hangerInclineLimit = projectSettings.HangerInclineLimit;
            hangerVerticalProximity = projectSettings.HangerVerticalProximity;
            hangerStraightSpanRule = projectSettings.HangerStraightSpanRule;
            isEnableSeismicCalculations = projectSettings.IsEnableSeismicCalculations;
            isSeismicRiskCategoryIV = projectSettings.IsSeismicRiskCategoryIV;
            minimumStrutExtension = projectSettings.MinimumStrutExtension;
            maximumDeflection = projectSettings.MaximumDeflection;
            shopLaborRate = projectSettings.ShopLaborRate;
            seismicDesignCategory = projectSettings.SeismicDesignCategory;
            spectralAcceleration = projectSettings.SpectralAcceleration;
            considerDeflectionLimit = projectSettings.ConsiderDeflectionLimit;
            seismicDeflectonLimit = projectSettings.SeismicDeflectonLimit;
            seismicMaximumTransverseSpacing = projectSettings.SeismicMaximumTransverseSpacing;
            seismicMaximumParallelOffset = projectSettings.SeismicMaximumParallelOffset;
            minimumRodExtension = projectSettings.MinimumRodExtension;
            minimumRodGap = projectSettings.MinimumRodGap;
            additionalSupportMaterialLength = projectSettings.AdditionalSupportMaterialLength;

            doubleSupportRoundStrapPrefix = projectSettings.DoubleSupportRoundStrapPrefix;
            singleSupportClampPrefix = projectSettings.SingleSupportClampPrefix;
            singleSupportClevisPrefix = projectSettings.SingleSupportClevisPrefix;
            singleSupportRollerClevisPrefix = projectSettings.SingleSupportRollerClevisPrefix;
            singleSupportTeardropPrefix = projectSettings.SingleSupportTeardropPrefix;
            strapPrefix = projectSettings.StrapPrefix;
            roundStrapPrefix = projectSettings.RoundStrapPrefix;
            trapeze1TierPrefix = projectSettings.Trapeze1TierPrefix;
            trapeze2TierPrefix = projectSettings.Trapeze2TierPrefix;
            trapeze3TierPrefix = projectSettings.Trapeze3TierPrefix;
            trapeze4TierPrefix = projectSettings.Trapeze4TierPrefix;
            trapeze5TierPrefix = projectSettings.Trapeze5TierPrefix;
            trapezeRodsSizeSame = projectSettings.TrapezeRodsSizeSame;
            seismicSupportPrefix = projectSettings.SeismicSupportPrefix;
            separatorHangerFamilyType = projectSettings.SeparatorHangerFamilyType;
            numberingHangerFamilyType = projectSettings.NumberingHangerFamilyType;

            includeServiceAbbreviation = projectSettings.IncludeServiceAbbreviation;
            separatorPrefabID = projectSettings.SeparatorPrefabID;
            numberingPrefabID = projectSettings.NumberingPrefabID;
            prefabIDIncludeLevelID = projectSettings.PrefabIDIncludeLevelID;
            numberingMark = projectSettings.NumberingMark;
            hangerMarkAssignAnchorLetters = projectSettings.HangerMarkAssignAnchorLetters;

            // Saved header names with no matching column are skipped. Matching is an exact string
            // comparison, and FirstOrDefault takes the first match if headers repeat.
            foreach (string _visibleColumnName in projectSettings.VisiblePrefabIdColumnNames)
            {
                ManagedDataGridColumn column = PrefabIdColumnNames.FirstOrDefault(p => p.Header == _visibleColumnName);
                if (column != null)
                {
                    column.IsVisible = true;
                }
            }

            // The rod precision field is loaded from ProjectSettings.CutLengthPrecision, whose
            // name differs from the property here; Store writes it back to the same member.
            rodCutLengthPrecision = projectSettings.CutLengthPrecision;
            strutCutLengthPrecision = projectSettings.StrutCutLengthPrecision;

            preferCableSeismicSupports = projectSettings.PreferCableSeismicSupports;
            pointVisibilityShouldBeCheckedWhenPlacingHangers = projectSettings.PointVisibilityShouldBeCheckedWhenPlacingHangers;
            detectStructuralIn2dViews = projectSettings.DetectStructuralIn2dViews;

            // Each Validate call on ProjectSettings runs before the matching collection is copied,
            // so the dialog starts from validated data.
            projectSettings.ValidateDecks(document);

            // Deep copy the list of decks so that modifications to this copy will not effect the original objects.
            decks = projectSettings.Decks.ConvertAll(d => new Deck(d));

            // Add the UI commands after the deep copy, so we don't end up copying ICommand objects.
            decks.ForEach(x => x.SelectLabelColorCommand = new LabelColorCommand(x));

            projectSettings.ValidateDuctInsulationDetails(document);
            _DuctInsulationDetails = new ObservableCollection<InsulationDetail>();
            foreach (InsulationDetail detail in projectSettings.DuctInsulationDetails)
            {
                _DuctInsulationDetails.Add(new InsulationDetail(detail));
            }

            projectSettings.ValidatePipeInsulationDetails(document);
            _PipeInsulationDetails = new ObservableCollection<InsulationDetail>();
            foreach (InsulationDetail detail in projectSettings.PipeInsulationDetails)
            {
                _PipeInsulationDetails.Add(new InsulationDetail(detail));
            }

            projectSettings.ValidateHangerDetailSheets(document);
            // The clones are sorted by TitleBlockName and the first becomes the selection, or null
            // if there are none.
            HangerDetailSheets = new ObservableCollection<HangerDetailSheet>(projectSettings.HangerDetailSheets.Select(x => x.Clone()).OrderBy(x => x.TitleBlockName));
            SelectedHangerDetailSheet = HangerDetailSheets.FirstOrDefault();

            projectSettings.ValidateMechanicalSystemFamilies(document);
            // Sorted by SystemType, then by Name within each type.
            MechanicalSystemFamilies = new ObservableCollection<MechanicalSystemFamily>(projectSettings.MechanicalSystemFamilies.Select(x => x.Clone()).OrderBy(x => x.SystemType).ThenBy(x => x.Name));

            foreach (var fam in MechanicalSystemFamilies)
            {
                // Add the UI commands after the deep copy, so we don't end up copying ICommand objects.
                fam.SelectLabelColorCommand = new LabelColorCommand(fam);
            }

            projectSettings.ValidateReportDefinitions();
            // Templates are wrapped in ReportItemVM and sorted by name; Store converts them back.
            LabelTemplateItems = new ObservableCollection<ReportItemVM>(projectSettings.LabelTemplateDefinitions.Select(x => new ReportItemVM(x)).OrderBy(x => x.Name));

            // Built last, because it reads Catalogs, DuctSystemMappings and PipeSystemMappings,
            // which load lazily here using projectSettings and document. It receives the families
            // list from ProjectSettings, not the dialog's cloned MechanicalSystemFamilies.
            SystemComponentRulesVM = new SystemComponentRulesVM(projectSettings.SystemComponentRules, projectSettings.MechanicalSystemFamilies, Catalogs, DuctSystemMappings, PipeSystemMappings);
        }

        /// <summary>
        /// Returns false at the first problem after showing one warning through
        /// FabPro1.MessageBoxShow, so the user sees a single message at a time. It checks only
        /// prefixes and spacing rules; other fields are not checked here.
        /// </summary>
        public bool Validate()
        {
            // All 13 hanger family type prefixes take part in the empty and uniqueness checks.
            List<string> prefixes = new List<string>();
            prefixes.Add(DoubleSupportRoundStrapPrefix);
            prefixes.Add(SingleSupportClampPrefix);
            prefixes.Add(SingleSupportClevisPrefix);
            prefixes.Add(SingleSupportRollerClevisPrefix);
            prefixes.Add(SingleSupportTeardropPrefix);
            prefixes.Add(StrapPrefix);
            prefixes.Add(RoundStrapPrefix);
            prefixes.Add(Trapeze1TierPrefix);
            prefixes.Add(Trapeze2TierPrefix);
            prefixes.Add(Trapeze3TierPrefix);
            prefixes.Add(Trapeze4TierPrefix);
            prefixes.Add(Trapeze5TierPrefix);
            prefixes.Add(SeismicSupportPrefix);

            // A null or empty prefix fails first, so the uniqueness check never has to deal with
            // null entries.
            if (prefixes.Any(x => string.IsNullOrEmpty(x)))
            {
                FabPro1.MessageBoxShow("Hanger Family Type Prefixes cannot be empty.", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            // Distinct uses case-sensitive string equality. "CLP" and "clp" count as different,
            // while two "CLP" entries make the counts differ (13 versus 12) and fail.
            if (prefixes.Count != prefixes.Distinct().Count())
            {
                FabPro1.MessageBoxShow("Hanger Family Type Prefixes must be unique.", MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }

            string errorMessage;
            List<string> materialNames = new List<string>();
            // Reading this property loads the cable tray rules if the dialog never opened that
            // tab. The same holds for the conduit, duct and pipe loops below.
            foreach (HangerSpacingRulesCableTray rules in CableTrayHangerSpacingRules)
            {
                if (!rules.IsValid(out errorMessage))
                {
                    FabPro1.MessageBoxShow(errorMessage, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }

                // Cable tray material names must be unique across rows, and the check is
                // case-sensitive. A row is checked with IsValid before its name is checked for
                // duplicates.
                if (materialNames.Contains(rules.Material))
                {
                    FabPro1.MessageBoxShow("Cable Tray Material name '" + rules.Material + "' is not unique.", MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
                materialNames.Add(rules.Material);
            }
            // Conduit, duct and pipe rules are only checked with IsValid, with no uniqueness check
            // on their names.
            foreach (HangerSpacingRulesConduit rules in ConduitHangerSpacingRules)
            {
                if (!rules.IsValid(out errorMessage))
                {
                    FabPro1.MessageBoxShow(errorMessage, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            foreach (HangerSpacingRulesDuct rules in DuctHangerSpacingRules)
            {
                if (!rules.IsValid(out errorMessage))
                {
                    FabPro1.MessageBoxShow(errorMessage, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            foreach (HangerSpacingRulesPipe rules in PipeHangerSpacingRules)
            {
                if (!rules.IsValid(out errorMessage))
                {
                    FabPro1.MessageBoxShow(errorMessage, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Writes the global settings first, then the system mappings, then every project value,
        /// and persists the project settings last. It does not run Validate.
        /// </summary>
        public void Store()
        {
            // Only a change to the support path changes which Store overload the global settings
            // get.
            bool supportPathChanged = false;
            if (!globalSettings.SupportPath.Equals(supportPath))
            {
                globalSettings.SupportPath = supportPath;
                supportPathChanged = true;
            }
            // The flag is assigned only when it differs, but the global settings are stored in
            // either case below.
            if (!globalSettings.IsCalculationEnabled.Equals(IsCalculationEnabled))
            {
                globalSettings.IsCalculationEnabled = IsCalculationEnabled;
            }

            // When the support path changed, Store is called with its default arguments. Otherwise
            // it is called with createBackup: false.
            if (supportPathChanged)
            {
                globalSettings.Store();
            }
            else
            {
                globalSettings.Store(createBackup: false);
            }

            // The four mapping collections are joined into one sequence and saved in a single
            // call. Any of them not yet loaded is loaded here from defaults and the model first.
            var allMappings = CableTraySystemMappings
                .Concat(ConduitSystemMappings)
                .Concat(DuctSystemMappings)
                .Concat(PipeSystemMappings);
            SystemMappingManager.Instance(document).SaveUserSystemMappingsFile(allMappings);

            // Each value is copied back from its backing field, mirroring the assignments in the
            // constructor.
            projectSettings.AllowableDeflection = allowableDeflection;
            projectSettings.BuildingHeight = buildingHeight;
            // The dialog's own decks list is handed over, including the SelectLabelColorCommand
            // set on each deck in the constructor.
            projectSettings.Decks = decks;
            projectSettings.FieldLaborRate = fieldLaborRate;
            projectSettings.HangerHorizontalProximity = hangerHorizontalProximity;
            projectSettings.HangerInclineLimit = hangerInclineLimit;
            projectSettings.HangerStraightSpanRule = hangerStraightSpanRule;
            projectSettings.HangerVerticalProximity = hangerVerticalProximity;
            projectSettings.IsEnableSeismicCalculations = isEnableSeismicCalculations;
            projectSettings.IsSeismicRiskCategoryIV = isSeismicRiskCategoryIV;
            projectSettings.MinimumStrutExtension = minimumStrutExtension;
            projectSettings.MaximumDeflection = maximumDeflection;
            projectSettings.ShopLaborRate = shopLaborRate;
            projectSettings.SeismicDesignCategory = seismicDesignCategory;
            projectSettings.SpectralAcceleration = spectralAcceleration;
            projectSettings.ConsiderDeflectionLimit = considerDeflectionLimit;
            projectSettings.SeismicDeflectonLimit = seismicDeflectonLimit;
            projectSettings.SeismicMaximumTransverseSpacing = seismicMaximumTransverseSpacing;
            projectSettings.SeismicMaximumParallelOffset = seismicMaximumParallelOffset;
            projectSettings.MinimumRodExtension = minimumRodExtension;
            projectSettings.MinimumRodGap = minimumRodGap;
            projectSettings.AdditionalSupportMaterialLength = additionalSupportMaterialLength;

            projectSettings.DoubleSupportRoundStrapPrefix = doubleSupportRoundStrapPrefix;
            projectSettings.SingleSupportClampPrefix = singleSupportClampPrefix;
            projectSettings.SingleSupportClevisPrefix = singleSupportClevisPrefix;
            projectSettings.SingleSupportRollerClevisPrefix = singleSupportRollerClevisPrefix;
            projectSettings.SingleSupportTeardropPrefix = singleSupportTeardropPrefix;
            projectSettings.StrapPrefix = strapPrefix;
            projectSettings.RoundStrapPrefix = roundStrapPrefix;
            projectSettings.Trapeze1TierPrefix = trapeze1TierPrefix;
            projectSettings.Trapeze2TierPrefix = trapeze2TierPrefix;
            projectSettings.Trapeze3TierPrefix = trapeze3TierPrefix;
            projectSettings.Trapeze4TierPrefix = trapeze4TierPrefix;
            projectSettings.Trapeze5TierPrefix = trapeze5TierPrefix;
            projectSettings.TrapezeRodsSizeSame = trapezeRodsSizeSame;
            projectSettings.SeismicSupportPrefix = seismicSupportPrefix;
            projectSettings.IncludeServiceAbbreviation = includeServiceAbbreviation;
            projectSettings.SeparatorHangerFamilyType = separatorHangerFamilyType;
            projectSettings.NumberingHangerFamilyType = numberingHangerFamilyType;
            projectSettings.SeparatorPrefabID = separatorPrefabID;
            projectSettings.NumberingPrefabID = numberingPrefabID;
            projectSettings.PrefabIDIncludeLevelID = prefabIDIncludeLevelID;
            projectSettings.NumberingMark = numberingMark;
            projectSettings.HangerMarkAssignAnchorLetters = hangerMarkAssignAnchorLetters;

            // Saves the headers of the visible columns, in column order.
            projectSettings.VisiblePrefabIdColumnNames = PrefabIdColumnNames.Where(p => p.IsVisible).Select(p => p.Header).ToList();

            projectSettings.PointVisibilityShouldBeCheckedWhenPlacingHangers = pointVisibilityShouldBeCheckedWhenPlacingHangers;

            projectSettings.CutLengthPrecision = rodCutLengthPrecision;
            projectSettings.StrutCutLengthPrecision = strutCutLengthPrecision;

            // ToList builds new List objects over the same InsulationDetail instances the dialog
            // edited.
            projectSettings.DuctInsulationDetails = DuctInsulationDetails.ToList();
            projectSettings.PipeInsulationDetails = PipeInsulationDetails.ToList();

            projectSettings.PreferCableSeismicSupports = preferCableSeismicSupports;

            // Only the settings extracted from the dialog's catalogs are stored in
            // ProjectSettings; HangerComponentCatalogManager is not written to here.
            projectSettings.CatalogSettings.ExtractSettingsFromCatalogs(Catalogs);
            // The saved cable tray rules are cleared and refilled with fresh copies, so
            // ProjectSettings never holds the instances bound to the dialog.
            projectSettings.MaterialSettings.CableTrayHangerSpacingRules.Clear();
            foreach (HangerSpacingRulesCableTray rules in CableTrayHangerSpacingRules)
            {
                projectSettings.MaterialSettings.CableTrayHangerSpacingRules.Add(new HangerSpacingRulesCableTray(rules));
            }
            // Conduit, duct and pipe rules are reduced to override values rather than stored as
            // whole lists.
            projectSettings.MaterialSettings.ExtractOverrideValuesFromSettings(ConduitHangerSpacingRules, DuctHangerSpacingRules, PipeHangerSpacingRules);

            // The dialog's cloned sheets replace ProjectSettings' entries; they are not copied
            // again.
            projectSettings.HangerDetailSheets.Clear();
            projectSettings.HangerDetailSheets.AddRange(HangerDetailSheets);

            // Same replacement for the families, which still carry the SelectLabelColorCommand set
            // in the constructor.
            projectSettings.MechanicalSystemFamilies.Clear();
            projectSettings.MechanicalSystemFamilies.AddRange(MechanicalSystemFamilies);

            // Each template becomes a new ReportDefinition, and every one is given
            // ReportProcessorType.WordHangerLabelProcessor, whatever processor type the loaded
            // definition had.
            projectSettings.LabelTemplateDefinitions.Clear();
            projectSettings.LabelTemplateDefinitions.AddRange(LabelTemplateItems.Select(x => new ReportDefinition()
            {
                ColorMappingMode = x.ColorMappingMode,
                ItemCopyCount = x.ItemCopyCount,
                Name = x.Name,
                ReportProcessorType = ReportProcessorType.WordHangerLabelProcessor,
                TemplatePath = x.TemplatePath,
            }));

            // The saved rules are replaced with the rules SystemComponentRulesVM currently holds.
            projectSettings.SystemComponentRules.Rules.Clear();
            projectSettings.SystemComponentRules.Rules.AddRange(SystemComponentRulesVM.GetRules());
            projectSettings.DetectStructuralIn2dViews = detectStructuralIn2dViews;

            // Runs after every assignment above, so one write persists all the project values
            // together.
            projectSettings.Store(document);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Shared by every property setter. It raises nothing when there are no subscribers or when
        /// the name is null or empty.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (this.PropertyChanged != null && !String.IsNullOrEmpty(propertyName))
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
