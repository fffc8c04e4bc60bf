/*
 * Holds form state for choosing a job and a package, and pairs each package with a workflow id
 * that may be null.
 */
using System.Collections.Generic;
using PriraFen.Controllers_2_5;

namespace ProjectManager_Revit.DataModels.Project
{
    public interface IProjectManager_FormData
    {
        Job SelectedJob { get; set; }
        Package SelectedPackage { get; set; }
        List<Workflow> Workflows { get; set; }
        List<Job> Jobs { get; set; }
        List<(int? WorkflowId, Package Package)> Packages { get; set; }
    }
}
