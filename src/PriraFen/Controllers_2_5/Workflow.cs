using System.Collections.Generic;
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using RestSharp;

namespace PriraFen.Controllers_2_5
{
    /// <summary> A workflow: the sequence of work stages a package goes through. </summary>
    public class Workflow
    {
        [JsonProperty(PropertyName = "id")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        public Workflow()
        {
        }

        /// <summary> Every workflow; null when the service refuses. </summary>
        public static List<Workflow> GetMany()
        {
            return ClientHelper.GetMany<Workflow>("/api/workflows", client: BradeLiaFabRestClient.Instance.Client);
        }

        /// <summary> The work stage calls that post a whole stage (WorkStage.PostOne). </summary>
        public static class WorkStage_Postable
        {
            public static WorkStage PostOne(string path, WorkStage postData, IRestClient client)
                => ClientHelper.PostOne(path, postData, client);
        }

        /// <summary> Deleting a work stage is a POST of the stage to the delete path (WorkStage.DeleteOne). </summary>
        public static class WorkStage_Deletable
        {
            public static WorkStage DeleteOne(string path, WorkStage postData, IRestClient client)
                => ClientHelper.PostOne(path, postData, client);
        }
    }
}
