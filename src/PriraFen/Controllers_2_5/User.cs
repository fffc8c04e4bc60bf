/*
 * Maps user records from the REST API, with JsonProperty pairing each property with its snake_case
 * field. Every value type is nullable, so fields missing from the response stay null. The static
 * methods fetch users through ClientHelper.GetMany on the shared
 * BradeLiaFabRestClient.Instance.Client, and GetOne builds on the list overload.
 */
using BradeLia.Fab.Authentication;
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace PriraFen.Controllers_2_5
{
    public class User
    {
        [JsonProperty(PropertyName = "id")]
        public int? Id { get; set; }

        [JsonProperty(PropertyName = "created")]
        public string Created { get; set; }

        [JsonProperty(PropertyName = "deleted")]
        public string Deleted { get; set; }

        [JsonProperty(PropertyName = "email")]
        public string Email { get; set; }

        [JsonProperty(PropertyName = "employee_number")]
        public string EmployeeNumber { get; set; }

        [JsonProperty(PropertyName = "welder_id")]
        public string WelderId { get; set; }

        [JsonProperty(PropertyName = "group_id")]
        public int? GroupId { get; set; }

        [JsonProperty(PropertyName = "hidden")]
        public int? Hidden { get; set; }

        [JsonProperty(PropertyName = "is_active")]
        public int? IsActive { get; set; }

        [JsonProperty(PropertyName = "first_name")]
        public string FirstName { get; set; }

        [JsonProperty(PropertyName = "labor_rate")]
        public double? LaborRate { get; set; }

        [JsonProperty(PropertyName = "last_name")]
        public string LastName { get; set; }

        [JsonProperty(PropertyName = "last_updated")]
        public int? LastUpdated { get; set; }

        [JsonProperty(PropertyName = "notification_frequency")]
        public int? NotificationFrequency { get; set; }

        [JsonProperty(PropertyName = "pass_change")]
        public int? PassChange { get; set; }

        [JsonProperty(PropertyName = "phone_number")]
        public string PhoneNumber { get; set; }

        [JsonProperty(PropertyName = "profile_photo")]
        public string ProfilePhoto { get; set; }

        [JsonProperty(PropertyName = "role_id")]
        public int? RoleId { get; set; }

        [JsonProperty(PropertyName = "shift_type")]
        public int? ShiftType { get; set; }

        [JsonProperty(PropertyName = "tier_id")]
        public int? TierId { get; set; }

        [JsonProperty(PropertyName = "username")]
        public string UserName { get; set; }

        [JsonProperty(PropertyName = "user_shifts")]
        public int? UserShifts { get; set; }

        [JsonProperty(PropertyName = "has_pin")]
        public int? HasPin { get; set; }

        [JsonProperty(PropertyName = "eula_version")]
        public double? EulaVersion { get; set; }

        public User()
        {
        }

        /// <summary>
        /// Fetches every user from /api/users with no query parameters.
        /// </summary>
        public static List<User> GetMany()
        {
            return ClientHelper.GetMany<User>("/api/users",
                                   client: BradeLiaFabRestClient.Instance.Client);
        }

        /// <summary>
        /// Ids are deduplicated and comma-joined into the path, so [3, 5, 3] requests
        /// /api/users/3,5. An empty list requests /api/users/, and a null list throws in Distinct.
        /// </summary>
        public static List<User> GetMany(List<int> ids)
        {
            Dictionary<string, string> qParams = new Dictionary<string, string>() { };

            // qParams starts empty, so the filtered query is empty too.
            return ClientHelper.GetMany<User>($"/api/users/{string.Join(",", ids.Distinct())}",
                                              queryParams: qParams.Where(p => p.Value != null).ToDictionary(p => p.Key, p => p.Value),
                                              client: BradeLiaFabRestClient.Instance.Client);
        }

        public static User GetOne(int id)
        {
            // Returns null when GetMany returns null or an empty list.
            return GetMany(new List<int>() { id })?.FirstOrDefault();
        }
    }
}
