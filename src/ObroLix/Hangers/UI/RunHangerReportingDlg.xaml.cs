/*
 * Shows a hanger report and a rod and bearer cut report in two grids inside Revit, together with a
 * table of grouped cut-length totals, and lets the user show or hide columns, export each table to
 * CSV and rename hangers in the model. The constructor matches each grid column by header text to
 * a saved setting, or else to a default one, and applies the header, order and visibility it
 * finds. The same setting lists feed the column context menus and filter list boxes. Totals are
 * recomputed whenever a grouping checkbox changes. On closing, the window rebuilds both column
 * setting lists from the grids' current order and visibility and serializes them, and a hanger
 * rename is written inside one Revit transaction that is rolled back on any exception.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;

using Autodesk.Revit.DB;
using Autodesk.Revit.UI;

using BradeLia.Data;
using static BradeLia.Data.KeyDefs.BIMPro;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Maths.Units;
using EvteRex.Extensions;
using BradeLia.XMLSettings;

using ObroLix.Hangers.Views;
using ObroLix.HELPERS.Families;
using ObroLix.BRADELIA.WPF.Controls;

using DataGrid = System.Windows.Controls.DataGrid;
using MenuItem = System.Windows.Controls.MenuItem;
using TextBox = System.Windows.Controls.TextBox;
using Visibility = System.Windows.Visibility;


namespace ObroLix.Hangers.UI
{
    /// <summary>
    /// Interaction logic for RunHangerReportingDlg.xaml
    /// </summary>
    public partial class RunHangerReportingDlg : BIMProWindow
    {
        internal string _modelTitle;
        internal Document _doc;
        /// <summary>
        /// Summed lengths in decimal feet, keyed by the combined grouping label; rebuilt by the
        /// constructor and the grouping checkbox handler, and written out as is by the grand-totals
        /// export.
        /// </summary>
        private Dictionary<string, double> _hangerCutsTotalLengths = new Dictionary<string, double>();

        private HangerReport _hangerReport;
        private HangerRodAndBearerReport _hangerRodAndBearerReport;

        private HangerCutsTotalLengthsReportSettingsView _hangerCutsTotalLengthsReportSettingsView;

        /// <summary>
        /// Holds the form settings that are serialized on close; the properties below read and
        /// write straight through its XMLSettings object, so assigning them changes what will be
        /// saved.
        /// </summary>
        private SettingsXML<HangerReportFormSettings> _settingsXML;
        private HangerReportFormSettings _hangerReportFormSettings
        {
            get { return _settingsXML.XMLSettings; }
        }
        private List<HangerReportsSetting> _hangerReportSettings
        {
            get { return _hangerReportFormSettings.HangerReportSettings.Settings; }
            set { _hangerReportFormSettings.HangerReportSettings.Settings = value; }
        }
        private List<HangerReportsSetting> _cutReportSettings
        {
            get { return _hangerReportFormSettings.HangerRodAndBearerReportSettings.Settings; }
            set { _hangerReportFormSettings.HangerRodAndBearerReportSettings.Settings = value; }
        }

        /// <summary>
        /// One tuple per hanger grid column: the column, the enum value whose description equals
        /// its header, and its saved or default setting, which can be null when neither list has
        /// that header.
        /// </summary>
        private List<(DataGridColumn, HangerReportingColumns, HangerReportsSetting)> _hangerColumnSettingsMap;
        private List<(DataGridColumn, HangerReportingColumns, HangerReportsSetting)> _cutColumnSettingsMap;

        internal RunHangerReportingDlg(HangerReport hangerReport, HangerRodAndBearerReport hangerRodAndBearerReport, Document doc, SettingsXML<HangerReportFormSettings> settings)
        {
            _modelTitle = doc.Title;
            _doc = doc;
            _hangerReport = hangerReport;
            _hangerRodAndBearerReport = hangerRodAndBearerReport;
            _settingsXML = settings;

            InitializeComponent();

            #region Hangers

            // Each column is matched by its header text, so a header that is changed in the markup
            // stops picking up its saved setting.
            _hangerColumnSettingsMap = reportHanger.Columns
                                   .Select(x => getColumnSettingMap(x, _hangerReportSettings, HangerReportSettings.GetDefaultSettings()))
                                   .ToList();

            // Replaces the stored list with one entry per current column, in grid column order, so
            // saved entries whose headers match no column are dropped from what is later saved.
            _hangerReportSettings = _hangerColumnSettingsMap.Select(x => x.Item3).ToList();
            // initializeColumns returns only columns that found a setting; sorting by DisplayIndex
            // makes the menu and filter list follow the saved column order.
            List<HangerReportsSetting> newHangerSettings = initializeColumns(_hangerColumnSettingsMap).OrderBy(x => x.DisplayIndex).ToList();
            // The context menu and the filter list box share one list instance, so both show the
            // same entries.
            hangersContextMenu.ItemsSource = newHangerSettings;
            listBox_FilterHangerColumns.ItemsSource = newHangerSettings;

            #endregion

            #region  Hanger Cuts

            _cutColumnSettingsMap = reportRodAndBearer.Columns
                                    .Select(x => getColumnSettingMap(x, _cutReportSettings, HangerRodAndBearerReportSettings.GetDefaultSettings()))
                                    .ToList();

            _cutReportSettings = _cutColumnSettingsMap.Select(x => x.Item3).ToList();
            List<HangerReportsSetting> newHangerCutsSettings = initializeColumns(_cutColumnSettingsMap).OrderBy(x => x.DisplayIndex).ToList();
            hangerCutsContextMenu.ItemsSource = newHangerCutsSettings;
            listBox_FilterHangerCutsColumns.ItemsSource = newHangerCutsSettings;

            #endregion

            // Each report entry is wrapped in a HangerView; the rename handler relies on this when
            // it casts SelectedItem.
            reportHanger.ItemsSource = _hangerReport.Report.Select(x => new HangerView(x)).ToList();
            reportRodAndBearer.ItemsSource = _hangerRodAndBearerReport.RodsAndBearers;

            // The checkboxes bind to this view, and the same view is passed back to
            // calculateGrandTotalLengths whenever the grouping changes.
            _hangerCutsTotalLengthsReportSettingsView = new HangerCutsTotalLengthsReportSettingsView(_hangerReportFormSettings.HangerGrandTotalLengthsReportSettings);
            TotalLengthsSettings.DataContext = _hangerCutsTotalLengthsReportSettingsView;
            _hangerCutsTotalLengths = calculateGrandTotalLengths(_hangerCutsTotalLengthsReportSettingsView, _hangerRodAndBearerReport);
            TotalLengths.ItemsSource = _hangerCutsTotalLengths.Select(x => new HangerCutsTotalLengthsView(x)).ToList();
        }

        /// <summary>
        /// Applies each found setting to its column; columns without a setting keep their markup
        /// state and are left out of the returned list.
        /// </summary>
        private List<HangerReportsSetting> initializeColumns(List<(DataGridColumn, HangerReportingColumns, HangerReportsSetting)> _columnSettingsMap)
        {
            List<HangerReportsSetting> columnSettings = new List<HangerReportsSetting>();

            foreach (var (column, settingType, savedSetting) in _columnSettingsMap)
            {
                //initialize setting values if exist
                if (savedSetting != null)
                {
                    column.Header = savedSetting.Header;
                    // Clamps the saved position, because a DataGrid rejects a DisplayIndex at or
                    // past its column count; with 12 columns a saved index of 15 becomes 11.
                    column.DisplayIndex = Math.Min(savedSetting.DisplayIndex, _columnSettingsMap.Count - 1);
                    // Resets to visible first, so a column hidden in the markup is shown unless
                    // its setting marks it hidden.
                    column.Visibility = Visibility.Visible;
                    if (savedSetting.IsHidden)
                        column.Visibility = Visibility.Hidden;

                    columnSettings.Add(savedSetting);
                }
            }

            return columnSettings;
        }

        private (DataGridColumn, HangerReportingColumns, HangerReportsSetting) getColumnSettingMap(DataGridColumn column,
                                                                                                    List<HangerReportsSetting> _currentSettings,
                                                                                                    List<HangerReportsSetting> _defaultSettings)
        {
            // When no enum description equals the header, FirstOrDefault yields the enum's default
            // value.
            HangerReportingColumns columnType = Enum.GetValues(typeof(HangerReportingColumns)).OfType<HangerReportingColumns>()
                                                    .FirstOrDefault(p => p.GetDescription() == column.Header.ToString());

            // A saved setting wins over a default one, and the result is null when neither list
            // has the header.
            return (column, columnType, _currentSettings.FirstOrDefault(p => p.Header == column.Header.ToString())
                             ?? _defaultSettings.FirstOrDefault(p => p.Header == column.Header.ToString()));
        }

        /// <summary>
        /// Groups every valid cut length, in decimal feet, under a label built from the cut's type
        /// plus its material, size and description, each added only when its flag is on. The parts
        /// always come in that order, are joined by " | ", and any blank part reads "No Data". For
        /// example, type "Rod" with a blank material and size "3/8", grouped by material and size,
        /// gives "Rod | No Data | 3/8". Two cuts of 2.5 and 4 ft under that label total 6.5.
        /// </summary>
        private Dictionary<string, double> calculateGrandTotalLengths(HangerCutsTotalLengthsReportSettingsView totalLengthSettingsView,
                                                                      HangerRodAndBearerReport hangerRodAndBearerReport)
        {
            Dictionary<string, double> calculations = new Dictionary<string, double>();
            string splitter = " | ";
            string empty = "No Data";

            foreach (HangerCutView cut in hangerRodAndBearerReport.RodsAndBearers)
            {
                // Cuts with an invalid length are left out entirely, so they add no label and no
                // length.
                if (!cut.Length.IsValid)
                    continue;

                double cutLength = cut.Length[LengthUnits.DecimalFeet];
                string combinedTypes = !string.IsNullOrWhiteSpace(cut.Type) ? cut.Type : empty;

                if (totalLengthSettingsView.TotalByMaterial)
                {
                    if (string.IsNullOrWhiteSpace(cut.MaterialName))
                        combinedTypes += splitter + empty;
                    else
                        combinedTypes += splitter + cut.MaterialName;
                }

                if (totalLengthSettingsView.TotalBySize)
                {
                    if (string.IsNullOrWhiteSpace(cut.Size))
                        combinedTypes += splitter + empty;
                    else
                        combinedTypes += splitter + cut.Size;
                }

                if (totalLengthSettingsView.TotalByDescription)
                {
                    if (string.IsNullOrWhiteSpace(cut.Description))
                        combinedTypes += splitter + empty;
                    else
                        combinedTypes += splitter + cut.Description;
                }

                // Equal labels accumulate; the first cut of a label creates its entry.
                if (calculations.ContainsKey(combinedTypes))
                {
                    calculations[combinedTypes] += cutLength;
                }
                else
                {
                    calculations.Add(combinedTypes, cutLength);
                }
            }

            return calculations;
        }

        #region Events

        /// <summary>
        /// Menu item headers are the setting headers, so showHideColumns can find the grid column
        /// by that text.
        /// </summary>
        private void hangersMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            showHideColumns(menuItem.IsChecked, menuItem.Header.ToString(), reportHanger);
        }

        private void hangerCutsMenuItem_Click(object sender, RoutedEventArgs e)
        {
            MenuItem menuItem = sender as MenuItem;
            showHideColumns(menuItem.IsChecked, menuItem.Header.ToString(), reportRodAndBearer);
        }

        /// <summary>
        /// The toggle button's header text is read from the first TextBlock inside it, which must
        /// equal a column header for anything to change.
        /// </summary>
        private void tglBtn_HideShowHangersColumn_Click(object sender, RoutedEventArgs e)
        {
            var toggleButton = sender as ToggleButton;
            string header = toggleButton?.GetChildOfType<TextBlock>()?.Text;
            showHideColumns(toggleButton.IsChecked.Value, header, reportHanger);
        }

        private void tglBtn_HideShowHangerCutsColumn_Click(object sender, RoutedEventArgs e)
        {
            var toggleButton = sender as ToggleButton;
            string header = toggleButton?.GetChildOfType<TextBlock>()?.Text;
            showHideColumns(toggleButton.IsChecked.Value, header, reportRodAndBearer);
        }

        /// <summary>
        /// Finds the column by header; an unknown header changes nothing. Hidden is the only off
        /// state that the CSV export and the settings saved on close recognise.
        /// </summary>
        private void showHideColumns(bool isChecked, string header, DataGrid dataGrid)
        {
            var gridColumn = dataGrid.Columns.FirstOrDefault(x => x.Header.ToString() == header);
            if (gridColumn == null)
                return;

            if (isChecked)
                gridColumn.Visibility = Visibility.Visible;
            else
                gridColumn.Visibility = Visibility.Hidden;
        }

        public void btnOK_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Asks for a target path and returns without writing if the dialog is cancelled. Builds a
        /// header line from the visible columns in display order, which is the same order
        /// getDataGridRowsAsCsvRow uses for the values, so each heading lines up with its values.
        /// </summary>
        private void btnExportToCsvHangers_Click(object sender, RoutedEventArgs e)
        {
            string filepath = null;
            using (var saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Title = "Save CSV Export:";
                saveFileDialog.Filter = "CSV Files (*.csv) | *.csv";
                saveFileDialog.DefaultExt = ".csv";
                saveFileDialog.FileName = "Report.csv";

                if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                filepath = saveFileDialog.FileName;
            }

            List<string> stringdata = new List<string>();

            string _csvDelimiter = ",";

            //Get Headers
            int index = 0;
            string headerString = string.Empty;
            foreach (DataGridColumn dataGridColm in reportHanger.Columns.OrderBy(p => p.DisplayIndex))
            {
                if (dataGridColm.Visibility == Visibility.Visible)
                {
                    if (index < reportHanger.Columns.Count())
                        headerString += dataGridColm.Header.ToString() + _csvDelimiter;
                    else
                        headerString += dataGridColm.Header.ToString();
                }
                index++;
            }

            stringdata.Add(headerString);


            stringdata.AddRange(
                getDataGridRowsAsCsvRow(_hangerColumnSettingsMap, reportHanger, _csvDelimiter));

            // Writes the file and then opens it with explorer. Only an IOException whose message
            // reports the file as used by another process shows the close-Excel dialog; any other
            // IOException ends the handler with no message.
            try
            {
                File.WriteAllLines(filepath, stringdata);
                System.Diagnostics.Process.Start("explorer.exe", filepath);
            }
            catch (IOException ex)
            {
                if(ex.Message.Contains("used by another process"))
                {
                    TaskDialog.Show("Close Excel", "Excel is Open, please close the file and try again");
                }
            }
        }

        /// <summary>
        /// Builds one CSV line per item in the grid's ItemsSource. The value for each visible
        /// column, in display order, is read by reflection from the property named by the column's
        /// binding path. A column whose path matches no property gives an empty field. Length
        /// columns are reparsed and written in decimal feet with invariant formatting, so decimals
        /// always use a dot.
        /// </summary>
        private List<string> getDataGridRowsAsCsvRow(List<(DataGridColumn, HangerReportingColumns, HangerReportsSetting)> columnSettingsMap, DataGrid reportGrid, string _csvDelimiter)
        {
            List<string> csvRows = new List<string>();
            foreach (object row in reportGrid.ItemsSource)
            {
                // The query is deferred, so the reflection reads run once for the empty-row test
                // and again for the join.
                IEnumerable<string> csvValues = columnSettingsMap.Where(x => x.Item1.Visibility == Visibility.Visible).OrderBy(x => x.Item1.DisplayIndex)
                                                                .Select(x =>
                                                                {
                                                                    var propertyInfo =
                                                                                row.GetType().GetProperty(x.Item1.GetBinding()?.Path.Path);

                                                                    if (propertyInfo == null)
                                                                        return "";
                                                                    else if (x.Item2 == HangerReportingColumns.Length)
                                                                        return new Length(propertyInfo.GetValue(row).ToString())[LengthUnits.DecimalFeet].ToString(CultureInfo.InvariantCulture);
                                                                    else
                                                                        return propertyInfo.GetValue(row)?.ToString() ?? "";
                                                                });

                // Rows whose visible values are all empty are dropped.
                if (!csvValues.All(x => string.IsNullOrEmpty(x)))
                    csvRows.Add(string.Join(_csvDelimiter, csvValues));
            }

            return csvRows;
        }

        /// <summary>
        /// Exports the cut grid the same way as the hanger export, then opens the file through its
        /// default file association.
        /// </summary>
        private void BtnExportToCsvHangerCuts_Click(object sender, RoutedEventArgs e)
        {
            string filepath = null;
            using (var saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Title = "Save CSV Export:";
                saveFileDialog.Filter = "CSV Files (*.csv) | *.csv";
                saveFileDialog.DefaultExt = ".csv";
                saveFileDialog.FileName = "Report.csv";

                if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                filepath = saveFileDialog.FileName;
            }

            List<string> stringdata = new List<string>();

            string _csvDelimiter = ",";

            //Get Headers
            int index = 0;
            string headerString = string.Empty;
            foreach (DataGridColumn dataGridColm in reportRodAndBearer.Columns.OrderBy(p => p.DisplayIndex))
            {
                if (dataGridColm.Visibility == Visibility.Visible)
                {
                    if (index < reportRodAndBearer.Columns.Count())
                        headerString += dataGridColm.Header.ToString() + _csvDelimiter;
                    else
                        headerString += dataGridColm.Header.ToString();
                }
                index++;
            }

            stringdata.Add(headerString);

            reportRodAndBearer.GetDataGridRows();
            stringdata.AddRange(
                getDataGridRowsAsCsvRow(_cutColumnSettingsMap, reportRodAndBearer, _csvDelimiter));

            File.WriteAllLines(filepath, stringdata);
            System.Diagnostics.Process.Start(filepath);
        }

        /// <summary>
        /// Writes the current totals as two columns, the grouping label and its summed decimal
        /// feet, so the file follows the grouping that was last applied. Values use invariant
        /// formatting.
        /// </summary>
        private void BtnExportToCsvGrandTotalLengths_Click(object sender, RoutedEventArgs e)
        {
            string filepath = null;
            using (var saveFileDialog = new SaveFileDialog())
            {
                saveFileDialog.Title = "Save CSV Export:";
                saveFileDialog.Filter = "CSV Files (*.csv) | *.csv";
                saveFileDialog.DefaultExt = ".csv";
                saveFileDialog.FileName = "Report.csv";

                if (saveFileDialog.ShowDialog() != System.Windows.Forms.DialogResult.OK)
                    return;

                filepath = saveFileDialog.FileName;
            }

            List<string> stringdata = new List<string>();
            string _csvDelimiter = ",";

            string headerString = HangerReportingColumns.HangerSpecifications.GetDescription() + _csvDelimiter 
                                  + HangerReportingColumns.TotalLength.GetDescription();
            stringdata.Add(headerString);

            foreach (KeyValuePair<string, double> item in _hangerCutsTotalLengths)
            {
                string itemData = item.Key + _csvDelimiter + item.Value.ToString(CultureInfo.InvariantCulture);
                stringdata.Add(itemData);
            }

            File.WriteAllLines(filepath, stringdata);
            System.Diagnostics.Process.Start(filepath);
        }

        /// <summary>
        /// Rebuilds both column setting lists from the grids as they are now. Entries are
        /// renumbered 0, 1, 2 and so on in display order, and a column is stored as hidden only
        /// when its Visibility is Hidden. The grand-total settings object is not rebuilt here; it
        /// is saved in whatever state it holds when SerializeToXML runs.
        /// </summary>
        private void Win_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            HangerReportSettings newSettings = new HangerReportSettings();

            int index = 0;
            foreach (DataGridColumn dataGridColm in reportHanger.Columns.OrderBy(p => p.DisplayIndex))
            {
                HangerReportsSetting rSettings = new HangerReportsSetting();
                rSettings.Header = dataGridColm.Header.ToString();
                rSettings.DisplayIndex = index;
                rSettings.IsHidden = false;
                if (dataGridColm.Visibility == Visibility.Hidden)
                    rSettings.IsHidden = true;

                newSettings.Settings.Add(rSettings);
                index++;
            }
            _hangerReportFormSettings.HangerReportSettings = newSettings;

            HangerRodAndBearerReportSettings hRodSettings = new HangerRodAndBearerReportSettings();

            index = 0;
            foreach (DataGridColumn dataGridColm in reportRodAndBearer.Columns.OrderBy(p => p.DisplayIndex))
            {
                HangerReportsSetting rSettings = new HangerReportsSetting();
                rSettings.Header = dataGridColm.Header.ToString();
                rSettings.DisplayIndex = index;
                rSettings.IsHidden = false;
                if (dataGridColm.Visibility == Visibility.Hidden)
                    rSettings.IsHidden = true;

                hRodSettings.Settings.Add(rSettings);
                index++;
            }
            _hangerReportFormSettings.HangerRodAndBearerReportSettings = hRodSettings;

            // Writes all form settings, including both lists just replaced.
            _settingsXML.SerializeToXML();
        }

        /// <summary>
        /// Recomputes the totals from the current checkbox state and binds a new list, which makes
        /// the grid show the new grouping.
        /// </summary>
        public void grandTotalLength_checkBox_Click(object sender, RoutedEventArgs e)
        {
            List<HangerCutsTotalLengthsView> calculations = new List<HangerCutsTotalLengthsView>();
            _hangerCutsTotalLengths = calculateGrandTotalLengths(_hangerCutsTotalLengthsReportSettingsView, _hangerRodAndBearerReport);
            foreach (KeyValuePair<string, double> item in _hangerCutsTotalLengths)
            {
                calculations.Add(new HangerCutsTotalLengthsView(item));
            }

            TotalLengths.ItemsSource = calculations;
        }

        #endregion

        /// <summary>
        /// Runs when a cell edit ends, but acts only on the hanger name column, using the grid's
        /// selected HangerView. A blank, unchanged or already used name is ignored or rejected
        /// before the model is touched; a duplicate name shows a message and puts the old text back
        /// in the editor.
        /// </summary>
        private void hangerReporting_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            var item = reportHanger.SelectedItem as HangerView;
            var element = _doc.GetElement(new ElementId(item.Hanger.ElementID));
            string oldName = item.HangerName;
            if (e.Column == clHangerName)
            {
                var _control = e.EditingElement as TextBox;
                if (_control == null)
                    return;

                var _itemValue = _control.Text;
                if (string.IsNullOrWhiteSpace(_itemValue))
                    return;


                if (_control.Text == oldName)
                    return;

                // The duplicate check compares against every hanger in the report, so names stay
                // unique within it.
                if (_hangerReport.Report.Any(x => x.HangerName == _control.Text))
                {
                    TaskDialog.Show("Invalid Hanger Name", "Hanger Name Already Exists!  Please try again.");
                    _control.Text = item.HangerName;
                    return;
                }

                // Both maps are keyed by the owning element's id as a string, which is why revitId
                // below is built with ToString.
                var attachFamilyMap = FamilyUtils.GetFamiliesToOwnerMap(_doc, "FabPro_Attachment");
                var fpFamilyMap = FamilyUtils.GetFamiliesToOwnerMap(_doc, "FabPro_FieldPoint");

                using (Transaction transaction = new Transaction(_doc, "Hanger Re-name"))
                {
                    transaction.Start();

                    try
                    {
                        // The view is updated first, and the catch block restores it if anything
                        // later fails.
                        item.HangerName = _itemValue;
                        Parameter para_hanger_name = element.get_Parameter(FpHangerName.GUID);
                        if (para_hanger_name != null && !para_hanger_name.IsReadOnly)
                            para_hanger_name.Set(_itemValue);

                        var revitId = element.Id.ToString();

                        // Each attachment keeps the part of its id from the last '-' onward, after
                        // the new hanger name; renaming to "H7" turns "H-12-3" into "H7-3". Ids
                        // without a '-' are left unchanged.
                        if (attachFamilyMap.ContainsKey(revitId))
                        {
                            foreach (var family in attachFamilyMap[revitId])
                            {
                                Parameter p = family.get_Parameter(FpAttachmentId.GUID);
                                string attachId = p?.AsString();

                                if (!string.IsNullOrWhiteSpace(attachId) && attachId.IndexOf('-') >= 0)
                                {
                                    string newId = _itemValue + attachId.Substring(attachId.LastIndexOf('-'));
                                    if (p != null && !p.IsReadOnly)
                                        p.Set(newId);
                                }
                            }
                        }

                        // Every occurrence of the old name inside a field point description is
                        // replaced; with old name "H-12" and new name "H7", "H-12 top" becomes "H7
                        // top".
                        if (fpFamilyMap.ContainsKey(revitId))
                        {
                            foreach (var family in fpFamilyMap[revitId])
                            {
                                Parameter p = family.get_Parameter(FpPointDescription.GUID);
                                string desc = p?.AsString();
                                if (!string.IsNullOrWhiteSpace(desc) && desc.Contains(oldName))
                                {
                                    string newDesc = desc.Replace(oldName, _itemValue);
                                    if (p != null && !p.IsReadOnly)
                                        p.Set(newDesc);
                                }
                            }
                        }

                        transaction.Commit();

                    }
                    catch (Exception _e)
                    {
                        transaction.RollBack();
                        Log.Instance.Error(_e);
                        item.HangerName = oldName;
                        _control.Text = oldName;
                        TaskDialog.Show("Hanger Re-name", "The hanger could not be renamed. The model was not changed.");
                    }
                }
            }


        }
    }
}
