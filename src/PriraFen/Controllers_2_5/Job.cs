using System.Collections.Generic;
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;

namespace PriraFen.Controllers_2_5
{
    /// <summary> A job (project) of the tracking service. </summary>
    public class Job
    {
        [JsonProperty(PropertyName = "id")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "job_name")]
        public string JobName { get; set; }

        [JsonProperty(PropertyName = "job_number")]
        public string JobNumber { get; set; }

        public Job()
        {
        }

        /// <summary> Every job the signed-in user sees; null when the service refuses. </summary>
        public static List<Job> GetMany()
        {
            return ClientHelper.GetMany<Job>("/api/jobs", client: BradeLiaFabRestClient.Instance.Client);
        }

        /// <summary> Creates the job and returns it as the service made it (with its id). </summary>
        public static Job PostOne(Job job)
        {
            return ClientHelper.PostOne("/api/jobs", postData: job, client: BradeLiaFabRestClient.Instance.Client);
        }
    }
}
