using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace BradeLia.Common.Constants
{
    /// <summary>
    /// The web addresses the add-in opens in the browser or mail program. They come from the
    /// appSettings of the add-in's configuration file (HangerWorks_Legacy.dll.config): the site
    /// "BradeLiaWebUrl" (this machine when not set), its chat and knowledge-base pages, and the
    /// support address "BradeLiaSupportEmail".
    /// </summary>
    public static class Urls
    {
        private static readonly Uri site = new Uri(setting("BradeLiaWebUrl") ?? "http://127.0.0.1/");

        public static Uri BRADELIA => site;

        public static Uri Chat => new Uri(site, "chat");

        public static Uri KnowledgeBase => new Uri(site, "knowledge-base");

        public static Uri Support => new Uri("mailto:" + (setting("BradeLiaSupportEmail") ?? "support@localhost"));

        private static string setting(string key)
        {
            try
            {
                string configFile = typeof(Urls).Assembly.Location + ".config";
                if (!File.Exists(configFile)) return null;
                string value = XDocument.Load(configFile).Descendants("appSettings").Elements("add")
                    .FirstOrDefault(x => (string)x.Attribute("key") == key)?.Attribute("value")?.Value;
                return string.IsNullOrWhiteSpace(value) ? null : value;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
