using System.Collections.Generic;
using Autodesk.Revit.DB;

namespace ViewFrames_Revit.Schedules.ViewTemplateFactory
{
    /// <summary>
    /// Defines a contract to template data for creating a schedule view.
    /// </summary>
    internal interface IViewTemplate
    {
        /// <summary>
        /// Gets the name of the View Schedule.
        /// </summary>
        string ViewScheduleName { get; }

        /// <summary>
        /// Gets a list of the fields to include in the view.
        /// </summary>
        List<Field> Fields { get; }

        /// <summary>
        /// Gets the list of filters to apply to the schedule view.
        /// </summary>
        List<Filter> Filters { get; }

        /// <summary>
        /// Gets the list of SortGroup Fields to apply to the schedule view.
        /// </summary>
        List<SortGroupField> SortGroupFields { get; }

        /// <summary>
        /// Gets whether the view should show a title name.
        /// </summary>
        bool ShowViewTitleName { get; }

        /// <summary>
        /// Gets whether the view should show column headers.
        /// </summary>
        bool ShowHeaders { get; }

        /// <summary>
        /// Gets whether the view is a itemized schedule.
        /// </summary>
        bool IsItemized { get; }
    }
}
