/*
 * Builds Revit schedule views for one category from a list of field definitions, reusing schedule
 * view templates by name. The constructor caches the document's existing schedule templates.
 * TryCreateSchedule builds a schedule with the requested fields when no template of the combined
 * name exists, turns it into a template, and deletes the temporary schedule. It then creates the
 * real schedule from that template, falling back to a field-by-field schedule. Every step needs an
 * open transaction on the document. A caller-supplied callback adds groups and filters after the
 * fields are placed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace MelleVik.Common
{
    public class ScheduleBuilder
    {
        private Document _doc;

        private HashSet<ScheduleTemplate> _scheduleTemplates;

        public ScheduleBuilder(Document doc)
        {
            _doc = doc;

            // Only view templates are kept; after ordering by name, the first template of each
            // duplicate name wins in the grouping below.
            List<ViewSchedule> viewScheduleTemplates = new FilteredElementCollector(_doc).OfClass(typeof(ViewSchedule)).OfType<ViewSchedule>().OrderBy(p => p.Name).Where(p => p.IsTemplate).ToList();

            // ScheduleTemplate equality uses Name only, so this set holds at most one template per
            // name.
            _scheduleTemplates = new HashSet<ScheduleTemplate>(viewScheduleTemplates.GroupBy(p => p.Name).Select(p => new ScheduleTemplate() { Name = p.Key, ScheduleView = p.FirstOrDefault() }));
        }

        internal ViewSchedule TryCreateSchedule(string prefix, string hangerTypeAbbreviation, string name, BuiltInCategory category, List<ScheduleFieldDefinition> fields, string typeCommentsFilterValue, Action<List<ScheduleFieldDefinition>, Dictionary<ScheduleFieldDefinition, ScheduleField>, ViewSchedule, string, string> groupsAndFiltersMethod)
        {
            if (!_doc.IsModifiable)
            {
                throw new ArgumentException("The document is not in a modifiable state.  Start a transaction before calling this function.");
            }

            ViewSchedule viewSchedule = null;
            // The combined name is both the template lookup key and the final schedule name.
            string _name = prefix + hangerTypeAbbreviation + name;

            // Add to the hashset of templates if necessary, then create the schedule from the template.
            ScheduleTemplate template = _scheduleTemplates.FirstOrDefault(p => p.Name == _name);
            if (template == null)
            {
                ViewSchedule vs = tryCreateScheduleWithFields(hangerTypeAbbreviation, name, category, fields, typeCommentsFilterValue, groupsAndFiltersMethod);
                if (vs != null)
                {
                    template = new ScheduleTemplate()
                    {
                        ScheduleView = vs.CreateViewTemplate() as ViewSchedule,
                        Fields = fields
                    };

                    // Name must be set before Add, because the set hashes by Name; the template
                    // view is renamed too, so later lookups by view name agree.
                    template.Name = template.ScheduleView.Name = _name;
                    _scheduleTemplates.Add(template);
                    // The temporary schedule is only a source for the template and is removed once
                    // the template exists.
                    _doc.Delete(vs.Id);
                }
            }

            // When the template was just created above, this call finds it in the cache; if no
            // template exists, it returns null and the field-based build runs instead.
            viewSchedule = tryCreateScheduleWithTemplate(prefix, hangerTypeAbbreviation, name, category, fields, typeCommentsFilterValue, groupsAndFiltersMethod);
            if (viewSchedule == null)
            {
                viewSchedule = tryCreateScheduleWithFields(hangerTypeAbbreviation, name, category, fields, typeCommentsFilterValue, groupsAndFiltersMethod);
            }

            if (viewSchedule != null)
            {
                viewSchedule.Name = prefix + hangerTypeAbbreviation + name;
            }

            return viewSchedule;
        }

        private ViewSchedule tryCreateScheduleWithTemplate(string prefix, string hangerTypeAbbreviation, string name, BuiltInCategory category, List<ScheduleFieldDefinition> fields, string typeCommentsFilterValue, Action<List<ScheduleFieldDefinition>, Dictionary<ScheduleFieldDefinition, ScheduleField>, ViewSchedule, string, string> groupsAndFiltersMethod)
        {
            if (!_doc.IsModifiable)
            {
                throw new ArgumentException("The document is not in a modifiable state.  Start a transaction before calling this function.");
            }

            string _name = prefix + hangerTypeAbbreviation + name;

            ScheduleTemplate template = _scheduleTemplates.FirstOrDefault(p => p.Name == _name);
            if (template == null)
                return null;

            // The new schedule gets its layout only from the template, which it receives through
            // ViewTemplateId.
            ViewSchedule viewSchedule = ViewSchedule.CreateSchedule(_doc, new ElementId(category));

            if (template != null)
            {
                if (template.ScheduleView?.Id != viewSchedule.Id)
                {
                    viewSchedule.ViewTemplateId = template.ScheduleView.Id;
                }
            }

            return viewSchedule;
        }

        private ViewSchedule tryCreateScheduleWithFields(string hangerTypeAbbreviation, string name, BuiltInCategory category, List<ScheduleFieldDefinition> fields, string typeCommentsFilterValue, Action<List<ScheduleFieldDefinition>, Dictionary<ScheduleFieldDefinition, ScheduleField>, ViewSchedule, string, string> groupsAndFiltersMethod)
        {
            if (!_doc.IsModifiable)
            {
                throw new ArgumentException("The document is not in a modifiable state.  Start a transaction before calling this function.");
            }

            // Builds the schedule directly: each schedulable field is added briefly to read its
            // heading and parameter id, then the matching fields are added again in FieldIndex
            // order.
            ViewSchedule viewSchedule = ViewSchedule.CreateSchedule(_doc, new ElementId(category));

            Dictionary<ScheduleFieldDefinition, SchedulableField> map = new Dictionary<ScheduleFieldDefinition, SchedulableField>();
            Dictionary<ScheduleFieldDefinition, ScheduleField> scheduleFieldMap = new Dictionary<ScheduleFieldDefinition, ScheduleField>();

            foreach (SchedulableField schedulableField in viewSchedule.Definition.GetSchedulableFields())
            {
                ScheduleField field = viewSchedule.Definition.AddField(schedulableField);
                // Definitions are matched by comparing ParameterName with the field's default
                // column heading.
                ScheduleFieldDefinition sfd = fields.FirstOrDefault(x => x.ParameterName == field.ColumnHeading);
                if (sfd != null)
                {
                    // A "Type" heading is accepted only for the built-in element type parameter;
                    // any other heading is accepted only if its parameter is not one of the
                    // document's project parameters. A later match for the same definition
                    // replaces an earlier one.
                    if (field.ColumnHeading.Equals("Type") && field.ParameterId.IntegerValue == (int)BuiltInParameter.ELEM_TYPE_PARAM)
                    {
                        map[sfd] = schedulableField;
                    }
                    else if (!field.ColumnHeading.Equals("Type"))
                    {
                        if (!ObroLix.HELPERS.Creation.ParameterPropertyExtensions.GetAllProjectParameterIds(_doc).Contains(field.ParameterId))
                        {
                            map[sfd] = schedulableField;
                        }
                    }
                }

                // Removes the probe field, which relies on it sitting at index 0 of the
                // definition.
                viewSchedule.Definition.RemoveField(0);
            }

            foreach (ScheduleFieldDefinition fieldKey in map.Keys.OrderBy(x => x.FieldIndex))
            {
                SchedulableField field = map[fieldKey];
                ScheduleField sf = viewSchedule.Definition.AddField(field);
                // The width is divided by 12, so a ColumnWidth of 6 becomes 0.5 in Revit's
                // internal length unit (feet).
                sf.GridColumnWidth = fieldKey.ColumnWidth / 12.0;
                sf.ColumnHeading = fieldKey.ColumnTitle;
                // The callback receives this map to locate the placed fields; definitions with no
                // match are absent from it.
                scheduleFieldMap[fieldKey] = sf;
            }

            if (viewSchedule != null && groupsAndFiltersMethod != null)
            {
                // The name passed to the callback omits the prefix.
                groupsAndFiltersMethod(fields, scheduleFieldMap, viewSchedule, hangerTypeAbbreviation + name, typeCommentsFilterValue);
            }

            return viewSchedule;
        }
    }

    /// <summary>
    /// Cache entry for one schedule template. Equality and hashing depend only on Name, so Name
    /// must not change while the entry is in a hash set.
    /// </summary>
    class ScheduleTemplate
    {
        public string Name { get; set; } = string.Empty;
        public ViewSchedule ScheduleView { get; set; }
        public List<ScheduleFieldDefinition> Fields { get; set; } = new List<ScheduleFieldDefinition>();
        public Dictionary<ScheduleFieldDefinition, ScheduleField> FieldMap { get; set; } = new Dictionary<ScheduleFieldDefinition, ScheduleField>();

        public override bool Equals(object obj)
        {
            return obj is ScheduleTemplate template &&
                   Name == template.Name;
        }

        public override int GetHashCode()
        {
            return 181542802 + EqualityComparer<string>.Default.GetHashCode(Name);
        }
    }

    public class ScheduleFieldDefinition
    {
        public string ParameterName { get; set; }
        public double ColumnWidth { get; set; }
        public int FieldIndex { get; set; }

        private string _ColumnTitle;
        /// <summary>
        /// Falls back to ParameterName while no title has been assigned.
        /// </summary>
        public string ColumnTitle
        {
            get
            {
                if (_ColumnTitle == null)
                    return ParameterName;
                else return _ColumnTitle;
            }
            set { _ColumnTitle = value; }
        }

        public ScheduleFieldDefinition()
        {
            ColumnTitle = null;
        }
    }
}
