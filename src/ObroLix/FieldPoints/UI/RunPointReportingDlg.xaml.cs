/*
 * Lets the user report, export, import and compare field points in one window. The constructor
 * loads saved settings (model file first, user file second, defaults last), builds the settings
 * view and a coordinate converter, and hands the converter's getter to FieldPoint. The selection
 * handlers change FieldPoint's static coordinate system, precision and conversion factor, then
 * rebind the grids so rows are re-read. Export writes the model grid to a delimited file and can
 * add DXF, DWG and IFC exports of the active view; import parses a delimited file into points, and
 * comparison pairs model and imported points by name. Applying chosen comparisons closes the
 * dialog with DialogResult true and leaves the selection and a base point in fields, and closing
 * saves the settings.
 */
#region Namespaces

using Autodesk.Revit.DB;
using Microsoft.Win32;
using BradeLia.Common.Attributes;
using KeyDefs = BradeLia.Data.KeyDefs;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Utilities;
using BradeLia.UI.Extensions;
using BradeLia.XMLSettings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows;
using Visibility = System.Windows.Visibility;
using System.Windows.Controls;
using System.Windows.Input;
using ObroLix.FieldPoints.Views;
using ObroLix.HELPERS;
using ObroLix.HELPERS.UI.Views;
using ObroLix.BRADELIA.WPF.Controls;
using Forms = System.Windows.Forms;
using TaskDialog = Autodesk.Revit.UI.TaskDialog;
using FieldPointType = global::FieldPoints.FieldPointType;


#endregion //Namespaces

namespace ObroLix.FieldPoints.UI
{
    /// <summary>
    /// Interaction logic for RunPointReportingDlg.xaml
    /// </summary>
    public partial class RunPointReportingDlg : BIMProWindow
    {
        #region Fields

        /// <summary>
        /// View model set as DataContext; it owns the model, imported and comparison point views
        /// that the three grids bind to, and GetSettings returns settings built from the current
        /// selections.
        /// </summary>
        internal PointReportingSettingsView SettingsView;

        /// <summary>
        /// Static, so every instance shares it; the constructor resets and reloads it, the
        /// delimiter pattern reads it, and additionalExports_SelectionChanged writes its export
        /// list.
        /// </summary>
        private static PointReportingSettings _settings; // get/set from xml

        /// <summary>
        /// The document title, used as the key that picks the model-specific settings file.
        /// </summary>
        private string _modelTitle;

        private Document _doc;
        /// <summary>
        /// Set to true only by updateModel_Click, and only when at least one comparison is
        /// selected.
        /// </summary>
        internal bool AddorUpdatePoints;

        /// <summary>
        /// Replaced by updateModel_Click with the comparisons whose Selected flag is set.
        /// </summary>
        internal List<FieldPointComparisonView> SelectedComparisonViews = new List<FieldPointComparisonView>();

        /// <summary>
        /// The origin passed through FieldPoint.CoordGetter for the displayed coordinate system
        /// with the flag false, stored by updateModel_Click.
        /// </summary>
        internal XYZ BasePoint;

        #endregion //Fields

        #region Properties

        /// <summary>
        /// Regex fragment for the configured delimiter, escaped where needed: Comma gives "\,",
        /// Semicolon "\;", Tab "\t" and Space a literal space. When settings are null or the
        /// delimiter is any other value, the comma fragment is used.
        /// </summary>
        private static string _delimiterRegexPatternPart
        {
            get
            {
                return _settings?.Delimiter == FileExportDelimiter.Comma ? "\\," :
                    _settings?.Delimiter == FileExportDelimiter.Semicolon ? "\\;" :
                    _settings?.Delimiter == FileExportDelimiter.Space ? " " :
                    _settings?.Delimiter == FileExportDelimiter.Tab ? "\\t" :
                    "\\,";
            }
        }

        /// <summary>
        /// Point-line pattern for files with X before Y. The name may hold letters, digits, hyphen,
        /// underscore, asterisk and whitespace; each coordinate is an optional minus, digits, an
        /// optional dot and digits, and every field through z must be followed by a delimiter. With
        /// commas, "P1,10.5,-2,3,Corner" gives name P1, x 10.5, y -2, z 3 and description Corner,
        /// while "P1,10.5,-2,3" fails because z has no trailing delimiter. When hasTypeImported is
        /// true, one more column is consumed between the name and x.
        /// </summary>
        private static string _importXFirstPointPattern(bool hasTypeImported) => "^(?<name>[a-zA-Z0-9\\-_*\\d\\s]*)" +
                $"(?<delimiter>{_delimiterRegexPatternPart})" +
                $"{(hasTypeImported ? $"(?<type>[a-zA-Z0-9\\-_*\\d\\s]*)({_delimiterRegexPatternPart})" : "")}" +
                $"(?<x>\\-{{0,1}}[0-9]*?\\.{{0,1}}[0-9]*?)({_delimiterRegexPatternPart})" +
                $"(?<y>\\-{{0,1}}[0-9]*?\\.{{0,1}}[0-9]*?)({_delimiterRegexPatternPart})" +
                $"(?<z>\\-{{0,1}}[0-9]*?\\.{{0,1}}[0-9]*?)({_delimiterRegexPatternPart})" +
                $"(?<description>.*?)$";

        /// <summary>
        /// Builds a new Regex on each call, so it reflects the delimiter set at that moment;
        /// import_Click calls it once per point line.
        /// </summary>
        private static Regex _importXFirstPointRegex(bool hasTypeImported) => new Regex(_importXFirstPointPattern(hasTypeImported));

        /// <summary>
        /// Same as the X-first pattern except that the first coordinate column is captured as y and
        /// the second as x; because the groups are named, import_Click reads x and y the same way
        /// for both orders.
        /// </summary>
        private static string _importYFirstPointPattern(bool hasTypeImported) => "^(?<name>[a-zA-Z0-9\\-_*\\d\\s]*)" +
                        $"(?<delimiter>{_delimiterRegexPatternPart})" +
                        $"{(hasTypeImported ? $"(?<type>[a-zA-Z0-9\\-_*\\d\\s]*)({_delimiterRegexPatternPart})" : "")}" +
                        $"(?<y>\\-{{0,1}}[0-9]*?\\.{{0,1}}[0-9]*?)({_delimiterRegexPatternPart})" +
                        $"(?<x>\\-{{0,1}}[0-9]*?\\.{{0,1}}[0-9]*?)({_delimiterRegexPatternPart})" +
                        $"(?<z>\\-{{0,1}}[0-9]*?\\.{{0,1}}[0-9]*?)({_delimiterRegexPatternPart})" +
                        $"(?<description>.*?)$";

        private static Regex _importYFirstPointRegex(bool hasTypeImported) => new Regex(_importYFirstPointPattern(hasTypeImported));

        /// <summary>
        /// Header-row pattern: three column tokens, each one of N, E, H, X, Y or Z in either case
        /// followed by parentheses holding only lowercase letters or nothing, then any text and a
        /// tab, comma, semicolon or space. Only the first token is captured. It is not anchored, so
        /// "Name,E(m),N(m),H(m),Desc" matches with first E, and "Name,N(m),E(m),H(m),Desc" with
        /// first N.
        /// </summary>
        private static string _importHeaderOrderPattern = "(?<first>[NnEeHhXxYyZz])\\([a-z]*?\\).*?(\\t|\\,|\\;| )" +
                        "([NnEeHhXxYyZz])\\([a-z]*?\\).*?(\\t|\\,|\\;| )" +
                        "([NnEeHhXxYyZz])\\([a-z]*?\\).*?(\\t|\\,|\\;| )";

        /// <summary>
        /// Built once, since unlike the point patterns the header pattern does not depend on the
        /// delimiter setting.
        /// </summary>
        private static Regex _importHeaderRegex = new Regex(_importHeaderOrderPattern);

        /// <summary>
        /// True when the column's header text is in the allowed list; a null column is checked as
        /// an empty header.
        /// </summary>
        private static bool columnToggleEnabled(DataGridColumn dgc) => enabledColumnVisibilityToggles.Contains($"{dgc?.Header}");

        /// <summary>
        /// Filled by the constructor with only the model type column's header; static, and null
        /// until the first dialog is constructed.
        /// </summary>
        private static List<string> enabledColumnVisibilityToggles { get; set; }

        /// <summary>
        /// Exposes columnToggleEnabled as a settable delegate on the instance.
        /// </summary>
        public Func<DataGridColumn, bool> ColumnToggleEnabledFunction { get; set; } = x => columnToggleEnabled(x);


        #endregion //Properties

        #region Constructors


        /// <summary>
        /// Initializes a new instance of the PointReportingDlg class.
        /// </summary>
        internal RunPointReportingDlg(Document doc, List<FieldPoint> fieldPoints)
        {
            this._doc = doc;
            this._modelTitle = this._doc.Title;

            //load settings
            _settings = null;

            // An empty title key selects the per-user path. The model-specific file takes
            // precedence over the user file.
            string modelSettingsFileName = DocUtils.GetModelOrUserSettingsPathName(SettingsType.PointReportingSettings, this._modelTitle);
            string userSettingsFileName = DocUtils.GetModelOrUserSettingsPathName(SettingsType.PointReportingSettings, string.Empty);

            if (File.Exists(modelSettingsFileName))
            {
                _settings = PointReportingSettings.DeSerializeFromXml(modelSettingsFileName);
            }
            else if (File.Exists(userSettingsFileName))
            {
                _settings = PointReportingSettings.DeSerializeFromXml(userSettingsFileName);
            }

            // Covers both a missing file and a file that deserializes to null.
            if (_settings == null)
            {
                _settings = new PointReportingSettings();
            }

            //create new coordinate getter and pass to fieldPoint static methods
            PointReportCoordinateSystem_Revit coordinateSystem = new PointReportCoordinateSystem_Revit(this._doc);
            // The same converter goes to the settings view and, through SetCoordGetter, to
            // FieldPoint's static getter that import_Click and updateModel_Click call; being
            // static, it is set by the last dialog constructed.
            SettingsView = new PointReportingSettingsView(_settings, fieldPoints, coordinateSystem);
            FieldPoint.SetCoordGetter(coordinateSystem.CoordGetter);

            // Named grids and columns exist only after InitializeComponent, so the DataContext,
            // grid binding and toggle list must come after it.
            InitializeComponent();
            this.DataContext = SettingsView;
            this.fieldPoints.ItemsSource = SettingsView.ModelFieldPointViews;

            // Column hiding is deferred to the Loaded event; the local function reads the static
            // _settings when the event fires, not when it is attached.
            void columnVisibilityToggles_Init(object sender, RoutedEventArgs e) =>
                this.RunPointReportingDlg_Loaded(sender, e, _settings);

            this.Loaded += columnVisibilityToggles_Init;


            //enable which columns can be toggled
            enabledColumnVisibilityToggles = new List<string>()
            {
                $"{modelType.Header}",
            };
        }

        /// <summary>
        /// Collapses the columns listed in each of the three saved hide lists, matched by header
        /// text; window_Closing writes the lists back.
        /// </summary>
        private void RunPointReportingDlg_Loaded(object sender, RoutedEventArgs e, PointReportingSettings settings)
        {
            //set column visibilities from xml
            foreach (string s in settings.ExportColumnsToHide)
            {
                hideColumn(this.fieldPoints, s);
            }

            foreach (string s in settings.ImportColumnsToHide)
            {
                hideColumn(this.importFieldPoints, s);
            }

            foreach (string s in settings.CompareColumnsToHide)
            {
                hideColumn(this.fieldPointComparisons, s);
            }
        }


        /// <summary>
        /// Finds the first column whose header text equals the saved name; a name that matches
        /// nothing, for example a coordinate header saved under other units, is ignored.
        /// </summary>
        private void hideColumn(DataGrid dg, string columnHeader)
        {
            DataGridColumn dgc = dg.Columns.FirstOrDefault(x => x.Header?.ToString() == columnHeader);

            if (dgc == null)
            {
                return;
            }

            dgc.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Enter runs export and Escape closes through ok_Click; other keys do nothing here.
        /// </summary>
        private void window_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.Key)
            {
                case Key.Enter:
                    export_Click(sender, e);
                    break;
                case Key.Escape:
                    ok_Click(sender, e);
                    break;
            }
        }

        /// <summary>
        /// Settings come from the view and hidden columns from the grids' current visibility. The
        /// same data is written to both the model file and the user file, so the latest choices
        /// also become the starting point for a model opened without its own file.
        /// </summary>
        private void window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            //get settings
            PointReportingSettings currentSettings = SettingsView.GetSettings();

            currentSettings.ExportColumnsToHide = getHiddenColumnNames(this.fieldPoints);
            currentSettings.ImportColumnsToHide = getHiddenColumnNames(this.importFieldPoints);
            currentSettings.CompareColumnsToHide = getHiddenColumnNames(this.fieldPointComparisons);

            //serialize to xml (save)
            string modelSettingsFileName = DocUtils.GetModelOrUserSettingsPathName(SettingsType.PointReportingSettings, _modelTitle);
            currentSettings.SerializeToXml(modelSettingsFileName);

            string userSettingsFileName = DocUtils.GetModelOrUserSettingsPathName(SettingsType.PointReportingSettings, string.Empty);
            currentSettings.SerializeToXml(userSettingsFileName);
        }

        /// <summary>
        /// Hidden and Collapsed both count as not visible; columns with a null header are left out.
        /// </summary>
        private List<string> getHiddenColumnNames(DataGrid dg)
        {
            return dg.Columns.Where(x => x.Visibility != Visibility.Visible)
                .Select(x => x.Header?.ToString()).Where(x => x != null).ToList();
        }

        /// <summary>
        /// button click event handler for OK button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ok_Click(object sender, RoutedEventArgs e)
        {
            // Closes without setting DialogResult or AddorUpdatePoints, so nothing is marked for
            // applying to the model.
            this.Close();
        }

        /// <summary>
        /// export option
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void export_Click(object sender, RoutedEventArgs e)
        {
            //get settings from view
            PointReportingSettings settings = this.SettingsView.GetSettings();

            //show file dialog for save path
            string filepath = null;

            // Filter and default name follow the chosen file format; cancelling ends the export
            // before anything is written.
            using (Forms.SaveFileDialog fd = new Forms.SaveFileDialog())
            {
                fd.Title = "Save Point Export:";
                fd.Filter = settings.FileFormat.GetFileDialogFilter();
                fd.FileName = "Point Report" + settings.FileFormat.GetDefaultExtension();

                Forms.DialogResult result = fd.ShowDialog();

                if (result != Forms.DialogResult.OK)
                {
                    return;
                }

                filepath = fd.FileName;
            }

            //export to file
            try
            {
                // Only the model points grid is exported. exportPointsToFile logs and returns on
                // its own failures without throwing, so the extra exports and the folder opening
                // below still run after a failed write.
                exportPointsToFile(
                    this.fieldPoints,
                    filepath,
                    settings.Delimiter.GetStringLiteral()
                    );

                // The extra exports reuse the directory and the base name without extension, so
                // they land beside the text file under the same name.
                string fileDir = Path.GetDirectoryName(filepath);
                string fileName = Path.GetFileNameWithoutExtension(filepath);

                // AdditionalExports holds enum descriptions, as stored by
                // additionalExports_SelectionChanged, so each entry is compared with
                // GetDescription.
                foreach (string s in settings.AdditionalExports)
                {
                    //dxf
                    if (s == PointReportAdditionalExport.DXF.GetDescription())
                    {
                        // Exports only the active view; an exception here reaches the outer catch
                        // and skips any remaining exports and the folder opening.
                        _doc.Export(
                            fileDir,
                            fileName,
                            new List<ElementId>() { this._doc.ActiveView.Id },
                            new DXFExportOptions()
                            );
                    }
                    //dwg
                    else if (s == PointReportAdditionalExport.DWG.GetDescription())
                    {
                        // Same as the DXF branch with DWG options, and the same exception path.
                        _doc.Export(
                            fileDir,
                            fileName,
                            new List<ElementId>() { this._doc.ActiveView.Id },
                            new DWGExportOptions()
                            );

                    }
                    //ifc
                    else if (s == PointReportAdditionalExport.IFC.GetDescription())
                    {
                        // IFC export runs inside a transaction; on failure it is rolled back and
                        // logged, and the loop moves on to the next export.
                        using (Transaction t = new Transaction(_doc, "IFC Export"))
                        {
                            try
                            {
                                t.Start();

                                _doc.Export(
                                    fileDir,
                                    fileName,
                                    new IFCExportOptions()
                                    );

                                t.Commit();
                            }
                            catch (Exception ex)
                            {
                                t.RollBack();
                                Log.Instance.Error(ex.Message);
                            }
                        }
                    }
                }

                //open folder for user to view exported files
                System.Diagnostics.Process.Start("explorer.exe", fileDir);
            }
            catch (Exception ex)
            {
                // Errors are only logged; the user sees no message.
                Log.Instance.Error(ex.Message);
            }
        }



        /// <summary>
        /// Writes a header line and then one line per row, joining values with the given delimiter;
        /// values are written as their ToString text without quoting.
        /// </summary>
        private void exportPointsToFile(DataGrid grid, string filePath, string delimiter)
        {
            // Checked in list order; the first failing check logs its message and returns, so the
            // null-grid check runs before any check that reads the grid.
            List<(Func<bool> failCondition, string errorMessage)> conditionTestParameters = new List<(Func<bool> failCondition, string errorMessage)>()
            {
                (()=> grid == null, "DataGrid is null. Cannot export data from a null grid."),
                (()=> string.IsNullOrWhiteSpace(filePath), "FilePath is null or white space. Cannot export to empty path."),
                (()=> string.IsNullOrEmpty(delimiter), "Delimeter is null or empty. Cannot export data."),
                (()=> !(grid?.Columns?.Count > 0), "No columns to export"),
                (()=> !(grid.ItemsSource.GetEnumerator().MoveNext()), "No rows to export"),
            };

            foreach (var conditionTest in conditionTestParameters)
            {
                if (conditionTest.failCondition.Invoke())
                {
                    Log.Instance.Error(conditionTest.errorMessage);
                    return;
                }
            }

            List<string> lines = new List<string>();

            // Columns are written in DisplayIndex order, so reordering done by
            // columnOrder_SelectionChanged carries into the file.
            List<DataGridColumn> visibleColumns = grid.Columns.Cast<DataGridColumn>().OrderBy(x => x.DisplayIndex).ToList();

            List<object> headers = visibleColumns.Select(c => c.Header).ToList();
            // A null header is joined as empty text.
            string joinedHeaders = string.Join(delimiter, headers);
            lines.Add(joinedHeaders);

            // Each item is cast to FieldPointView; any other item type throws, and the exception
            // reaches export_Click's catch.
            foreach (FieldPointView row in grid.ItemsSource)
            {
                List<string> row_colVals = new List<string>();
                // Public instance properties are looked up again for every row.
                PropertyInfo[] properties = row.GetType().GetProperties(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public);

                foreach (var col in visibleColumns)
                {
                    // The property name comes from the column's binding path, or from the header
                    // text when there is no path.
                    string propertyName = col.GetBinding()?.Path?.Path ?? col.Header as string;
                    if (!string.IsNullOrEmpty(propertyName))
                    {
                        // Properties are tried in declaration order and a name that merely
                        // contains the path also counts, so for a path "X" a property "PointX"
                        // declared before one named "X" is the one read.
                        PropertyInfo prop = properties.FirstOrDefault(
                            p => string.Equals(p.Name, propertyName) || p.Name.Contains(propertyName)
                            );

                        if (prop != null)
                        {
                            // A null value is written as an empty field.
                            string val = prop.GetValue(row)?.ToString() ?? string.Empty;
                            row_colVals.Add(val);
                            continue;
                        }
                    }

                    // A column that resolves to no property gets an empty field, so each line
                    // keeps as many fields as the header.
                    row_colVals.Add(string.Empty);
                }

                string joined = string.Join(delimiter, row_colVals);
                lines.Add(joined);
            }

            //write to file
            try
            {
                // Overwrites any existing file; a write failure is logged and not rethrown.
                File.WriteAllLines(filePath, lines);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex.Message);
            }
        }

        /// <summary>
        /// Writes a finished edit of the name, type or description cell straight to the matching
        /// parameter of the point's family instance, found by GUID; rows without a FieldPointView
        /// or family instance are ignored.
        /// </summary>
        private void fieldPoints_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            FamilyInstance fieldPointFamilyInstance = (e.Row?.Item as FieldPointView)?.GetFieldPoint()?.GetFamilyInstance();

            if (fieldPointFamilyInstance == null)
            {
                return;
            }

            // One transaction per edit; an exception rolls it back and logs it, and the commit
            // also runs when no parameter was set.
            using (Transaction t = new Transaction(_doc, "Edit Point"))
            {
                t.Start();

                try
                {
                    if (e.Column == modelName)
                    {
                        TextBox txt = e.EditingElement as TextBox;
                        // Double quotes are removed before the value is stored.
                        string cleanedText = txt.Text.Replace("\"", string.Empty); //for text fields

                        Parameter p = fieldPointFamilyInstance.get_Parameter(KeyDefs.BIMPro.FpPointName.GUID);

                        if (txt != null && p != null && !p.IsReadOnly)
                        {
                            p.Set(cleanedText);
                        }
                    }
                    else if (e.Column == modelType)
                    {
                        // For the type column the ComboBox's text is stored.
                        ComboBox cboType = e.EditingElement as ComboBox;
                        string cleanedText = cboType.Text.Replace("\"", string.Empty); //for text fields

                        Parameter p = fieldPointFamilyInstance.get_Parameter(KeyDefs.BIMPro.FpPointType.GUID);

                        if (cboType != null && p != null && !p.IsReadOnly)
                        {
                            p.Set(cleanedText);
                        }
                    }
                    else if (e.Column == modelDescription)
                    {
                        TextBox txt = e.EditingElement as TextBox;
                        string cleanedText = txt.Text.Replace("\"", string.Empty); //for text fields

                        Parameter p = fieldPointFamilyInstance.get_Parameter(KeyDefs.BIMPro.FpPointDescription.GUID);

                        if (txt != null && p != null && !p.IsReadOnly)
                        {
                            p.Set(cleanedText);
                        }
                    }

                    t.Commit();
                }
                catch (Exception ex)
                {
                    t.RollBack();
                    Log.Instance.Error(ex);
                }
            }
        }

        /// <summary>
        /// Setting ItemsSource to null and back makes both point grids rebuild their rows, so
        /// values are re-read after the static coordinate system changes.
        /// </summary>
        private void coordinateSystem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection (index -1) or a sender that is not a ComboBox changes nothing.
            if (!(sender is ComboBox cbo) || cbo.SelectedIndex == -1)
            {
                return;
            }

            //unload datagrids
            this.fieldPoints.ItemsSource = null;
            this.importFieldPoints.ItemsSource = null;

            //update coord system
            FieldPoint.CoordinateSystem = cbo.SelectedItem as string;

            //reload datagrids

            this.fieldPoints.ItemsSource = SettingsView.ModelFieldPointViews;
            this.importFieldPoints.ItemsSource = SettingsView.ImportedFieldPointViews;
        }

        /// <summary>
        /// Same unbind, change and rebind sequence as coordinateSystem_SelectionChanged, for the
        /// static precision, which is read back from the settings view rather than from the
        /// ComboBox.
        /// </summary>
        private void precision_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is ComboBox cbo) || cbo.SelectedIndex == -1)
            {
                return;
            }

            //unload datagrids
            this.fieldPoints.ItemsSource = null;
            this.importFieldPoints.ItemsSource = null;

            //update precision

            FieldPoint.SetPrecision(SettingsView.GetSettings().Precision);
            //reload datagrids

            this.fieldPoints.ItemsSource = SettingsView.ModelFieldPointViews;
            this.importFieldPoints.ItemsSource = SettingsView.ImportedFieldPointViews;
        }

        /// <summary>
        /// Like the other handlers, but also rewrites the coordinate headers to show the new unit;
        /// PointReportUnits.None is used when the view returns no settings. The conversion factor
        /// set here is what import_Click divides imported coordinates by.
        /// </summary>
        private void units_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is ComboBox cbo) || cbo.SelectedIndex == -1)
            {
                return;
            }

            //unload datagrids
            this.fieldPoints.ItemsSource = null;
            this.importFieldPoints.ItemsSource = null;

            //get conversion factor
            PointReportUnits unit = PointReportUnits.None;
            PointReportingSettings settings = this.SettingsView.GetSettings();
            if (settings != null)
            {
                unit = settings.Units;
            }

            //update conversion factor
            FieldPoint.SetConversionFactor(unit);
            updateHeaderText();

            //reload datagrids
            this.fieldPoints.ItemsSource = this.SettingsView.ModelFieldPointViews;
            this.importFieldPoints.ItemsSource = this.SettingsView.ImportedFieldPointViews;
        }

        /// <summary>
        /// Moves the chosen first coordinate column, Y for YXZ or X for XYZ, to display index 2 in
        /// both the model and import grids; WPF shifts the other columns to keep indexes unique,
        /// and None leaves the order as it is. Because export follows display order, the header row
        /// it writes is what import_Click reads back to choose the order.
        /// </summary>
        private void columnOrder_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is ComboBox cbo) || cbo.SelectedIndex == -1)
            {
                return;
            }

            //update preview
            PointReportColumnOrder columnOrder = this.SettingsView.GetSettings().ColumnOrder;

            switch (columnOrder)
            {
                case PointReportColumnOrder.None:
                    break;
                case PointReportColumnOrder.YXZ:
                    this.modelPointY.DisplayIndex = this.importPointY.DisplayIndex = 2;
                    break;
                case PointReportColumnOrder.XYZ:
                    this.modelPointX.DisplayIndex = this.importPointX.DisplayIndex = 2;
                    break;
                default:
                    break;
            }

        }

        /// <summary>
        /// Only refreshes the headers; the grids are not rebound.
        /// </summary>
        private void headerText_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!(sender is ComboBox cbo) || cbo.SelectedIndex == -1)
            {
                return;
            }

            updateHeaderText();
        }


        /// <summary>
        /// Rebuilds the whole export list from every checked entry whose Name parses as a
        /// PointReportAdditionalExport, storing descriptions; entries that do not parse are
        /// dropped.
        /// </summary>
        private void additionalExports_SelectionChanged(object sender, RoutedEventArgs e)
        {
            if (!(sender is CheckBox chk))
            {
                return;
            }

            List<string> selectedList = new List<string>();

            foreach (MultiSelectComboboxEntry entry in this.SettingsView.AdditionalExportOptions)
            {

                if (entry.IsChecked.GetValueOrDefault()
                    && Enum.TryParse(entry.Name, out PointReportAdditionalExport exportType))
                {
                    selectedList.Add(exportType.GetDescription());
                }
            }

            //update settings
            _settings.AdditionalExports = selectedList;
        }

        /// <summary>
        /// button click event for import
        /// open file and get the points from it
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void import_Click(object sender, RoutedEventArgs e)
        {
            // The import grid is emptied first, so a cancelled or failed import leaves it empty;
            // any exception while choosing, reading or parsing is logged and ends the import.
            try
            {
                //unload points
                this.importFieldPoints.ItemsSource = null;

                // Configure open file dialog box
                string filepath = string.Empty;

                // The filter order fixes the 1-based FilterIndex values used below: 1 CSV, 2 DAT,
                // 3 TXT.
                string filter = $"CSV files (*.csv)|*.csv|" +
                                $"DAT files (*.dat)|*.dat|" +
                                $"TXT files (*.txt)|*.txt";

                using (Forms.OpenFileDialog fd = new Forms.OpenFileDialog())
                {
                    fd.Title = "Save Point Export:";
                    fd.Filter = filter;

                    FileExtension settingsFileExt = this.SettingsView.GetSettings().FileFormat;

                    // Preselects the filter matching the export file format; CSV, None and any
                    // other value use the CSV filter.
                    switch (settingsFileExt)
                    {
                        case FileExtension.DAT:
                            fd.FilterIndex = 2;
                            break;
                        case FileExtension.TXT:
                            fd.FilterIndex = 3;
                            break;
                        case FileExtension.None:
                        default:
                            fd.FilterIndex = 1;
                            break;
                    }

                    Forms.DialogResult result = fd.ShowDialog();

                    if (result != Forms.DialogResult.OK)
                    {
                        return;
                    }

                    filepath = fd.FileName;
                }

                if (!File.Exists(filepath))
                {
                    return;
                }


                // FileShare.ReadWrite lets the file be read while another program has it open for
                // writing.
                using (StreamReader reader = new StreamReader(File.Open(filepath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                {
                    string fileText = reader.ReadToEnd();
                    // Splits on Windows, old Mac and Unix line endings alike.
                    string[] lines = Regex.Split(fileText, "\r\n|\r|\n");

                    // row advances for the header and for each named point line, not for blank or
                    // nameless lines; while it is still 0 each line is first tried as a header, so
                    // a header after leading blank lines is still found. The same counter appears
                    // in the error message.
                    int row = 0;
                    // XYZ is the order used when neither a header nor the displayed column order
                    // decides it.
                    PointReportColumnOrder columnOrder = PointReportColumnOrder.XYZ;

                    // The type-column flag starts from whether the model type column is visible
                    // and is replaced by the header's content when a header is found.
                    List<FieldPoint> points = new List<FieldPoint>();

                    // *** decode first row (header row) -- determine Y,X,Z or N,E,H order ***

                    bool hasTypeImported = modelType.Visibility == Visibility.Visible;

                    foreach (string line in lines)
                    {
                        if (row == 0)
                        {
                            Match headerOrderMatch = _importHeaderRegex.Match(line);

                            if (headerOrderMatch.Success)
                            {
                                // A header whose first token is Y or N means Y comes first; E, H,
                                // X or Z keeps X first. For example "Name,N(m),E(m),H(m),Desc"
                                // selects YXZ.
                                if (headerOrderMatch.Groups["first"].Value.StartsWith("y", StringComparison.InvariantCultureIgnoreCase)
                                    || headerOrderMatch.Groups["first"].Value.StartsWith("n", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    columnOrder = PointReportColumnOrder.YXZ;
                                }
                                else
                                {
                                    columnOrder = PointReportColumnOrder.XYZ;
                                }

                                // A header containing "Type", case-sensitive, turns on the type
                                // column in the point pattern.
                                hasTypeImported = line.Contains("Type");

                                // The header line itself is not parsed as a point.
                                row++;
                                continue;
                            }
                            else //there was no match, so the first row is a point set
                            {
                                // Without a header the displayed column order decides, and the
                                // first line falls through to be parsed as a point.
                                if (SettingsView.ColumnOrderDisplay == PointReportColumnOrder.YXZ.GetDescription())
                                {
                                    columnOrder = PointReportColumnOrder.YXZ;
                                }
                                else if (SettingsView.ColumnOrderDisplay == PointReportColumnOrder.XYZ.GetDescription())
                                {
                                    columnOrder = PointReportColumnOrder.XYZ;
                                }
                            }

                        }

                        // Every imported point gets an empty task name and sitting number and the
                        // Survey type.
                        string name = string.Empty;
                        string x = string.Empty;
                        string y = string.Empty;
                        string z = string.Empty;
                        string description = string.Empty;
                        string taskName = string.Empty;
                        string sittingNumber = string.Empty;

                        FieldPointType pointType = FieldPointType.Survey;

                        // *** decode 2nd row and on (points) ***
                        if (String.IsNullOrWhiteSpace(line.Trim()))
                        {
                            continue;
                        }

                        if (columnOrder == PointReportColumnOrder.XYZ)
                        {
                            Match match = _importXFirstPointRegex(hasTypeImported).Match(line);

                            // The first line that fails to match ends the whole import: points
                            // read so far are dropped, the import grid stays empty and the compare
                            // tab is not enabled.
                            if (!match.Success)
                            {
                                TaskDialog.Show("Error", "Could not read file at line " + row);
                                return;
                            }

                            //name
                            name = match.Groups["name"].Value?.Trim()?.Replace("\"", string.Empty);

                            //x
                            x = match.Groups["x"].Value?.Trim()?.Replace("\"", string.Empty);

                            //y
                            y = match.Groups["y"].Value?.Trim()?.Replace("\"", string.Empty);

                            //z
                            z = match.Groups["z"].Value?.Trim()?.Replace("\"", string.Empty);

                            //description
                            description = match.Groups["description"].Value?.Trim()?.Replace("\"", string.Empty);
                        }
                        else
                        {
                            // Y-first counterpart of the branch above, with the same abort on a
                            // non-matching line.
                            Match match = _importYFirstPointRegex(hasTypeImported).Match(line);

                            if (!match.Success)
                            {
                                TaskDialog.Show("Error", "Could not read file at line " + row);
                                return;
                            }

                            //name
                            name = match.Groups["name"].Value?.Trim()?.Replace("\"", string.Empty);

                            //x
                            x = match.Groups["x"].Value?.Trim()?.Replace("\"", string.Empty);

                            //y
                            y = match.Groups["y"].Value?.Trim()?.Replace("\"", string.Empty);

                            //z
                            z = match.Groups["z"].Value?.Trim()?.Replace("\"", string.Empty);

                            //description
                            description = match.Groups["description"].Value?.Trim()?.Replace("\"", string.Empty);
                        }

                        // Lines with an empty name are skipped. A coordinate that fails to parse,
                        // an empty one included, becomes 0, and parsing uses the invariant culture.
                        if (!String.IsNullOrWhiteSpace(name))
                        {
                            double.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out var xVal);
                            double.TryParse(y, NumberStyles.Float, CultureInfo.InvariantCulture, out var yVal);
                            double.TryParse(z, NumberStyles.Float, CultureInfo.InvariantCulture, out var zVal);
                            XYZ p = new XYZ(xVal, yVal, zVal);
                            // The raw values pass through the shared coordinate getter for the
                            // current coordinate system with the flag true; updateModel_Click uses
                            // the same getter with false.
                            XYZ coordinates = FieldPoint.CoordGetter(p, FieldPoint.CoordinateSystem, true);

                            //pt conversions
                            var conv = FieldPoint.ConversionFactor;
                            // Each coordinate is divided by the static conversion factor; with a
                            // factor of 2, a coordinate of 10 becomes 5.
                            var xNum = coordinates.X / conv;
                            var yNum = coordinates.Y / conv;
                            var zNum = coordinates.Z / conv;

                            // Created with an empty fourth argument; a null result from Create
                            // drops the point.
                            FieldPoint fieldPoint = FieldPoint.Create(xNum, yNum, zNum, string.Empty, description, name, pointType, taskName, sittingNumber);

                            if (fieldPoint != null)
                            {
                                points.Add(fieldPoint);
                            }

                            row++;
                        }
                    }

                    //set point comparisons
                    this.SettingsView.SetImportedFieldPoints(points);

                    // Rebinding after SetImportedFieldPoints shows the new views.
                    this.importFieldPoints.ItemsSource = this.SettingsView.ImportedFieldPointViews;

                    // Comparing becomes available only after an import reaches this point.
                    this.comparePointsTab.IsEnabled = true;
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }


        /// <summary>
        /// button click event handler for compare points
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void comparePoints_Click(object sender, RoutedEventArgs e)
        {
            //unload
            this.fieldPointComparisons.ItemsSource = null;

            //create comparisons
            List<FieldPoint> modelPoints = this.SettingsView.ModelFieldPointViews.Select(p =>
                             p.GetFieldPoint()).ToList();

            // Names are keys and the first point with a given name wins; later duplicates are left
            // out of the dictionary.
            Dictionary<string, FieldPoint> modelPointDict = new Dictionary<string, FieldPoint>();
            foreach (FieldPoint p in modelPoints)
            {
                if (!modelPointDict.ContainsKey(p.Name))
                {
                    modelPointDict.Add(p.Name, p);
                }
            }

            List<FieldPoint> importPoints = this.SettingsView.ImportedFieldPointViews.Select(p => p.GetFieldPoint()).ToList();

            Dictionary<string, FieldPoint> importPointDict = new Dictionary<string, FieldPoint>();

            foreach (FieldPoint p in importPoints)
            {
                if (!importPointDict.ContainsKey(p.Name))
                {
                    importPointDict.Add(p.Name, p);
                }
            }

            List<FieldPoint> matchingNamePoints = new List<FieldPoint>();
            List<FieldPoint> newPoints = new List<FieldPoint>();
            List<FieldPoint> deletePoints = new List<FieldPoint>();

            // Every model point, duplicates included, is either matched or marked as missing from
            // the import; duplicate model names are each paired with the first imported point of
            // that name.
            foreach (FieldPoint p in modelPoints)
            {
                if (importPointDict.ContainsKey(p.Name))
                {
                    matchingNamePoints.Add(p); //new and old points
                }
                else
                {
                    deletePoints.Add(p);
                }
            }

            //find imported points whose name is not in the model
            foreach (FieldPoint ip in importPoints)
            {
                // This loop walks the full imported list, so duplicate new names each produce a
                // new point.
                if (!modelPointDict.ContainsKey(ip.Name))
                {
                    newPoints.Add(ip);
                }
            }

            //create comparisons views
            List<FieldPointComparison> fieldPointComparisons = new List<FieldPointComparison>();

            //add new point views
            foreach (FieldPoint p in newPoints)
            {
                // A comparison with no model point marks a point that exists only in the import.
                FieldPointComparison comp = FieldPointComparison.Create(null, p);

                if (comp != null)
                {
                    fieldPointComparisons.Add(comp);
                }
            }

            //add delete point views
            foreach (FieldPoint p in deletePoints)
            {
                // A comparison with no imported point marks a model point absent from the import.
                FieldPointComparison comp = FieldPointComparison.Create(p, null);

                if (comp != null)
                {
                    fieldPointComparisons.Add(comp);
                }
            }

            //add compare point views (both old and new have matching names, so compare for deltas)
            foreach (FieldPoint p in matchingNamePoints)
            {
                // For example, model points A and B with imported B and C give new C, missing A
                // and a pair for B, listed in that order.
                FieldPoint p1 = importPointDict[p.Name];
                FieldPointComparison comp = FieldPointComparison.Create(p, p1);

                if (comp != null)
                {
                    fieldPointComparisons.Add(comp);
                }
            }

            // An empty result is still set and bound after the message.
            if (fieldPointComparisons.Count == 0)
            {
                TaskDialog.Show("No Comparisons Found", "No points found to compare.");
            }

            //set point comparisons
            this.SettingsView.SetFieldPointComparisons(fieldPointComparisons);

            //update dgrid compare points
            this.fieldPointComparisons.ItemsSource = this.SettingsView.FieldPointComparisonViews;
        }

        /// <summary>
        /// Collects the selected comparisons and a base point, then closes with DialogResult true
        /// so the code that opened the dialog can apply them.
        /// </summary>
        private void updateModel_Click(object sender, RoutedEventArgs e)
        {
            if (SettingsView == null || SettingsView.FieldPointComparisonViews == null || SettingsView.FieldPointComparisonViews.Count == 0)
            {
                TaskDialog.Show("No Field Comparison Views", "No Field Points Found To Compare");
                return;
            }

            // The base point computed next is stored whether or not anything is selected.
            SelectedComparisonViews = SettingsView.FieldPointComparisonViews.Where(p => p.Selected).ToList();

            //stash the xyz from the project location data on the settings for use in revit api in the main class - update the coordinates transform
            this.BasePoint = FieldPoint.CoordGetter(XYZ.Zero, SettingsView.CoordinateSystemDisplay, false);

            //revit create loop - get settings - create field points - update model (ActPt stays the same)
            if (SelectedComparisonViews.Count > 0)
            {
                this.AddorUpdatePoints = true;
                // Setting DialogResult closes the window and is only allowed when it was opened
                // with ShowDialog.
                this.DialogResult = true;
                this.Close();
            }

            else
            {
                // With nothing selected the dialog stays open.
                TaskDialog.Show("Nothing Selected", "Nothing Selected");
            }
        }

        /// <summary>
        /// Renames the coordinate headers in the model and import grids and the delta headers in
        /// the comparison grid from the header style and unit abbreviation; with abbreviation "ft",
        /// ENH gives E(ft), N(ft), H(ft) and "Δ E(ft)". None leaves headers unchanged. These forms
        /// are what _importHeaderRegex recognises in an exported header row, provided the
        /// abbreviation is lowercase letters.
        /// </summary>
        private void updateHeaderText()
        {
            //update header text
            PointReportHeaderText u = this.SettingsView.GetSettings().HeaderText;

            PointReportUnits unitSelected_Settings = this.SettingsView.GetSettings().Units;

            string conversionFactor = $"({unitSelected_Settings.GetAbbreviation()})";

            switch (u)
            {
                case PointReportHeaderText.None:
                    break;
                // ENH maps X to E, Y to N and Z to H.
                case PointReportHeaderText.ENH:

                    this.importPointX.Header = this.modelPointX.Header = $"E{conversionFactor}";
                    this.importPointY.Header = this.modelPointY.Header = $"N{conversionFactor}";
                    this.importPointZ.Header = this.modelPointZ.Header = $"H{conversionFactor}";

                    this.pointXDelta.Header = $"Δ E{conversionFactor}";
                    this.pointYDelta.Header = $"Δ N{conversionFactor}";
                    this.pointZDelta.Header = $"Δ H{conversionFactor}";
                    break;
                case PointReportHeaderText.XYZ:

                    this.importPointX.Header = this.modelPointX.Header = $"X{conversionFactor}";
                    this.importPointY.Header = this.modelPointY.Header = $"Y{conversionFactor}";
                    this.importPointZ.Header = this.modelPointZ.Header = $"Z{conversionFactor}";

                    this.pointXDelta.Header = $"Δ X{conversionFactor}";
                    this.pointYDelta.Header = $"Δ Y{conversionFactor}";
                    this.pointZDelta.Header = $"Δ Z{conversionFactor}";

                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Forwards to the shared grid extension, only for DataGrid senders.
        /// </summary>
        private void pointReporting_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is DataGrid dgrid))
            {
                return;
            }

            DataGridExtensions.UpdateSelectedRows_LeftMousePreviewMouseDown(dgrid, e);
        }

        /// <summary>
        /// Forwards cell edit ending to the shared grid extension with no third argument.
        /// </summary>
        private void pointReporting_CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (!(sender is DataGrid dgrid))
            {
                return;
            }

            DataGridExtensions.UpdateSelectedRows_CellEditEnding(dgrid, e, null);
        }


        /// <summary>
        /// Forwards key presses on a cell to the shared grid extension.
        /// </summary>
        private void DataGridCell_KeyDown(object sender, KeyEventArgs e)
        {
            if (!(sender is DataGridCell dcell))
            {
                return;
            }

            DataGridExtensions.UpdateSelectedRows_KeyDown(dcell, e);
        }

        #endregion //Constructors

        #region Methods


        #endregion //Methods
    }
}
