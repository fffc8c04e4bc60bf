using System;

namespace BradeLia.Fab.Authentication
{
    /// <summary>
    /// Sent with the client's Authenticated event: who signed in, and where.
    /// </summary>
    public class BradeLiaAuthArgs : EventArgs
    {
        public BradeLiaAuthArgs(string userName, string apiUrl)
        {
            UserName = userName;
            ApiUrl = apiUrl;
        }

        public string UserName { get; }
        public string ApiUrl { get; }
    }
}
