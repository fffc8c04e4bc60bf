/*
 * Maps the service's drawing record to and from JSON through its JsonProperty names, and reads
 * drawings by id with one GET through ClientHelper on the shared sign-in client, so a refused or
 * failed call gives null and is logged there.
 */
using System.Collections.Generic;
using System.Linq;
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;

namespace PriraFen.Controllers_2_5
{
    /// <summary> A drawing (an uploaded spool) of a package, with the progress the service tracks for it. </summary>
    public class Drawing
    {
        /// <summary>
        /// Nullable, as are the other numbers, so a field the service leaves out or sends as null
        /// reads as null rather than zero.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "original_name")]
        public string OriginalName { get; set; }

        [JsonProperty(PropertyName = "job_id")]
        public int? JobId { get; set; }

        [JsonProperty(PropertyName = "package_id")]
        public int? PackageId { get; set; }

        [JsonProperty(PropertyName = "work_flow_id")]
        public int? WorkFlowId { get; set; }

        [JsonProperty(PropertyName = "work_flow_name")]
        public string WorkFlowName { get; set; }

        [JsonProperty(PropertyName = "area")]
        public string DrawingArea { get; set; }

        /// <summary> Seconds since 1970-01-01 (UTC). </summary>
        [JsonProperty(PropertyName = "due_date")]
        public long? DueDate { get; set; }

        [JsonProperty(PropertyName = "status")]
        public string DrawingStatus { get; set; }

        [JsonProperty(PropertyName = "budget_hours")]
        public double? FpBudget { get; set; }

        [JsonProperty(PropertyName = "hours_ahead_behind")]
        public double? HoursAheadBehind { get; set; }

        [JsonProperty(PropertyName = "est_time_left")]
        public double? EstTimeLeft { get; set; }

        [JsonProperty(PropertyName = "work_item_count")]
        public string WorkItemCount { get; set; }

        /// <summary>
        /// Kept as the text the service sends, unlike DueDate, which holds Unix seconds.
        /// </summary>
        [JsonProperty(PropertyName = "fab_completed_on")]
        public string FabCompletedOn { get; set; }

        [JsonProperty(PropertyName = "percent_complete")]
        public double? PercentComplete { get; set; }

        /// <summary> The drawings of the given ids (nulls left out), e.g. ids 3, 5 request "/api/drawings/3,5"; null when the service refuses. </summary>
        public static List<Drawing> GetMany(IEnumerable<int?> ids)
        {
            // Distinct drops repeated ids, e.g. 3, null, 3 requests "/api/drawings/3". With no ids
            // left the path ends at the slash. ClientHelper trims the leading slash so the path is
            // taken relative to the client's base address.
            return ClientHelper.GetMany<Drawing>($"/api/drawings/{string.Join(",", ids.Where(x => x != null).Distinct())}",
                                                 client: BradeLiaFabRestClient.Instance.Client);
        }
    }
}
