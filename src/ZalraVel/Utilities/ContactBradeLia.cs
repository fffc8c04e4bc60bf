using System;
using System.Diagnostics;
using BradeLia.Common.Constants;
using BradeLia.Logging;

namespace ZalraVel.Utilities
{
    /// <summary>
    /// The support contact flow: making one opens a new e-mail to support in the user's mail
    /// program, its subject and body filled with what support needs to know (product, version,
    /// machine).
    /// </summary>
    public class ContactBradeLia
    {
        public ContactBradeLia()
        {
            try
            {
                Process.Start(MailTo);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex, "Could not open a mail to " + Urls.Support);
            }
        }

        /// <summary> The mailto: address with its subject and body. </summary>
        public static string MailTo
        {
            get
            {
                string version = typeof(ContactBradeLia).Assembly.GetName().Version.ToString();
                string body = $"Please describe the issue here.{Environment.NewLine}{Environment.NewLine}"
                    + $"Product: HangerWorks Legacy {version}{Environment.NewLine}"
                    + $"Machine: {Environment.MachineName}, {Environment.OSVersion}{Environment.NewLine}"
                    + $"User: {Environment.UserName}";
                return Urls.Support.OriginalString + "?subject=" + Uri.EscapeDataString("HangerWorks Legacy support request")
                       + "&body=" + Uri.EscapeDataString(body);
            }
        }
    }
}
