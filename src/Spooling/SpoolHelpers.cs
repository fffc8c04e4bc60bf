using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace Spooling
{
    /// <summary>
    /// Spool names: a prefix and a trailing number, e.g. "SP-012" is "SP-" and "012".
    /// </summary>
    public static class SpoolHelpers
    {
        /// <summary> A spool name: group "prefix" (anything) and group "suffix" (the trailing digits, possibly none). </summary>
        public static readonly Regex SpoolNameRegex = new Regex(@"^(?<prefix>.*?)(?<suffix>\d*)$");

        /// <summary> The name's prefix and its trailing digits as text (empty when there are none). </summary>
        public static void GetPrefixSuffixAsString(string name, out string prefix, out string suffix)
        {
            Match match = SpoolNameRegex.Match(name ?? string.Empty);
            prefix = match.Groups["prefix"].Value;
            suffix = match.Groups["suffix"].Value;
        }

        /// <summary> The name's prefix and its trailing number (0 when there is none). </summary>
        public static void GetPrefixSuffix(string name, out string prefix, out int suffix)
        {
            GetPrefixSuffixAsString(name, out prefix, out string digits);
            int.TryParse(digits, out suffix);
        }

        /// <summary> Whether another spool already has the name (case ignored); names in ignorableNames don't count. </summary>
        public static bool IsSpoolNameInUse(IEnumerable<string> existingSpools, IEnumerable<string> ignorableNames, string name)
            => (existingSpools ?? Enumerable.Empty<string>())
                .Except(ignorableNames ?? Enumerable.Empty<string>(), StringComparer.OrdinalIgnoreCase)
                .Contains(name, StringComparer.OrdinalIgnoreCase);
    }
}
