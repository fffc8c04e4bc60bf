/*
 * Fetches the product's announced releases from the fab service and keeps only those newer than
 * the installed version. GetLatestProducts sends a GET on the shared authenticated client, reads
 * the JSON list into ProductVersion records through their snake_case property names, then filters
 * and sorts them by parsed version.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using BradeLia.Common.Products;
using BradeLia.Logging;
using Newtonsoft.Json;
using RestSharp;

namespace BradeLia.Fab.Authentication
{
    /// <summary>
    /// A release of the product that the fab service announces.
    /// </summary>
    public class ProductVersion
    {
        [JsonProperty("version")] public string Version { get; set; }
        [JsonProperty("release_date")] public DateTime ReleaseDate { get; set; }
        [JsonProperty("message")] public string Message { get; set; }
        [JsonProperty("download_url")] public string DownloadUrl { get; set; }
        [JsonProperty("release_notes_url")] public string ReleaseNotesUrl { get; set; }
        /// <summary>
        /// Null when the service leaves the flag out.
        /// </summary>
        [JsonProperty("is_critical")] public bool? IsCritical { get; set; }

        /// <summary>
        /// The releases of the application product newer than the installed one, for this Revit
        /// version, newest first. Empty when the service refuses or cannot be reached.
        /// </summary>
        public static List<ProductVersion> GetLatestProducts(Version installed, string revitVersionNumber)
        {
            try
            {
                var request = new RestRequest("api/product-versions", Method.GET);
                request.AddQueryParameter("product", BradeLiaProducts.ApplicationProduct.Prefix);
                // A missing Revit version is sent as an empty value.
                request.AddQueryParameter("revit", revitVersionNumber ?? string.Empty);
                IRestResponse response = BradeLiaFabRestClient.Instance.Client.Execute(request);
                // Any status but 200 gives an empty list rather than an error.
                if (response.StatusCode != HttpStatusCode.OK)
                    return new List<ProductVersion>();
                return (JsonConvert.DeserializeObject<List<ProductVersion>>(response.Content) ?? new List<ProductVersion>())
                    .Where(p => System.Version.TryParse(p.Version, out Version v) && (installed == null || v > installed))
                    .OrderByDescending(p => System.Version.Parse(p.Version))
                    .ToList();
            }
            catch (Exception ex)
            {
                // Network and JSON failures alike end here.
                Log.Instance.Error(ex);
                return new List<ProductVersion>();
            }
        }
    }
}
