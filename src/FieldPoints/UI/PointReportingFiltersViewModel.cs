/*
 * Holds one list of filter strings per report column (name, X, Y, Z, type, status, description,
 * host and nested) for the point reporting view model, with no logic of its own.
 */
using BradeLia.ViewModels;
using System.Collections.Generic;

namespace FieldPoints.UI
{
    public class PointReportingFiltersViewModel : IViewModel
    {
        public List<string> NameFilters { get; set; }
        public List<string> XFilters { get; set; }
        public List<string> YFilters { get; set; }
        public List<string> ZFilters { get; set; }
        public List<string> TypeFilters { get; set; }
        public List<string> StatusFilters { get; set; }
        public List<string> DescriptionFilters { get; set; }

        public List<string> HostFilters { get; set; }
        public List<string> NestedFilters { get; set; }

        /// <summary>
        /// Every list starts empty rather than null, so any filter can be enumerated or added to
        /// straight after construction.
        /// </summary>
        public PointReportingFiltersViewModel()
        {
            NameFilters = new List<string>();
            XFilters = new List<string>();
            YFilters = new List<string>();
            ZFilters = new List<string>();
            TypeFilters = new List<string>();
            StatusFilters = new List<string>();
            DescriptionFilters = new List<string>();
            HostFilters = new List<string>();
            NestedFilters = new List<string>();
        }
    }
}
