using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows;
using Visibility = System.Windows.Visibility;
using MelleVik.HELPERS.Reports.Models;
using MelleVik.MepSystems;
using Autodesk.Revit.DB;
using System.Windows.Input;

namespace MelleVik.HELPERS.ViewModels
{
    /// <summary>
    /// View model for editing the hanger component rules of each system.
    /// </summary>
    class SystemComponentRulesVM : INotifyPropertyChanged
    {
        const string AutomaticString = "Automatic";

        private ObservableCollection<HangerComponentCatalog> _catalogs;
        private ObservableCollection<SystemMapping> _ductSystemMappings;
        private ObservableCollection<SystemMapping> _pipeSystemMappings;
        private IEnumerable<RodDiameterItem> _rodDiameterItems;
        private IEnumerable<StrapItem> _strapItems;
        private SystemComponentRuleRow _selectedRow;

        /// <summary>
        /// Construct the view model.
        /// </summary>
        /// <param name="systemComponentRules">The rules to be presented by this view.</param>
        /// <param name="catalogs">The component catalogs that are to be used to populate the drop-down lists used by this view.</param>
        public SystemComponentRulesVM
        (
            SystemComponentRules systemComponentRules,
            List<MechanicalSystemFamily> mechanicalSystemFamilies,
            ObservableCollection<HangerComponentCatalog> catalogs,
            ObservableCollection<SystemMapping> ductSystemMappings,
            ObservableCollection<SystemMapping> pipeSystemMappings
        )
        {
            _catalogs = catalogs;
            // The catalogue events are hooked before any row reads the cached lists, so a change
            // made afterwards clears them.
            InitializeCatalogEvents(catalogs);

            _ductSystemMappings = ductSystemMappings;
            _pipeSystemMappings = pipeSystemMappings;

            // MechanicalSystemFamilies must be set before BuildRows, because each row's
            // constructor looks up its service in this list.
            MechanicalSystemFamilies = from x in mechanicalSystemFamilies
                            orderby x.Name
                            select x;

            Rows = new ObservableCollection<SystemComponentRuleRow>();

            NewRuleCommand = new AddComponentRuleCommand(this);
            RemoveRuleCommand = new RemoveComponentRuleCommand(this);

            SelectedRow = null;

            // Rows are built last because each row reads the parent's families, strap items and
            // rod items while it is being constructed.
            BuildRows(systemComponentRules);
        }

        /// <summary>
        /// Builds the sorted rows from the given rules.
        /// </summary>
        void BuildRows(SystemComponentRules systemComponentRules)
        {
            List<SystemComponentRuleRow> rows = new List<SystemComponentRuleRow>();

            // Create a new SystemComponentRuleRow for each SystemComponentRule that has a service name
            foreach (SystemComponentRule rule in systemComponentRules.Rules)
            {
                // Rules with no service name are dropped here, and GetRules drops them again on
                // the way out.
                if (!String.IsNullOrEmpty(rule.ServiceName))
                {
                    // The row edits a clone, so the caller's rules are left untouched until
                    // GetRules is used to read the edited copies back.
                    SystemComponentRuleRow row = new SystemComponentRuleRow(this, rule.Clone());
                    rows.Add(row);
                }
            }

            // Sort the rows by system type, service name and size range.
            rows.Sort(delegate (SystemComponentRuleRow a, SystemComponentRuleRow b)
                {
                    int result;
                    // A row with no system type sorts as an empty string, so it comes before every
                    // named type.
                    result = (a.SelectedSystemTypeItem?.DisplayName ?? string.Empty).CompareTo(b.SelectedSystemTypeItem?.DisplayName ?? string.Empty);
                    if (result == 0)
                    {
                        // ServiceName is non-null here, because rows without a service name were
                        // filtered out above.
                        result = a.ServiceName.CompareTo(b.ServiceName);
                        if (result == 0)
                        {
                            result = a.MinimumSize.CompareTo(b.MinimumSize);
                            if (result == 0)
                                result = a.MaximumSize.CompareTo(b.MaximumSize);
                        }
                    }

                    return result;
                });

            // Finally, place everything in its correct place.
            rows.ForEach(x => Rows.Add(x));
        }

        /// <summary>
        /// Gets all of the rules from the Rows collection.
        /// </summary>
        /// <returns>The rule property of each rule row in the Rows collection that has a service name.</returns>
        internal IEnumerable<SystemComponentRule> GetRules()
        {
            // Rows added by the new-rule command stay without a service name until one is chosen,
            // and until then they are left out of the returned rules.
            return (from x in Rows select x.Rule).Where(x => !String.IsNullOrEmpty(x.ServiceName));
        }

        /// <summary>
        /// The rod diameters that should be avaialble to the drop-down list.  Note that we are enumerating the
        /// entire catalog hierarchy to get this so we cache it.
        /// </summary>
        public IEnumerable<RodDiameterItem> RodDiameterItems
        {
            get
            {
                if (_rodDiameterItems == null)
                {
                    // The list is built lazily on first read. After that the cached list is
                    // returned until a catalogue event clears it.
                    _rodDiameterItems = GetEnabledRodDiameterItems();
                }

                return _rodDiameterItems;
            }
        }

        /// <summary>
        /// The strap specifications that should be avaialble to the drop-down list.  Note that we are enumerating the
        /// entire catalog hierarchy to get this so we cache it.
        /// </summary>
        public IEnumerable<StrapItem> StrapItems
        {
            get
            {
                if (_strapItems == null)
                {
                    _strapItems = GetEnabledStrapItems();
                }

                return _strapItems;
            }
        }

        /// <summary>
        /// The service names that are to be presented to the user for adding a new row.
        /// </summary>
        public IEnumerable<MechanicalSystemFamily> MechanicalSystemFamilies { get; private set; }

        /// <summary>
        /// Gets command for adding a new rule.
        /// </summary>
        public ICommand NewRuleCommand { get; private set; }

        /// <summary>
        /// Gets command for removing the selected rule.
        /// </summary>
        public ICommand RemoveRuleCommand { get; private set; }

        /// <summary>
        /// A collection of SystemComponentRuleRow instances each of which is a view model
        /// that represents a hanger component rule.
        /// </summary>
        public ObservableCollection<SystemComponentRuleRow> Rows { get; private set; }

        /// <summary>
        /// Gets or sets the selected row.
        /// </summary>
        /// <value>
        /// The selected row.
        /// </value>
        public SystemComponentRuleRow SelectedRow
        {
            get
            {
                return _selectedRow;
            }

            set
            {
                if (_selectedRow != value)
                {
                    _selectedRow = value;
                    OnPropertyChanged("SelectedRow");
                }
            }
        }

        /// <summary>
        /// Gets all of the enabled rod diameters found in the catalogs.
        /// </summary>
        private IEnumerable<RodDiameterItem> GetEnabledRodDiameterItems()
        {
            List<RodDiameterItem> items = new List<RodDiameterItem>();
            // The Automatic entry comes first and has a null Value, so a rule whose RodDiameter is
            // null selects it.
            items.Add(new RodDiameterItem() { Value = null, Name = AutomaticString });
            foreach (var rod in (from rod in _catalogs.SelectMany(x => x.Sheets.Where(s => (s.ComponentType == HangerComponentType.Rod || s.ComponentType == HangerComponentType.RodStiffened) && s.IsEffectivelyEnabled)).SelectMany(x => x.Components)
                                 where rod.Enabled
                                 orderby rod.GetPropertyAsDouble(PropertyNameType.Diameter)
                                 select rod))
            {
                double diameter = rod.GetPropertyAsDouble(PropertyNameType.Diameter);

                // Several catalogues can list the same diameter. Because the query is sorted
                // ascending, the first copy is kept and the list stays in ascending order with no
                // duplicates.
                if (!items.Any(x => x.Value == diameter))
                {
                    // The "n3" format always shows three decimals, so a 0.5 diameter is listed as
                    // "0.500" and 0.375 as "0.375".
                    items.Add(new RodDiameterItem() { Value = diameter, Name = diameter.ToString("n3") });
                }
            }

            return items;
        }

        /// <summary>
        /// Gets all of the enabled straps found in the catalogs.
        /// </summary>
        private IEnumerable<StrapItem> GetEnabledStrapItems()
        {
            List<StrapItem> items = new List<StrapItem>();

            // There are two Automatic entries, one per strap shape, so FilteredStrapItems always
            // has an Automatic choice whatever the rule's shape. Their Gauge and Width stay null.
            items.Add(new StrapItem() { IsRoundedStrap = false, Name = AutomaticString });
            items.Add(new StrapItem() { IsRoundedStrap = true, Name = AutomaticString });

            foreach (var strap in (from strap in _catalogs.SelectMany(x => x.Sheets.Where(s => (s.ComponentType == HangerComponentType.RoundHangerStrap || s.ComponentType == HangerComponentType.Strap) && s.IsEffectivelyEnabled)).SelectMany(x => x.Components)
                                   where strap.Enabled
                                   orderby strap.GetPropertyAsDouble(PropertyNameType.Gauge), strap.GetPropertyAsDouble(PropertyNameType.Width)
                                   select strap))
            {
                double gauge = strap.GetPropertyAsDouble(PropertyNameType.Gauge);
                double width = strap.GetPropertyAsDouble(PropertyNameType.Width);

                if (!items.Any(x => x.Gauge == gauge && x.Width == width))
                {
                    // A negative width marks a rounded strap, which is then named by gauge only,
                    // for example "12 gauge". A flat strap of width 1 and gauge 12 is named
                    // "1.000" 12 gauge". Entries are made unique by the gauge and width pair.
                    items.Add(new StrapItem() { Gauge = gauge, IsRoundedStrap = width < 0.0, Name = width < 0.0 ? String.Format("{0} gauge", gauge) : String.Format("{0:n3}\" {1} gauge", width, gauge), Width = width });
                }
            }

            return items;
        }

        /// <summary>
        /// Subscribes to the change notifications of the catalogs holding rods, their sheets and components
        /// so that the cached items can be rebuilt when something is enabled or disabled.
        /// </summary>
        /// <param name="catalogs">The catalogs to watch.</param>
        void InitializeCatalogEvents(ObservableCollection<HangerComponentCatalog> catalogs)
        {
            // Only catalogues that contain a rod sheet are watched. Changes in catalogues holding
            // only straps therefore do not clear either cache.
            foreach (var cat in catalogs.Where(x => x.Sheets.Any(s => s.ComponentType == HangerComponentType.Rod || s.ComponentType == HangerComponentType.RodStiffened)))
            {
                // Removing the handler before adding it means a repeated call never subscribes the
                // same handler twice.
                cat.PropertyChanged -= OnCatalogPropertyChanged;
                cat.PropertyChanged += OnCatalogPropertyChanged;

                foreach (var sheet in cat.Sheets)
                {
                    sheet.PropertyChanged -= OnSheetPropertyChanged;
                    sheet.PropertyChanged += OnSheetPropertyChanged;

                    foreach (var comp in sheet.Components)
                    {
                        comp.PropertyChanged -= OnComponentPropertyChanged;
                        comp.PropertyChanged += OnComponentPropertyChanged;
                    }

                }
            }
        }

        /// <summary>
        /// Clears the cached rod and strap items when a catalog is enabled or disabled.
        /// </summary>
        void OnCatalogPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Enabled")
            {
                // This only drops the cache. The next read of RodDiameterItems or StrapItems
                // rebuilds it, and no PropertyChanged event is raised for those lists here.
                _rodDiameterItems = null;
                _strapItems = null;
            }
        }

        /// <summary>
        /// Clears the cached rod and strap items when a component is enabled or disabled.
        /// </summary>
        void OnComponentPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Enabled")
            {
                _rodDiameterItems = null;
                _strapItems = null;
            }
        }

        /// <summary>
        /// Clears the cached rod items when a sheet is enabled or disabled.
        /// </summary>
        void OnSheetPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Enabled")
            {
                _rodDiameterItems = null;
            }
        }

        #region INotifyPropertyChanged implementation

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises the System.ComponentModel.INotifyPropertyChanged.PropertyChanged event.
        /// </summary>
        /// <param name="propertyName">The name of the changed property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion

        public class AddComponentRuleCommand : ICommand
        {
            private SystemComponentRulesVM parent;
            /// <summary>
            /// This flag is never changed, so adding a rule is always allowed.
            /// </summary>
            private bool canExecute = true;

            public AddComponentRuleCommand(SystemComponentRulesVM parent)
            {
                this.parent = parent;
            }

            #region ICommand Members

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter)
            {
                return canExecute;
            }

            public void Execute(object parameter)
            {
                // A new rule starts with no service name, so it has no system types. It is
                // appended at the end of Rows rather than sorted in.
                var rule = new SystemComponentRule();
                SystemComponentRuleRow row = new SystemComponentRuleRow(parent, rule);
                parent.Rows.Add(row);
            }
            #endregion
        }

        public class RemoveComponentRuleCommand : ICommand
        {
            private SystemComponentRulesVM parent;

            public RemoveComponentRuleCommand(SystemComponentRulesVM parent)
            {
                this.parent = parent;
                parent.PropertyChanged += Parent_PropertyChanged;
            }

            private void Parent_PropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == "SelectedRow")
                {
                    // Re-querying CanExecute on every selection change keeps the remove button
                    // disabled while nothing is selected.
                    CanExecuteChanged?.Invoke(this, new EventArgs());
                }
            }

            #region ICommand Members

            public event EventHandler CanExecuteChanged;

            public bool CanExecute(object parameter)
            {
                return parent.SelectedRow != null;
            }

            public void Execute(object parameter)
            {
                // The selection is cleared after removal, which also raises CanExecuteChanged
                // through the parent's PropertyChanged.
                parent.Rows.Remove(parent.SelectedRow);
                parent.SelectedRow = null;
            }
            #endregion
        }

        /// <summary>
        /// Table row level view model.
        /// </summary>
        public class SystemComponentRuleRow : INotifyPropertyChanged
        {
            private SystemComponentRulesVM _parent;
            private SystemComponentRule _rule;
            private SystemTypeItem _selectedSystemTypeItem;
            private StrapItem _selectedStrapItem;
            private RodDiameterItem _selectedRodDiameterItem;
            private List<KeyValuePair<ComponentSizeConditionOperator, string>> sizeOperatorList = new List<KeyValuePair<ComponentSizeConditionOperator, string>>()
            {
                new KeyValuePair<ComponentSizeConditionOperator, string>(ComponentSizeConditionOperator.None, "None"),
                new KeyValuePair<ComponentSizeConditionOperator, string>(ComponentSizeConditionOperator.GreaterThan, ">"),
                new KeyValuePair<ComponentSizeConditionOperator, string>(ComponentSizeConditionOperator.GreaterThanOrEqualTo, ">="),
                new KeyValuePair<ComponentSizeConditionOperator, string>(ComponentSizeConditionOperator.LessThan, "<"),
                new KeyValuePair<ComponentSizeConditionOperator, string>(ComponentSizeConditionOperator.LessThanOrEqualTo, "<=")
            };

            /// <summary>
            /// Construct a view model for the given rule and parent.
            /// </summary>
            /// <param name="parent">The parent view model against which selections are made.</param>
            /// <param name="rule">The rule for which this model is being constructed.</param>
            public SystemComponentRuleRow(SystemComponentRulesVM parent, SystemComponentRule rule)
            {
                _parent = parent;
                _rule = rule;

                // This must run before GetSystemTypeItem, which searches SystemTypeItems.
                SystemTypeItems = GetSystemTypesForMechanicalSystem();

                // The field is set directly, so the setter's write-back to the rule is skipped. If
                // the service is unknown, the item list is empty and the selection is null.
                _selectedSystemTypeItem = GetSystemTypeItem(rule.ServiceName, rule.ComponentShape);

                // This picks the strap or rod item matching the stored rule, falling back to the
                // Automatic entry.
                UpdateSelectionsForUseStrapSetting();
            }

            /// <summary>
            /// Gets the straps that match the shape of the rule's component.
            /// </summary>
            public IEnumerable<StrapItem> FilteredStrapItems
            {
                get
                {
                    // Rules for round components offer only rounded straps. Every other shape,
                    // including a null one, offers only flat straps.
                    return _parent.StrapItems.Where(x => _rule.ComponentShape == "Round" ? x.IsRoundedStrap : !x.IsRoundedStrap);
                }
            }

            /// <summary>
            /// Gets or sets whether clamps should be included as an option.
            /// </summary>
            public bool AllowClamp
            {
                get { return _rule.HangerComponentTypes.Contains(HangerComponentType.Clamp); }
                set
                {
                    SetHangerComponentType(HangerComponentType.Clamp, value);
                    OnPropertyChanged("AllowClamp");
                }
            }

            /// <summary>
            /// Gets a value indicating whether editing of <see cref="AllowClamp"/> is allowed.
            /// </summary>
            /// <value>
            ///   <c>true</c> if enabled allow clamp; otherwise, <c>false</c>.
            /// </value>
            public bool IsEnabledAllowClamp
            {
                get
                {
                    // Clamps can be edited only for electrical services or piping, and never while
                    // a trapeze is forced or a strap is used.
                    return !_rule.ForceTrapeze && !_rule.UseStrap &&
                        (SelectedSystemTypeItem?.ServiceName == "Electrical" ||
                        SelectedSystemTypeItem?.SystemType == "Piping");
                       
                }
            }

            /// <summary>
            /// Gets or sets whether clevises should be included as an option.
            /// </summary>
            public bool AllowClevis
            {
                get { return _rule.HangerComponentTypes.Contains(HangerComponentType.Clevis); }
                set
                {
                    SetHangerComponentType(HangerComponentType.Clevis, value);
                    OnPropertyChanged("AllowClevis");
                }
            }

            /// <summary>
            /// Gets a value indicating whether editing of <see cref="AllowClevis"/> is allowed.
            /// </summary>
            /// <value>
            ///   <c>true</c> if enabled allow clevis; otherwise, <c>false</c>.
            /// </value>
            public bool IsEnabledAllowClevis
            {
                get
                {
                    // Clevis editing is allowed for anything that is neither electrical nor duct.
                    // With no system type selected, both comparisons are true.
                    return !_rule.ForceTrapeze && !_rule.UseStrap &&
                        (SelectedSystemTypeItem?.ServiceName != "Electrical" &&
                        SelectedSystemTypeItem?.SystemType != "Duct");
                }
            }

            /// <summary> 
            /// Gets or sets whether roller clevises should be included as an option.
            /// </summary>
            public bool AllowRollerClevis
            {
                get { return _rule.HangerComponentTypes.Contains(HangerComponentType.RollerClevis); }
                set
                {
                    SetHangerComponentType(HangerComponentType.RollerClevis, value);
                    OnPropertyChanged("AllowRollerClevis");
                }
            }

            /// <summary>
            /// Gets a value indicating whether editing of <see cref="AllowRollerClevis"/> is allowed.
            /// </summary>
            /// <value>
            ///   <c>true</c> if enabled allow roller clevis; otherwise, <c>false</c>.
            /// </value>
            public bool IsEnabledAllowRollerClevis
            {
                get
                {
                    return !_rule.ForceTrapeze && !_rule.UseStrap &&
                        (SelectedSystemTypeItem?.ServiceName != "Electrical" &&
                        SelectedSystemTypeItem?.SystemType != "Duct");
                }
            }

            /// <summary> 
            /// Gets or sets whether teardrops should be included as an option.
            /// </summary>
            public bool AllowTeardrop
            {
                get { return _rule.HangerComponentTypes.Contains(HangerComponentType.Teardrop); }
                set
                {
                    SetHangerComponentType(HangerComponentType.Teardrop, value);
                    OnPropertyChanged("AllowTeardrop");
                }
            }

            /// <summary>
            /// Gets a value indicating whether editing of <see cref="AllowTeardrop"/> is allowed.
            /// </summary>
            /// <value>
            ///   <c>true</c> if enabled allow teardrop; otherwise, <c>false</c>.
            /// </value>
            public bool IsEnabledAllowTeardrop
            {
                get
                {
                    // Teardrops are limited to round ducts and piping.
                    return !_rule.ForceTrapeze && !_rule.UseStrap &&
                        (SelectedSystemTypeItem?.SystemType == "Duct" && SelectedSystemTypeItem?.ComponentShape == "Round" ||
                        SelectedSystemTypeItem?.SystemType == "Piping");
                }
            }

            /// <summary> 
            /// Gets or sets whether two piece clamps should be used for round ducts.
            /// </summary>
            public bool AllowTwoPieceClamp
            {
                get { return _rule.HangerComponentTypes.Contains(HangerComponentType.TwoPieceClamp); }
                set
                {
                    SetHangerComponentType(HangerComponentType.TwoPieceClamp, value);
                    OnPropertyChanged("AllowTwoPieceClamp");
                }
            }

            /// <summary>
            /// Gets a value indicating whether editing of <see cref="AllowTwoPieceClamp"/> is allowed.
            /// </summary>
            /// <value>
            ///   <c>true</c> if enabled allow two piece clamp; otherwise, <c>false</c>.
            /// </value>
            public bool IsEnabledAllowTwoPieceClamp
            {
                get
                {
                    // Two-piece clamps apply only to round ducts.
                    return !_rule.ForceTrapeze && !_rule.UseStrap &&
                        (SelectedSystemTypeItem?.SystemType == "Duct" && SelectedSystemTypeItem?.ComponentShape == "Round");
                }
            }

            /// <summary>
            /// Gets a value indicating whether editing of <see cref="UseStrap"/> is allowed.
            /// </summary>
            /// <value>
            ///   <c>true</c> if enabled use strap; otherwise, <c>false</c>.
            /// </value>
            public bool IsEnabledUseStrap
            {
                get
                {
                    // Because && binds tighter than ||, piping passes this test even while
                    // ForceTrapeze is set. Ducts pass only when they are rectangular or round and
                    // no trapeze is forced.
                    return !_rule.ForceTrapeze &&
                        SelectedSystemTypeItem?.SystemType == "Duct" &&
                        (
                        SelectedSystemTypeItem?.ComponentShape == "Rectangular" ||
                        SelectedSystemTypeItem?.ComponentShape == "Round") ||
                        SelectedSystemTypeItem?.SystemType == "Piping";
                }
            }

            /// <summary>
            /// Gets or sets whether straps should be used to suspend the item instead.
            /// </summary>
            public bool UseStrap
            {
                get { return _rule.UseStrap; }
                set
                {
                    if (_rule.UseStrap != value)
                    {
                        _rule.UseStrap = value;
                        // The flags are cleared through their properties so that each checkbox
                        // receives its own change notification.
                        if (value)
                        {
                            // Can't have any hanger components when using a strap so clear them all.
                            AllowClamp = false;
                            AllowClevis = false;
                            AllowRollerClevis = false;
                            AllowTeardrop = false;
                            AllowTwoPieceClamp = false;
                        }

                        // Switching between strap and rod replaces one selection with the other,
                        // so the selection for the mode not in use becomes null.
                        UpdateSelectionsForUseStrapSetting();

                        OnPropertyChanged("UseStrap");
                        OnPropertyChanged("IsEnabledStrapProperties");
                        OnPropertyChanged("IsEnabledUsesRodDiameter");

                        OnPropertyChanged("IsEnabledAllowClamp");
                        OnPropertyChanged("IsEnabledAllowClevis");
                        OnPropertyChanged("IsEnabledAllowRollerClevis");
                        OnPropertyChanged("IsEnabledAllowTeardrop");
                        OnPropertyChanged("IsEnabledAllowTwoPieceClamp");
                    }
                }
            }

            /// <summary>
            /// Gets a value indicating whether the strap properties can be edited.
            /// </summary>
            public bool IsEnabledStrapProperties
            {
                // This requires both that the service allows straps and that the rule uses one.
                get { return IsEnabledUseStrap && _rule.UseStrap; }
            }

            /// <summary>
            /// Gets a value indicating whether the rod diameter can be edited.
            /// </summary>
            public bool IsEnabledUsesRodDiameter
            {
                get { return !UseStrap; }
            }

            /// <summary>
            /// Gets or sets whether it is requried to use a trapeze to suspen any items that
            /// would otherwise just use individual hangers for each item.
            /// </summary>
            public bool ForceTrapeze
            {
                get { return _rule.ForceTrapeze; }
                set
                {
                    if (_rule.ForceTrapeze != value)
                    {
                        _rule.ForceTrapeze = value;
                        // Both the component flags and the strap are cleared so that a forced
                        // trapeze is the only suspension the rule carries.
                        if (value)
                        {
                            // Can't have any hanger components or using a strap if we are to force the use of a trapeze so clear them all.
                            AllowClamp = false;
                            AllowClevis = false;
                            AllowRollerClevis = false;
                            AllowTeardrop = false;
                            AllowTwoPieceClamp = false;

                            // This reaches the UseStrap setter's body only when a strap was in
                            // use. That also resets the selections to the rod side.
                            UseStrap = false;
                            // A null strap item writes null gauge and width back to the rule.
                            SelectedStrapItem = null;
                        }

                        OnPropertyChanged("ForceTrapeze");
                        OnPropertyChanged("IsEnabledUseStrap");
                        OnPropertyChanged("IsEnabledStrapProperties");

                        CallOnPropertyChangedForAllIsEnabledColumns();
                    }
                }
            }

            /// <summary>
            /// Gets or sets the name of the service that these selections should apply to.
            /// </summary>
            public string ServiceName
            {
                get { return _rule.ServiceName; }
                set
                {
                    if (_rule.ServiceName != value)
                    {
                        _rule.ServiceName = value;

                        // The old shape is dropped because it may not exist for the new service.
                        // GetSystemTypeItem then falls back to the first system type.
                        _rule.ComponentShape = null;

                        OnPropertyChanged("ServiceName");

                        SystemTypeItems = GetSystemTypesForMechanicalSystem();

                        OnPropertyChanged("SystemTypeItems");

                        // Setting the selection through the property writes the service and shape
                        // back to the rule and refreshes the enabled states.
                        SelectedSystemTypeItem = GetSystemTypeItem(_rule.ServiceName, _rule.ComponentShape);
                    }
                }
            }

            /// <summary>
            /// Gets or sets the selected system type that this rule applies to.
            /// </summary>
            public SystemTypeItem SelectedSystemTypeItem
            {
                get { return _selectedSystemTypeItem; }
                set
                {
                    if (_selectedSystemTypeItem != value)
                    {
                        _selectedSystemTypeItem = value;
                        // The chosen item is the source of both the service name and the shape
                        // stored in the rule.
                        if (value != null)
                        {
                            _rule.ServiceName = value.ServiceName;
                            _rule.ComponentShape = value.ComponentShape;
                        }
                        OnPropertyChanged("SelectedSystemTypeItem");

                        // The shape decides between rounded and flat straps, so the strap list
                        // must be re-read.
                        OnPropertyChanged("FilteredStrapItems");

                        CallOnPropertyChangedForAllIsEnabledColumns();
                    }
                }
            }

            /// <summary>
            /// Gets or sets the selected strap that should be used for this rule.
            /// </summary>
            public StrapItem SelectedStrapItem
            {
                get { return _selectedStrapItem; }
                set
                {
                    if (_selectedStrapItem != value)
                    {
                        _selectedStrapItem = value;
                        if (value != null)
                        {
                            // The rule stores the raw gauge and width. Automatic items carry
                            // nulls, so choosing Automatic clears both values.
                            _rule.StrapGauge = value.Gauge;
                            _rule.StrapWidth = value.Width;
                        }
                        else
                        {
                            _rule.StrapGauge = null;
                            _rule.StrapWidth = null;
                        }
                        OnPropertyChanged("SelectedStrapItem");
                    }
                }
            }

            /// <summary>
            /// Gets the size operators with their display texts.
            /// </summary>
            public List<KeyValuePair<ComponentSizeConditionOperator, string>>  SizeOperatorList
            {
                get { return sizeOperatorList; }
            }

            /// <summary>
            /// Gets or sets the maximum size operator.
            /// </summary>
            public ComponentSizeConditionOperator MaximumSizeOperator
            {
                get
                {
                    return _rule.ComponentSizeCondition.MaximumTradeSizeOperator;
                }
                set
                {
                    if (_rule.ComponentSizeCondition.MaximumTradeSizeOperator != value)
                    {
                        _rule.ComponentSizeCondition.MaximumTradeSizeOperator = value;

                        OnPropertyChanged("MaximumSizeOperator");
                        OnPropertyChanged("MaximumSizeVisibility");
                        OnPropertyChanged("MaximumSizeLabel");
                    }
                }
            }

            /// <summary>
            /// Gets or sets the maximum trade size.
            /// </summary>
            public double MaximumSize
            {
                get { return _rule.ComponentSizeCondition.MaximumTradeSize; }
                set
                {
                    if (_rule.ComponentSizeCondition.MaximumTradeSize != value)
                    {
                        _rule.ComponentSizeCondition.MaximumTradeSize = value;
                        OnPropertyChanged("MaximumSize");
                        OnPropertyChanged("MaximumSizeLabel");
                    }
                }
            }

            /// <summary>
            /// Gets the label of the maximum size condition.
            /// </summary>
            public string MaximumSizeLabel
            {
                get { return GetSizeLabel(_rule.ComponentSizeCondition.MaximumTradeSizeOperator, _rule.ComponentSizeCondition.MaximumTradeSize); }
            }

            /// <summary>
            /// Gets the visibility of maximum size fields.
            /// </summary>
            public Visibility MaximumSizeVisibility
            {
                get
                {
                    switch (_rule.ComponentSizeCondition.MaximumTradeSizeOperator)
                    {
                        case ComponentSizeConditionOperator.None:
                            // Hidden keeps the column's layout space, unlike Collapsed, so rows
                            // stay aligned when no operator is chosen.
                            return System.Windows.Visibility.Hidden;

                        default:
                            return System.Windows.Visibility.Visible;
                    }
                }
            }

            /// <summary>
            /// Gets or sets the minimum trade size operator.
            /// </summary>
            public ComponentSizeConditionOperator MinimumSizeOperator
            {
                get
                {
                    return _rule.ComponentSizeCondition.MinimumTradeSizeOperator;
                }
                set
                {
                    if (_rule.ComponentSizeCondition.MinimumTradeSizeOperator != value)
                    {
                        _rule.ComponentSizeCondition.MinimumTradeSizeOperator = value;

                        OnPropertyChanged("MinimumSizeOperator");
                        OnPropertyChanged("MinimumSizeVisibility");
                        OnPropertyChanged("MinimumSizeLabel");
                    }
                }
            }

            /// <summary>
            /// Gets or sets the minimum trade size.
            /// </summary>
            public double MinimumSize
            {
                get { return _rule.ComponentSizeCondition.MinimumTradeSize; }
                set
                {
                    if (_rule.ComponentSizeCondition.MinimumTradeSize != value)
                    {
                        _rule.ComponentSizeCondition.MinimumTradeSize = value;
                        OnPropertyChanged("MinimumSize");
                        OnPropertyChanged("MinimumSizeLabel");
                    }
                }
            }

            /// <summary>
            /// Gets the label of the minimum size condition.
            /// </summary>
            public string MinimumSizeLabel
            {
                get { return GetSizeLabel(_rule.ComponentSizeCondition.MinimumTradeSizeOperator, _rule.ComponentSizeCondition.MinimumTradeSize); }
            }

            /// <summary>
            /// Gets the visibility of minimum size fields.
            /// </summary>
            public Visibility MinimumSizeVisibility
            {
                get
                {
                    switch (_rule.ComponentSizeCondition.MinimumTradeSizeOperator)
                    {
                        case ComponentSizeConditionOperator.None:
                            return System.Windows.Visibility.Hidden;

                        default:
                            return System.Windows.Visibility.Visible;
                    }
                }
            }

            /// <summary>
            /// Gets or sets the selected diameter of hanger rods that should be used for this rule.
            /// </summary>
            public RodDiameterItem SelectedRodDiameterItem
            {
                get { return _selectedRodDiameterItem; }
                set
                {
                    if (_selectedRodDiameterItem != value)
                    {
                        _selectedRodDiameterItem = value;
                        if (value != null)
                        {
                            // The Automatic item carries a null Value, so choosing it stores a
                            // null RodDiameter.
                            _rule.RodDiameter = value.Value;
                        }
                        else
                        {
                            _rule.RodDiameter = null;
                        }
                        OnPropertyChanged("SelectedRodDiameterItem");
                    }
                }
            }

            /// <summary>
            /// We need to expose the underlying SystemComponentRule via this property so that we have access
            /// to it in the main SystemComponentRulesVM by enumerating over the Rows.
            /// </summary>
            internal SystemComponentRule Rule
            {
                get
                {
                    return _rule;
                }
            }

            /// <summary>
            /// Gets the parent view model.
            /// </summary>
            public SystemComponentRulesVM Parent 
            { 
                get 
                {
                    return _parent;
                }
            }

            /// <summary>
            /// Gets the system types applicable to the rule's service.
            /// </summary>
            public IEnumerable<SystemTypeItem> SystemTypeItems 
            {
                get; 
                private set; 
            }

            #region INotifyPropertyChanged implementation

            /// <summary>
            /// Raises the change notifications of all IsEnabled properties.
            /// </summary>
            void CallOnPropertyChangedForAllIsEnabledColumns()
            {
                // Notify that the dependant properties have changed so that the UI can get with the progamme.
                OnPropertyChanged("IsEnabledAllowClamp");
                OnPropertyChanged("IsEnabledAllowClevis");
                OnPropertyChanged("IsEnabledAllowRollerClevis");
                OnPropertyChanged("IsEnabledAllowTeardrop");
                OnPropertyChanged("IsEnabledAllowTwoPieceClamp");
                OnPropertyChanged("IsEnabledUseStrap");
            }

            /// <summary>
            /// Gets the size label.
            /// </summary>
            /// <param name="sizeOperator">The size operator.</param>
            /// <param name="size">The size.</param>
            /// <returns>The operator followed by the size in inches, or "None".</returns>
            /// <exception cref="System.ArgumentOutOfRangeException">sizeOperator</exception>
            private string GetSizeLabel(ComponentSizeConditionOperator sizeOperator, double size)
            {
                // The number uses the current culture's default formatting, so
                // GreaterThanOrEqualTo with 2.5 gives ">= 2.5"" and None gives "None" whatever the
                // size.
                string sizeString = size.ToString() + "\"";
                switch (sizeOperator)
                {
                    case ComponentSizeConditionOperator.None:
                        return "None";

                    case ComponentSizeConditionOperator.GreaterThan:
                        return "> " + sizeString;

                    case ComponentSizeConditionOperator.GreaterThanOrEqualTo:
                        return ">= " + sizeString;

                    case ComponentSizeConditionOperator.LessThan:
                        return "< " + sizeString;

                    case ComponentSizeConditionOperator.LessThanOrEqualTo:
                        return "<= " + sizeString;

                    default:
                        // Only values outside the five listed operators reach this point.
                        throw new ArgumentOutOfRangeException("sizeOperator");
                }
            }

            /// <summary>
            /// Finds the system type item for the given service and shape, or else the first one.
            /// </summary>
            /// <param name="serviceName">The service name.</param>
            /// <param name="componentShape">The component shape.</param>
            private SystemTypeItem GetSystemTypeItem(string serviceName, string componentShape)
            {
                var items = SystemTypeItems;
                // SingleOrDefault throws if two items share a service and shape. The lists built
                // below hold each shape once, so a match is unique. With no match, the first item
                // is used, or null when the list is empty.
                return items.SingleOrDefault(x => x.ServiceName == serviceName && x.ComponentShape == componentShape) ?? items.FirstOrDefault();
            }

            /// <summary>
            /// Builds the system type items for the mechanical system of the rule's service.
            /// </summary>
            private IEnumerable<SystemTypeItem> GetSystemTypesForMechanicalSystem()
            {
                SystemTypeItem[] items = null;

                var mechanicalSystem = _parent.MechanicalSystemFamilies.FirstOrDefault(x => x.Name == _rule.ServiceName);

                if (mechanicalSystem != null)
                {
                    // Because && binds before ||, a fabrication system counts as duct only when
                    // its name or the mapped duct parts say so. Any plain "Duct" system always
                    // does.
                    if (mechanicalSystem.SystemType == "Duct" || mechanicalSystem.SystemType == "Fabrication" && IsFabricationSystemDuct(mechanicalSystem))
                    {
                        // Duct services always offer these three shapes. The first one,
                        // Rectangular, is the fallback selection.
                        items = new SystemTypeItem[]
                        {
                            new SystemTypeItem() { ServiceName = mechanicalSystem.Name, SystemType = "Duct", ComponentShape = "Rectangular"},
                            new SystemTypeItem() { ServiceName = mechanicalSystem.Name, SystemType = "Duct", ComponentShape = "Round"},
                            new SystemTypeItem() { ServiceName = mechanicalSystem.Name, SystemType = "Duct", ComponentShape = "Flat Oval"}
                        };
                    }
                    else if (mechanicalSystem.SystemType == "Piping" || mechanicalSystem.SystemType == "Fabrication" && IsFabricationSystemPipe(mechanicalSystem))
                    {
                        items = new SystemTypeItem[]
                        {
                            new SystemTypeItem() { ServiceName = mechanicalSystem.Name, SystemType = "Piping", ComponentShape = "Round"}
                        };
                    }
                    else
                    {
                        // Other system types get a single item with an empty shape, so DisplayName
                        // shows just the system type.
                        items = new SystemTypeItem[]
                        {
                            new SystemTypeItem() { ServiceName = mechanicalSystem.Name, SystemType = mechanicalSystem.SystemType, ComponentShape = String.Empty}
                        };
                    }
                }
                else
                {
                    // An unknown or empty service yields no system types, which leaves the
                    // selected system type null.
                    items = new SystemTypeItem[0];
                }

                return items;
            }

            /// <summary>
            /// Determines whether a fabrication system is a duct system.
            /// </summary>
            /// <param name="system">The system to test.</param>
            private bool IsFabricationSystemDuct(MechanicalSystemFamily system)
            {
                // Test for names that might indicate this is a HVAC duct service of some kind
                return system.Name.ToUpper().Contains("DUCT") || system.Name.Contains("HVAC") || IsFabricationServiceNameDuct(system.Name);
            }

            /// <summary>
            /// Determines whether a fabrication system is used by any of the mapped pipes.
            /// </summary>
            /// <param name="system">The system to test.</param>
            private bool IsFabricationSystemPipe(MechanicalSystemFamily system)
            {
                // -1 means no service was found. Only a positive id from a loaded service leads to
                // the part search.
                int serviceId = -1;

                if (Parent._pipeSystemMappings.Any())
                {
                    // Find a document that has an element in it
                    var doc = Parent._pipeSystemMappings.FirstOrDefault(x => x.Element != null)?.Element.Document;

                    if (doc != null)
                    {
                        FabricationConfiguration fc = FabricationConfiguration.GetFabricationConfiguration(doc);
                        if (fc != null)
                        {
                            // SingleOrDefault throws if two loaded services share the name.
                            var svc = fc.GetAllLoadedServices().SingleOrDefault(x => x.Name == system.Name);
                            if (svc != null)
                            {
                                serviceId = svc.ServiceId;
                            }
                        }

                        // A fabrication system counts as piping only if at least one mapped pipe
                        // is a fabrication part of that service.
                        if (serviceId > 0)
                        {
                            foreach (var pipe in Parent._pipeSystemMappings)
                            {
                                FabricationPart fp = pipe.Element as FabricationPart;
                                if (fp != null && fp.ServiceId == serviceId)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Determines whether a fabrication service is used by any of the mapped ducts.
            /// </summary>
            /// <param name="serviceName">The name of the service.</param>
            private bool IsFabricationServiceNameDuct(string serviceName)
            {
                int serviceId = -1;

                if (Parent._ductSystemMappings.Any())
                {
                    // Find a document that has an element in it
                    var doc = Parent._ductSystemMappings.FirstOrDefault(x => x.Element != null)?.Element.Document;

                    if (doc != null)
                    {
                        FabricationConfiguration fc = FabricationConfiguration.GetFabricationConfiguration(doc);
                        if (fc != null)
                        {
                            var svc = fc.GetAllLoadedServices().SingleOrDefault(x => x.Name == serviceName);
                            if (svc != null)
                            {
                                serviceId = svc.ServiceId;
                            }
                        }

                        // The same test as for pipes applies here, but against the duct mappings.
                        if (serviceId > 0)
                        {
                            foreach (var pipe in Parent._ductSystemMappings)
                            {
                                FabricationPart fp = pipe.Element as FabricationPart;
                                if (fp != null && fp.ServiceId == serviceId)
                                {
                                    return true;
                                }
                            }
                        }
                    }
                }

                return false;
            }

            /// <summary>
            /// Sets a hanger component type on the underlying select component rule.
            /// </summary>
            /// <param name="type">The hanger component type.</param>
            /// <param name="includeType">Whether the type is to be included.</param>
            private void SetHangerComponentType(HangerComponentType type, bool includeType)
            {
                // The checks keep the list free of duplicates, and removing a type that is absent
                // does nothing.
                if (includeType && !_rule.HangerComponentTypes.Contains(type))
                {
                    _rule.HangerComponentTypes.Add(type);
                }
                else if (!includeType && _rule.HangerComponentTypes.Contains(type))
                {
                    _rule.HangerComponentTypes.Remove(type);
                }
            }

            /// <summary>
            /// Selects the strap or rod diameter item matching the rule, depending on whether a strap is used.
            /// </summary>
            private void UpdateSelectionsForUseStrapSetting()
            {
                if (_rule.UseStrap)
                {
                    _selectedRodDiameterItem = null;
                    // The strap is matched on both gauge and width within the shape-filtered list.
                    // With no match, the Automatic strap of that shape is used.
                    _selectedStrapItem = FilteredStrapItems.FirstOrDefault(x => x.Gauge == _rule.StrapGauge && x.Width == _rule.StrapWidth);
                    if (_selectedStrapItem == null)
                    {
                        _selectedStrapItem = FilteredStrapItems.FirstOrDefault(x => x.Name == AutomaticString);
                    }
                }
                else
                {
                    _selectedStrapItem = null;
                    // A null RodDiameter matches the Automatic item's null Value, so it is found
                    // on the first try.
                    _selectedRodDiameterItem = _parent.RodDiameterItems.FirstOrDefault(x => x.Value == _rule.RodDiameter);
                    if (_selectedRodDiameterItem == null)
                    {
                        _selectedRodDiameterItem = _parent.RodDiameterItems.FirstOrDefault(x => x.Name == AutomaticString);
                    }

                }

                // Both notifications are raised because the fields above were set directly,
                // bypassing their setters.
                OnPropertyChanged("SelectedStrapItem");
                OnPropertyChanged("SelectedRodDiameterItem");
            }

            public event PropertyChangedEventHandler PropertyChanged;
                        
            /// <summary>
            /// Raises the System.ComponentModel.INotifyPropertyChanged.PropertyChanged event.
            /// </summary>
            /// <param name="propertyName">The name of the changed property.</param>
            private void OnPropertyChanged(string propertyName)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }

            #endregion

        }

        /// <summary>
        /// Model for a rod diameter item.
        /// </summary>
        public class RodDiameterItem
        {
            /// <summary>
            /// View model for the rod diameter to use for hanging the associate element from a hanger.
            /// If null, then Automatic is assumed.
            /// </summary>
            public double? Value { get; set; }

            /// <summary>
            /// The name of the component.
            /// </summary>
            public string Name { get; set; }
        }

        /// <summary>
        /// Model for a strap item.
        /// </summary>
        public class StrapItem
        {
            /// <summary>
            /// View model for the gauge of the underlying strap.
            /// </summary>
            public double? Gauge { get; set; }

            /// <summary>
            /// Gets or sets whether this is a rounded strap
            /// </summary>
            public bool IsRoundedStrap { get; set; }

            /// <summary>
            /// The name of the component.
            /// </summary>
            public string Name { get; set; }

            /// <summary>
            /// The trade size of the strap.
            /// </summary>
            public double? TradeSize { get; set; }

            /// <summary>
            /// View model for the width of the underlying strap.
            /// </summary>
            public double? Width { get; set; }
        }

        /// <summary>
        /// A view model for naming the system types that are applicable to the service of a rule.
        /// </summary>
        public class SystemTypeItem
        {
            /// <summary>
            /// Gets or sets the service name.
            /// </summary>
            public string ServiceName { get; set; }

            /// <summary>
            /// Gets or sets the type of the system.
            /// </summary>
            public string SystemType { get; set; }

            /// <summary>
            /// Gets or sets the shape of the component.
            /// </summary>
            public string ComponentShape { get; set; }

            /// <summary>
            /// Gets the name of the system type.
            /// </summary>
            public string DisplayName
            {
                get
                {
                    if (!String.IsNullOrEmpty(ComponentShape))
                    {
                        // For example, SystemType "Duct" with shape "Round" is shown as "Duct
                        // (Round)".
                        return SystemType + " (" + ComponentShape + ")";
                    }
                    else
                    {
                        return SystemType;
                    }
                }
            }
        }
    }
}
