using System.Collections.Generic;
using System.Linq;

namespace SelectAllLike.Model
{
    /// <summary>
    /// A saved Select All Like search: its criteria, matched all together (And) or any one (Or).
    /// </summary>
    public class Search
    {
        public string Name { get; set; } = "New Search";

        public bool MatchesAllCriteria { get; set; } = true;

        public List<SearchCriteria> SearchCriteria { get; set; } = new List<SearchCriteria>();

        public Search Clone() => new Search
        {
            Name = Name,
            MatchesAllCriteria = MatchesAllCriteria,
            SearchCriteria = SearchCriteria?.Select(c => c.Clone()).ToList(),
        };

        public override string ToString() => Name;
    }

    /// <summary>
    /// One criterion of a search: the kind of filter, the property it reads (for parameters, custom
    /// data, fabrication part and hanger properties) and the values that match.
    /// </summary>
    public class SearchCriteria
    {
        public SelectionFilterType FilterType { get; set; } = SelectionFilterType.None;

        public BradeLia.Data.ItemProperty_Settings Property { get; set; }

        public List<SearchCriteriaValue> Values { get; set; } = new List<SearchCriteriaValue>();

        public SearchCriteria Clone() => new SearchCriteria
        {
            FilterType = FilterType,
            Property = Property == null ? null : new BradeLia.Data.ItemProperty_Settings { Key = Property.Key, PropertyName = Property.PropertyName },
            Values = Values?.Select(v => new SearchCriteriaValue(v.Value)).ToList(),
        };
    }

    /// <summary>
    /// A value a criterion matches, as the form data lists it (a category, level or scope box name,
    /// or a property's value as text).
    /// </summary>
    public class SearchCriteriaValue
    {
        public SearchCriteriaValue() { }

        public SearchCriteriaValue(string value)
        {
            Value = value;
        }

        public string Value { get; set; }

        public override bool Equals(object obj) => obj is SearchCriteriaValue other && other.Value == Value;

        public override int GetHashCode() => Value?.GetHashCode() ?? 0;

        public override string ToString() => Value;
    }

    /// <summary>
    /// The saved searches (SettingsXML file).
    /// </summary>
    public class SelectAllLikeSettings : BradeLia.XMLSettings.ISettingsXML
    {
        public List<Search> Searches { get; set; } = new List<Search>();

        public BradeLia.XMLSettings.BRADELIA_Version SettingsVersion { get; set; }
    }
}
