/*
 * Gathers what the point reporting window works with: the settings view model, form data,
 * controller, a fresh filter set, and an empty DataTable with a DataView over it. FormData goes
 * through a notifying backing store, while Filters, DataTable and DataView raise no change when
 * replaced.
 */
using BradeLia.ViewModels;
using System.Collections.Generic;
using System.Data;
using System.Collections;

namespace FieldPoints.UI
{
    public class PointReportingViewModel : IViewModel
    {
        public PointReportingSettingsViewModel SettingsViewModel { get; }
        public ModelPointsFormData FormData
        {
            get => Get<ModelPointsFormData>();
            set => SetNotify(value);
        }
        public IPointReportingController Controller { get; }
        public PointReportingFiltersViewModel Filters { get; set; }
        public DataTable DataTable { get; set; }
        public DataView DataView { get; set; }

        public IEnumerable items
        {
            get { return _items; }
            set {
                _items = value;
                // Raises a change for "items" by name with an empty action, since the value is
                // already stored in _items.
                NotifyPropertyChanged("items", () => { });
            }
        }

        public IEnumerable _items = new List<string>() { "aaaaaaaaa", "bbbbbbbbbb", "ccccccccc" };

        public PointReportingViewModel(PointReportingSettingsViewModel settingsViewModel, ModelPointsFormData formData, IPointReportingController controller)
        {
            SettingsViewModel = settingsViewModel;
            FormData = formData;
            Controller = controller;
            Filters = new PointReportingFiltersViewModel();
            DataTable = new DataTable();
            // This view wraps the table created on the line above; assigning a new DataTable later
            // leaves DataView on the first one.
            DataView = new DataView(DataTable);
        }
    }
}
