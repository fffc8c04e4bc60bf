/*
 * Wraps a PointReportingSettings object for editing: most properties read from Settings and write
 * back through NotifyPropertyChanged, keeping stored settings and bound controls in step. The
 * constructor matches the saved coordinate system name against the form data, fills an empty
 * column order with defaults, snapshots the built-in column objects and reapplies the source mode,
 * which asks the controller to reload points. The option dictionaries are rebuilt from enum
 * descriptions on every read.
 */
using BradeLia.Maths.Units;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Net.Utilities;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FieldPoints.UI
{
    public class PointReportingSettingsViewModel : IViewModel
    {
        /// <summary>
        /// Settings stores only the system's name, so this field holds the full object picked from
        /// FormData.CoordinateSystems.
        /// </summary>
        private PointReportCoordinateSystem _coordinateSystem = null;
        public ViewModelCollection<FieldPointPropertyVM, CustomColumn> CustomColumns { get; set; }
        public List<IPointReportingColDef> BuiltInColumns { get; set; }
        public ViewModelCollection<string> ColumnOrder { get; set; }
        /// <summary>
        /// Each built-in column property returns the column object held in Settings, and its setter
        /// replaces that object there inside the NotifyPropertyChanged call.
        /// </summary>
        public BuiltInColumn NameColumn
        {
            get => Settings.NameColumn;
            set
            {
                NotifyPropertyChanged(() => Settings.NameColumn = value);
            }
        }
        public BuiltInColumn DescriptionColumn
        {
            get => Settings.DescriptionColumn;
            set
            {
                NotifyPropertyChanged(() => Settings.DescriptionColumn = value);
            }
        }
        public BuiltInColumn XColumn
        {
            get => Settings.XColumn;
            set
            {
                NotifyPropertyChanged(() => Settings.XColumn = value);
            }
        }
        public BuiltInColumn YColumn
        {
            get => Settings.YColumn;
            set
            {
                NotifyPropertyChanged(() => Settings.YColumn = value);
            }
        }
        public BuiltInColumn ZColumn
        {
            get => Settings.ZColumn;
            set
            {
                NotifyPropertyChanged(() => Settings.ZColumn = value);
            }
        }
        public BuiltInColumn TypeColumn
        {
            get => Settings.TypeColumn;
            set
            {
                NotifyPropertyChanged(() => Settings.TypeColumn = value);
            }
        }
        public BuiltInColumn StatusColumn
        {
            get => Settings.StatusColumn;
            set
            {
                NotifyPropertyChanged(() => Settings.StatusColumn = value);
            }
        }
        public BuiltInColumn NestedColumn
        {
            get => Settings.NestedColumn;
            set
            {
                NotifyPropertyChanged(() => Settings.NestedColumn = value);
            }
        }

        public BuiltInColumn HostColumn
        {
            get => Settings.HostColumn;
            set
            {
                NotifyPropertyChanged(() => Settings.HostColumn = value);
            }
        }

        public string RenumberPrefix
        {
            get => Settings.RenumberPrefix;
            set
            {
                NotifyPropertyChanged(() => Settings.RenumberPrefix = value);
            }
        }

        public string RenumberNumber
        {
            get => Settings.RenumberNumber;
            set
            {
                NotifyPropertyChanged(() => Settings.RenumberNumber = value);
            }
        }

        public PointReportingSettings.PointSource SourceMode
        {
            get => Settings.SourceMode;
            set
            {
                NotifyPropertyChanged(() => Settings.SourceMode = value);
                // Called after every assignment, even when the same mode is written again, so each
                // source change refetches the point list.
                Controller.ReloadFieldPoints();
            }
        }

        // The source radio buttons bind one of these each.
        public bool IsSourceSelection { get => SourceMode == PointReportingSettings.PointSource.Selection; set { if (value) SourceMode = PointReportingSettings.PointSource.Selection; } }
        /// <summary>
        /// Setters ignore false because a radio group unchecks the old button as it checks the new
        /// one; acting only on true means one mode change, and one reload, per click.
        /// </summary>
        public bool IsSourceView { get => SourceMode == PointReportingSettings.PointSource.ActiveView; set { if (value) SourceMode = PointReportingSettings.PointSource.ActiveView; } }
        public bool IsSourceDocument { get => SourceMode == PointReportingSettings.PointSource.Model; set { if (value) SourceMode = PointReportingSettings.PointSource.Model; } }

        /// <summary>
        /// Assigned only in the constructor, after CoordinateSystem has already been set, so the
        /// wrapper properties rely on construction having finished.
        /// </summary>
        internal PointReportingSettings Settings { get; private set; }
        internal ModelPointsFormData FormData { get; private set; }
        internal IPointReportingController Controller { get; private set; }

        public PointReportCoordinateSystem CoordinateSystem { get
            {
                return _coordinateSystem;
            }
            set {
                NotifyPropertyChanged(() => _coordinateSystem = value);
                // During construction Settings is still null when this runs, so the guard skips
                // the write-back; setting null later leaves the stored name unchanged.
                if (Settings != null && _coordinateSystem != null)
                {
                    Settings.CoordinateSystem = value.Name;
                }
            }
        }

        public List<PointReportCoordinateSystem> CoordinateSystems
        {
            get => FormData.CoordinateSystems;
        }

        public List<int> PrecisionOptions
        {
            get => new List<int> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
        }

        public int Precision
        {
            get => Settings.Precision;
            set => NotifyPropertyChanged(() => Settings.Precision = value);
        }

        public Dictionary<Enum, string> UnitsOptions
        {
            // The predicate drops any enum member whose integer value is 0, so it never appears
            // among the choices; the three option maps below use the same filter.
            get => EnumExtensions.GetEnumDescriptionMap<LengthUnits>(e => Convert.ToInt32(e) != 0);
        }

        public LengthUnits Units
        {
            get => Settings.Units;
            set => NotifyPropertyChanged(() => Settings.Units = value);
        }

        public Dictionary<Enum, string> FileFormatOptions
        {
            get => EnumExtensions.GetEnumDescriptionMap<FileExtension>(e => Convert.ToInt32(e) != 0);
        }
        public FileExtension FileFormat
        {
            get => Settings.FileFormat;
            set => NotifyPropertyChanged(() => Settings.FileFormat = value);
        }

        public Dictionary<Enum, string> DelimiterOptions
        {
            get => EnumExtensions.GetEnumDescriptionMap<FileExportDelimiter>(e => Convert.ToInt32(e) != 0);
        }
        public FileExportDelimiter Delimiter
        {
            get => Settings.Delimiter;
            set => NotifyPropertyChanged(() => Settings.Delimiter = value);
        }

        public Dictionary<Enum, string> AdditionalExportOptions
        {
            get => EnumExtensions.GetEnumDescriptionMap<PointReportAdditionalExport>(e => Convert.ToInt32(e) != 0);
        }
        public List<PointReportAdditionalExport> AdditionalExports
        {
            get => Settings.AdditionalExports;
            set => NotifyPropertyChanged(() => Settings.AdditionalExports = value);
        }

        public PointReportingSettingsViewModel(IPointReportingController controller, PointReportingSettings settings, ModelPointsFormData formData)
        {
            CoordinateSystem = null;
            FormData = formData;
            Controller = controller;
            // The name comparison is exact and case-sensitive, and the first match wins; a saved
            // "Site" among "Project" and "Site" selects the second.
            foreach (var sys in formData.CoordinateSystems)
            {
                if (sys.Name == settings.CoordinateSystem)
                {
                    CoordinateSystem = sys;
                    break;
                }
            }
            if (CoordinateSystem == null)
            {
                // Falls back to the first listed system when no name matched; with an empty list
                // CoordinateSystem stays null.
                CoordinateSystem = CoordinateSystems.FirstOrDefault();
            }

            Settings = settings;
            // Assigning Units its own stored value leaves Settings as it was but routes through
            // NotifyPropertyChanged, so Units is announced.
            Units = Settings.Units;
            CustomColumns = new ViewModelCollection<FieldPointPropertyVM, CustomColumn>(Settings.CustomColumns, x => new FieldPointPropertyVM(x));
            ColumnOrder = new ViewModelCollection<string>(Settings.ColumnOrder);
            // An empty saved order is filled from PointReportingSettings.DefaultColumnOrder.
            if (ColumnOrder.Count == 0)
            {
                ColumnOrder.AddRange(PointReportingSettings.DefaultColumnOrder);
            }

            // Captures the column objects held in Settings now; if a column property is later
            // given a new object, this list still holds the old one.
            BuiltInColumns = new List<IPointReportingColDef> { NameColumn, XColumn, YColumn, ZColumn, TypeColumn, StatusColumn, DescriptionColumn, NestedColumn, HostColumn };
            // Done last because the SourceMode setter calls Controller.ReloadFieldPoints, which
            // needs Controller and Settings already set; construction therefore triggers one
            // reload.
            SourceMode = Settings.SourceMode;
        }
    }
}
