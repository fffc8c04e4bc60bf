/*
 * Maps work stage records from the REST API, with each JsonProperty naming the snake_case field.
 * Several fields carry IgnoreOnPostConverter, taken in through the static import of Workflow.
 * GetMany builds a filtered query for /api/work-stages/. PostOne and DeleteOne pass a stage to
 * WorkStage_Postable and WorkStage_Deletable. All three calls use the shared
 * BradeLiaFabRestClient.Instance.Client.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using static PriraFen.Controllers_2_5.Workflow;

namespace PriraFen.Controllers_2_5
{
    public class WorkStage
    {
        [JsonProperty(PropertyName = "archived")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public int? Archived { get; set; }

        [JsonProperty(PropertyName = "bim")]
        public int? Bim { get; set; }

        [JsonProperty(PropertyName = "fab")]
        public int? Fab { get; set; }

        [JsonProperty(PropertyName = "field")]
        public int? Field { get; set; }

        [JsonProperty(PropertyName = "groupable")]
        public int? Groupable { get; set; }

        [JsonProperty(PropertyName = "id")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "locked")]
        public int? Locked { get; set; }

        [JsonProperty(PropertyName = "metric_work_item_column_id")]
        public int? MetricWorkItemColumnId { get; set; }

        [JsonProperty(PropertyName = "metric_work_item_column_name")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public string MetricWorkItemColumnName { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "nestable")]
        public int? Nestable { get; set; }

        [JsonProperty(PropertyName = "rejectable")]
        public int? Rejectable { get; set; }

        [JsonProperty(PropertyName = "shape")]
        public string Shape { get; set; }

        [JsonProperty(PropertyName = "shipping_block_id")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public int? ShippingBlockId { get; set; }

        [JsonProperty(PropertyName = "shipping_block_position")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public int? ShippingBlockPosition { get; set; }

        [JsonProperty(PropertyName = "stage_code_id")]
        [JsonConverter(typeof(IgnoreOnPostConverter))]
        public int? StageCodeId { get; set; }

        [JsonProperty(PropertyName = "stage_work_level_id")]
        public int? StageWorkLevelId { get; set; }


        /// <summary>
        /// Each bool? goes through Convert.ToInt32, which gives 1 for true and 0 for false or null.
        /// Null or empty ids produce a null value, and that parameter is then dropped. For example,
        /// ids [4, 4, 7] with includeArchived true send stage_work_level_ids=4,7,
        /// include_archived=1, exclude_shipping_blocks=0, loading_stages=0 and app_type=fab.
        /// </summary>
        public static List<WorkStage> GetMany(List<int> stageWorkLevelIds, bool? includeArchived = false, bool? excludeShippingBlocks = false, bool? onlyLoadingStages = false, string app_type = "fab")
        {
            Dictionary<string, string> qParams = new Dictionary<string, string>() {
                { "app_type", app_type },
                { "stage_work_level_ids", stageWorkLevelIds == null ||stageWorkLevelIds.Count == 0 ? null : string.Join(",", stageWorkLevelIds.Distinct()) },
                { "include_archived", Convert.ToInt32(includeArchived).ToString() ?? "0" },
                { "exclude_shipping_blocks", Convert.ToInt32(excludeShippingBlocks).ToString() ?? "0"  },
                { "loading_stages", Convert.ToInt32(onlyLoadingStages).ToString() ?? "0"  }
            };

            // Pairs with null values are filtered out, so omitted filters, including a null
            // app_type, never reach the query string.
            return ClientHelper.GetMany<WorkStage>($"/api/work-stages/",
                                  queryParams: qParams.Where(p => p.Value != null).ToDictionary(p => p.Key, p => p.Value),
                                  client: BradeLiaFabRestClient.Instance.Client);
        }

        /// <summary>
        /// Posts the given stage, despite the parameter name, and returns whatever WorkStage the
        /// helper yields.
        /// </summary>
        public static WorkStage PostOne(WorkStage workflow)
        {
            return WorkStage_Postable.PostOne($"/api/work-stages/", 
                                             postData: workflow,
                                             client: BradeLiaFabRestClient.Instance.Client);
        }

        /// <summary>
        /// Sends the whole stage as the post body to the delete endpoint and returns the helper's
        /// result.
        /// </summary>
        public static WorkStage DeleteOne(WorkStage workflow)
        {
            return WorkStage_Deletable.DeleteOne($"/api/work-stages/delete/",
                                             postData: workflow,
                                             client: BradeLiaFabRestClient.Instance.Client);
        }
    }
}
