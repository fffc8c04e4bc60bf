/*
 * Shows field points in an editable WPF grid, with coordinates in the chosen units, precision and
 * coordinate system, and pushes edits, imports and exports through the view model's controller.
 * The working points live in _tablePoints, keyed by ID and stored in decimal feet. updateGrid
 * turns them into rows of ViewModel.DataTable as display text, and saveGrid parses the rows back
 * into the points. Any change of units, precision or coordinate system runs saveGrid and then
 * updateGrid, so edits survive the switch; _previousUnits and _previousCoordinateSystem tell
 * saveGrid how the old text was shown. Per-column filter selections are joined into
 * ViewModel.DataView.RowFilter, and while a cell is edited the filter is narrowed to the selected
 * rows.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Numerics;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using BradeLia.Logging;
using ObroLix.BRADELIA;
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Utilities;
using EvteRex.Extensions;
using BradeLia.ViewModels;
using CydeVio.UserControls;
using ObroLix.BRADELIA.WPF.Controls;

namespace FieldPoints.UI
{
    using WinForms = System.Windows.Forms;

    public partial class PointReportingDlg : BIMProWindow
    {

        /// <summary>
        /// Assigned before InitializeComponent and used as the DataContext, so XAML bindings
        /// resolve against it as soon as the controls are built.
        /// </summary>
        public PointReportingViewModel ViewModel { get; set; }
        /// <summary>
        /// Holds the dictionary object returned by Controller.FieldPoints, or by GetInstancePoints
        /// after an import. saveGrid writes into it and adds new entries to it, and updateGrid
        /// reads every row from it.
        /// </summary>
        private Dictionary<int, IFieldPoint> _tablePoints;
        /// <summary>
        /// ElementId strings of rows that were selected when a cell edit began. CellEditEnding uses
        /// them to select the same rows again after the grid is rebuilt.
        /// </summary>
        private HashSet<string> _selected = new HashSet<string>();
        public PointReportingDlg(PointReportingViewModel viewModel)
        {
            ViewModel = viewModel;
            // Set before InitializeComponent so bindings find the view model while the controls
            // are created.
            DataContext = ViewModel;
            this.InitializeComponent();
            // The ribbon binds to the controller itself, not to the dialog's view model.
            this.viewControlRibbon.DataContext = ViewModel.Controller;

            // Later calls rebind this field to Controller.FieldPoints after Apply, Rename and a
            // source change, so the grid follows the controller's latest set.
            _tablePoints = ViewModel.Controller.FieldPoints;


            // Stored custom columns and available ones are matched by Id, not by reference. Each
            // available column whose Id is stored is ticked, so the picker opens with the saved
            // choice.
            foreach (FieldPointPropertyVM storedColumn in ViewModel.SettingsViewModel.CustomColumns)
                foreach (FieldPointPropertyVM fp in ViewModel.FormData.AvailableCustomColumns)
                    if (storedColumn.Id == fp.Id)
                        fp.IsSelected = true;

            //event handlers for units, precision and coordinate system
            units.SelectionChanged += Units_SelectionChanged;
            // These handlers are attached after InitializeComponent, so selections made while the
            // XAML loads do not reach them and cannot run saveGrid before the grid is filled.
            precision.SelectionChanged += Precision_SelecitonChanged;
            coordinateSystem.SelectionChanged += CoordinateSystem_SelectionChanged;

            // Seeded with the current settings, because the first rows are drawn in these units
            // and this coordinate system. saveGrid must read them back the same way.
            _previousUnits = ViewModel.SettingsViewModel.Units;
            _previousCoordinateSystem = ViewModel.SettingsViewModel.CoordinateSystem;
            //initial
            updateGrid();

            // Runs after updateGrid, so the custom columns added by UpdateCustomColumns are placed
            // as well.
            orderColumns(pointGrid, viewModel.SettingsViewModel, false);

            // Builds the value lists for the filters from the loaded points. The notification
            // tells bindings that the description list has changed.
            ViewModel.FormData.UpdateCollections(_tablePoints, ViewModel.SettingsViewModel);
            ViewModel.FormData.NotifyPropertyChanged(nameof(ViewModel.FormData.DescriptionsUnique), null);

        }

        /// <summary>
        /// Sets each grid column's DisplayIndex from the stored order: its position in ColumnOrder
        /// plus one, with ElementId forced to 0. For example, ColumnOrder [Name, X, Y] with grid
        /// columns ElementId, X, Name, Y gives ElementId 0, Name 1, X 2, Y 3. Each index must be
        /// distinct and below the column count for the array fill to place every column. With
        /// builtInOnly, ids not in BuiltInColumns are first dropped from a working copy. The
        /// settings list itself is never changed here.
        /// </summary>
        public static void orderColumns(DataGrid dataGrid, PointReportingSettingsViewModel settingsVM, bool builtInOnly = false)
        {
            Dictionary<string, int> columnDisplayIndex = new Dictionary<string, int>();

            List<string> columnOrderBackup = new List<string>();
            // Works on a copy so the removals below leave settings.ColumnOrder unchanged.
            columnOrderBackup.AddRange(settingsVM.ColumnOrder);

            if (builtInOnly)
            {
                List<string> builtIn = settingsVM.BuiltInColumns.Select(c => c.Id).ToList();
                //Remove non built-in columns
                foreach (var c in columnOrderBackup.Where(c => !builtIn.Contains(c)).ToList())
                {
                    // The Where query is materialised with ToList first, because removing from the
                    // list while the query enumerates it would throw.
                    columnOrderBackup.Remove(c);
                }
            }

            foreach (DataGridColumn column in dataGrid.Columns)
            {
                string columnId = column.GetColumnId();

                int ordinal = columnOrderBackup.IndexOf(columnId);

                // ElementId gets ordinal -1, which becomes index 0 after the +1 below, so it
                // always comes first.
                if (columnId == "ElementId")
                    ordinal = -1;

                // Dictionary.Add throws if two grid columns report the same id.
                columnDisplayIndex.Add(columnId, ordinal + 1);
            }

            // Each column is placed in the slot given by its computed index, so walking the array
            // visits the columns in display order.
            DataGridColumn[] columnsArray = new DataGridColumn[columnDisplayIndex.Count];

            foreach (DataGridColumn column in dataGrid.Columns)
            {
                string id = column.GetColumnId();
                columnsArray[columnDisplayIndex[id]] = column;
            }

            int i = 0;
            foreach (DataGridColumn column in columnsArray)
            {
                // DisplayIndex is assigned in ascending order, 0, 1, 2 and so on, walking the
                // array in slot order.
                column.DisplayIndex = i;
                i++;
            }




        }

        /// <summary>
        /// The units the grid text is currently shown in. saveGrid parses coordinate cells with
        /// these, not with the newly chosen units.
        /// </summary>
        private LengthUnits _previousUnits;

        /// <summary>
        /// The old selection comes from RemovedItems as a KeyValuePair&lt;Enum, string&gt;, and its
        /// key name is parsed back into LengthUnits. An empty RemovedItems, as on the first
        /// selection, returns without changing anything. Rows are saved in the old units, rebuilt
        /// in the new ones from settings, and then the settings value is recorded as the units now
        /// shown.
        /// </summary>
        private void Units_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
                return;

            string currentUnit = ((KeyValuePair<Enum, string>)e.RemovedItems[0]).Key.ToString();
            if (currentUnit != null)
                _previousUnits = currentUnit.GetEnum<LengthUnits>().Value;
            else
                _previousUnits = ViewModel.SettingsViewModel.Units;
            saveGrid();
            updateGrid();
            // From here on, grid text is in the newly selected units, so the next save must use
            // them.
            _previousUnits = ViewModel.SettingsViewModel.Units;

        }

        /// <summary>
        /// Precision needs no remembered value: saveGrid parses the displayed text with
        /// _previousUnits, and updateGrid formats it again with the new precision.
        /// </summary>
        private void Precision_SelecitonChanged(object sender, SelectionChangedEventArgs e)
        {
            saveGrid();
            updateGrid();
        }

        /// <summary>
        /// The coordinate system the grid text is currently shown in. saveGrid undoes this
        /// transform when it reads rows back.
        /// </summary>
        private PointReportCoordinateSystem _previousCoordinateSystem;
        private void CoordinateSystem_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count == 0)
                return;

            // The removed item's text is matched by Name against CoordinateSystems. First throws
            // if no system has that name.
            string previousCS = e.RemovedItems[0].ToString();
            if (previousCS != null)
                _previousCoordinateSystem = ViewModel.SettingsViewModel.CoordinateSystems.Where(cs => cs.Name == previousCS).First();
            else
                _previousCoordinateSystem = ViewModel.SettingsViewModel.CoordinateSystem;
            // Saved through the old system and redrawn through the new one held in settings. Only
            // then is the new system recorded as current.
            saveGrid();
            updateGrid();
            _previousCoordinateSystem = ViewModel.SettingsViewModel.CoordinateSystem;
        }


        /// <summary>
        /// Copies every grid row back into _tablePoints. It does nothing while the grid has no
        /// ItemsSource. For a known ElementId, each field is overwritten from the row text.
        /// Coordinates are read in _previousUnits, converted to decimal feet, taken out of
        /// _previousCoordinateSystem with its inverse transform, and stored in decimal feet. An
        /// unknown ElementId creates a new UIFieldPoint that is added to the dictionary. Status and
        /// type are found in reverse, by matching the cell text against each enum value's
        /// description.
        /// </summary>
        private void saveGrid()
        {
            if (pointGrid.ItemsSource == null) return;

            foreach (var row in ViewModel.DataTable.Rows)
            {
                var dr = row as System.Data.DataRow;
                // int.Parse throws if the ElementId cell is not an integer. A missing key leaves
                // fp null and leads to the add branch.
                _tablePoints.TryGetValue(int.Parse(dr["ElementId"].ToString()), out var fp);
                if (fp != null)
                {
                    fp.Name = dr[ViewModel.SettingsViewModel.NameColumn.Id].ToString();
                    fp.Description = dr[ViewModel.SettingsViewModel.DescriptionColumn.Id].ToString();
                    // When no description matches, FirstOrDefault returns a default KeyValuePair,
                    // whose Key is the enum's zero value.
                    fp.Status = EnumExtensions.GetDescriptionMap<FieldPointStatus>().Where(x => x.Value == dr[ViewModel.SettingsViewModel.StatusColumn.Id].ToString()).FirstOrDefault().Key;
                    fp.PointType = EnumExtensions.GetDescriptionMap<FieldPointType>().Where(x => x.Value == dr[ViewModel.SettingsViewModel.TypeColumn.Id].ToString()).FirstOrDefault().Key;
                    // The units are set before DisplayValue so the cell text is interpreted in the
                    // units it was displayed in.
                    fp.X.Units = _previousUnits;
                    fp.X.DisplayValue = dr[ViewModel.SettingsViewModel.XColumn.Id].ToString();
                    fp.Y.Units = _previousUnits;
                    fp.Y.DisplayValue = dr[ViewModel.SettingsViewModel.YColumn.Id].ToString();
                    fp.Z.Units = _previousUnits;
                    fp.Z.DisplayValue = dr[ViewModel.SettingsViewModel.ZColumn.Id].ToString();
                    fp.ID = int.Parse(dr["ElementId"].ToString());
                    fp.Host = dr[ViewModel.SettingsViewModel.HostColumn.Id].ToString();
                    // bool.Parse accepts only "True" or "False", ignoring case, which is what the
                    // bool column's values turn into through ToString.
                    fp.Nested = bool.Parse(dr[ViewModel.SettingsViewModel.NestedColumn.Id].ToString());

                    // Vector3 holds single-precision floats, so coordinates keep about seven
                    // significant digits through the transform.
                    Vector3 originalPosition = new Vector3((float)fp.X.ConvertTo(LengthUnits.DecimalFeet), (float)fp.Y.ConvertTo(LengthUnits.DecimalFeet), (float)fp.Z.ConvertTo(LengthUnits.DecimalFeet));
                    Vector3 unTransformPosition = _previousCoordinateSystem.GetUnTransformedPoint(originalPosition);

                    // Stored back in decimal feet, the form updateGrid expects to convert from.
                    fp.X = new Length(unTransformPosition.X, LengthUnits.DecimalFeet, false);
                    fp.Y = new Length(unTransformPosition.Y, LengthUnits.DecimalFeet, false);
                    fp.Z = new Length(unTransformPosition.Z, LengthUnits.DecimalFeet, false);
                }
                else
                {
                    // The coordinates are parsed from the cell text in _previousUnits, and their
                    // Value is passed to the constructor. The remaining fields come from the row
                    // just as in the branch above.
                    IFieldPoint fieldPoint = new UIFieldPoint(
                        new Length(dr[ViewModel.SettingsViewModel.XColumn.Id].ToString(), _previousUnits).Value,
                        new Length(dr[ViewModel.SettingsViewModel.YColumn.Id].ToString(), _previousUnits).Value,
                        new Length(dr[ViewModel.SettingsViewModel.ZColumn.Id].ToString(), _previousUnits).Value,
                        int.Parse(dr["ElementId"].ToString()),
                        dr[ViewModel.SettingsViewModel.DescriptionColumn.Id].ToString(),
                        dr[ViewModel.SettingsViewModel.NameColumn.Id].ToString(),
                        EnumExtensions.GetDescriptionMap<FieldPointType>().Where(x => x.Value == dr[ViewModel.SettingsViewModel.TypeColumn.Id].ToString()).FirstOrDefault().Key,
                        dr[ViewModel.SettingsViewModel.HostColumn.Id].ToString(),
                        EnumExtensions.GetDescriptionMap<FieldPointStatus>().Where(x => x.Value == dr[ViewModel.SettingsViewModel.StatusColumn.Id].ToString()).FirstOrDefault().Key,
                        bool.Parse(dr[ViewModel.SettingsViewModel.NestedColumn.Id].ToString()),
                        dr[ViewModel.SettingsViewModel.HostColumn.Id].ToString()
                    );
                    // The ElementId was not found above, so Add throws only if two rows of the
                    // same save share an id.
                    _tablePoints.Add(fieldPoint.ID, fieldPoint);
                }
            }
        }

        /// <summary>
        /// Saves the grid, sends every working point to the controller, then reloads. The field is
        /// rebound to the controller's refreshed dictionary before the grid is redrawn from it.
        /// </summary>
        private void btnApply_click(object sender, RoutedEventArgs args)
        {
            saveGrid();
            ViewModel.Controller.UpdatePoints(_tablePoints.Values.ToList());
            ViewModel.Controller.ReloadFieldPoints();
            _tablePoints = ViewModel.Controller.FieldPoints;
            updateGrid();
        }

        /// <summary>
        /// Export points to csv, using file extension from settings viewmodel
        /// </summary>
        private void btnExport_click(object sender, RoutedEventArgs args)
        {
            string excelFilePath = null;
            // Delimiter text from settings, used here for the header line passed to the export
            // call.
            string excelDelim = ViewModel.SettingsViewModel.Delimiter.GetStringLiteral();
            using (WinForms.SaveFileDialog fileDialog = new WinForms.SaveFileDialog())
            {
                fileDialog.Title = "Save Point Export:";
                fileDialog.Filter = ViewModel.SettingsViewModel.FileFormat.GetFileDialogFilter();
                // The default file name gets the extension of the configured file format.
                fileDialog.FileName = "Point Report" + ViewModel.SettingsViewModel.FileFormat.GetDefaultExtension();

                // A cancelled dialog ends the export before any file is written.
                if (fileDialog.ShowDialog() != WinForms.DialogResult.OK)
                    return;

                excelFilePath = fileDialog.FileName;
            }

            try
            {
                // The header line and the data rows both use the delimiter from settings.
                if (pointGrid.ExportToDelimitedTextFile(excelFilePath, ViewModel.SettingsViewModel.Delimiter.GetStringLiteral(), true, GetExportHeaders(excelDelim)) == null)
                    WinForms.MessageBox.Show("The point report could not be exported.", "Point Export");

                // Extra export formats run only when at least one is selected, and they get the
                // grid itself.
                if (ViewModel.SettingsViewModel.AdditionalExports.Any())
                    ViewModel.Controller.ExportOther(pointGrid);
                // Asks the shell to open the folder that holds the exported file.
                System.Diagnostics.Process.Start(Path.GetDirectoryName(excelFilePath));
            }
            catch (Exception ex)
            {
                // Any failure in the export, the extra exports or opening the folder is only
                // written to the log, with the exception message.
                Log.Instance.Error(ex.Message);
            }

        }

        /// <summary>
        /// import .csv or .dat
        /// </summary>

        private void btnImport_click(object sender, RoutedEventArgs args)
        {
            string importFilePath = string.Empty;
            string filter = "CSV files (*.csv)|*.csv|DAT files (*.dat)|*.dat|TXT files (*.txt)|*.txt";

            using (var fileDialog = new WinForms.OpenFileDialog())
            {
                fileDialog.Title = "Import Points:";
                fileDialog.Filter = filter;

                if (fileDialog.ShowDialog() != WinForms.DialogResult.OK)
                    return;
                importFilePath = fileDialog.FileName;
            }
            if (!File.Exists(importFilePath))
                return;

            // FileShare.ReadWrite lets the file be opened even while another program holds it open
            // for writing.
            var stream = File.Open(importFilePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            var reader = new StreamReader(stream);
            string readTest = reader.ReadToEnd();
            // \r\n is tried first, so a Windows line ending counts as one break, not two.
            string[] lines = Regex.Split(readTest, @"\r\n|\r|\n");






            // Counts non-blank lines only. A value of 0 marks the header line.
            int counter = 0;
            // Coordinate values in the file are read as the units currently chosen in settings.
            LengthUnits fileUnits = ViewModel.SettingsViewModel.Units;
            Dictionary<string, IFieldPoint> importedPoints = new Dictionary<string, IFieldPoint>();
            List<IPointReportingColDef> headers = new List<IPointReportingColDef>();
            // Imported points get temporary ids -1, -2, -3 and so on in file order. For example,
            // the third data line gets -3.
            int pointID = -1;
            char delimeter;
            // CSV files split on commas, everything else on runs of spaces, so padded columns give
            // no empty tokens.
            if (importFilePath.EndsWith("csv", true, System.Globalization.CultureInfo.InvariantCulture))
                delimeter = ',';
            else
                delimeter = ' ';

            foreach (string line in lines)
            {
                if (string.IsNullOrWhiteSpace(line.Trim()))
                    continue;
                // Space-split lines drop empty tokens. Comma-split lines keep them, so empty CSV
                // fields keep their position.
                string[] tokens = delimeter == ' ' ? line.Split(new[] { delimeter }, StringSplitOptions.RemoveEmptyEntries) : line.Split(delimeter);

                // Header tokens are matched, exactly and case-sensitively, against the nine
                // built-in columns' header text. Any other token adds a null, so positions stay
                // lined up with the data tokens.
                if (counter == 0)//heading --> set headers
                {
                    foreach (string token in tokens)
                    {

                        if (token == ViewModel.SettingsViewModel.NameColumn.Header)
                            headers.Add(ViewModel.SettingsViewModel.NameColumn);
                        else if (token == ViewModel.SettingsViewModel.XColumn.Header)
                            headers.Add(ViewModel.SettingsViewModel.XColumn);
                        else if (token == ViewModel.SettingsViewModel.YColumn.Header)
                            headers.Add(ViewModel.SettingsViewModel.YColumn);
                        else if (token == ViewModel.SettingsViewModel.ZColumn.Header)
                            headers.Add(ViewModel.SettingsViewModel.ZColumn);
                        else if (token == ViewModel.SettingsViewModel.TypeColumn.Header)
                            headers.Add(ViewModel.SettingsViewModel.TypeColumn);
                        else if (token == ViewModel.SettingsViewModel.StatusColumn.Header)
                            headers.Add(ViewModel.SettingsViewModel.StatusColumn);
                        else if (token == ViewModel.SettingsViewModel.NestedColumn.Header)
                            headers.Add(ViewModel.SettingsViewModel.NestedColumn);
                        else if (token == ViewModel.SettingsViewModel.HostColumn.Header)
                            headers.Add(ViewModel.SettingsViewModel.HostColumn);
                        else if (token == ViewModel.SettingsViewModel.DescriptionColumn.Header)
                            headers.Add(ViewModel.SettingsViewModel.DescriptionColumn);
                        else
                            headers.Add(null);
                    }
                }
                else//not heading
                {
                    // Columns missing from the file leave these defaults: zero coordinates, empty
                    // text, None for type and status, and false for nested.
                    int tokenCounter = 0;
                    double x = 0;
                    double y = 0;
                    double z = 0;
                    string name = string.Empty;
                    FieldPointType type = FieldPointType.None;
                    FieldPointStatus status = FieldPointStatus.None;
                    string description = string.Empty;
                    bool nested = false;
                    string host = string.Empty;

                    foreach (string token in tokens)
                    {
                        // Empty CSV fields still advance the column position, keeping later values
                        // aligned with their headers.
                        if (string.IsNullOrEmpty(token))
                        {
                            tokenCounter++;
                            continue;
                        }

                        // A data line with more fields than the header line throws here, because
                        // the index runs past the headers list.
                        var pprop = headers[tokenCounter];
                        tokenCounter++;

                        // Columns with unrecognised headers are skipped, but they have already
                        // advanced tokenCounter.
                        if (pprop == null)
                            continue;


                        // The header was matched by its text, but the value is routed by the
                        // column's Id.
                        switch (pprop.Id)
                        {
                            case "Name":
                                name = token.ToString();
                                break;
                            case "X":
                                // double.Parse uses the current culture's number format.
                                x = double.Parse(token.ToString());
                                break;
                            case "Y":
                                y = double.Parse(token.ToString());
                                break;
                            case "Z":
                                z = double.Parse(token.ToString());
                                break;
                            case "Type":
                                // The type is parsed from the enum's name, and the zero value is
                                // used when parsing yields null. The status, below, is matched by
                                // its description text instead.
                                type = token.GetEnum<FieldPointType>().GetValueOrDefault();
                                break;
                            case "Nested":
                                nested = bool.Parse(token.ToString());
                                break;
                            case "Status":
                                status = EnumExtensions.GetDescriptionMap<FieldPointStatus>().Where(a => a.Value == token).FirstOrDefault().Key;
                                break;
                            case "Description":
                                description = token.ToString();
                                break;
                            case "Host":
                                host = token.ToString();
                                break;
                            default:
                                break;
                        }
                    }

                    Vector3 originalPosition = new Vector3((float)x, (float)y, (float)z);
                    // Imported values are taken back out of the current coordinate system (its
                    // inverse transform) and read in the current display units before conversion to decimal feet.
                    Vector3 unTransformPosition = ViewModel.SettingsViewModel.CoordinateSystem.GetUnTransformedPoint(originalPosition);
                    // Each coordinate becomes a Length in the file units, then ConvertTo turns it
                    // into decimal feet for the point.
                    Length xx = new Length(unTransformPosition.X, fileUnits);
                    Length yy = new Length(unTransformPosition.Y, fileUnits);
                    Length zz = new Length(unTransformPosition.Z, fileUnits);

                    // The dictionary is keyed by point name, so two data lines with the same name,
                    // or two with no name, make Add throw.
                    importedPoints.Add(name, new UIFieldPoint(xx.ConvertTo(LengthUnits.DecimalFeet), yy.ConvertTo(LengthUnits.DecimalFeet), zz.ConvertTo(LengthUnits.DecimalFeet), pointID, description, name, type, host, status, nested, host));
                    pointID--;
                }

                counter++;
            }

            // The import dialog sees both the current and the imported points, so it can compare
            // them before the user accepts any.
            var pointImportDlg = new PointImportDlg(ViewModel, _tablePoints, importedPoints);
            pointImportDlg.ShowDialog();
            if (pointImportDlg.DialogResult.GetValueOrDefault())
            {
                var acceptedPoints = pointImportDlg.GetAcceptedPoints();

                // The working set is replaced by what the controller returns for the accepted
                // points, not merged into the old set.
                _tablePoints = ViewModel.Controller.GetInstancePoints(acceptedPoints);
                updateGrid();
            }
        }

        /// <summary>
        /// Joins the headers of the columns in ColumnOrder, built-in first and then custom, with
        /// the delimiter, and then cuts off the trailing delimiter. For example, order [Name, X, Y]
        /// with "," builds "Name,X,Y," and returns "Name,X,Y". An empty builder makes Remove get a
        /// negative start and throw.
        /// </summary>
        public string GetExportHeaders(string delimeter)
        {
            StringBuilder headerBuilder = new StringBuilder();

            foreach (var column in ViewModel.SettingsViewModel.ColumnOrder)
            {
                // Built-in columns are looked up first. Only ids that match none of them are
                // looked up among the custom columns.
                var pprop = ViewModel.SettingsViewModel.BuiltInColumns.Where(x => x.Id == column).FirstOrDefault() as IPointReportingColDef;

                if (pprop == null)
                    pprop = ViewModel.SettingsViewModel.CustomColumns.Where(x => x.Id == column).FirstOrDefault().CustomColumn;

                if (pprop != null)
                {
                    headerBuilder.Append(pprop.Header);
                    headerBuilder.Append(delimeter);

                }
            }

            // Removes exactly one trailing delimiter, measured by its length, so multi-character
            // delimiters are handled too.
            headerBuilder.Remove(headerBuilder.Length - delimeter.Length, delimeter.Length);
            return headerBuilder.ToString();
        }

        /// <summary>
        /// Rebuilds the DataTable from scratch on every call: the schema is recreated, every point
        /// becomes one row of display text, custom columns are added back, the empty message is
        /// updated, and the filters are applied again. Clearing the columns also removes custom
        /// columns, so UpdateCustomColumns must run after the rows exist to add and fill them.
        /// </summary>
        private void updateGrid()
        {
            ViewModel.DataTable.Clear();
            ViewModel.DataTable.Columns.Clear();
            // The row filter is emptied before the columns are removed. applyFilters sets it again
            // at the end.
            ViewModel.DataView.RowFilter = string.Empty;


            var dataTable = ViewModel.DataTable;

            // The ElementId column is the join key: saveGrid, UpdateCustomColumns and selection
            // restore all find points by its text.
            var id = dataTable.Columns.Add("ElementId", typeof(string));
            var dataName = dataTable.Columns.Add(ViewModel.SettingsViewModel.NameColumn.Id, typeof(string));
            var dataX = dataTable.Columns.Add(ViewModel.SettingsViewModel.XColumn.Id, typeof(string));
            var dataY = dataTable.Columns.Add(ViewModel.SettingsViewModel.YColumn.Id, typeof(string));
            var dataZ = dataTable.Columns.Add(ViewModel.SettingsViewModel.ZColumn.Id, typeof(string));
            var dataType = dataTable.Columns.Add(ViewModel.SettingsViewModel.TypeColumn.Id, typeof(string));
            var dataStatus = dataTable.Columns.Add(ViewModel.SettingsViewModel.StatusColumn.Id, typeof(string));
            var dataDescription = dataTable.Columns.Add(ViewModel.SettingsViewModel.DescriptionColumn.Id, typeof(string));
            var dataHost = dataTable.Columns.Add(ViewModel.SettingsViewModel.HostColumn.Id, typeof(string));
            // Nested is the only column not typed as string. saveGrid reads it back with
            // bool.Parse.
            var dataNested = dataTable.Columns.Add(ViewModel.SettingsViewModel.NestedColumn.Id, typeof(bool));

            foreach (KeyValuePair<int, IFieldPoint> keyValue in _tablePoints)
            {
                var rowPoint = keyValue.Value;
                var row = dataTable.NewRow();

                row[id] = rowPoint.ID;
                row[dataName] = rowPoint.Name;

                // Stored coordinates in decimal feet are moved into the chosen coordinate system
                // with its forward transform, the inverse of the one saveGrid applies.
                Vector3 originalPosition = new Vector3((float)rowPoint.X.ConvertTo(LengthUnits.DecimalFeet), (float)rowPoint.Y.ConvertTo(LengthUnits.DecimalFeet), (float)rowPoint.Z.ConvertTo(LengthUnits.DecimalFeet));
                Vector3 unTransformPosition = ViewModel.SettingsViewModel.CoordinateSystem.GetTransformedPoint(originalPosition);

                // Built in decimal feet with the chosen precision. The units are switched to the
                // display units only after construction, so DisplayValue gives the text in those
                // units.
                Length x = new Length(unTransformPosition.X, LengthUnits.DecimalFeet, false, ViewModel.SettingsViewModel.Precision);
                Length y = new Length(unTransformPosition.Y, LengthUnits.DecimalFeet, false, ViewModel.SettingsViewModel.Precision);
                Length z = new Length(unTransformPosition.Z, LengthUnits.DecimalFeet, false, ViewModel.SettingsViewModel.Precision);

                x.Units = ViewModel.SettingsViewModel.Units;
                y.Units = ViewModel.SettingsViewModel.Units;
                z.Units = ViewModel.SettingsViewModel.Units;

                row[dataX] = x.DisplayValue;
                row[dataY] = y.DisplayValue;
                row[dataZ] = z.DisplayValue;

                // Type and status are shown by their descriptions, which saveGrid and the filters
                // match on.
                row[dataType] = rowPoint.PointType.GetDescription();
                row[dataDescription] = rowPoint.Description ?? string.Empty;
                row[dataStatus] = rowPoint.Status.GetDescription();
                row[dataNested] = rowPoint.Nested;
                row[dataHost] = rowPoint.Host;

                dataTable.Rows.Add(row);
            }

            // Runs after the rows are added, because custom column values are filled in per
            // existing row.
            UpdateCustomColumns();

            // An empty point set shows a message naming the current source mode instead of a blank
            // grid.
            if (!_tablePoints.Any())
            {
                dataGridMessage.Visibility = Visibility.Visible;
                dataGridMessage.Text = "No points in " + ViewModel.SettingsViewModel.SourceMode.GetDescription() +
                                      "\n\n Change Point Source in Point Options";
            }
            else
                dataGridMessage.Visibility = Visibility.Hidden;

            // Filters are applied again, because the RowFilter was cleared at the top.
            applyFilters();
        }

        /// <summary>
        /// Records the grid's current display order back into settings. Each visible column's id
        /// goes into the slot given by its DisplayIndex. Hidden columns leave null slots, which
        /// OfType&lt;string&gt; drops. For example, visible columns at 0, 1 and 3 with a hidden one
        /// at 2 give three ids, in display order.
        /// </summary>
        public void ColumnOrderChanged(object sender, DataGridColumnEventArgs e)
        {
            string[] columorerBackup = new string[pointGrid.Columns.Count];

            foreach (DataGridColumn column in pointGrid.Columns)
            {
                if (column.Visibility == Visibility.Hidden)
                    continue;

                string columnId = column.GetColumnId();
                columorerBackup[column.DisplayIndex] = columnId;
            }

            ViewModel.SettingsViewModel.ColumnOrder.Clear();
            ViewModel.SettingsViewModel.ColumnOrder.AddRange(columorerBackup.OfType<string>());
        }

        /// <summary>
        /// Selected custom columns are added to settings and appended to the end of ColumnOrder,
        /// unless already present. Deselected ones are removed from settings, from ColumnOrder, and
        /// from the grid by their attached column id. updateGrid then adds grid columns for the new
        /// selections.
        /// </summary>
        private void CustomColumnsChanged(object sender, SelectionChangedEventArgs e)
        {
            foreach (var custCol in e.AddedItems.OfType<FieldPointPropertyVM>())
            {
                //Add custom columns to viewmodel
                if (!ViewModel.SettingsViewModel.CustomColumns.Contains(custCol))
                {
                    ViewModel.SettingsViewModel.CustomColumns.Add(custCol);
                    ViewModel.SettingsViewModel.ColumnOrder.Add(custCol.Id);
                }
            }

            foreach (var removed in e.RemovedItems.OfType<FieldPointPropertyVM>())
            {
                //Remove custom columns from viewmodel
                ViewModel.SettingsViewModel.CustomColumns.Remove(removed);

                //Remove custom columns from datagrid
                pointGrid.Columns.Remove(pointGrid.Columns.Where(x => x.GetValue(Extensions.ColumnIdProperty).ToString() == removed.Id).FirstOrDefault());
                ViewModel.SettingsViewModel.ColumnOrder.Remove(removed.Id);
            }

            updateGrid();
        }

        /// <summary>
        /// Adds a string DataTable column for each selected custom column not yet present, and
        /// fills every row through Controller.GetPropertyValue for that row's point. A read-only
        /// grid column bound to it is created if missing. Afterwards, every grid column whose id is
        /// neither in ColumnOrder nor ElementId is removed from the grid.
        /// </summary>
        private void UpdateCustomColumns()
        {
            foreach (var enabledColumn in ViewModel.SettingsViewModel.CustomColumns)
            {
                if (!enabledColumn.IsSelected)
                    continue;

                if (ViewModel.DataTable.Columns.Contains(enabledColumn.Id))
                    continue;

                string columnHeaderName = enabledColumn.Header;
                ViewModel.DataTable.Columns.Add(enabledColumn.Id, typeof(string));
                foreach (var dr in ViewModel.DataTable.Rows.OfType<System.Data.DataRow>())
                {

                    if (ViewModel.DataTable.Columns.Contains(enabledColumn.Id))
                    {
                        // Rows are built from _tablePoints in the same updateGrid pass, so every
                        // row's ElementId has a matching key here.
                        var point = _tablePoints[int.Parse(dr["ElementId"].ToString())];
                        dr[enabledColumn.Id] = ViewModel.Controller.GetPropertyValue(enabledColumn.PropertyKey, point);
                    }
                }


                if (pointGrid.Columns.Where(x => x.GetValue(Extensions.ColumnIdProperty).ToString() == enabledColumn.Id).Count() <= 0)
                {
                    var col = new DataGridTextColumn();
                    col.Header = columnHeaderName;
                    col.IsReadOnly = true;
                    col.Binding = new System.Windows.Data.Binding(enabledColumn.Id) { Mode = System.Windows.Data.BindingMode.TwoWay };
                    col.SetValue(Extensions.ColumnIdProperty, enabledColumn.Id);
                    // The position in ColumnOrder plus one, which leaves slot 0 for ElementId.
                    var displayIndex = ViewModel.SettingsViewModel.ColumnOrder.IndexOf(enabledColumn.Id) + 1;
                    col.DisplayIndex = displayIndex != -1 ? displayIndex : pointGrid.Columns.Count;
                    pointGrid.Columns.Add(col);
                }
            }
            // Columns are gathered first and removed afterwards, because removing from
            // pointGrid.Columns while it is enumerated would throw.
            var removedCustColumns = new List<DataGridColumn>();
            foreach (DataGridColumn column in pointGrid.Columns)
            {
                string columnId = column.GetColumnId();

                if (!ViewModel.SettingsViewModel.ColumnOrder.Contains(columnId)
                    && columnId != "ElementId")
                    removedCustColumns.Add(column);
            }

            foreach (var dc in removedCustColumns)
            {
                pointGrid.Columns.Remove(dc);
            }
        }

        /// <summary>
        /// If the renumber dialog is accepted, the controller renames points using the prefix and
        /// start number from settings. int.Parse throws if the number text is not an integer. The
        /// grid then reloads from the controller.
        /// </summary>
        private void btnRename_click(object sender, RoutedEventArgs e)
        {
            var dlg = new PointRenumberDlg(ViewModel);
            if (dlg.ShowDialog() is false)
                return;

            ViewModel.Controller.Rename(ViewModel.SettingsViewModel.RenumberPrefix, int.Parse(ViewModel.SettingsViewModel.RenumberNumber));
            ViewModel.Controller.ReloadFieldPoints();
            _tablePoints = ViewModel.Controller.FieldPoints;
            updateGrid();
        }

        /// <summary>
        /// After a Yes, restores the default column order, deselects every custom column, sets the
        /// built-in headers back to their default text, and redraws. updateGrid drops the custom
        /// grid columns that are no longer in the order, and orderColumns then lays out the rest.
        /// </summary>
        private void btnResetColumns_click(object sender, RoutedEventArgs e)
        {
            var message = WinForms.MessageBox.Show("Are you sure you want to reset columns to default" // <-- Message
                                   , "Reset Columns"  // <-- Title
                                   , System.Windows.Forms.MessageBoxButtons.YesNo);


            if (message != WinForms.DialogResult.Yes)
                return;

            // The List constructor copies DefaultColumnOrder, so later edits to the settings order
            // leave the defaults intact.
            ViewModel.SettingsViewModel.Settings.ColumnOrder = new List<string>(PointReportingSettings.DefaultColumnOrder);
            ViewModel.SettingsViewModel.ColumnOrder = new ViewModelCollection<string>(ViewModel.SettingsViewModel.Settings.ColumnOrder);

            //reset custom columns
            ObservableCollection<FieldPointPropertyVM> removedCustCols = new ObservableCollection<FieldPointPropertyVM>();
            // The columns are collected into a separate list first, because removing from
            // CustomColumns while iterating it would throw. A column can be collected twice, which
            // the Contains check below tolerates.
            foreach (var item in ViewModel.SettingsViewModel.CustomColumns)
            {
                removedCustCols.Add(item);
            }
            foreach (var item in ViewModel.FormData.AvailableCustomColumns)
            {
                FieldPointPropertyVM fp = item as FieldPointPropertyVM;
                if (fp.IsSelected)
                    removedCustCols.Add(fp);
            }

            foreach (var item in removedCustCols)
            {
                if (ViewModel.SettingsViewModel.CustomColumns.Contains(item))
                    ViewModel.SettingsViewModel.CustomColumns.Remove(item);
                item.IsSelected = false;
                // The notification lets the picker's checkboxes show the cleared selection.
                item.NotifyPropertyChanged(nameof(item.IsSelected), null);
            }

            // Each header reset raises a notification for its column property so bound headers
            // refresh. Filters and imports match these header strings.
            ViewModel.SettingsViewModel.NameColumn.Header = "Name";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.NameColumn));

            ViewModel.SettingsViewModel.XColumn.Header = "X";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.XColumn));

            ViewModel.SettingsViewModel.YColumn.Header = "Y";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.YColumn));

            ViewModel.SettingsViewModel.ZColumn.Header = "Z";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.ZColumn));

            ViewModel.SettingsViewModel.TypeColumn.Header = "Type";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.TypeColumn));

            ViewModel.SettingsViewModel.StatusColumn.Header = "Status";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.StatusColumn));

            ViewModel.SettingsViewModel.NestedColumn.Header = "Nested";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.NestedColumn));

            ViewModel.SettingsViewModel.HostColumn.Header = "Host";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.HostColumn));

            ViewModel.SettingsViewModel.DescriptionColumn.Header = "Description";
            ViewModel.SettingsViewModel.NotifyPropertyChanged(nameof(ViewModel.SettingsViewModel.DescriptionColumn));


            updateGrid();
            orderColumns(pointGrid, ViewModel.SettingsViewModel, false);




        }

        /// <summary>
        /// Rebuilds the list of extra exports from the list box selection, casting each item's enum
        /// key to PointReportAdditionalExport.
        /// </summary>
        private void AdditionalExports_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ViewModel.SettingsViewModel.AdditionalExports = AdditionalExports.SelectedItems.Cast<KeyValuePair<Enum, string>>().Select(p => (PointReportAdditionalExport)p.Key).ToList();
        }

        /// <summary>
        /// A different point source means a different dictionary from the controller. Pending grid
        /// edits are not saved first.
        /// </summary>
        private void sourceModeChanged(object sender, EventArgs e)
        {
            _tablePoints = ViewModel.Controller.FieldPoints;
            updateGrid();
        }

        private void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!(sender is TextBox tb))
                return;

            // Sets the collection view's filter so the column picker shows only headers that
            // contain the typed text.
            ViewModel.FormData.AvailableCustomColumns.Filter = x => Search((FieldPointPropertyVM)x, tb.Text);
        }

        /// <summary>
        /// Empty search text shows every column. Otherwise the match is a case-insensitive
        /// substring test, so "elev" matches a header "Elevation".
        /// </summary>
        private bool Search(FieldPointPropertyVM fpVM, string searchText)
        {
            if (string.IsNullOrEmpty(searchText))
                return true;

            return fpVM.Header.IndexOf(searchText, StringComparison.InvariantCultureIgnoreCase) >= 0;
        }

        /// <summary>
        /// Saves the edit, rebuilds the grid and the filters' value lists, and notifies the lists'
        /// bindings. The edited column is matched by its header text, and that column's filter
        /// selection is cleared, since the values that were selected may no longer exist.
        /// </summary>
        private void updateFilters(string columnChanged = null)
        {
            saveGrid();
            updateGrid();
            ViewModel.FormData.UpdateCollections(_tablePoints, ViewModel.SettingsViewModel);
            ViewModel.FormData.NotifyPropertyChanged(nameof(ViewModel.FormData.XUnique), null);
            ViewModel.FormData.NotifyPropertyChanged(nameof(ViewModel.FormData.YUnique), null);
            ViewModel.FormData.NotifyPropertyChanged(nameof(ViewModel.FormData.ZUnique), null);
            ViewModel.FormData.NotifyPropertyChanged(nameof(ViewModel.FormData.DescriptionsUnique), null);


            //clear the filter selection of the column that was changed.
            if (columnChanged == ViewModel.SettingsViewModel.DescriptionColumn.Header)
                descriptionFilterButton.listBox.SelectedItems.Clear();

            if (columnChanged == ViewModel.SettingsViewModel.XColumn.Header)
                xFilterButton.listBox.SelectedItems.Clear();
            if (columnChanged == ViewModel.SettingsViewModel.YColumn.Header)
                yFilterButton.listBox.SelectedItems.Clear();
            if (columnChanged == ViewModel.SettingsViewModel.ZColumn.Header)
                zFilterButton.listBox.SelectedItems.Clear();
            if (columnChanged == ViewModel.SettingsViewModel.TypeColumn.Header)
                typeFilterButton.listBox.SelectedItems.Clear();
            if (columnChanged == ViewModel.SettingsViewModel.StatusColumn.Header)
                statusFilterButton.listBox.SelectedItems.Clear();


        }

        /// <summary>
        /// Builds the DataView row filter. Values chosen for one column are joined with OR, and the
        /// column groups are joined with AND. For example, with column ids Name and Type, names A
        /// and B plus type Pin give "(Name = 'A' OR Name = 'B') AND (Type = 'Pin')". With no
        /// selections, the filter is empty and every row shows. Nothing is applied while a cell
        /// edit is in progress.
        /// </summary>
        private void applyFilters()
        {
            if (_columnValueEditing)
                return;

            StringBuilder filterString = new StringBuilder();
            bool hasFilter = false;

            if (ViewModel.Filters.NameFilters.Count > 0)
            {
                filterString.Append("(");
                bool needsDelim = false;
                foreach (var item in ViewModel.Filters.NameFilters)
                {
                    if (needsDelim)
                        filterString.Append(" OR ");
                    // Filters name the DataTable columns by their ids, which stay fixed when a
                    // header is renamed. Quotes in values are doubled for the filter syntax.
                    filterString.Append(ViewModel.SettingsViewModel.NameColumn.Id + " = " + "'" + item?.Replace("'", "''") + "'");
                    needsDelim = true;
                }
                hasFilter = true;
                filterString.Append(")");
            }

            if (ViewModel.Filters.XFilters.Count > 0)
            {
                if (hasFilter)
                    filterString.Append(" AND ");

                bool needsDelim = false;

                filterString.Append("(");
                foreach (var item in ViewModel.Filters.XFilters)
                {
                    if (needsDelim)
                        filterString.Append(" OR ");
                    filterString.Append(ViewModel.SettingsViewModel.XColumn.Id + " = " + "'" + item?.Replace("'", "''") + "'");
                    needsDelim = true;
                }
                hasFilter = true;
                filterString.Append(")");
            }

            if (ViewModel.Filters.YFilters.Count > 0)
            {
                if (hasFilter)
                    filterString.Append(" AND ");

                bool needsDelim = false;
                filterString.Append("(");
                foreach (var item in ViewModel.Filters.YFilters)
                {
                    if (needsDelim)
                        filterString.Append(" OR ");
                    filterString.Append(ViewModel.SettingsViewModel.YColumn.Id + " = " + "'" + item?.Replace("'", "''") + "'");
                    needsDelim = true;
                }
                hasFilter = true;
                filterString.Append(")");
            }


            if (ViewModel.Filters.ZFilters.Count > 0)
            {
                if (hasFilter)
                    filterString.Append(" AND ");

                bool needsDelim = false;
                filterString.Append("(");
                foreach (var item in ViewModel.Filters.ZFilters)
                {
                    if (needsDelim)
                        filterString.Append(" OR ");
                    filterString.Append(ViewModel.SettingsViewModel.ZColumn.Id + " = " + "'" + item?.Replace("'", "''") + "'");
                    needsDelim = true;
                }
                hasFilter = true;
                filterString.Append(")");
            }

            if (ViewModel.Filters.TypeFilters.Count > 0)
            {
                if (hasFilter)
                    filterString.Append(" AND ");

                bool needsDelim = false;
                filterString.Append("(");
                foreach (var item in ViewModel.Filters.TypeFilters)
                {
                    if (needsDelim)
                        filterString.Append(" OR ");
                    filterString.Append(ViewModel.SettingsViewModel.TypeColumn.Id + " = " + "'" + item?.Replace("'", "''") + "'");
                    needsDelim = true;
                }
                hasFilter = true;
                filterString.Append(")");
            }

            if (ViewModel.Filters.StatusFilters.Count > 0)
            {
                if (hasFilter)
                    filterString.Append(" AND ");

                bool needsDelim = false;
                filterString.Append("(");
                foreach (var item in ViewModel.Filters.StatusFilters)
                {
                    if (needsDelim)
                        filterString.Append(" OR ");
                    filterString.Append(ViewModel.SettingsViewModel.StatusColumn.Id + " = " + "'" + item?.Replace("'", "''") + "'");
                    needsDelim = true;
                }
                hasFilter = true;
                filterString.Append(")");
            }

            if (ViewModel.Filters.DescriptionFilters.Count > 0)
            {
                if (hasFilter)
                    filterString.Append(" AND ");

                bool needsDelim = false;
                filterString.Append("(");
                foreach (var item in ViewModel.Filters.DescriptionFilters)
                {
                    if (needsDelim)
                        filterString.Append(" OR ");
                    filterString.Append(ViewModel.SettingsViewModel.DescriptionColumn.Id + " = " + "'" + item?.Replace("'", "''") + "'");
                    needsDelim = true;
                }
                hasFilter = true;
                filterString.Append(")");
            }

            if (ViewModel.Filters.HostFilters.Count > 0)
            {
                if (hasFilter)
                    filterString.Append(" AND ");

                bool needsDelim = false;
                filterString.Append("(");
                foreach (var item in ViewModel.Filters.HostFilters)
                {
                    if (needsDelim)
                        filterString.Append(" OR ");
                    filterString.Append(ViewModel.SettingsViewModel.HostColumn.Id + " = " + "'" + item?.Replace("'", "''") + "'");
                    needsDelim = true;
                }

                hasFilter = true;
                filterString.Append(")");
            }

            if (ViewModel.Filters.NestedFilters.Count > 0)
            {
                if (hasFilter)
                    filterString.Append(" AND ");

                bool needsDelim = false;
                filterString.Append("(");
                foreach (var item in ViewModel.Filters.NestedFilters)
                {
                    if (needsDelim)
                        filterString.Append(" OR ");
                    filterString.Append(ViewModel.SettingsViewModel.NestedColumn.Id + " = " + "'" + item?.Replace("'", "''") + "'");
                    needsDelim = true;
                }
                filterString.Append(")");

            }


            // Every value is compared as quoted text against the row's text columns.
            ViewModel.DataView.RowFilter = filterString.ToString();
        }

        /// <summary>
        /// Finds the filter list whose column header matches the sender's FilterProperty text and
        /// replaces it with the selected strings, then reapplies the filters. Cast&lt;string&gt;
        /// throws if a selected item is not a string. Nothing changes while a cell edit is in
        /// progress.
        /// </summary>
        private void ColumnFilterSelectionChanged(object sender, FilterSelectionEventArgs e)
        {
            if (_columnValueEditing)
                return;

            string columnHeader = (sender as PointReportingFilterButton).FilterProperty.ToString();

            if (columnHeader == ViewModel.SettingsViewModel.NameColumn.Header)
                ViewModel.Filters.NameFilters = e.SelectedItems.Cast<string>().ToList();
            if (columnHeader == ViewModel.SettingsViewModel.XColumn.Header)
                ViewModel.Filters.XFilters = e.SelectedItems.Cast<string>().ToList();
            if (columnHeader == ViewModel.SettingsViewModel.YColumn.Header)
                ViewModel.Filters.YFilters = e.SelectedItems.Cast<string>().ToList();
            if (columnHeader == ViewModel.SettingsViewModel.ZColumn.Header)
                ViewModel.Filters.ZFilters = e.SelectedItems.Cast<string>().ToList();
            if (columnHeader == ViewModel.SettingsViewModel.TypeColumn.Header)
                ViewModel.Filters.TypeFilters = e.SelectedItems.Cast<string>().ToList();
            if (columnHeader == ViewModel.SettingsViewModel.StatusColumn.Header)
                ViewModel.Filters.StatusFilters = e.SelectedItems.Cast<string>().ToList();
            if (columnHeader == ViewModel.SettingsViewModel.DescriptionColumn.Header)
                ViewModel.Filters.DescriptionFilters = e.SelectedItems.Cast<string>().ToList();
            if (columnHeader == ViewModel.SettingsViewModel.HostColumn.Header)
                ViewModel.Filters.HostFilters = e.SelectedItems.Cast<string>().ToList();
            if (columnHeader == ViewModel.SettingsViewModel.NestedColumn.Header)
                ViewModel.Filters.NestedFilters = e.SelectedItems.Cast<string>().ToList();

            applyFilters();
        }

        #region SelectWhileFiltering
        /// <summary>
        /// True from the start of a cell edit until CellEditEnding handles it. While set,
        /// applyFilters and the filter buttons' events do nothing, so they cannot change the rows
        /// being edited.
        /// </summary>
        private bool _columnValueEditing = false;
        /// <summary>
        /// Records the ElementIds of the selected rows and builds a filter such as "ElementId = 12
        /// OR ElementId = 15". If the edited column, identified by the text in its header, is X, Y,
        /// Z, Description, Status or Type with no active filter, it returns early. Otherwise the
        /// view is narrowed to the selected rows, so an edited value that no longer matches the
        /// column filter does not hide rows mid-edit. The selection is then restored.
        /// </summary>
        private void DataGridBeginningEdit(object sender, DataGridBeginningEditEventArgs e)
        {
            _columnValueEditing = true;


            Dictionary<string, object> prevSelected = new Dictionary<string, object>();
            StringBuilder filterString = new StringBuilder();
            bool needsDelim = false;

            foreach (var row in pointGrid.SelectedItems)
            {
                var v = (row as System.Data.DataRowView).Row["ElementId"].ToString();
                prevSelected.Add(v, row);
                _selected.Add(v);
                if (needsDelim)
                    filterString.Append(" OR ");
                filterString.Append("ElementId = " + v);
                needsDelim = true;
            }
            // Column headers are expected to be a Grid holding a TextBox with the header text.
            var columnName = (e.Column.Header as Grid).GetChildOfType<TextBox>().Text;

            //If filters for the column we are editing are empty, exit early.
            #region early exit
            if (columnName == ViewModel.SettingsViewModel.XColumn.Header)
                if (ViewModel.Filters.XFilters.Count == 0)
                    return;
            if (columnName == ViewModel.SettingsViewModel.YColumn.Header)
                if (ViewModel.Filters.YFilters.Count == 0)
                    return;
            if (columnName == ViewModel.SettingsViewModel.ZColumn.Header)
                if (ViewModel.Filters.ZFilters.Count == 0)
                    return;
            if (columnName == ViewModel.SettingsViewModel.DescriptionColumn.Header)
                if (ViewModel.Filters.DescriptionFilters.Count == 0)
                    return;
            if (columnName == ViewModel.SettingsViewModel.StatusColumn.Header)
                if (ViewModel.Filters.StatusFilters.Count == 0)
                    return;
            if (columnName == ViewModel.SettingsViewModel.TypeColumn.Header)
                if (ViewModel.Filters.TypeFilters.Count == 0)
                    return;
            #endregion
            // The selection is cleared before the filter changes, and the recorded row views are
            // added back after it.
            pointGrid.SelectedItems.Clear();
            ViewModel.DataView.RowFilter = filterString.ToString();
            foreach (var item in prevSelected)
            {
                pointGrid.SelectedItems.Add(item.Value);
            }
            // Focus goes back to the grid so the edit can continue there.
            pointGrid.Focus();
        }

        private void CellEditEnding(object sender, DataGridCellEditEndingEventArgs e)
        {
            if (!_columnValueEditing)
                return;

            // The header text is read before the flag is cleared. updateFilters uses it to clear
            // that column's filter selection.
            var headerRowValue = (e.Column.Header as Grid).GetChildOfType<TextBox>().Text;

            _columnValueEditing = false;
            // The grid writes the edit to the row only after this event, so it is committed here
            // first (the cleared flag turns the nested CellEditEnding away); filters are then
            // rebuilt, and the earlier selection is restored by ElementId.
            if (e.EditAction == DataGridEditAction.Commit)
                pointGrid.CommitEdit(DataGridEditingUnit.Row, true);
            // Saves the committed edit, rebuilds the grid and filters, and applies the filters
            // again now that editing has ended.
            updateFilters(headerRowValue);
            applyFilters();
            // The rebuilt rows are new DataRowView items, so the selection is restored by matching
            // each row's ElementId against _selected.
            pointGrid.SelectedItems.Clear();

            foreach (var item in pointGrid.ItemsSource)
            {
                var rl = item as System.Data.DataRowView;
                var row = rl.Row;

                if (_selected.Contains(row["ElementId"].ToString()))
                    pointGrid.SelectedItems.Add(item);
            }
        }
        #endregion
    }
}
