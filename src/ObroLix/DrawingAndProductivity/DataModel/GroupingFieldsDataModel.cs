using System.Collections.Generic;
using System.Linq;
using BradeLia.ViewModels;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary> The fields that items are grouped by when numbered: those of the settings are checked; OK keeps the checked ones. </summary>
    public class GroupingFieldsDataModel : IViewModel
    {
        private readonly ItemNumberingSettings _settings;

        public GroupingFieldsDataModel(List<FilterFieldWithSource> fields, ItemNumberingSettings settings)
        {
            _settings = settings;
            var chosen = new HashSet<string>(settings.Fields.Select(x => x.Name));
            Fields = fields.Select(x => new FilterFieldWithSource(x.Name, x.Source) { IsSelected = chosen.Contains(x.Name) }).ToList();
        }

        public List<FilterFieldWithSource> Fields { get; }

        public void DeselectAll() => Fields.ForEach(x => x.IsSelected = false);

        public void SaveFields() => _settings.Fields = Fields.Where(x => x.IsSelected).Select(x => new FilterFieldWithSource(x.Name, x.Source)).ToList();
    }
}
