using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Net.Utilities.StringValidators
{
    /// <summary>
    /// Names sent to the fabrication server (spool names, prefixes) become file and drawing names
    /// there, so they may hold no character that a file name can't.
    /// </summary>
    public static class BradeLiaFabClient_NameValidator
    {
        private static readonly char[] invalidChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        public static bool IsInvalid(string name) => GetInvalidChars(name).Any();

        /// <summary> Each invalid character of name once, in the order they appear. </summary>
        public static IEnumerable<char> GetInvalidChars(string name)
            => (name ?? string.Empty).Where(c => char.IsControl(c) || invalidChars.Contains(c)).Distinct();
    }
}
