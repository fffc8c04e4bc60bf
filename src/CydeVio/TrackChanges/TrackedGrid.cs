using CydeVio.TrackChanges;
using System;
using System.CodeDom;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace CydeVio.TrackChanges {
    public class TrackedGrid : DataGrid {

        public TrackedGrid()
            : base() { }

        public bool ShowChangesInCell;

        #region Properties

        /// <summary>
        /// When true, a committed cell edit is also written to every selected tracked item of the
        /// same column, as returned by BoundTrackedTable in OnCellEditEnding.
        /// </summary>
        public static readonly DependencyProperty UpdateAllSelectedProperty = DependencyProperty.Register("UpdateAllSelected", typeof(bool), typeof(TrackedGrid), new PropertyMetadata(false));

        public bool UpdateAllSelected
        {
            get { return (bool)GetValue(UpdateAllSelectedProperty); }
            set { SetValue(UpdateAllSelectedProperty, value); }
        }

        /// <summary>
        /// When true, OnAutoGeneratingColumn gives the column that is last in the table's column
        /// order a star width, so it takes up the remaining space.
        /// </summary>
        public static readonly DependencyProperty LastColumnFillProperty = DependencyProperty.Register("LastColumnFill", typeof(bool), typeof(TrackedGrid), new PropertyMetadata(true));

        public bool LastColumnFill
        {
            get { return (bool)GetValue(LastColumnFillProperty); }
            set { SetValue(LastColumnFillProperty, value); }
        }

        #region TrackChanges Properties

        /// <summary>
        /// Only OnItemsSourceChanged sets this, and only to a non-null table, so it keeps the last
        /// TrackedTable seen even after ItemsSource becomes null or a view over another kind of
        /// table.
        /// </summary>
        private TrackedTable BoundTrackedTable { get; set; }

        protected override void OnItemsSourceChanged(System.Collections.IEnumerable oldValue, System.Collections.IEnumerable newValue) {
            base.OnItemsSourceChanged(oldValue, newValue);

            // In RebuildData the first assignment passes null here and is skipped; the second
            // passes the new DefaultView, whose Table is then stored.
            var boundTable = (newValue as DataView)?.Table as TrackedTable;
            if (boundTable != null) BoundTrackedTable = boundTable;
        }

        #endregion


        /// <summary>
        /// Setting ItemsSource to null first means the new view is always a change, so columns are
        /// generated again even for the same table. Columns are cleared by hand because
        /// OnAutoGeneratingColumn adds its own columns to Columns and cancels the generated ones.
        /// </summary>
        public void RebuildData(TrackedTable table) {
            this.Columns.Clear();
            this.ItemsSource = null;
            this.ItemsSource = table.DefaultView;
        }

        #endregion

        #region Editing

        /// <summary>
        /// Runs only for a committed edit while UpdateAllSelected is on. SortMemberPath is the
        /// table column name set by the column generators, and it picks the items to update. The
        /// base call then ends the edit of the cell itself through its own binding.
        /// BoundTrackedTable must already have been set through ItemsSource.
        /// </summary>
        protected override void OnCellEditEnding(DataGridCellEditEndingEventArgs e) {
            if (e.EditAction == DataGridEditAction.Commit && UpdateAllSelected) {
                var editingElement = e.EditingElement;
                var newValue = getValue(editingElement);
                var columnName = e.Column.SortMemberPath;
                foreach (var item in BoundTrackedTable.Tracked_GetSelectedTrackedItemsByColumn(columnName)) {
                    item.Value = newValue;
                }
            }
            base.OnCellEditEnding(e);
        }

        /// <summary>
        /// Reads the edited value from the editing element: a ComboBox gives its SelectedValue,
        /// which can be null, a TextBox its Text string and a CheckBox its nullable IsChecked. For
        /// a ContentPresenter it looks up an element named "datePicker" in the presenter's template
        /// and returns its date converted to UTC. Any other element, or a picker with no date,
        /// returns the fresh object created first.
        /// </summary>
        private object getValue(UIElement uiElement) {
            object value = new object();
            if (uiElement is ComboBox) {
                var selectedValue = ((ComboBox)uiElement).SelectedValue;
                value = selectedValue;
            }
            else if (uiElement is TextBox) {
                var selectedValue = ((TextBox)uiElement).Text;
                value = selectedValue;
            }
            else if (uiElement is CheckBox) {
                var selectedValue = ((CheckBox)uiElement).IsChecked;
                value = selectedValue;
            }
            else if(uiElement is ContentPresenter) {
                var contentTemplate = ((ContentPresenter)uiElement).ContentTemplate;
                var datePicker = contentTemplate.FindName("datePicker", (ContentPresenter)uiElement) as DatePicker;
                if (datePicker != null) {
                    var selectedDate = datePicker.SelectedDate;
                    if (selectedDate.HasValue) {
                        value = selectedDate.Value.ToUniversalTime();
                    }
                }
            }
            return value;
        }
        #endregion


        /// <summary>
        /// Cell styles reach this property through a RelativeSource binding to the ancestor
        /// TrackedGrid; a data trigger there removes the tooltip when it is false.
        /// </summary>
        public static readonly DependencyProperty ShowChangesInToolTipProperty = DependencyProperty.Register("ShowChangesInToolTip", typeof(bool), typeof(TrackedGrid), new PropertyMetadata(true));

        public bool ShowChangesInToolTip
        {
            get { return (bool)GetValue(ShowChangesInToolTipProperty); }
            set
            {
                // The old value is read before SetValue so the change hook gets both values; the
                // hook runs only from this setter.
                var oldShowChangesInToolTipValue = ShowChangesInToolTip;
                SetValue(ShowChangesInToolTipProperty, value);
                OnShowChangesInToolTipChanged(oldShowChangesInToolTipValue, value);
            }
        }

        /// <summary>
        /// Empty hook left for subclasses to react to tooltip changes.
        /// </summary>
        protected virtual void OnShowChangesInToolTipChanged(bool oldShowChangesInToolTipValue, bool newShowChangesInToolTipValue) { }


        /// <summary>
        /// Defaults to true, so the grid gets the accept/reject menu at initialization unless this
        /// is set false before then.
        /// </summary>
        public static readonly DependencyProperty AllowAcceptRejectProperty = DependencyProperty.Register("AllowAcceptReject", typeof(bool), typeof(TrackedGrid), new PropertyMetadata(true));

        public bool AllowAcceptReject
        {
            get { return (bool)GetValue(AllowAcceptRejectProperty); }
            set
            {
                var oldShowChangesInToolTipValue = AllowAcceptReject;
                SetValue(AllowAcceptRejectProperty, value);
                OnAllowAcceptRejectChanged(oldShowChangesInToolTipValue, value);
            }
        }

        /// <summary>
        /// A new menu is built on every call with true; false removes any context menu, including
        /// one set from elsewhere.
        /// </summary>
        public virtual void OnAllowAcceptRejectChanged(bool oldShowChangesInToolTipValue, bool newShowChangesInToolTipValue) {
            if (newShowChangesInToolTipValue) {
                this.ContextMenu = BuildAcceptRejectContextMenu();
            } else {
                this.ContextMenu = null;
            }
        }

        /// <summary>
        /// One menu item with a glyph from the Segoe MDL2 Assets font as its icon; clicking it runs
        /// AcceptRejectSelected.
        /// </summary>
        public virtual ContextMenu BuildAcceptRejectContextMenu() {
            var contextMenu = new ContextMenu();
            var icon = new TextBlock { Text = "\ue8fb", FontFamily = new FontFamily("Segoe MDL2 Assets"), FontWeight = FontWeights.Bold, FontSize=16 };
            var acceptCommand = new MenuItem { Icon = icon, Header = new TextBlock { Text = "Accept/Reject" } };
            acceptCommand.Click += Accept_Click;

            contextMenu.Items.Add(acceptCommand);

            return contextMenu;
        }

        private void Accept_Click(object sender, RoutedEventArgs e) {
            AcceptRejectSelected();
        }

        /// <summary>
        /// Applies the AllowAcceptReject value present at initialization, since a value given
        /// before then does not pass through the setter hook.
        /// </summary>
        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);

            OnAllowAcceptRejectChanged(AllowAcceptReject, AllowAcceptReject);
        }

        /// <summary>
        /// Takes every distinct row with a selected cell and yields its tracked items whose
        /// Selected flag is set; the column cell styles keep that flag bound two-way to the cell's
        /// IsSelected.
        /// </summary>
        public IEnumerable<TrackedItem> SelectedItems
        {
            get {
                return SelectedSyncRows
                    .Where(x => x != null)
                    .SelectMany(x => x.Tracked_Items.Values
                        .Where(y => y.Selected));
            }
        }

        public IEnumerable<TrackedRow> SelectedSyncRows
        {
            get {
                // A selected cell whose item is not a DataRowView gives null, which SelectedItems
                // filters out; a Row that is not a TrackedRow makes the direct cast throw.
                return SelectedCells.Select(x => (TrackedRow)(x.Item as DataRowView)?.Row).Distinct();
            }
        }

        /// <summary>
        /// Toggles acceptance of the changed items under the selected cells. If any of them is not
        /// Accepted == true (false or null), all are accepted; only when every one is already
        /// accepted are all rejected. Example: states true, null, true become all true; a second
        /// click makes all false; a third makes all true again. With nothing collected the false
        /// branch runs on an empty list and changes nothing.
        /// </summary>
        public virtual void AcceptRejectSelected() {
            var selectedItems = new List<TrackedItem>();
            foreach (var cell in SelectedCells) {
                var columnName = cell.Column.SortMemberPath;
                var rowView = cell.Item as DataRowView;
                var selectedtRow = rowView == null ? null : rowView.Row as TrackedRow;
                // Tracked_Items is keyed by table column name, which the generators store in
                // SortMemberPath; a column with no matching key gives null and is skipped.
                var selectedItem = selectedtRow == null ? null :
                    selectedtRow.Tracked_Items.ContainsKey(columnName) ? selectedtRow.Tracked_Items[columnName] : null;


                // Unmodified items are left out, so they never take part in the toggle or its
                // decision.
                if (selectedItem != null && selectedItem.TrackedStatus != TrackedStatus.Unmodified) {
                    selectedItems.Add(selectedItem);
                }
            }
            if (selectedItems.Any(x => x.Accepted != true)) {
                setAcceptedRejected(selectedItems, true);
            } else {
                setAcceptedRejected(selectedItems, false);
            }
        }

        /// <summary>
        /// Sets each item to the given state. For an item whose status is New, every other item in
        /// its row that differs is set as well, so a new row is accepted or rejected as a whole.
        /// </summary>
        protected virtual void setAcceptedRejected(List<TrackedItem> selectedItems, bool acceptanceState) {
            foreach (var selectedItem in selectedItems) {
                selectedItem.Accepted = acceptanceState;
                if (selectedItem.TrackedStatus == TrackedStatus.New) {
                    // The filter lets null entries through, and the null check inside the loop
                    // skips them.
                    foreach (var childItem in selectedItem.Tracked_Row.Tracked_Items
                                        .Where(x => x.Value == null || x.Value.Accepted != acceptanceState)
                                        .Select(x => x.Value)) {
                        if (childItem != null) childItem.Accepted = acceptanceState;
                    }
                }
            }
        }

        public virtual void AcceptSelected() {
            setAccepted(true);
        }

        public virtual void RejectSelected() {
            setAccepted(false);
        }

        public virtual void ClearAcceptReject() {
            setAccepted(null);
        }

        /// <summary>
        /// Sets an explicit state, where null clears it. Items already in that state and Unmodified
        /// items are skipped, and a New item carries the state to every item in its row that
        /// differs, as in setAcceptedRejected.
        /// </summary>
        protected virtual void setAccepted(bool? acceptanceState) {
            foreach (var cell in this.SelectedCells) {
                var columnName = cell.Column.SortMemberPath;
                var rowView = cell.Item as DataRowView;
                var selectedtRow = rowView == null ? null : rowView.Row as TrackedRow;
                var selectedItem = selectedtRow == null ? null : selectedtRow.Tracked_Items.ContainsKey(columnName) ? selectedtRow.Tracked_Items[columnName] : null;

                if (selectedItem != null && selectedItem.Accepted != acceptanceState && selectedItem.TrackedStatus != TrackedStatus.Unmodified) {
                    selectedItem.Accepted = acceptanceState;
                    if (selectedItem.TrackedStatus == TrackedStatus.New) {
                        foreach (var childItem in selectedItem.Tracked_Row.Tracked_Items.Where(x => x.Value?.Accepted != acceptanceState).Select(x => x.Value)) {
                            if (childItem != null) childItem.Accepted = acceptanceState;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A column whose header contains this marker is not shown; the check is case-sensitive.
        /// </summary>
        internal const string HiddenColumnKeyword = "#HIDE#";
        /// <summary>
        /// A column whose header starts with this marker, in any letter case, is not shown.
        /// </summary>
        internal const string RowFilteringHiddenColumnKeyword = "_Hide_";

        /// <summary>
        /// Always cancels the generated column and, for columns not hidden by the markers, adds its
        /// own. The type is chosen by the table's data: a check-box column when every row's item
        /// has a DBNull value or a ToString of "True" or "False", which also holds for an empty
        /// table or a column of only DBNull; otherwise a combo-box column if ComboBoxColumnInfos
        /// has the name; otherwise a text column.
        /// </summary>
        protected override void OnAutoGeneratingColumn(DataGridAutoGeneratingColumnEventArgs e) {
            var colName = e.Column.Header.ToString();
            if (!colName.StartsWith(RowFilteringHiddenColumnKeyword, StringComparison.InvariantCultureIgnoreCase) && !colName.Contains(HiddenColumnKeyword)) {
                // Assumes ItemsSource is a DataView over a TrackedTable, as RebuildData sets it.
                var trackedTable = ((base.ItemsSource as DataView).Table as TrackedTable);
                var isBoolean = trackedTable.AsEnumerable().Select(x => x.Field<TrackedItem>(colName))
                                    .All(x => x.Value == DBNull.Value || x.ToString() == "True" || x.ToString() == "False");
                var isCombobox = ComboBoxColumnInfos.ContainsKey(colName);
                DataGridColumn column = null;
                if (isBoolean) {
                    column = Tracked_GenerateCheckColumn(colName);

                } else if (isCombobox) {
                    column = Tracked_GenerateComboBoxColumn(colName);
                } else {
                    column = Tracked_GenerateTextColumn(colName);
                }
                if (column != null) {
                    this.Columns.Add(column);
                }
                // Example: with five table columns, only the column at index 4 gets the star
                // width.
                if (LastColumnFill && trackedTable.Columns.IndexOf(colName) == (trackedTable.Columns.Count - 1)) {
                    column.Width = new DataGridLength(1, DataGridLengthUnitType.Star);
                }
            }
            e.Cancel = true;
        }

        /// <summary>
        /// Keyed by table column name; entries must be in place before columns are generated, that
        /// is before ItemsSource is set or RebuildData runs, to take effect.
        /// </summary>
        public Dictionary<string, IComboBoxColumnInfo> ComboBoxColumnInfos { get; set; } = new Dictionary<string, IComboBoxColumnInfo>();

        /// <summary>
        /// Binds the check box to the item's Value rather than the item itself. Cell selection is
        /// bound two-way to the item's Selected flag and updates it at once, so SelectedItems sees
        /// it. The tooltip shows PreviousValue, the background comes from the converter over
        /// TrackedStatus and Accepted, and items that are not editable are disabled and grayed.
        /// </summary>
        public virtual DataGridCheckBoxColumn Tracked_GenerateCheckColumn(string columnName) {
            var columnStyle = new Style();
            var nextColumn = new DataGridCheckBoxColumn() {
                Header = columnName,
                HeaderStyle = columnStyle
            };
            columnStyle.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));

            nextColumn.Binding = new Binding(columnName + ".Value") {
                Mode = BindingMode.TwoWay,
            };
            nextColumn.SortMemberPath = columnName;
            nextColumn.CellStyle = new Style() {
                TargetType = typeof(DataGridCell),
            };
            nextColumn.CellStyle.Setters.Add(new Setter(DataGridCell.IsSelectedProperty,new Binding(columnName + ".Selected") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged }));
            nextColumn.CellStyle.Setters.Add(new Setter(Control.ForegroundProperty, Brushes.Black));
            nextColumn.CellStyle.Setters.Add(new Setter(FrameworkElement.ToolTipProperty, new Binding(columnName + ".PreviousValue")));
            var tooltipOnFalseDataTrigger = new DataTrigger() {
                Binding = new Binding("ShowChangesInToolTip") { RelativeSource = new RelativeSource() { AncestorType = typeof(TrackedGrid) } },
                Value = false
            };
            tooltipOnFalseDataTrigger.Setters.Add(new Setter(FrameworkElement.ToolTipProperty, null));
            nextColumn.CellStyle.Triggers.Add(tooltipOnFalseDataTrigger);

            var multibinding = new MultiBinding() {
                Converter = new SyncStatusAndAcceptedToBackgroundPropertyMultiConverter()
            };
            multibinding.Bindings.Add(new Binding(columnName + ".TrackedStatus"));
            multibinding.Bindings.Add(new Binding(columnName + ".Accepted"));

            // The IsEditable trigger below is added after this setter; a style trigger outranks a
            // style setter, so its gray background wins for cells that are not editable.
            nextColumn.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, multibinding));

            var disableBinding = new DataTrigger() {
                Binding = new Binding(columnName + ".IsEditable"),
                Value = false,
            };
            disableBinding.Setters.Add(new Setter(UIElement.IsEnabledProperty, false));
            disableBinding.Setters.Add(new Setter(Control.BackgroundProperty, Brushes.Gray));
            disableBinding.Setters.Add(new Setter(UIElement.OpacityProperty, 0.4));
            nextColumn.CellStyle.Triggers.Add(disableBinding);

            return nextColumn;
        }

        /// <summary>
        /// The indexer throws if the name has no entry; OnAutoGeneratingColumn calls this only
        /// after checking the key. A relational column turns PreviousValues into display text
        /// through the converter, with the column info as parameter; other columns show
        /// PreviousValue directly.
        /// </summary>
        public virtual DataGridComboBoxColumn Tracked_GenerateComboBoxColumn(string columnName) {
            var comboInfo = ComboBoxColumnInfos[columnName];

            var columnStyle = new Style();
            var nextColumn = new DataGridComboBoxColumn() {
                Header = columnName,
                HeaderStyle = columnStyle
            };
            columnStyle.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
            nextColumn.SelectedValueBinding = new Binding(columnName + ".Value") {
                Mode = BindingMode.TwoWay,
            };
            nextColumn.SortMemberPath = columnName;
            nextColumn.CellStyle = new Style() {
                TargetType = typeof(DataGridCell),
            };
            nextColumn.CellStyle.Setters.Add(new Setter(DataGridCell.IsSelectedProperty, new Binding(columnName + ".Selected") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged }));
            nextColumn.CellStyle.Setters.Add(new Setter(Control.ForegroundProperty, Brushes.Black));

            Binding customValueBinding = null;
            if (comboInfo.IsRelational) {
                customValueBinding = new Binding(columnName + ".PreviousValues") {
                    Converter = new IdToRelationalValueConverter(),
                    ConverterParameter = comboInfo,
                };
            } else {
                customValueBinding = new Binding(columnName + ".PreviousValue");
            }
            nextColumn.CellStyle.Setters.Add(new Setter(FrameworkElement.ToolTipProperty, customValueBinding));
            var tooltipOnFalseDataTrigger = new DataTrigger() {
                Binding = new Binding("ShowChangesInToolTip") { RelativeSource = new RelativeSource() { AncestorType = typeof(TrackedGrid) } },
                Value = false
            };
            tooltipOnFalseDataTrigger.Setters.Add(new Setter(FrameworkElement.ToolTipProperty, null));
            nextColumn.CellStyle.Triggers.Add(tooltipOnFalseDataTrigger);

            var multibinding = new MultiBinding() {
                Converter = new SyncStatusAndAcceptedToBackgroundPropertyMultiConverter()
            };
            multibinding.Bindings.Add(new Binding(columnName + ".TrackedStatus"));
            multibinding.Bindings.Add(new Binding(columnName + ".Accepted"));

            nextColumn.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, multibinding));

            var disableBinding = new DataTrigger() {
                Binding = new Binding(columnName + ".IsEditable"),
                Value = false,
            };
            disableBinding.Setters.Add(new Setter(UIElement.IsEnabledProperty, false));
            disableBinding.Setters.Add(new Setter(Control.BackgroundProperty, Brushes.Gray));
            disableBinding.Setters.Add(new Setter(UIElement.OpacityProperty, 0.4));
            nextColumn.CellStyle.Triggers.Add(disableBinding);

            // Choices, the member stored into Value and the member shown all come from the
            // registered column info.
            nextColumn.SelectedValuePath = comboInfo.SelectedValuePath;
            nextColumn.DisplayMemberPath = comboInfo.DisplayMemberPath;
            nextColumn.ItemsSource = comboInfo.ItemsSource;

            return nextColumn;
        }

        /// <summary>
        /// Built like the other columns, but with tooltips kept on disabled cells, a lighter gray
        /// and 0.8 opacity for cells that are not editable, and a 5-unit left and right text
        /// margin.
        /// </summary>
        public virtual DataGridTextColumn Tracked_GenerateTextColumn(string columnName) {
            var columnStyle = new Style();
            var nextColumn = new DataGridTextColumn {
                Header = columnName,
                HeaderStyle = columnStyle
            };
            columnStyle.Setters.Add(new Setter(Control.FontWeightProperty, FontWeights.Bold));
            nextColumn.Binding = new Binding(columnName + ".Value") {
                Mode = BindingMode.TwoWay,
            };
            nextColumn.SortMemberPath = columnName;
            nextColumn.CellStyle = new Style() {
                TargetType = typeof(DataGridCell),
            };
            nextColumn.CellStyle.Setters.Add(new Setter(DataGridCell.IsSelectedProperty, new Binding(columnName + ".Selected") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged }));
            nextColumn.CellStyle.Setters.Add(new Setter(Control.ForegroundProperty, Brushes.Black));
            // Without this, cells disabled by the IsEditable trigger would show no tooltip.
            nextColumn.CellStyle.Setters.Add(new Setter(ToolTipService.ShowOnDisabledProperty, true));
            nextColumn.CellStyle.Setters.Add(new Setter(FrameworkElement.ToolTipProperty, new Binding(columnName + ".PreviousValue")));
            var tooltipOnFalseDataTrigger = new DataTrigger() {
                Binding = new Binding("ShowChangesInToolTip") { RelativeSource = new RelativeSource() { AncestorType = typeof(TrackedGrid) } },
                Value = false
            };
            tooltipOnFalseDataTrigger.Setters.Add(new Setter(FrameworkElement.ToolTipProperty, null));
            nextColumn.CellStyle.Triggers.Add(tooltipOnFalseDataTrigger);

            var nanTooltipDataTrigger = new DataTrigger() {
                Binding = new Binding("IsEditable"),
                Value = false
            };
            nanTooltipDataTrigger.Setters.Add(new Setter(FrameworkElement.ToolTipProperty, "<No Data Available>"));
            nextColumn.CellStyle.Triggers.Add(nanTooltipDataTrigger);

            var multibinding = new MultiBinding() {
                Converter = new SyncStatusAndAcceptedToBackgroundPropertyMultiConverter()
            };
            multibinding.Bindings.Add(new Binding(columnName + ".TrackedStatus"));
            multibinding.Bindings.Add(new Binding(columnName + ".Accepted"));

            nextColumn.CellStyle.Setters.Add(new Setter(Control.BackgroundProperty, multibinding));

            var disableBinding = new DataTrigger() {
                Binding = new Binding(columnName + ".IsEditable"),
                Value = false,
            };
            disableBinding.Setters.Add(new Setter(UIElement.IsEnabledProperty, false));
            disableBinding.Setters.Add(new Setter(Control.BackgroundProperty, Brushes.LightGray));
            disableBinding.Setters.Add(new Setter(UIElement.OpacityProperty, 0.8));
            nextColumn.CellStyle.Triggers.Add(disableBinding);

            nextColumn.ElementStyle = new Style() { TargetType = typeof(TextBlock) };
            nextColumn.ElementStyle.Setters.Add(new Setter(FrameworkElement.MarginProperty, new Thickness(5, 0, 5, 0)));

            return nextColumn;
        }
    }
}
