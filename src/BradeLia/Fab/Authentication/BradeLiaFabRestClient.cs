using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Xml.Linq;
using BradeLia.Logging;
using Newtonsoft.Json;
using RestSharp;

namespace BradeLia.Fab.Authentication
{
    /// <summary>
    /// The client of the BRADELIA fab service: sign-in, the products and features the signed-in user
    /// may use, and the REST client that the service calls go through. The server address is the
    /// setting "BradeLiaFabApiUrl" of the add-in's configuration file (HangerWorks_Legacy.dll.config),
    /// or a sign-in's override. The session token is kept in <see cref="TokenFile"/> and checked with
    /// the server when the client starts.
    /// </summary>
    public class BradeLiaFabRestClient
    {
        /// <summary>
        /// The setting's default: the service on this machine.
        /// </summary>
        private const string localApiUrl = "http://127.0.0.1:5080/";

        private static readonly Lazy<BradeLiaFabRestClient> _instance = new Lazy<BradeLiaFabRestClient>(() => new BradeLiaFabRestClient());
        public static BradeLiaFabRestClient Instance => _instance.Value;

        public event BradeLiaAuthEventHandler Authenticated;
        public event EventHandler DeAuthenticated;

        private Session _session;

        /// <summary>
        /// What the service answers to a sign-in or a session check.
        /// </summary>
        private class Session
        {
            [JsonProperty("token")] public string Token { get; set; }
            [JsonProperty("user_name")] public string UserName { get; set; }
            [JsonProperty("api_url")] public string ApiUrl { get; set; }
            [JsonProperty("products")] public List<string> Products { get; set; } = new List<string>();
            [JsonProperty("features")] public List<int> Features { get; set; } = new List<int>();
        }

        private BradeLiaFabRestClient()
        {
            DefaultApiUrl = readApiUrlSetting() ?? localApiUrl;
            TokenFile = new FileInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BRADELIA", "Authentication", "token.json"));
            useApiUrl(DefaultApiUrl);
            restoreSession();
        }

        public string DefaultApiUrl { get; }

        public string CurrentApiUrl { get; private set; }

        public FileInfo TokenFile { get; }

        /// <summary>
        /// Sends to <see cref="CurrentApiUrl"/>, with the session token once signed in.
        /// </summary>
        public RestClient Client { get; private set; }

        public bool IsAuthenticated => _session != null;

        public string UserName => _session?.UserName;

        public bool IsHangerWorksUser => hasProduct("HW");

        public bool IsBIMProUser => hasProduct("BP");

        public bool IsFeatureEnabled(FeatureLocks feature) => _session?.Features.Contains((int)feature) == true;

        private bool hasProduct(string prefix) => _session?.Products.Contains(prefix) == true;

        /// <summary>
        /// Signs in at the override address, or at the default one when there is none. False when the
        /// service refuses or cannot be reached; the earlier session is then signed out.
        /// </summary>
        public bool Authenticate(string userName, string password, string urlOverride)
        {
            if (IsAuthenticated)
                DeAuthenticate();
            useApiUrl(string.IsNullOrWhiteSpace(urlOverride) ? DefaultApiUrl : urlOverride);

            var request = new RestRequest("api/auth/login", Method.POST);
            request.AddJsonBody(new { username = userName, password });
            Session session = send(request);
            if (session?.Token == null)
            {
                Log.Instance.Info($"Sign-in refused for {userName} at {CurrentApiUrl}");
                return false;
            }

            session.UserName = session.UserName ?? userName;
            session.ApiUrl = CurrentApiUrl;
            startSession(session);
            saveToken();
            Authenticated?.Invoke(this, new BradeLiaAuthArgs(session.UserName, CurrentApiUrl));
            return true;
        }

        /// <summary>
        /// Signs out at the service (its answer does not matter) and forgets the session.
        /// </summary>
        public void DeAuthenticate()
        {
            if (_session != null)
                send(new RestRequest("api/auth/logout", Method.POST));
            _session = null;
            useApiUrl(CurrentApiUrl);
            try
            {
                if (TokenFile.Exists)
                    TokenFile.Delete();
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
            DeAuthenticated?.Invoke(this, EventArgs.Empty);
        }

        private void startSession(Session session)
        {
            _session = session;
            Client.AddDefaultHeader("Authorization", "Bearer " + session.Token);
        }

        private void useApiUrl(string apiUrl)
        {
            CurrentApiUrl = apiUrl;
            Client = new RestClient(apiUrl);
        }

        /// <summary>
        /// Null unless the service answers 200 with a session.
        /// </summary>
        private Session send(IRestRequest request)
        {
            try
            {
                IRestResponse response = Client.Execute(request);
                if (response.StatusCode != HttpStatusCode.OK)
                    return null;
                return JsonConvert.DeserializeObject<Session>(response.Content);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return null;
            }
        }

        private void restoreSession()
        {
            try
            {
                if (!TokenFile.Exists)
                    return;
                var saved = JsonConvert.DeserializeObject<Session>(File.ReadAllText(TokenFile.FullName));
                if (saved?.Token == null)
                    return;
                useApiUrl(saved.ApiUrl ?? DefaultApiUrl);
                Client.AddDefaultHeader("Authorization", "Bearer " + saved.Token);
                Session session = send(new RestRequest("api/auth/session", Method.GET));
                useApiUrl(CurrentApiUrl);
                if (session?.Token == null)
                {
                    TokenFile.Delete();
                    return;
                }
                session.ApiUrl = CurrentApiUrl;
                startSession(session);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        private void saveToken()
        {
            try
            {
                TokenFile.Directory.Create();
                File.WriteAllText(TokenFile.FullName, JsonConvert.SerializeObject(_session));
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }

        /// <summary>
        /// The appSettings value "BradeLiaFabApiUrl" of the configuration file beside the assembly.
        /// </summary>
        private static string readApiUrlSetting()
        {
            try
            {
                string configFile = new Uri(typeof(BradeLiaFabRestClient).Assembly.CodeBase).LocalPath + ".config";
                if (!File.Exists(configFile))
                    return null;
                string url = XDocument.Load(configFile).Descendants("appSettings").Elements("add")
                    .FirstOrDefault(x => (string)x.Attribute("key") == "BradeLiaFabApiUrl")?.Attribute("value")?.Value;
                return string.IsNullOrWhiteSpace(url) ? null : url;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return null;
            }
        }
    }
}
