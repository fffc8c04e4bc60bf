using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace BradeLia.Net.Extensions.Primitives
{
    public static class StringExtensions
    {
        /// <summary>
        /// Converts text to type (enums by name or description, nullable types, and whatever the
        /// type's TypeConverter reads); false when it can't.
        /// </summary>
        public static bool TryParse(this string text, Type type, out object value)
        {
            value = null;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (string.IsNullOrEmpty(text))
                return !target.IsValueType || target != type;
            try
            {
                if (target.IsEnum)
                {
                    value = getEnum(text, target);
                    return value != null;
                }
                value = TypeDescriptor.GetConverter(target).ConvertFromString(null, CultureInfo.CurrentCulture, text);
                return true;
            }
            catch (Exception e) when (e is FormatException || e is NotSupportedException || e is ArgumentException || e is OverflowException)
            {
                value = null;
                return false;
            }
        }

        /// <summary> The member of T whose name or description is text (ignoring case); null when none. </summary>
        public static T? GetEnum<T>(this string text) where T : struct, Enum
            => (T?)getEnum(text, typeof(T));

        private static object getEnum(string text, Type enumType)
        {
            text = text?.Trim();
            foreach (Enum member in Enum.GetValues(enumType))
                if (string.Equals(member.ToString(), text, StringComparison.OrdinalIgnoreCase)
                    || string.Equals(member.GetDescription(), text, StringComparison.OrdinalIgnoreCase))
                    return member;
            return null;
        }

        /// <summary> True when value occurs in text, compared as comparison says. </summary>
        public static bool Contains(this string text, string value, StringComparison comparison)
            => text.IndexOf(value, comparison) >= 0;

        /// <summary> True when text survives a round trip through UTF-8 (no lone surrogates). </summary>
        public static bool IsUTF8Encodable(this string text)
        {
            if (text == null) return true;
            var strict = new UTF8Encoding(false, true);
            try { return strict.GetString(strict.GetBytes(text)) == text; }
            catch (EncoderFallbackException) { return false; }
        }

        public static bool ContainsIgnorecase(this string text, string value)
            => text != null && value != null && text.IndexOf(value, StringComparison.OrdinalIgnoreCase) >= 0;
    }
}
