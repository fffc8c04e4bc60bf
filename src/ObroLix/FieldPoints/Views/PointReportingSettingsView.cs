/*
 * Wraps a PointReportingSettings so that combo boxes read and write it as description strings, and
 * wraps model, imported and compared points as views. The constructor settles the coordinate
 * system choice and then pushes coordinate system, precision and units into FieldPoint's static
 * state, so all FieldPoints format by these settings. The Display setters only change the settings
 * object that GetSettings hands back. Imported points and comparisons start empty and are replaced
 * as a whole by their setters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Utilities;
using ObroLix.HELPERS.UI.Views;

namespace ObroLix.FieldPoints.Views
{
    /// <summary>
    /// What the point report (RunPointReportingDlg) binds to: the report settings as the choices
    /// the boxes offer (descriptions), the model points, the imported points and their
    /// comparisons. Made, it reports points the way the settings say.
    /// </summary>
    public class PointReportingSettingsView
    {
        private readonly PointReportingSettings _settings;
        private readonly PointReportCoordinateSystem_Revit _coordinateSystem;

        public PointReportingSettingsView(PointReportingSettings settings, List<FieldPoint> fieldPoints, PointReportCoordinateSystem_Revit coordinateSystem)
        {
            // A null settings falls back to the defaults: comma, CSV, precision 4, decimal feet
            // and XYZ.
            _settings = settings ?? new PointReportingSettings();
            _coordinateSystem = coordinateSystem;
            // A null list gives no views, and null points are dropped so each view wraps a real
            // point.
            ModelFieldPointViews = (fieldPoints ?? new List<FieldPoint>()).Where(x => x != null).Select(x => new FieldPointView(x)).ToList();

            // A saved name not among the offered names falls back to the first one; with no
            // coordinate system object the list is empty and the setting becomes null.
            if (!CoordinateSystems.Contains(_settings.CoordinateSystem))
                _settings.CoordinateSystem = CoordinateSystems.FirstOrDefault();
            // These three calls set static state, so they reach every FieldPoint, not only the
            // points of this view.
            FieldPoint.CoordinateSystem = _settings.CoordinateSystem;
            FieldPoint.SetPrecision(_settings.Precision);
            FieldPoint.SetConversionFactor(_settings.Units);

            AdditionalExportOptions = options<PointReportAdditionalExport>()
                .Select(x => new MultiSelectComboboxEntry(x.ToString(), _settings.AdditionalExports?.Contains(x.GetDescription()) == true))
                .ToList();
        }

        /// <summary>
        /// Offers every enum value except the one whose underlying number, read by Convert.ToInt32,
        /// is 0.
        /// </summary>
        private static List<T> options<T>() where T : struct, Enum
            => EnumExtensions.GetEnumValues<T>().Where(x => Convert.ToInt32(x) != 0).ToList();

        /// <summary>
        /// The cast to a nullable makes FirstOrDefault give null when nothing matches, so an
        /// unknown or null description keeps current rather than falling to the first member.
        /// </summary>
        private static T fromDescription<T>(string description, T current) where T : struct, Enum
            => options<T>().Cast<T?>().FirstOrDefault(x => x.GetDescription() == description) ?? current;

        /// <summary>
        /// The same instance the Display setters write into, so it carries the user's choices.
        /// </summary>
        public PointReportingSettings GetSettings() => _settings;

        public List<string> CoordinateSystems => _coordinateSystem?.Names ?? new List<string>();

        public string CoordinateSystemDisplay
        {
            get { return _settings.CoordinateSystem; }
            set { _settings.CoordinateSystem = value; }
        }

        /// <summary>
        /// Nine choices, from 0 through 8.
        /// </summary>
        public List<int> PrecisionOptions => Enumerable.Range(0, 9).ToList();

        public int PrecisionDisplay
        {
            get { return _settings.Precision; }
            set { _settings.Precision = value; }
        }

        public List<string> UnitsOptions => options<PointReportUnits>().Select(x => x.GetDescription()).ToList();

        public string UnitsDisplay
        {
            get { return _settings.Units.GetDescription(); }
            // For example, a description that matches no unit leaves Units as it was.
            set { _settings.Units = fromDescription(value, _settings.Units); }
        }

        public List<string> ColumnOrderOptions => options<PointReportColumnOrder>().Select(x => x.GetDescription()).ToList();

        public string ColumnOrderDisplay
        {
            get { return _settings.ColumnOrder.GetDescription(); }
            set { _settings.ColumnOrder = fromDescription(value, _settings.ColumnOrder); }
        }

        public List<string> HeaderTextOptions => options<PointReportHeaderText>().Select(x => x.GetDescription()).ToList();

        public string HeaderTextDisplay
        {
            get { return _settings.HeaderText.GetDescription(); }
            set { _settings.HeaderText = fromDescription(value, _settings.HeaderText); }
        }

        public List<string> FileFormatOptions => options<FileExtension>().Select(x => x.GetDescription()).ToList();

        public string FileFormatDisplay
        {
            get { return _settings.FileFormat.GetDescription(); }
            set { _settings.FileFormat = fromDescription(value, _settings.FileFormat); }
        }

        public List<string> DelimiterOptions => options<FileExportDelimiter>().Select(x => x.GetDescription()).ToList();

        public string DelimiterDisplay
        {
            get { return _settings.Delimiter.GetDescription(); }
            set { _settings.Delimiter = fromDescription(value, _settings.Delimiter); }
        }

        /// <summary> One entry per extra export, named by its enum name, ticked when the settings hold its description. </summary>
        public List<MultiSelectComboboxEntry> AdditionalExportOptions { get; }

        public List<FieldPointView> ModelFieldPointViews { get; }

        public List<FieldPointView> ImportedFieldPointViews { get; private set; } = new List<FieldPointView>();

        public List<FieldPointComparisonView> FieldPointComparisonViews { get; private set; } = new List<FieldPointComparisonView>();

        /// <summary>
        /// Replaces the earlier list instead of adding to it; null input gives an empty list.
        /// </summary>
        public void SetImportedFieldPoints(List<FieldPoint> fieldPoints)
        {
            ImportedFieldPointViews = (fieldPoints ?? new List<FieldPoint>()).Where(x => x != null).Select(x => new FieldPointView(x)).ToList();
        }

        public void SetFieldPointComparisons(List<FieldPointComparison> comparisons)
        {
            // Null comparisons are dropped, as with the points.
            FieldPointComparisonViews = (comparisons ?? new List<FieldPointComparison>()).Where(x => x != null).Select(x => new FieldPointComparisonView(x)).ToList();
        }
    }
}
