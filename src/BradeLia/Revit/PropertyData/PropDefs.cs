/*
 * Holds the shared parameter definitions as static instances, each built once from its parameter
 * name. The definition's constructor computes the GUID and property key from that name, so the
 * string passed here is what ties a definition to the parameter on elements. Each definition takes
 * the constructor's default property source.
 */
using BradeLia.Revit.PropertyData.PropertyDefinitions.Parameters;

namespace BradeLia.Revit.PropertyData
{
    /// <summary> The property definitions the add-in reads and writes on elements. </summary>
    public static class PropDefs
    {
        /// <summary> The BIMPro shared parameters that keep a spool's fabrication server data on its assembly and members. </summary>
        public static class BIMPro
        {
            /// <summary>
            /// The field name and the string passed to the constructor are the same in every
            /// definition here. Changing a string changes the GUID the definition looks up, so it
            /// no longer finds the parameter already on elements.
            /// </summary>
            public static readonly SharedParameterDefinition m_area = new SharedParameterDefinition("m_area");
            public static readonly SharedParameterDefinition m_job_id = new SharedParameterDefinition("m_job_id");
            public static readonly SharedParameterDefinition m_job_name = new SharedParameterDefinition("m_job_name");
            public static readonly SharedParameterDefinition m_job_number = new SharedParameterDefinition("m_job_number");
            public static readonly SharedParameterDefinition m_package_id = new SharedParameterDefinition("m_package_id");
            public static readonly SharedParameterDefinition m_package_name = new SharedParameterDefinition("m_package_name");
            public static readonly SharedParameterDefinition m_spool_id = new SharedParameterDefinition("m_spool_id");
            public static readonly SharedParameterDefinition m_pdf_file = new SharedParameterDefinition("m_pdf_file");
            public static readonly SharedParameterDefinition m_maj_path = new SharedParameterDefinition("m_maj_path");
            public static readonly SharedParameterDefinition m_print_setting = new SharedParameterDefinition("m_print_setting");
            /// <summary>
            /// The definition reads and writes whatever storage type the parameter has on the
            /// element. It holds no date format of its own.
            /// </summary>
            public static readonly SharedParameterDefinition m_uploaded_time = new SharedParameterDefinition("m_uploaded_time");
            /// <summary>
            /// From here to the end, the field names and parameter names share the m_FAB_ prefix,
            /// and each is built the same way as those above.
            /// </summary>
            public static readonly SharedParameterDefinition m_FAB_budget = new SharedParameterDefinition("m_FAB_budget");
            public static readonly SharedParameterDefinition m_FAB_completed_on = new SharedParameterDefinition("m_FAB_completed_on");
            public static readonly SharedParameterDefinition m_FAB_due_date = new SharedParameterDefinition("m_FAB_due_date");
            public static readonly SharedParameterDefinition m_FAB_estimated_time_left = new SharedParameterDefinition("m_FAB_estimated_time_left");
            public static readonly SharedParameterDefinition m_FAB_hours_left = new SharedParameterDefinition("m_FAB_hours_left");
            public static readonly SharedParameterDefinition m_FAB_percent_complete = new SharedParameterDefinition("m_FAB_percent_complete");
            public static readonly SharedParameterDefinition m_FAB_status = new SharedParameterDefinition("m_FAB_status");
            public static readonly SharedParameterDefinition m_FAB_work_items_count = new SharedParameterDefinition("m_FAB_work_items_count");
            /// <summary>
            /// These static readonly instances are shared by every caller. A caller that needs its
            /// own copy can use Clone, which returns a memberwise copy of the definition.
            /// </summary>
            public static readonly SharedParameterDefinition m_FAB_workflow = new SharedParameterDefinition("m_FAB_workflow");
        }
    }
}
