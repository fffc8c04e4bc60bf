using System.Collections.Generic;
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;

namespace PriraFen.Controllers_2_5
{
    /// <summary> A package of a job: a set of work given a due date and a workflow. </summary>
    public class Package
    {
        [JsonProperty(PropertyName = "id")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "job_id")]
        public int? JobId { get; set; }

        [JsonProperty(PropertyName = "package_name")]
        public string PackageName { get; set; }

        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary> A date as the service writes it (parsed by the callers with DateTime.TryParse). </summary>
        [JsonProperty(PropertyName = "due_date")]
        public string DueDate { get; set; }

        [JsonProperty(PropertyName = "work_flow_id")]
        public int? WorkFlowId { get; set; }

        [JsonProperty(PropertyName = "budget_hours")]
        public double? BudgetHours { get; set; }

        [JsonProperty(PropertyName = "job_site_address")]
        public string JobSiteAddress { get; set; }

        [JsonProperty(PropertyName = "job_site_city")]
        public string JobSiteCity { get; set; }

        [JsonProperty(PropertyName = "job_site_state")]
        public string JobSiteState { get; set; }

        [JsonProperty(PropertyName = "job_site_zip")]
        public string JobSiteZip { get; set; }

        [JsonProperty(PropertyName = "job_site_country")]
        public string JobSiteCountry { get; set; }

        public Package()
        {
        }

        /// <summary> The packages of one job; null when the service refuses. </summary>
        public static List<Package> GetMany(int jobId)
        {
            return ClientHelper.GetMany<Package>("/api/packages",
                                                 queryParams: new Dictionary<string, string> { { "job_id", jobId.ToString() } },
                                                 client: BradeLiaFabRestClient.Instance.Client);
        }

        /// <summary> Creates the package and returns it as the service made it (with its id). </summary>
        public static Package PostOne(Package package)
        {
            return ClientHelper.PostOne("/api/packages", postData: package, client: BradeLiaFabRestClient.Instance.Client);
        }

        /// <summary> Saves the changes of an existing package. </summary>
        public static Package PutOne(Package package)
        {
            return ClientHelper.PutOne($"/api/packages/{package.Id}", postData: package, client: BradeLiaFabRestClient.Instance.Client);
        }
    }
}
