/*
 * Serves as the abstract base for the point-report view model, holding the report settings, the
 * grid the report is shown in and the list of coordinate systems to offer. It also does the two
 * jobs that need only the grid: ExportCSV saves the grid as delimited text, and GetSelectedIds
 * reads element ids back out of the grid rows. Isolate, ghost, scope box, zoom, selection and
 * renaming are all declared abstract, so each concrete controller decides how they act on the
 * model. DataGrid has to be assigned before GetSelectedIds can return anything.
 */
using Microsoft.Win32;
using BradeLia.Logging;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.Net.Utilities;
using BradeLia.PropertyData.PropertyDefinitions;
using BradeLia.UI.Extensions;
using BradeLia.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace FieldPoints
{
    public abstract class IPointReportingController : IViewModel, ITemporaryIsolateController, IViewController, INotifyPropertyChanged, IGhostVisibilityController, IScopeBoxController, IZoomController, IRetainVisibilityGraphicsController
    {
        /// <summary>
        /// Starts empty, and nothing in this class fills it, so the list stays empty until other
        /// code adds to it.
        /// </summary>
        public List<PointReportCoordinateSystem> coordinateSystems = new List<PointReportCoordinateSystem>();

        public abstract Dictionary<int, IFieldPoint> FieldPoints { get; protected set; }
        public PointReportingSettings Settings;
        public DataGrid DataGrid { get; set; }

        /// <summary>
        /// ExportCSV reads Settings.FileFormat and Settings.Delimiter, so the settings object given
        /// here must be non-null by the time an export runs.
        /// </summary>
        protected IPointReportingController(PointReportingSettings settings)
        {
            this.Settings = settings;
        }

        /// <summary>
        /// Writes the grid as delimited text with the delimiter and file extension from Settings; a
        /// failed write is logged and shown to the user.
        /// </summary>
        public void ExportCSV(DataGrid dg)
        {
            var dialog = new SaveFileDialog();
            dialog.Title = "Save Point Export:";
            dialog.Filter = Settings.FileFormat.GetFileDialogFilter();
            // The extension is appended straight after the text with no separator added between
            // them.
            dialog.FileName = "Point Report" + Settings.FileFormat.GetDefaultExtension();
            // ShowDialog returns a nullable bool, so a cancelled dialog and a null result are
            // treated alike and nothing is written.
            if (dialog.ShowDialog() == true)
            {
                string fileName = dialog.FileName;

                try
                {
                    // The true argument is passed on to ExportToDelimitedTextFile unchanged.
                    // A failed write is logged there and comes back as null.
                    if (dg.ExportToDelimitedTextFile(fileName, Settings.Delimiter.GetStringLiteral(), true) == null)
                        MessageBox.Show("The point report could not be exported.", "Point Export", MessageBoxButton.OK, MessageBoxImage.Error);
                }
                catch (Exception ex)
                {
                    // An exception is only logged here, with no message box, unlike the
                    // null-result case above, which shows one.
                    Log.Instance.Error(ex.Message);
                }

            }
        }

        /// <summary>
        /// With no grid the list is empty, and with nothing selected every row in ItemsSource
        /// counts, so an empty selection acts on the whole report. Each item must be a DataRowView
        /// whose "ElementID" cell's text parses as an int; otherwise the cast yields null or
        /// int.Parse throws. Ids come back in the grid's item order.
        /// </summary>
        public List<int> GetSelectedIds()
        {
            List<int> ids = new List<int>();
            if (DataGrid is null)
            {
                return ids;
            }
            if (DataGrid.SelectedItems.Count == 0)
            {
                foreach (var item in DataGrid.ItemsSource)
                {
                    int id = int.Parse((item as DataRowView).Row["ElementID"].ToString());
                    ids.Add(id);
                }
            }
            else
            {
                foreach (var item in DataGrid.SelectedItems)
                {
                    int id = int.Parse((item as DataRowView).Row["ElementID"].ToString());
                    ids.Add(id);
                }
            }

            return ids;
        }

        public abstract void ExportOther(DataGrid dg);
        /// <summary>
        /// Takes a map keyed by id and returns one of the same shape; which points end up in it is
        /// up to the subclass.
        /// </summary>
        public abstract Dictionary<int, IFieldPoint> GetInstancePoints(Dictionary<int, IFieldPoint> points); 
        public abstract string GetPropertyValue(PropertyKey key, IFieldPoint fieldPoint);

        /// <summary>
        /// Each of these flags pairs with a Reset and a Selection method below; keeping the flag
        /// and the view in step is left to the subclass.
        /// </summary>
        public abstract bool IsIsolated { get; set; }

        public abstract Visibility SelectButtonVisibility { get; }

        public abstract bool IsScopeBoxed { get; set; }
        public abstract bool IsScopeBoxable { get; }

        public abstract bool IsGhosted { get; set; }
        public abstract bool RetainVisibilityGraphics { get; set; }

        public abstract bool IsZoomTo { get; set; }
        public abstract void UpdatePoints(List<IFieldPoint> fieldPoints);
        public abstract void ReloadFieldPoints();
        public abstract void IsolateReset();
        public abstract void IsolateSelection();
        public abstract void Reset();
        public abstract void ClearSelection();
        public abstract void SelectInView();
        public abstract void Rename(string prefix, int number);
        public abstract void GhostReset();
        public abstract void GhostSelection();
        public abstract void ScopeBoxReset();
        public abstract void ScopeBoxSelection();
        public abstract void ZoomExtents();
        public abstract void ZoomSelection();
    }

}
