/*
 * The test checks the analytics client against a local HTTP listener on a free loopback port. The
 * static ChurnZeroClient.Url is pointed at the listener before a feedback event is posted. The
 * test then checks the request's method and JSON fields. Afterwards Url is pointed at a port where
 * nothing listens, and the test passes as long as the next post throws nothing.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using BradeLia.Logging.Analytics;
using Newtonsoft.Json.Linq;
using Xunit;

namespace HangerWorks_Legacy.Tests.BradeLia
{
    public class AnalyticsTests
    {
        /// <summary>
        /// Binding to port 0 lets the system pick an unused port. The listener is stopped straight
        /// away so the caller can bind that port itself.
        /// </summary>
        private static int freePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        /// <summary> Feedback is posted as JSON to the service's address; an address nothing answers at is only logged. </summary>
        [Fact]
        public void FeedbackIsPostedToTheServiceAndAFailedPostDoesNotThrow()
        {
            string url = $"http://127.0.0.1:{freePort()}/";
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add(url);
                listener.Start();
                // The continuation runs when the first request arrives. It reads the whole body,
                // answers 200 and hands back the method and body for the asserts.
                Task<(string, string)> received = listener.GetContextAsync().ContinueWith(t =>
                {
                    HttpListenerContext context = t.Result;
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    context.Response.StatusCode = 200;
                    context.Response.Close();
                    return (context.Request.HttpMethod, body);
                });

                ChurnZeroClient.Url = new System.Uri(url);
                ChurnZeroClient.PostEvent("HW", "Feedback", 1, "Works well", "0", "Positive", "Place Hangers", "HangerWorks Legacy", "Hangers", "Model", "2024");

                // The bounded wait covers both cases: the client may send on this thread or on
                // another.
                Assert.True(received.Wait(10000));
                Assert.Equal("POST", received.Result.Item1);
                JObject posted = JObject.Parse(received.Result.Item2);
                Assert.Equal("Feedback", (string)posted["event"]);
                Assert.Equal("Works well", (string)posted["description"]);
                Assert.Equal("Place Hangers", (string)posted["command"]);
            }

            // This port is released right after it is found, so the post fails to connect. With no
            // assert after it, the test only proves that the failure does not escape as an
            // exception.
            ChurnZeroClient.Url = new System.Uri($"http://127.0.0.1:{freePort()}/");
            ChurnZeroClient.PostBrateRioItemData(("1|P|S|D", "C|O|D", "B|A|L"), new Dictionary<(string, string), (int, double)> { [("Clevis", "1\"")] = (3, 2.5) }, "Model", "2024");
        }
    }
}
