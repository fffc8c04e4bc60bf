/*
 * Builds an in-memory tree of hanger component catalogs, sheets and components from embedded Excel
 * workbooks, then layers per-document overrides on top of it. The manager singleton registers a
 * fixed list of catalogs on first access. Each catalog turns every worksheet whose name parses as
 * a HangerComponentType into a sheet, and each sheet turns that worksheet's rows into components.
 * These loaded objects act as defaults: queries that need document-specific values clone the whole
 * tree, let the document's catalog settings overwrite enabled flags, cost and labor, and then
 * filter. Settings are kept as a sparse list of differences from the defaults, written by
 * ExtractSettingsFromCatalogs and replayed by ApplySettingsToCatalogs. Sheets listen to their
 * catalog's Enabled changes, so IsEffectivelyEnabled notifies when either level changes.
 */
using EvteRex.Extensions;
using Newtonsoft.Json;
using SydeNor.Excel;
using MelleVik.MepSystems;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace MelleVik.HELPERS.Reports.Models
{

    /// <summary>
    /// A named catalog that owns its sheets; only Enabled raises PropertyChanged, while Name,
    /// IsReadOnly and the Sheets reference change without notification.
    /// </summary>
    public class HangerComponentCatalog : INotifyPropertyChanged, IEnableable
    {        
        /// <summary>
        /// Backing field for Enabled; it stays false until an initializer or a settings pass sets
        /// it.
        /// </summary>
        private bool _Enabled;

        public string Name { get; set; }

        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                // Only a real change notifies, so writing the same value does not make every sheet
                // re-raise IsEffectivelyEnabled.
                if (_Enabled != value)
                {
                    _Enabled = value;
                    OnPropertyChanged(nameof(Enabled));
                }
            }
        }

        public bool IsReadOnly { get; set; }

        /// <summary>
        /// The private setter is used only by Clone; elsewhere sheets are added to the existing
        /// collection.
        /// </summary>
        public ObservableCollection<HangerComponentSheet> Sheets { get; private set; }

        public HangerComponentCatalog()
        {
            Sheets = new ObservableCollection<HangerComponentSheet>();
        }

        public HangerComponentCatalog Clone()
        {
            // MemberwiseClone copies fields as they are, including the PropertyChanged delegate,
            // so the clone starts with the same subscribers. Sheets is replaced below so the
            // clone's sheets can be changed independently, and they belong to the clone.
            HangerComponentCatalog catalog = MemberwiseClone() as HangerComponentCatalog;
                        
            // Each sheet is deep-copied and re-pointed at the clone, and that Catalog assignment
            // also subscribes the copy to the clone's PropertyChanged.
            List<HangerComponentSheet> sheets = new List<HangerComponentSheet>();
            foreach( HangerComponentSheet sheet in Sheets)
            {
                HangerComponentSheet clone = sheet.Clone();
                clone.Catalog = catalog;
                sheets.Add( clone );
            }
            catalog.Sheets = new ObservableCollection<HangerComponentSheet>( sheets );

            return catalog;
        }


        /// <summary>
        /// Returns the first sheet whose name matches exactly and case-sensitively, or null when
        /// none does.
        /// </summary>
        public HangerComponentSheet GetHangerComponentSheetNamed( string name )
        {
            return Sheets.FirstOrDefault( x => x.Name == name );
        }

        /// <summary>
        /// The catalog Name is placed into the manifest resource path, so a catalog loads only if a
        /// workbook with that exact name is embedded; callers treat a null result as no workbook.
        /// </summary>
        public EmbeddedResource GetCatalogsResourceXLSX()
        {
            string sName = string.Format("BIM_Resources_HW.Resources.ReferenceFiles.Catalogs.{0}.xlsx", Name);
            return EmbeddedResource.GetResourceByName( sName );
        }

        /// <summary>
        /// Same naming scheme as the catalogs workbook, but under the types folder; it supplies the
        /// part-number URLs used by the sheets.
        /// </summary>
        public EmbeddedResource GetTypesResourceXLSX()
        {
            string sName = string.Format("BIM_Resources_HW.Resources.ReferenceFiles.Types.{0}.xlsx", Name);
            return EmbeddedResource.GetResourceByName(sName);
        }

        /// <summary>
        /// Builds sheets from the catalogs workbook and then fills each one. This must run once per
        /// catalog, because Sheets is not cleared first and a second call would append another set
        /// of sheets.
        /// </summary>
        public void LoadFromResources()
        {
            if (GetCatalogsResourceXLSX() != null)
            {
                // Each worksheet name is a candidate sheet; the workbook is looked up again here
                // instead of reusing the earlier result.
                foreach (string sSheetName in ExcelHelper.GetWorksheetNames(GetCatalogsResourceXLSX()))
                {
                    try
                    {
                        HangerComponentType componentType;
                        // Only worksheets named exactly like a HangerComponentType member become
                        // sheets; any other tab is skipped without logging.
                        if (Enum.TryParse(sSheetName, out componentType))
                        {
                            Sheets.Add(new HangerComponentSheet()
                            {
                                Catalog = this,
                                Name = sSheetName,
                                Enabled = true,
                                ComponentType = componentType,
                                IsReadOnly =  ((Name.Equals("BRATERIO") || Name.Equals("Generic"))),
                                Visible = true
                            });
                        }
                    }
                    catch (Exception e)
                    {
                        // A failure on one worksheet is logged, and the loop continues with the
                        // next one.
                        BradeLia.Logging.Log.Instance.Error(e);
                    }
                }

                foreach (HangerComponentSheet sheet in Sheets)
                {
                    // For the one catalog named here, three sheets are loaded but hidden; they
                    // remain in Sheets, so name lookups and override queries still find them.
                    if( sheet.Catalog.Name.Equals("Gripple"))
                    {
                        if( sheet.Name.Equals("Bracket") || sheet.Name.Equals("Cable") || sheet.Name.Equals("RodStiffener"))
                        {
                            sheet.Visible = false;
                        }
                    }
                    // Rows are loaded only after all sheets exist, and each sheet reads its own
                    // worksheet from the same workbook.
                    sheet.LoadFromResources();
                }

            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }

    /// <summary>
    /// Process-wide holder of the default catalogs loaded from embedded resources; these objects
    /// are the reference values that document settings are compared with and cloned from.
    /// </summary>
    class HangerComponentCatalogManager
    {
        #region Singleton
        private static HangerComponentCatalogManager _Instance;

        public static HangerComponentCatalogManager Instance
        {
            get
            {
                // The first access creates and loads every catalog. Because _Instance is assigned
                // before loading starts, any code reached during loading that reads Instance gets
                // this partly filled manager rather than creating another.
                if (_Instance == null)
                {
                    _Instance = new HangerComponentCatalogManager();
                    _Instance.LoadFromResources();
                }
                return _Instance;
            }
        }
        #endregion

        /// <summary>
        /// The default, unmodified catalogs; the override queries below clone them and never write
        /// into them.
        /// </summary>
        public ObservableCollection<HangerComponentCatalog> HangerComponentCatalogs { get; private set; }

        private HangerComponentCatalogManager()
        {
            HangerComponentCatalogs = new ObservableCollection<HangerComponentCatalog>();
        }

        /// <summary>
        /// Returns every component of the given type across all catalogs, with document overrides
        /// applied but with no filtering on any Enabled flag.
        /// </summary>
        public List<HangerComponent> GetAllComponentsWithOverridesAppliedOfType(Autodesk.Revit.DB.Document document, HangerComponentType componentType)
        {
            // The tree is cloned first so ApplySettingsToCatalogs writes into copies; the defaults
            // stay intact for later comparisons and for other documents.
            ObservableCollection<HangerComponentCatalog> catalogs = new ObservableCollection<HangerComponentCatalog>();

            foreach (HangerComponentCatalog catalog in HangerComponentCatalogs)
            {
                catalogs.Add(catalog.Clone());
            }
                        
            // Passing false means catalogs, sheets and components without a stored override keep
            // the values just cloned from the defaults.
            ProjectSettings.Instance( document ).CatalogSettings.ApplySettingsToCatalogs( catalogs, false);

            List<HangerComponent> components = new List<HangerComponent>();
            foreach (HangerComponentCatalog catalog in catalogs)
            {
                foreach (HangerComponentSheet sheet in catalog.Sheets)
                {
                    if (sheet.ComponentType == componentType)
                    {
                        foreach (HangerComponent component in sheet.Components)
                        {
                            components.Add(component );
                        }
                    }
                }
            }
            return components;
        }
        /// <summary>
        /// Convenience overload that wraps the single type in an array and delegates to the
        /// multi-type version.
        /// </summary>
        public List<HangerComponent> GetEnabledComponentsWithOverridesAppliedOfType(Autodesk.Revit.DB.Document document, HangerComponentType componentType)
        {
            return this.GetEnabledComponentsWithOverridesAppliedOfType(document, new HangerComponentType[]{componentType });
        }

        /// <summary>
        /// Get all of the component added to the document with the catalog, sheet and component settings overrides applied, and filter out all the components that are not enabled
        /// </summary>
        /// <param name="document"></param>
        /// <param name="componentTypes"></param>
        /// <returns></returns>
        public List<HangerComponent> GetEnabledComponentsWithOverridesAppliedOfType(Autodesk.Revit.DB.Document document, IEnumerable<HangerComponentType> componentTypes )
        {
            ObservableCollection<HangerComponentCatalog> catalogs = new ObservableCollection<HangerComponentCatalog>();

            foreach (HangerComponentCatalog catalog in HangerComponentCatalogs)
            {
                catalogs.Add(catalog.Clone());
            }

            ProjectSettings.Instance(document).CatalogSettings.ApplySettingsToCatalogs(catalogs, false);

            List<HangerComponent> components = new List<HangerComponent>();

            // A component is returned only when its catalog, its sheet and the component itself
            // are all enabled after overrides; for example, an enabled component on a disabled
            // sheet is left out.
            foreach (HangerComponentCatalog catalog in catalogs.Where(x=>x.Enabled))
            {
                foreach (HangerComponentSheet sheet in catalog.Sheets.Where(x => x.Enabled))
                {
                    // componentTypes is enumerated once for each enabled sheet, so a lazily built
                    // sequence is evaluated repeatedly.
                    if (componentTypes.Contains(sheet.ComponentType))
                    {
                        foreach (HangerComponent component in sheet.Components.Where(x => x.Enabled))
                        {
                            components.Add(component);
                        }
                    }
                }
            }
            return components;
        }
        /// <summary>
        /// Searches the default catalogs only, so the result carries no document overrides; it is
        /// null when any of the three names fails to match.
        /// </summary>
        public HangerComponent GetHangerComponent(string catalogName, string sheetName, string componentName)
        {
            HangerComponent hangerComponent = null;

            HangerComponentCatalog realCatalog = HangerComponentCatalogs.FirstOrDefault(c => c.Name.Equals(catalogName));
            if (realCatalog != null)
            {
                HangerComponentSheet realSheet = realCatalog.Sheets.FirstOrDefault(s => s.Name.Equals(sheetName));
                if (realSheet != null)
                {
                    hangerComponent = realSheet.Components.FirstOrDefault(c => c.Name.Equals(componentName));
                }
            }
            return hangerComponent;
        }

        /// <summary>
        /// Exact-name lookup in the defaults; returns null if no catalog has that name.
        /// </summary>
        public HangerComponentCatalog GetDefaultHangerComponentCatalogNamed( string name )
        {
            return HangerComponentCatalogs.FirstOrDefault( x=>x.Name == name );
        }
        /// <summary>
        /// Walks the same catalog, sheet and component path as GetHangerComponent, through the
        /// lookup helpers; ApplySettingsToCatalogs uses it to restore default values.
        /// </summary>
        public HangerComponent GetDefaultHangerComponent( string sCatalog, string sSheet, string sComponent)
        {
            HangerComponent component = null;
            HangerComponentCatalog catalog = this.GetDefaultHangerComponentCatalogNamed( sCatalog );
            if (catalog != null)
            {
                HangerComponentSheet sheet = catalog.GetHangerComponentSheetNamed(sSheet);
                if (sheet != null)
                {
                    component = sheet.GetHangerComponentNamed(sComponent);
                }
            }
            return component;
        }

        /// <summary>
        /// Robust method to return the hanger component given the family type name
        /// </summary>
        /// <param name="familyTypeName"></param>
        /// <returns></returns>
        public HangerComponent GetHangerComponentByFamilyTypeName(string familyTypeName)
        {
            HangerComponent hangerComponent = null;
            if (!string.IsNullOrEmpty(familyTypeName))
            {
                string catalogName = "";
                string componentName = "";
                string sheetName = "";
                HangerComponentType componentType = HangerComponentType.Unknown;

                try
                {
                    // Parses names of the form "Sheet - Catalog - Component". For "Rod - Main -
                    // R12", the first " - " is at 3, giving "Rod". The rest from index 6 is "Main
                    // - R12", whose " - " is at 4, giving "Main". The component then starts at 3 +
                    // 4 + 6 = 13, giving "R12".
                    sheetName = familyTypeName.Substring(0, familyTypeName.IndexOf(" - "));
                    catalogName = familyTypeName.Substring(sheetName.Length + 3, familyTypeName.Substring(sheetName.Length + 3).IndexOf(" - "));                    
                    // Everything after the second separator becomes the component name, so a
                    // component name may itself contain " - ".
                    componentName = familyTypeName.Substring(sheetName.Length + catalogName.Length + 6);
                    // The sheet part must name a HangerComponentType member; otherwise Enum.Parse
                    // throws and componentType stays Unknown.
                    componentType = (HangerComponentType)Enum.Parse(typeof(HangerComponentType), sheetName);
                }
                catch (Exception e)
                {
                    // Any parse failure, such as a name with no " - " that makes Substring throw,
                    // is logged and leaves parts empty or the type Unknown, so the check below
                    // yields null.
                    BradeLia.Logging.Log.Instance.Error(e);
                }

                if (!string.IsNullOrEmpty(catalogName) && !string.IsNullOrEmpty(componentName) && componentType != HangerComponentType.Unknown)
                {
                    foreach (HangerComponentCatalog hangerCatalog in this.HangerComponentCatalogs)
                    {
                        if (hangerCatalog.Name == catalogName)
                        {
                            //Catalog and Sheet names match now test component name
                            foreach (HangerComponentSheet hangerSheet in hangerCatalog.Sheets)
                            {
                                // Sheets are matched against the parsed type's name, not against
                                // the raw text taken from the family type name.
                                if (hangerSheet.Name == componentType.ToString())
                                {
                                    foreach (HangerComponent hangerHanderComponent in hangerSheet.Components)
                                    {
                                        if (hangerHanderComponent.Name == componentName)
                                        {
                                            hangerComponent = hangerHanderComponent;
                                            break;
                                        }
                                    }

                                    if (hangerComponent != null)
                                    {
                                        //match on the Catalog, Sheet and Component, no need to search further
                                        break;
                                    }
                                }
                            }
                            // The search stops at the first catalog with the parsed name, whether
                            // or not the component was found in it.
                            break;
                        }
                    }
                }
            }
            return hangerComponent;
        }

        /// <summary>
        /// Registers a fixed set of catalogs in a fixed order and then loads each one; all start
        /// enabled, and only the first two are read-only.
        /// </summary>
        private void LoadFromResources()
        {
            //Always load the BRATERIO catalog
            HangerComponentCatalogs.Add(new HangerComponentCatalog() { Name = "BRATERIO", Enabled = true, IsReadOnly = true });
            HangerComponentCatalogs.Add(new HangerComponentCatalog() { Name = "Generic", Enabled = true, IsReadOnly = true });
            HangerComponentCatalogs.Add(new HangerComponentCatalog() { Name = "Anvil", Enabled = true, IsReadOnly = false });
            HangerComponentCatalogs.Add(new HangerComponentCatalog() { Name = "B-Line", Enabled = true, IsReadOnly = false });
            HangerComponentCatalogs.Add(new HangerComponentCatalog() { Name = "CADDY", Enabled = true, IsReadOnly = false });
            HangerComponentCatalogs.Add(new HangerComponentCatalog() { Name = "Power-Strut", Enabled = true, IsReadOnly = false });
            HangerComponentCatalogs.Add(new HangerComponentCatalog() { Name = "Unistrut", Enabled = true, IsReadOnly = false });
            HangerComponentCatalogs.Add(new HangerComponentCatalog() { Name = "Gripple", Enabled = true, IsReadOnly = false });

            // Each catalog reads its own embedded workbook; a catalog without a workbook stays in
            // the list with no sheets.
            foreach (HangerComponentCatalog hangerComponentCatalog in this.HangerComponentCatalogs)
            {
                hangerComponentCatalog.LoadFromResources();
            }
        }

    }

    /// <summary>
    /// One stored override, keyed by catalog, sheet and component name; placeholder values in
    /// SheetName or ComponentName mark a whole catalog or sheet as disabled.
    /// </summary>
    public class ComponentSettingsData
    {
        public bool Enabled { get; set; }
        public double Cost { get; set; }
        public double ShopLabor { get; set; }
        public double FieldLabor { get; set; }

        public string CatalogName { get; set; }
        public string SheetName { get; set; }
        public string ComponentName { get; set; }
    }

    /// <summary>
    /// Holds the sparse list of per-document differences from the default catalogs, and converts
    /// between that list and a tree of catalogs.
    /// </summary>
    public class HangerComponentCatalogSettings
    {

        public List<ComponentSettingsData> Settings { get; private set; }

        public HangerComponentCatalogSettings()
        {
            Settings = new List<ComponentSettingsData>();
        }

        /// <summary>
        /// Marker stored in SheetName meaning the whole catalog is disabled; a real sheet with this
        /// exact name would be confused with the marker.
        /// </summary>
        const string DisabledCatalogPlaceHolder = "DisabledCatalogPlaceHolder";
        /// <summary>
        /// Marker stored in ComponentName meaning the whole sheet is disabled; a component with
        /// this exact name would be read as the marker.
        /// </summary>
        const string DisabledSheetPlaceHolder = "DisabledSheetPlaceHolder";

        /// <summary>
        /// Rebuilds Settings from an edited tree by comparing it with the manager's defaults,
        /// leaving out everything that matches. Every catalog, sheet and component passed in needs
        /// a namesake in the defaults, because the default lookups below are dereferenced without
        /// null checks.
        /// </summary>
        internal void ExtractSettingsFromCatalogs(ObservableCollection<HangerComponentCatalog> catalogs)
        {
            // Old entries are dropped first, so the result reflects only the catalogs passed in.
            Settings.Clear();


            foreach ( HangerComponentCatalog catalog in catalogs)
            {
                HangerComponentCatalog defaultCatalog = HangerComponentCatalogManager.Instance.GetDefaultHangerComponentCatalogNamed(catalog.Name);

                // A disabled catalog adds one marker row, and its sheets and components are still
                // examined so their own differences are kept as well.
                if (!catalog.Enabled)
                {
                    Settings.Add(new ComponentSettingsData()
                    {
                        Enabled = false,
                        CatalogName = catalog.Name,
                        SheetName = DisabledCatalogPlaceHolder,
                    });
                }
                 

                foreach (HangerComponentSheet sheet in catalog.Sheets)
                {
                    HangerComponentSheet defaultSheet = defaultCatalog.GetHangerComponentSheetNamed( sheet.Name );

                    // Likewise, a disabled sheet adds a marker row, and its components are still
                    // compared.
                    if (!sheet.Enabled)
                    {
                        Settings.Add(new ComponentSettingsData()
                        {
                            Enabled = false,
                            CatalogName = catalog.Name,
                            SheetName = sheet.Name,
                            ComponentName = DisabledSheetPlaceHolder,
                        });
                    }

                    foreach (HangerComponent component in sheet.Components)
                    {
                        HangerComponent defaultComponent = defaultSheet.GetHangerComponentNamed(component.Name);
                        
                        // An enabled component equal to its default in cost, shop labor and field
                        // labor is skipped. The comparison is exact, so a default cost of 10
                        // against 10.0000001 still writes a row.
                        if (component.Enabled)
                        {
                            //Only add in settings for the non-default values
                            if (defaultComponent.Cost.Equals(component.Cost))
                            {
                                if ( defaultComponent.ShopLabor.Equals(component.ShopLabor))
                                {                                    
                                    if ( defaultComponent.FieldLabor.Equals(component.FieldLabor))
                                    {
                                        continue;
                                    }
                                }
                            }
                        }

                        // Reached for disabled components and for changed values. For example, a
                        // default cost of 10, an edited cost of 12.5 and unchanged labor give one
                        // row holding Enabled true, Cost 12.5 and both labor values.
                        Settings.Add(new ComponentSettingsData()
                        {
                            Enabled = component.Enabled,
                            Cost = component.Cost,
                            ShopLabor = component.ShopLabor,
                            FieldLabor = component.FieldLabor,
                            CatalogName = catalog.Name,
                            SheetName = sheet.Name,
                            ComponentName = component.Name,
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Returns the inner dictionary for a sheet name, creating and storing an empty one on
        /// first request so the caller can add to it directly.
        /// </summary>
        private Dictionary<string, ComponentSettingsData> GetSheetSettings(Dictionary<string, Dictionary<string, ComponentSettingsData>> catalogSettings, string sheetName)
        {
            if (!catalogSettings.ContainsKey(sheetName))
            {
                catalogSettings[sheetName] = new Dictionary<string, ComponentSettingsData>();
            }
            return catalogSettings[sheetName];
        }

        /// <summary>
        /// Writes stored overrides onto the given catalogs in place. With the reset flag,
        /// components that have no override are also put back to their default values and enabled.
        /// </summary>
        internal void ApplySettingsToCatalogs(ObservableCollection<HangerComponentCatalog> catalogs, bool resetToDefaultWhereOverrideDoesNotExist = false)
        {
            //Loop overall catalogs
            foreach (HangerComponentCatalog catalog in catalogs)
            {
                // Collects every row for this catalog, including the catalog marker, sheet markers
                // and component rows.
                var catalogSettings = Settings.Where(p => p.CatalogName == catalog.Name).ToList();

                // Without reset, a catalog with no rows is left exactly as it came in.
                if (!resetToDefaultWhereOverrideDoesNotExist && catalogSettings.Count == 0)
                {
                    continue;
                }

                //Disable the whole catalog
                if (catalogSettings.Any(p => p.SheetName == DisabledCatalogPlaceHolder))
                {
                    // Enabled is only ever set to false here; nothing in this method sets a
                    // catalog back to true, even in reset mode.
                    catalog.Enabled = false;
                }

                //Loop over all the sheets
                foreach (HangerComponentSheet sheet in catalog.Sheets)
                {
                    // The catalog marker row is not picked up here, because its SheetName holds
                    // the placeholder and not a sheet's name.
                    var sheetSettings = catalogSettings.Where(p => p.SheetName == sheet.Name).ToList();

                    // Without reset, a sheet with no rows is left as it is.
                    if (!resetToDefaultWhereOverrideDoesNotExist && sheetSettings.Count == 0)
                    {
                        continue;
                    }

                    //Disable the whole sheet
                    if (sheetSettings.Any(p => p.ComponentName == DisabledSheetPlaceHolder))
                    {
                        // The components of a disabled sheet are skipped, so their own rows are
                        // not applied to this tree, although those rows remain in Settings.
                        sheet.Enabled = false;
                        continue;
                    }

                    //Loop over all the components
                    foreach (HangerComponent component in sheet.Components)
                    {
                        // If several rows share this component's name, the first one wins.
                        ComponentSettingsData componentData = sheetSettings.FirstOrDefault(p => p.ComponentName == component.Name);
                        if (componentData != null)
                        {
                            // An override row replaces all four values, so its Cost and labor are
                            // used even for a disabled component.
                            component.Enabled = componentData.Enabled;
                            component.Cost = componentData.Cost;
                            component.ShopLabor = componentData.ShopLabor;
                            component.FieldLabor = componentData.FieldLabor;

                        }
                        else if (resetToDefaultWhereOverrideDoesNotExist)
                        {
                            // Defaults are read from the manager; a component missing there is
                            // left unchanged.
                            HangerComponent defaultComponent = HangerComponentCatalogManager.Instance.GetDefaultHangerComponent( catalog.Name, sheet.Name, component.Name );
                            if (defaultComponent != null)
                            {

                                // Reset always re-enables the component, since a disabled
                                // component would have had its own row.
                                component.Enabled = true;
                                component.Cost = defaultComponent.Cost;
                                component.ShopLabor = defaultComponent.ShopLabor;
                                component.FieldLabor = defaultComponent.FieldLabor;
                            }
                        }
                    }
                }
            }
        }

    }

    /// <summary>
    /// One worksheet of a catalog: a component type, its components and display flags. It tracks
    /// its owner catalog so that IsEffectivelyEnabled also follows the catalog's Enabled.
    /// </summary>
    public class HangerComponentSheet : INotifyPropertyChanged, IEnableable
    {
        [JsonIgnore]
        private HangerComponentCatalog _Catalog;

        /// <summary>
        /// The owner catalog, set by the catalog's loader and by cloning; the setter keeps this
        /// sheet subscribed to the owner's changes.
        /// </summary>
        internal HangerComponentCatalog Catalog
        {
            get
            {
                return _Catalog;
            }
            set
            {
                if (Catalog != value)
                {
                    _Catalog = value;
                    // Removing the handler before adding it keeps it from being registered twice
                    // on the same catalog.
                    _Catalog.PropertyChanged -= Catalog_PropertyChanged;
                    _Catalog.PropertyChanged += Catalog_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Only the catalog's Enabled affects this sheet, so other property names are ignored.
        /// </summary>
        private void Catalog_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(HangerComponentCatalog.Enabled))
            {
                OnPropertyChanged(nameof(IsEffectivelyEnabled));
            }
        }

        public string Name { get; set; }
        public HangerComponentType ComponentType { get; set; }

        private bool _Enabled;
        public bool Enabled
        {
            get
            {
                return _Enabled;
            }
            set
            {
                if (_Enabled != value)
                {
                    _Enabled = value;
                    OnPropertyChanged(nameof(Enabled));
                    // IsEffectivelyEnabled depends on this flag, so listeners are told that both
                    // changed.
                    OnPropertyChanged(nameof(IsEffectivelyEnabled));
                }
            }
        }
        private bool _Visible;
        public bool Visible
        {
            get
            {
                return _Visible;
            }
            set
            {
                if (_Visible != value)
                {
                    _Visible = value;
                    OnPropertyChanged(nameof(Visible));
                }
            }
        }

        /// <summary>
        /// True only when both the catalog and the sheet are enabled; Catalog must already be set.
        /// </summary>
        public bool IsEffectivelyEnabled
        {
            get
            {
                return Catalog.Enabled && Enabled;
            }
        }

        /// <summary>
        /// Rod, strut and cable are priced per foot; every other type is priced per piece.
        /// </summary>
        public string CostHeading
        {
            get
            {
                switch (ComponentType)
                {
                    case HangerComponentType.Rod:
                    case HangerComponentType.Strut:
                    case HangerComponentType.Cable:
                        return "Cost [$/ft]";
                    default:
                        return "Cost [$]";
                }
            }
        }
        /// <summary>
        /// The same three types are weighed per foot, and the rest per piece.
        /// </summary>
        public string WeightHeading
        {
            get
            {
                switch (ComponentType)
                {
                    case HangerComponentType.Rod:
                    case HangerComponentType.Strut:
                    case HangerComponentType.Cable:
                        return "Weight [lbs/ft]";
                    default:
                        return "Weight [lbs]";
                }
            }
        }

        /// <summary>
        /// Maps part number to URL and is filled on the first lookup from the types workbook; null
        /// means not yet loaded. MemberwiseClone copies the reference, so a sheet cloned after
        /// loading shares this map.
        /// </summary>
        [JsonIgnore] //DO NOT SAVE the ComponentURLs
        private Dictionary<string, Uri> ComponentURLs;

        /// <summary>
        /// True when any component has a non-empty rod diameter value; it is computed on each read
        /// and not serialized.
        /// </summary>
        [JsonIgnore] //DO NOT SAVE
        public bool ShowRodDiameter
        {
            get
            {
                return Components.Any(x => !string.IsNullOrEmpty(x.RodDiameterPropertyValue));
            }
        }
        /// <summary>
        /// Set to true when loading sheets of the two read-only catalogs.
        /// </summary>
        public bool IsReadOnly { get; set; }

        public ObservableCollection<HangerComponent> Components { get; private set; }

        public HangerComponentSheet()
        {
            Components = new ObservableCollection<HangerComponent>();
        }

        /// <summary>
        /// Copies the sheet shallowly, then deep-copies each component and points it at the new
        /// sheet. Catalog still refers to the original until the caller sets it, as
        /// HangerComponentCatalog.Clone does.
        /// </summary>
        public HangerComponentSheet Clone()
        {
            HangerComponentSheet sheet = MemberwiseClone() as HangerComponentSheet;

            List<HangerComponent> components = new List<HangerComponent>();
            foreach( var component in Components )
            {
                HangerComponent clone = component.Clone();
                clone.Sheet = sheet;
                components.Add(clone);
            }
            sheet.Components = new ObservableCollection<HangerComponent>(components);

            return sheet;
        }


        /// <summary>
        /// Exact match on the part number stored as Name; returns null when absent.
        /// </summary>
        public HangerComponent GetHangerComponentNamed(string name)
        {
            return this.Components.FirstOrDefault( x => x.Name == name);
        }

        /// <summary>
        /// Adds one component per row of the worksheet named after ComponentType, taking the
        /// workbook from the owning catalog.
        /// </summary>
        public void LoadFromResources()
        {
            EmbeddedResource source = Catalog.GetCatalogsResourceXLSX();
            // A sheet without a name, a catalog or a workbook loads nothing.
            if (!string.IsNullOrEmpty(Name) && Catalog != null && source != null)
            {
                foreach (Dictionary<string, object> dict in ExcelHelper.ExportSheetByName(source, ComponentType.ToString()))
                {
                    try
                    {
                        // These three columns are required; a missing key throws, and the catch
                        // skips only that row.
                        string partNumber = dict["Part Number"].ToString();
                        string description = dict["Description"].ToString();
                        string family = dict["Revit Family"].ToString();
                        // Weight stays 0 when neither weight column exists or the text does not
                        // parse, since TryParse writes 0 on failure.
                        double weight = 0;

                        if (dict.ContainsKey("Part Weight (lbs)"))
                        {
                            double.TryParse(dict["Part Weight (lbs)"].ToString(), out weight);
                            // The number stored is the Value read back after Units is switched
                            // from PoundsMass to Kilograms.
                            weight = new BradeLia.Maths.Units.Weight(weight, BradeLia.Maths.Units.BRADELIA_WeightUnits.PoundsMass) { Units = BradeLia.Maths.Units.BRADELIA_WeightUnits.Kilograms }.Value;
                        }
                        else if (dict.ContainsKey("Part Weight (lbs/ft)"))
                        {
                            double.TryParse(dict["Part Weight (lbs/ft)"].ToString(), out weight); 
                            // The per-foot column goes through the same mass conversion, so the
                            // stored number is per foot in the Kilograms unit.
                            weight = new BradeLia.Maths.Units.Weight(weight, BradeLia.Maths.Units.BRADELIA_WeightUnits.PoundsMass) { Units = BradeLia.Maths.Units.BRADELIA_WeightUnits.Kilograms }.Value;
                        }

                        double cost = 0;
                        if (dict.ContainsKey(ParameterName.Cost))
                        {
                            string tmp = dict[ParameterName.Cost].ToString();
                            if (!string.IsNullOrEmpty(tmp))
                            {
                                // The dollar sign is stripped before parsing with the current
                                // culture, so "$12.50" becomes 12.5; text that still fails to
                                // parse leaves cost at 0.
                                double.TryParse( tmp.Replace("$", ""), out cost);
                            }
                        }
                        // Rows without a part number, and later rows repeating one already loaded,
                        // are ignored, so the first row for a part number wins.
                        if (!string.IsNullOrEmpty(partNumber) && (this.Components.FirstOrDefault(x => x.Name == partNumber) == null))
                        {
                            HangerComponent component = new HangerComponent()
                            {
                                Sheet = this,
                                Enabled = true,
                                Name = partNumber,
                                Description = description,
                                Family = family,
                                ComponentType = this.ComponentType,
                                Weight = weight,
                                Cost = cost,
                                ShopLabor = 0,
                                FieldLabor = 0,
                            };

                            // Every other column, including Revit Family, is also kept on the
                            // component as a raw property value.
                            foreach (KeyValuePair<string,object> kvp in dict)
                            {
                                if (kvp.Key != "Part Number" && 
                                    kvp.Key != "Description" &&
                                    kvp.Key != "Part Weight (lbs)" &&
                                    kvp.Key != "Part Weight (lbs/ft)" &&
                                    kvp.Key != ParameterName.Cost)
                                {
                                    // A null cell value throws here, and the catch drops the whole
                                    // row because the component is added only afterwards.
                                    component.SetRawPropertyValue( kvp.Key, kvp.Value.ToString() );
                                }
                            }
                            this.Components.Add(component);
                        }
                    }
                    catch (Exception e)
                    {
                        BradeLia.Logging.Log.Instance.Error(e);
                    }

                }
            }
        }

        /// <summary>
        /// Builds the map once per sheet. The map is created before reading, so a missing or
        /// unreadable workbook still counts as loaded and is not retried.
        /// </summary>
        private void LoadURLsFromTypesResource()
        {

            if (ComponentURLs == null)
            {
                ComponentURLs = new Dictionary<string, Uri>();

                if (!string.IsNullOrEmpty(Name) && Catalog != null && Catalog.GetTypesResourceXLSX() != null)
                {                    
                    foreach (Dictionary<string, object> dict in ExcelHelper.ExportSheetByName(Catalog.GetTypesResourceXLSX(), ComponentType.ToString()))
                    {
                        try
                        {
                            string partNumber = dict.ContainsKey("Part Number") ? dict["Part Number"].ToString() : null;
                            string url = dict.ContainsKey("URL") ? dict["URL"].ToString() : null;

                            if (!string.IsNullOrEmpty(partNumber) && !string.IsNullOrEmpty(url))
                            {
                                // A repeated part number overwrites the earlier URL; text that is
                                // not a valid absolute URI throws, and that row is logged and
                                // skipped.
                                ComponentURLs[partNumber] = new Uri(url);
                            }
                        }
                        catch (Exception e)
                        {
                            BradeLia.Logging.Log.Instance.Error(e);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Loads the map on first use, then returns the URL for the component's Name, or null for a
        /// null component or an unknown part number.
        /// </summary>
        public Uri LookupComponentURL(HangerComponent hangerComponent)
        {
            if (ComponentURLs == null)
            {
                LoadURLsFromTypesResource();
            }

            if (hangerComponent != null && ComponentURLs != null && ComponentURLs.ContainsKey(hangerComponent.Name))
            {
                return ComponentURLs[hangerComponent.Name];
            }
            return null;
        }
        /// <summary>
        /// Raised only through OnSetComponentDisabledCancelled; nothing in this class calls that
        /// method itself.
        /// </summary>
        public event EventHandler SetComponentDisabledCancelled;
        internal void OnSetComponentDisabledCancelled()
        {
            SetComponentDisabledCancelled?.Invoke(this, new EventArgs());
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
