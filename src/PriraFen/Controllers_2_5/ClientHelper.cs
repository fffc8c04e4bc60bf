using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Reflection;
using BradeLia.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using RestSharp;

namespace PriraFen.Controllers_2_5
{
    /// <summary>
    /// The REST calls of the records in this folder, made through the sign-in client's
    /// RestClient (which carries the session token). Records are read and written as JSON with
    /// their JsonProperty names; a call the service refuses or that fails returns null and is
    /// logged.
    /// </summary>
    public static class ClientHelper
    {
        /// <summary> GET path?queryParams, read as a list of T. </summary>
        public static List<T> GetMany<T>(string path, Dictionary<string, string> queryParams = null, IRestClient client = null)
        {
            var request = new RestRequest(path.TrimStart('/'), Method.GET);
            foreach (KeyValuePair<string, string> parameter in queryParams ?? new Dictionary<string, string>())
                request.AddQueryParameter(parameter.Key, parameter.Value);
            return send<List<T>>(client, request);
        }

        /// <summary> POST postData to path, read back as the record the service made. </summary>
        public static T PostOne<T>(string path, T postData, IRestClient client = null) => sendBody(client, path, Method.POST, postData);

        /// <summary> PUT postData to path, read back as the record the service kept. </summary>
        public static T PutOne<T>(string path, T postData, IRestClient client = null) => sendBody(client, path, Method.PUT, postData);

        private static T sendBody<T>(IRestClient client, string path, Method method, T postData)
        {
            var request = new RestRequest(path.TrimStart('/'), method);
            request.AddParameter("application/json", JsonConvert.SerializeObject(postData, PostSettings), ParameterType.RequestBody);
            return send<T>(client, request);
        }

        private static T send<T>(IRestClient client, IRestRequest request)
        {
            if (client == null)
            {
                Log.Instance.Error($"No client for {request.Method} {request.Resource}");
                return default(T);
            }
            IRestResponse response = client.Execute(request);
            if (response.StatusCode != HttpStatusCode.OK && response.StatusCode != HttpStatusCode.Created)
            {
                Log.Instance.Error($"{request.Method} {request.Resource} failed: {(int)response.StatusCode} {response.ErrorMessage ?? response.Content}");
                return default(T);
            }
            return JsonConvert.DeserializeObject<T>(response.Content);
        }

        /// <summary> Leaves out of posted data the properties marked with IgnoreOnPostConverter. </summary>
        public static readonly JsonSerializerSettings PostSettings = new JsonSerializerSettings { ContractResolver = new PostContractResolver() };

        private class PostContractResolver : DefaultContractResolver
        {
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                if (member.GetCustomAttributes<JsonConverterAttribute>().Any(x => x.ConverterType == typeof(IgnoreOnPostConverter)))
                    property.ShouldSerialize = _ => false;
                return property;
            }
        }
    }

    /// <summary>
    /// Marks a field the service sends but does not take back (ids, derived names): it is read as
    /// usual, and ClientHelper leaves it out of what it posts; written elsewhere, it is null.
    /// </summary>
    public class IgnoreOnPostConverter : JsonConverter
    {
        public override bool CanConvert(System.Type objectType) => true;

        public override object ReadJson(JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
            => reader.TokenType == JsonToken.Null ? null : serializer.Deserialize(reader, objectType);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) => writer.WriteNull();
    }
}
