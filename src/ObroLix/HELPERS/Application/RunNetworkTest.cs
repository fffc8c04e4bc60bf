using System.Net.NetworkInformation;

namespace ObroLix.HELPERS.Application
{
    class RunNetworkTest
    {
        private bool _connected;

        public bool CONNECTED { get => _connected; }

        // Constructor
        public RunNetworkTest()
        {
            // The check runs once here; CONNECTED keeps this snapshot and never refreshes if the
            // connection changes later.
            _connected = ConnectionExists();
        }

        // Check to see if this machine has a network connection available.
        private bool ConnectionExists()
        {
            // True when any interface is up, which does not prove internet access.
            return System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable();
        }

    } // class
}
