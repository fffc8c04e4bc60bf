/*
 * Keeps two view lists for the upload data dialog: ProjectViews, read once from the model's
 * non-template views and sorted by name, and SpoolingViewViews, started from the saved settings.
 * AddView, DuplicateView and DeleteView change only these lists in memory, though DuplicateView
 * also adds a view to the model. UpdateSettingsAndSerialize must be called for the chosen views to
 * reach the settings and be written.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.XMLSettings;

namespace ObroLix.ProjectManagement.DataModel
{
    /// <summary>
    /// The model's views (ProjectViews) and those picked for upload (SpoolingViewViews, kept in the
    /// upload data settings).
    /// </summary>
    internal class UploadDataDataModel_Revit : IUploadDataDataModel
    {
        private readonly Document _doc;
        private readonly SettingsXML<UploadDataSettings> _settings;

        internal UploadDataDataModel_Revit(Document doc, SettingsXML<UploadDataSettings> settings)
        {
            _doc = doc;
            _settings = settings;
            ProjectViews = new ObservableCollection<ViewView>(new FilteredElementCollector(doc).OfClass(typeof(View)).Cast<View>()
                .Where(x => !x.IsTemplate).Select(x => new ViewView { ViewName = x.Name }).OrderBy(x => x.ViewName));
            // A new collection filled from the saved list, so edits stay apart from the settings
            // until UpdateSettingsAndSerialize.
            SpoolingViewViews = new ObservableCollection<ViewView>(settings.XMLSettings.SpoolingViewViews);
        }

        public ObservableCollection<ViewView> ProjectViews { get; }
        public ObservableCollection<ViewView> SpoolingViewViews { get; }

        public void AddView(ViewView view)
        {
            // Skips a view already listed by ViewView's own equality; the added entry is a new
            // ViewView carrying only the name.
            if (!SpoolingViewViews.Contains(view))
                SpoolingViewViews.Add(new ViewView { ViewName = view.ViewName });
        }

        /// <summary> Duplicates the model view (with its detailing) and adds the copy for upload. </summary>
        public void DuplicateView(ViewView view)
        {
            // Takes the first view with that name; an unknown name, or a view that can't be
            // duplicated with detailing, does nothing.
            View source = new FilteredElementCollector(_doc).OfClass(typeof(View)).Cast<View>().FirstOrDefault(x => x.Name == view.ViewName);
            if (source == null || !source.CanViewBeDuplicated(ViewDuplicateOption.WithDetailing))
                return;
            using (var transaction = new Transaction(_doc, "Duplicate View"))
            {
                transaction.Start();
                // The copy's name is read while the transaction is open; it is appended at the end
                // of ProjectViews, not in its sorted place.
                View copy = _doc.GetElement(source.Duplicate(ViewDuplicateOption.WithDetailing)) as View;
                transaction.Commit();
                if (copy != null)
                {
                    ProjectViews.Add(new ViewView { ViewName = copy.Name });
                    AddView(new ViewView { ViewName = copy.Name });
                }
            }
        }

        public void DeleteView(ViewView view) => SpoolingViewViews.Remove(view);

        public void UpdateSettingsAndSerialize()
        {
            // Replaces the saved list with the current one, then writes the settings out.
            _settings.XMLSettings.SpoolingViewViews = SpoolingViewViews.ToList();
            _settings.SerializeToXML();
        }
    }
}
