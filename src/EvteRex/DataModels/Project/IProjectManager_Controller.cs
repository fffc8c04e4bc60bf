/*
 * Controller contract for jobs, packages and workflows: create and list them, then assign a chosen
 * job or package to the model and update elements.
 */
using PriraFen.Controllers_2_5;
using System.Collections.Generic;

namespace EvteRex.DataModels.Project
{
    public interface IProjectManager_Controller
    {
        Job AddJob();
        Package AddPackage(Job selectedJob);
        List<Job> GetJobs();
        /// <summary>
        /// Each package comes paired with a nullable job id, and the JobId filter is nullable too.
        /// </summary>
        List<(int? jobId, Package package)> GetPackages(int? JobId);
        List<Workflow> GetWorkflows();
        void AssignJobToModel(Job selectedJob, bool UpdateProjectInfo);
        void AssignPackageToModel(Package selectedPackage);
        void UpdateElements();
    }
}
