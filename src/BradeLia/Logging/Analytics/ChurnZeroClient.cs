using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using RestSharp;

namespace BradeLia.Logging.Analytics
{
    /// <summary>
    /// The add-in's client of the outside analytics service: posts usage events (feedback, content
    /// counts) as JSON to <see cref="Url"/>, the setting "ChurnZeroUrl" of the add-in's configuration
    /// file (HangerWorks_Legacy.dll.config), by default this machine. A post that fails is logged and
    /// the caller goes on.
    /// </summary>
    public static class ChurnZeroClient
    {
        public static Uri Url { get; set; } = new Uri(readUrlSetting() ?? "http://127.0.0.1/");

        public static void PostEvent(string productPrefix, string eventName, int quantity, string description, string value,
            string type, string commandName, string product, string subGroup, string modelName, string modelYear)
        {
            post(eventName, new
            {
                @event = eventName, productPrefix, product, quantity, description, value, type,
                command = commandName, subGroup, modelName, modelYear
            });
        }

        /// <summary>
        /// Posts the hanger and seismic support content of a model: per (family, type) the instance
        /// count and cut length, with three lines of project information.
        /// </summary>
        public static void PostBrateRioItemData((string, string, string) projectInfo, Dictionary<(string, string), (int, double)> items, string modelName, string revitVersion)
        {
            post("BrateRioItemData", new
            {
                @event = "BrateRioItemData", modelName, revitVersion,
                projectInfo = new[] { projectInfo.Item1, projectInfo.Item2, projectInfo.Item3 },
                items = items.Select(x => new { family = x.Key.Item1, type = x.Key.Item2, count = x.Value.Item1, length = x.Value.Item2 }).ToList()
            });
        }

        private static void post(string eventName, object body)
        {
            try
            {
                var request = new RestRequest(Method.POST);
                request.AddJsonBody(body);
                IRestResponse response = new RestClient(Url).Execute(request);
                if (!response.IsSuccessful)
                    Log.Instance.Error($"Analytics event {eventName} was not posted to {Url}: {(int)response.StatusCode} {response.ErrorMessage}");
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, $"Analytics event {eventName} was not posted.");
            }
        }

        private static string readUrlSetting()
        {
            try
            {
                string configFile = typeof(ChurnZeroClient).Assembly.Location + ".config";
                if (!File.Exists(configFile)) return null;
                string value = XDocument.Load(configFile).Descendants("appSettings").Elements("add")
                    .FirstOrDefault(x => (string)x.Attribute("key") == "ChurnZeroUrl")?.Attribute("value")?.Value;
                return string.IsNullOrWhiteSpace(value) ? null : value;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return null;
            }
        }
    }
}
