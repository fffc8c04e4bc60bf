/*
 * Starts a SignInServer on a free loopback port and signs in against it. The refused sign-in must
 * leave the client signed out and not a HangerWorks user. The feature lock stays off, and no
 * latest products are returned.
 */
using System.Net;
using System.Net.Sockets;
using BradeLia.Fab.Authentication;
using BradeLia.Revit.Application;
using Xunit;

namespace HangerWorks_Legacy.Tests.Start
{
    /// <summary>
    /// The sign-in client against the sign-in stand-in on 127.0.0.1, which refuses everything.
    /// </summary>
    public class SignInTests
    {
        internal static SignInServer.SignInServer StartServer()
        {
            // Binding to port 0 lets the OS pick a free port. The listener is stopped at once so
            // the server can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return new SignInServer.SignInServer(port);
        }

        [Fact]
        public void TheClientIsRefusedAndStaysSignedOut()
        {
            using (var server = StartServer())
            {
                BradeLiaFabRestClient client = BradeLiaFabRestClient.Instance;
                Assert.False(client.Authenticate("user", "password", server.Url));
                Assert.False(RevitRunTime.IsAuthenticated);
                Assert.False(client.IsHangerWorksUser);
                Assert.False(client.IsFeatureEnabled(FeatureLocks.SendConduitBendsWithRevitItems));
                Assert.Empty(ProductVersion.GetLatestProducts(null, "2024"));
            }
        }
    }
}
