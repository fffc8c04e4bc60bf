using System;
using System.Net.NetworkInformation;

namespace BradeLia.Logging.Analytics
{
    /// <summary>
    /// The machine a command ran on, as its result record reports it.
    /// </summary>
    public class NetworkInfo
    {
        public string MachineName { get; set; }
        public string DomainName { get; set; }
        public bool IsNetworkAvailable { get; set; }
    }

    public static class NetworkAnalyzer
    {
        public static NetworkInfo GetNetworkInfo()
        {
            return new NetworkInfo
            {
                MachineName = Environment.MachineName,
                DomainName = Environment.UserDomainName,
                IsNetworkAvailable = NetworkInterface.GetIsNetworkAvailable()
            };
        }
    }
}
