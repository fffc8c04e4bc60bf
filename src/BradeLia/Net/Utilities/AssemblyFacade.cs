using System.Text.RegularExpressions;

namespace BradeLia.Net.Utilities
{
    /// <summary> Facts about the add-in's own assembly. </summary>
    public class AssemblyFacade
    {
        public static AssemblyFacade Instance { get; } = new AssemblyFacade();

        private AssemblyFacade() { }

        /// <summary> The assembly's name less the suffix of a development build ("Dev", "_Dev", ".Dev"). </summary>
        public string AssemblyName_NonDev { get; } = Regex.Replace(typeof(AssemblyFacade).Assembly.GetName().Name, @"[._ -]?Dev$", "", RegexOptions.IgnoreCase);
    }
}
