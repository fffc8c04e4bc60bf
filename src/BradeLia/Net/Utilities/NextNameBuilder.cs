using System;
using System.Collections.Generic;
using System.Linq;

namespace BradeLia.Net.Utilities
{
    /// <summary>
    /// Builds names BaseName + Delimiter + number that are not taken yet: the number is one above
    /// the highest already used after that prefix (ignoring case), padded to TrailingDigitLength.
    /// Each name given out counts as taken, so successive calls number on.
    /// </summary>
    public class NextNameBuilder
    {
        private readonly HashSet<string> _taken;

        public NextNameBuilder() : this(null) { }

        public NextNameBuilder(IEnumerable<string> existingNames)
        {
            _taken = new HashSet<string>((existingNames ?? Enumerable.Empty<string>()).Where(x => x != null), StringComparer.OrdinalIgnoreCase);
        }

        public string BaseName { get; set; } = string.Empty;

        public string Delimiter { get; set; } = string.Empty;

        public int TrailingDigitLength { get; set; } = 1;

        /// <summary> When false, BaseName alone is given out while it is free (and counts as number 1). </summary>
        public bool AlwaysAppendTrailingNumber { get; set; }

        public string GetNextAvailableName()
        {
            string baseName = BaseName ?? string.Empty;
            string name;
            if (!AlwaysAppendTrailingNumber && baseName.Length > 0 && !_taken.Contains(baseName))
                name = baseName;
            else
            {
                string prefix = baseName + (Delimiter ?? string.Empty);
                int highest = _taken.Select(x => numberAfter(prefix, x)).DefaultIfEmpty(0).Max();
                if (!AlwaysAppendTrailingNumber && _taken.Contains(baseName))
                    highest = Math.Max(highest, 1);
                name = prefix + (highest + 1).ToString().PadLeft(Math.Max(0, TrailingDigitLength), '0');
            }
            _taken.Add(name);
            return name;
        }

        private static int numberAfter(string prefix, string name)
        {
            if (!name.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) return 0;
            string rest = name.Substring(prefix.Length);
            return rest.Length > 0 && rest.All(char.IsDigit) && int.TryParse(rest, out int number) ? number : 0;
        }
    }

    public static class NextNameBuilderExtensions
    {
        /// <summary> The next name after the given ones, numbered like the first of them ("H-007" gives "H-" and three digits). </summary>
        public static string GetNextAvailableName(this IEnumerable<string> names)
        {
            List<string> list = names?.Where(x => !string.IsNullOrEmpty(x)).ToList() ?? new List<string>();
            string model = list.FirstOrDefault() ?? string.Empty;
            string digits = new string(model.Reverse().TakeWhile(char.IsDigit).Reverse().ToArray());
            return list.GetNextAvailableName(model.Substring(0, model.Length - digits.Length), Math.Max(1, digits.Length));
        }

        public static string GetNextAvailableName(this IEnumerable<string> names, string baseName, int trailingDigitLength)
            => new NextNameBuilder(names) { BaseName = baseName, TrailingDigitLength = trailingDigitLength, AlwaysAppendTrailingNumber = true }.GetNextAvailableName();

        /// <summary> baseName while it is free, else baseName + delimiter + the next number ("New Rule 2"). </summary>
        public static string GetNextAvailableName(this IEnumerable<string> names, string baseName, string delimiter)
            => new NextNameBuilder(names) { BaseName = baseName, Delimiter = delimiter }.GetNextAvailableName();
    }
}
