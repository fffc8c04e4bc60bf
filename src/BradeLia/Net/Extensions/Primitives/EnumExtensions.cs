using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using BradeLia.Common.Attributes;

namespace BradeLia.Net.Extensions.Primitives
{
    public static class EnumExtensions
    {
        /// <summary> The member's [Description], or its name when it has none. </summary>
        public static string GetDescription(this Enum value)
            => value.GetAttribute<DescriptionAttribute, string>(x => x.Description) ?? value?.ToString();

        /// <summary> The member's [Abbreviation], or its description when it has none. </summary>
        public static string GetAbbreviation(this Enum value)
            => value.GetAttribute<AbbreviationAttribute, string>(x => x.Abbreviation) ?? value.GetDescription();

        /// <summary> Reads an attribute of the enum member (or other constant) that value names; default when it has none. </summary>
        public static TResult GetAttribute<TAttribute, TResult>(this IConvertible value, Func<TAttribute, TResult> selector)
            where TAttribute : Attribute
        {
            if (value == null) return default(TResult);
            FieldInfo field = value.GetType().GetField(value.ToString(), BindingFlags.Public | BindingFlags.Static);
            TAttribute attribute = field?.GetCustomAttribute<TAttribute>(false);
            return attribute == null ? default(TResult) : selector(attribute);
        }

        public static List<T> GetEnumValues<T>() where T : Enum
            => Enum.GetValues(typeof(T)).Cast<T>().ToList();

        /// <summary> Each member of T that passes filter (all when null) with its description, in declaration order. </summary>
        public static Dictionary<T, string> GetDescriptionMap<T>(Func<T, bool> filter = null) where T : Enum
            => GetEnumValues<T>().Where(x => filter == null || filter(x)).ToDictionary(x => x, x => x.GetDescription());

        /// <summary> The members of T that pass filter (all when null), keyed as Enum, with their descriptions. </summary>
        public static Dictionary<Enum, string> GetEnumDescriptionMap<T>(Func<Enum, bool> filter = null) where T : Enum
            => GetEnumValues<T>().Cast<Enum>().Where(x => filter == null || filter(x)).ToDictionary(x => x, x => x.GetDescription());
    }
}
