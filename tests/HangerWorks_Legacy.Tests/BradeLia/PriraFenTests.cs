/*
 * Tests the client side of the record service. With a sign-in server on a free loopback port but
 * no sign-in made, fetching jobs, posting a package and deleting a work stage each give null. A
 * work stage serialized with the post settings keeps its name but drops the id and the metric
 * column name, while plain reading still fills the id and a null archived value.
 */
using System.Net;
using System.Net.Sockets;
using Newtonsoft.Json;
using PriraFen.Controllers_2_5;
using RestSharp;
using Xunit;

namespace HangerWorks_Legacy.Tests.BradeLia
{
    public class PriraFenTests
    {
        /// <summary>
        /// Port 0 lets the system choose an unused port. The listener is stopped at once, so only
        /// the number is kept and passed to the server.
        /// </summary>
        private static int freePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        [Fact]
        public void RecordCallsAreRefusedWithoutASignIn()
        {
            using (var server = new SignInServer.SignInServer(freePort()))
            {
                var client = new RestClient(server.Url);
                // Each of the three calls goes through the same client against a server where
                // nobody has signed in, so each result is expected to be null rather than a
                // record.
                Assert.Null(ClientHelper.GetMany<Job>("/api/jobs", client: client));
                Assert.Null(ClientHelper.PostOne("/api/packages", new Package { JobId = 3, PackageName = "P1" }, client));
                Assert.Null(Workflow.WorkStage_Deletable.DeleteOne("/api/work-stages/delete/", new WorkStage { Id = 1 }, client));
            }
        }

        [Fact]
        public void PostedRecordsLeaveOutWhatOnlyTheServiceSets()
        {
            var stage = new WorkStage { Id = 7, Name = "Cut", MetricWorkItemColumnName = "Length", Fab = 1 };
            // Only PostSettings leaves out the fields the service fills itself. Plain
            // deserialization below still reads id back.
            string posted = JsonConvert.SerializeObject(stage, ClientHelper.PostSettings);
            Assert.Contains("\"name\":\"Cut\"", posted);
            Assert.DoesNotContain("\"id\"", posted);
            Assert.DoesNotContain("metric_work_item_column_name", posted);

            var read = JsonConvert.DeserializeObject<WorkStage>("{\"id\":7,\"name\":\"Cut\",\"archived\":null}");
            Assert.Equal(7, read.Id);
            Assert.Null(read.Archived);
        }
    }
}
