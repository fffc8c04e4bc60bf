/*
 * Inserts a space before each capital letter except the first character, so "HangerSpacingRule"
 * becomes "Hanger Spacing Rule".
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;

namespace MelleVik.HELPERS.Extensions
{
    internal static class StringExtensions
    {
        public static string BreakWordsAtUpperCase(this string value)
        {
            var words = Regex.Split(value, "(?<!^)(?=[A-Z])");
            return string.Join(" ", words);
        }
    }
}
