/*
 * After spools are uploaded, writes job, package, area and fabrication status values from each
 * spool view onto the Revit assembly instance behind it. UploadFinished_UpdateParameters opens one
 * named transaction around the whole loop. It picks the error-catching wrapper when called from a
 * raised external event and the non-catching one otherwise. A spool view that is not a
 * SpoolView_Revit, or that has no assembly, is skipped, and for the rest any property that cannot
 * be found is passed over.
 */
using Autodesk.Revit.DB;
using BradeLia.Revit.Utilities;
using System.Collections.Generic;
using ObroLix.ProjectManagement;
using ObroLix.ProjectManagement.Views;
using BradeLia.Revit.PropertyData;
using BradeLia.Revit.PropertyData.PropertyDefinitions;
using BradeLia.Logging;
using Autodesk.Revit.UI;

namespace SolmeRia.Revit
{
    public static class SpoolUploadFinished_ParameterExtensions
    {
        /// <summary>
        /// Updates parameters on properties after upload spools is finished
        /// </summary>
        public static void UploadFinished_UpdateParameters(this Document doc,
            UploadDrawingsSettings settings,
            List<SpoolView> spoolViewsToUpload,
            bool comingFromRaisedEvent)
        {
            // Only the wrapper differs between the branches; both run the same work under the same
            // transaction name.
            if (comingFromRaisedEvent)
            {
                TransactionUtils.WrapInTransaction(doc, () =>
                {
                    setUploadParameters(settings, spoolViewsToUpload);
                }, transationName: "Upload Drawings");
            }
            else
            {
                TransactionUtils.WrapInTransaction_NoErrorCatching(doc, () =>
                {
                    setUploadParameters(settings, spoolViewsToUpload);
                }, transationName: "Upload Drawings");
            }

        }

        private static void setUploadParameters(UploadDrawingsSettings settings, List<SpoolView> spoolViewsToUpload)
        {
            foreach (SpoolView item in spoolViewsToUpload)
            {
                // The as-cast gives null for views of any other type, so those are skipped along
                // with views whose GetAssembly returns null.
                var assembly = (item as SpoolView_Revit)?.GetAssembly();
                if (assembly != null)
                {
                    updateSpoolParams(assembly, settings, item);
                }
            }
        }

        private static void updateSpoolParams(AssemblyInstance assembly, UploadDrawingsSettings settings, SpoolView spool)
        {
            if (assembly == null) return;
            if (spool == null) return;

            // An area that is null, empty or the literal text NULL falls back to the display value
            // of the assembly's current area property, which may itself be null. For example, Area
            // "L2" is used as is, while "NULL" uses whatever the assembly's area now displays.
            var area = string.IsNullOrEmpty(spool?.Area) || spool.Area == "NULL" ?
                ((IElementPropertyDefinition)PropDefs.BIMPro.m_area).GetProperty(assembly)?.DisplayValue : spool.Area;

            updateElement(assembly, settings, spool, area);
        }

        private static void updateElement(Element element, UploadDrawingsSettings settings, SpoolView spool, string area)
        {
            if (element == null) return;
            if (spool == null) return;

            // settings.Job must be non-null. Every value is read up front and then written in the
            // order below, sixteen writes in all.
            var job_id = settings.Job.Id;
            var job_name = settings.Job.JobName;
            var job_number = settings.Job.JobNumber;
            var package_id = spool.PackageId;
            var package_name = spool.PackageName;
            var spool_id = spool.Id;
            var percent_complete = spool.PercentComplete;
            var FAB_workflow = spool.WorkFlowName;
            var FAB_status = spool.Status;
            var FAB_budget = spool.FpBudget;
            var FAB_hours_left = spool.HoursLeft;
            var FAB_estimated_time_left = spool.EstimatedTimeLeft;
            var FAB_completed_on = spool.FabCompletedOn;
            var FAB_work_items_count = spool.WorkItemsCount;
            var FAB_due_date = spool.DueDate;

            updateParameter(element, PropDefs.BIMPro.m_job_id, job_id);
            updateParameter(element, PropDefs.BIMPro.m_job_name, job_name);
            updateParameter(element, PropDefs.BIMPro.m_job_number, job_number);
            updateParameter(element, PropDefs.BIMPro.m_package_id, package_id);
            updateParameter(element, PropDefs.BIMPro.m_package_name, package_name);
            updateParameter(element, PropDefs.BIMPro.m_area, area);
            updateParameter(element, PropDefs.BIMPro.m_spool_id, spool_id);
            updateParameter(element, PropDefs.BIMPro.m_FAB_percent_complete, percent_complete);
            updateParameter(element, PropDefs.BIMPro.m_FAB_workflow, FAB_workflow);
            updateParameter(element, PropDefs.BIMPro.m_FAB_budget, FAB_budget);
            updateParameter(element, PropDefs.BIMPro.m_FAB_hours_left, FAB_hours_left);
            updateParameter(element, PropDefs.BIMPro.m_FAB_estimated_time_left, FAB_estimated_time_left);
            updateParameter(element, PropDefs.BIMPro.m_FAB_work_items_count, FAB_work_items_count);
            updateParameter(element, PropDefs.BIMPro.m_FAB_due_date, FAB_due_date);
            updateParameter(element, PropDefs.BIMPro.m_FAB_status, FAB_status);
            updateParameter(element, PropDefs.BIMPro.m_FAB_completed_on, FAB_completed_on);
        }

        /// <summary>
        /// Returns quietly when the definition is null or the element has no such property, so one
        /// missing parameter does not stop the remaining writes.
        /// </summary>
        static void updateParameter(Element element, IElementPropertyDefinition propDef, object value)
        {
            ElementProperty prop = propDef?.GetProperty(element);
            if (prop == null) return;

            prop.WriteValue(value, false);
        }
    }
}
