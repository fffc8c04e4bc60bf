/*
 * Wraps a Search and its criteria for the editor. Every change is written straight into the Search
 * and SearchCriteria objects the settings hold. A criterion's choices form a cascade: the filter
 * type decides whether a property is needed and which properties are offered, and the type and
 * property together decide which values the form data offers. Changing an earlier choice clears
 * the later ones and re-announces every property that depends on it. SAL_Query wraps a single
 * search so the interaction model can run it.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Data;
using BradeLia.ViewModels;
using SelectAllLike.Model;

namespace SelectAllLike.ViewModel
{
    /// <summary>
    /// A search as the editor shows it: its name, And/Or and its criteria, each a
    /// SearchCriteria_ViewModel over the same form data; edits write through to the Search.
    /// </summary>
    public class Search_ViewModel : ViewModel<Search>
    {
        public Search_ViewModel(ISelectAllLike_FormData formData, Search search)
        {
            FormViewModel = formData;
            Settings = search;
            // The criteria collection is built over the search's own list, with one
            // SearchCriteria_ViewModel made per criterion.
            SearchCriteria = new ViewModelCollection<SearchCriteria_ViewModel, SearchCriteria>(search.SearchCriteria, c => new SearchCriteria_ViewModel(formData, c));
        }

        public Search Settings { get; }

        public override Search Model => Settings;

        public ISelectAllLike_FormData FormViewModel { get; }

        public ViewModelCollection<SearchCriteria_ViewModel, SearchCriteria> SearchCriteria { get; }

        public string Name
        {
            get => Settings.Name;
            // The setter writes straight into the Search, so the new name is saved with the
            // settings.
            set => NotifyPropertyChanged(() => Settings.Name = value);
        }

        public bool MatchesAllCriteria
        {
            get => Settings.MatchesAllCriteria;
            set => NotifyPropertyChanged(() => Settings.MatchesAllCriteria = value);
        }
    }

    /// <summary>
    /// One criterion being edited: the filter types offered (only the form data's default one when
    /// it hides the filter type), the properties of the chosen type and the values the form data
    /// lists for it. Changing the type or the property clears what was chosen under the old one.
    /// </summary>
    public class SearchCriteria_ViewModel : ViewModel<SearchCriteria>
    {
        private readonly SearchCriteria _criteria;

        public SearchCriteria_ViewModel(ISelectAllLike_FormData formData, SearchCriteria criteria)
        {
            FormData = formData;
            _criteria = criteria;
            // A new criterion of type None takes the form data's default type. This is written
            // into the model, so the default is saved even if the user changes nothing. Without
            // form data the type stays None, and Find skips such criteria.
            if (_criteria.FilterType == SelectionFilterType.None && formData != null)
                _criteria.FilterType = formData.DefaultFilterType;
        }

        public override SearchCriteria Model => _criteria;

        public ISelectAllLike_FormData FormData { get; }

        public bool IsBeingEdited { get => Get<bool>(); set => SetNotify(value); }

        /// <summary>
        /// When the filter type is hidden, or there is no form data, the only type offered is the
        /// current one, so the picker cannot change it. Otherwise every type except None is
        /// offered.
        /// </summary>
        public IEnumerable<SelectionFilterType> FilterTypes => FormData == null || FormData.HideFilterType
            ? new[] { _criteria.FilterType }
            : System.Enum.GetValues(typeof(SelectionFilterType)).Cast<SelectionFilterType>().Where(t => t != SelectionFilterType.None);

        public SelectionFilterType FilterType
        {
            get => _criteria.FilterType;
            set
            {
                // Setting the same type again returns early, so re-binding does not wipe the
                // chosen property and values.
                if (value == _criteria.FilterType) return;
                _criteria.FilterType = value;
                // A property or values chosen under another filter type would not apply, so both
                // are cleared.
                _criteria.Property = null;
                _criteria.Values.Clear();
                notifyAll();
            }
        }

        public bool HasProperty => IsPropertyFilter(FilterType);

        public IEnumerable<ItemProperty_Settings> PropertyOptions
        {
            get
            {
                if (FormData == null) return Enumerable.Empty<ItemProperty_Settings>();
                // Each of the four property filter types reads its own list of names; every other
                // type has no property to choose.
                switch (FilterType)
                {
                    case SelectionFilterType.ByParameter: return FormData.ParameterNames;
                    case SelectionFilterType.ByFabPartProperties: return FormData.FabricationPropertyNames;
                    case SelectionFilterType.ByCustomData: return FormData.CustomDataNames;
                    case SelectionFilterType.ByHangerProperties: return FormData.HangerPropertyNames;
                    default: return Enumerable.Empty<ItemProperty_Settings>();
                }
            }
        }

        public ItemProperty_Settings Property
        {
            get => _criteria.Property;
            set
            {
                // Unlike FilterType, this setter clears the values even when the same property is
                // set again.
                _criteria.Property = value;
                _criteria.Values.Clear();
                notifyAll();
            }
        }

        /// <summary> The values offered for the chosen type (and property). </summary>
        public List<SearchCriteriaValue> ValueOptions
        {
            get
            {
                if (FormData == null) return new List<SearchCriteriaValue>();
                // Filters without a property (category, trade, level, scope box, dimensions) ask
                // the form data by type alone; a null answer becomes an empty list.
                if (!HasProperty) return FormData.GetGenericValueOptions(FilterType) ?? new List<SearchCriteriaValue>();
                if (Property == null) return new List<SearchCriteriaValue>();
                switch (FilterType)
                {
                    case SelectionFilterType.ByParameter: return FormData.GetParameterValueOptions(Property);
                    case SelectionFilterType.ByFabPartProperties: return FormData.GetFabricationPartPropertiesValueOptions(Property);
                    case SelectionFilterType.ByCustomData: return FormData.GetCustomDataValueOptions(Property);
                    // Here the default case can only be ByHangerProperties, because HasProperty is
                    // true only for the four property types and the other three are handled above.
                    default: return FormData.GetHangerDataValueOptions(Property);
                }
            }
        }

        /// <summary> The values chosen (the criterion's own list). </summary>
        public List<SearchCriteriaValue> Values => _criteria.Values;

        public void SetValues(IEnumerable<SearchCriteriaValue> values)
        {
            // The list's contents are replaced rather than the list itself, so Values and anyone
            // holding _criteria.Values keep seeing the same list.
            _criteria.Values.Clear();
            _criteria.Values.AddRange(values);
            NotifyPropertyChanged(nameof(Values));
            NotifyPropertyChanged(nameof(Description));
        }

        /// <summary>
        /// For example, ByParameter with property "Size" and values "2" and "4" gives "ByParameter
        /// Size: 2, 4". With no property the name part is left out, giving "ByCategory: Pipes".
        /// </summary>
        public string Description => $"{FilterType}{(Property == null ? "" : " " + Property.PropertyName)}: {string.Join(", ", Values.Select(v => v.Value))}";

        public static bool IsPropertyFilter(SelectionFilterType filterType)
            => filterType == SelectionFilterType.ByParameter || filterType == SelectionFilterType.ByFabPartProperties
            || filterType == SelectionFilterType.ByCustomData || filterType == SelectionFilterType.ByHangerProperties;

        private void notifyAll()
        {
            // Every dependent property is re-announced, because changing the type or property can
            // change the options, values and description all at once.
            foreach (string name in new[] { nameof(FilterType), nameof(HasProperty), nameof(PropertyOptions), nameof(Property), nameof(ValueOptions), nameof(Values), nameof(Description) })
                NotifyPropertyChanged(name);
        }
    }

    /// <summary>
    /// The query that the search editor hands the interaction model: the one search it edits.
    /// </summary>
    public class SAL_Query : ISAL_SearcherQuery
    {
        public SAL_Query(Search search)
        {
            Searches = new List<Search> { search };
        }

        /// <summary>
        /// UnionResults is false unless set. With a single search it changes nothing, since Find
        /// takes the first search's set as it is.
        /// </summary>
        public bool UnionResults { get; set; }

        public IEnumerable<Search> Searches { get; }
    }
}
