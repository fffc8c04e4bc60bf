using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace BradeLia.Net.Extensions.System_Classes
{
    public static class GenericExtensions
    {
        /// <summary> The items written out for a log line: { a, b, c } (a dictionary gives [key, value] pairs). </summary>
        public static string GetDebugString<T>(this IEnumerable<T> items, string separator = ", ")
            => items == null ? "null" : "{ " + string.Join(separator, items.Select(x => x?.ToString() ?? "null")) + " }";

        /// <summary> Moves item to newIndex; nothing when item isn't there. </summary>
        public static void Move<T>(this ObservableCollection<T> collection, T item, int newIndex)
        {
            int oldIndex = collection.IndexOf(item);
            if (oldIndex >= 0 && oldIndex != newIndex)
                collection.Move(oldIndex, newIndex);
        }

        /// <summary> "PipeHangers" gives "Pipe Hangers". </summary>
        public static string CamelCaseToTitleCase(this string text)
            => text == null ? null : Regex.Replace(text, @"(?<=[a-z0-9])(?=[A-Z])|(?<=[A-Z])(?=[A-Z][a-z])", " ");

        /// <summary> The text without its trailing digits ("H-0012" gives "H-"). </summary>
        public static string TrimNumbers(this string text)
            => text?.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');

        /// <summary>
        /// A new instance of obj's type whose public writable properties are set from obj's, values
        /// of classes with a parameterless constructor (other than collections) being cloned the
        /// same way, so nothing but strings and collections is shared with obj.
        /// </summary>
        public static T DeepCloneWithReflection<T>(this T obj)
            => (T)deepClone(obj, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));

        private static object deepClone(object obj, Dictionary<object, object> done)
        {
            Type type = obj?.GetType();
            if (obj == null || type.IsValueType || obj is string || obj is IEnumerable
                || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                return obj;
            if (done.TryGetValue(obj, out object copy))
                return copy;
            copy = Activator.CreateInstance(type, true);
            done[obj] = copy;
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Instance | BindingFlags.Public))
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0 && property.GetSetMethod() != null)
                    property.SetValue(copy, deepClone(property.GetValue(obj), done));
            return copy;
        }

        private sealed class ReferenceEqualityComparer : IEqualityComparer<object>
        {
            public static readonly ReferenceEqualityComparer Instance = new ReferenceEqualityComparer();
            public new bool Equals(object x, object y) => ReferenceEquals(x, y);
            public int GetHashCode(object obj) => RuntimeHelpers.GetHashCode(obj);
        }

        public static List<T> AsList<T>(this IEnumerable<T> items)
            => items as List<T> ?? items.ToList();

        /// <summary>
        /// Names the items in their order prefix + suffix + number, counting from startingNumber,
        /// hands each name to setName and returns the items with their names.
        /// </summary>
        public static List<(T, string)> RenumberSequentially<T>(this IEnumerable<T> items, Action<T, string> setName, string prefix, string suffix = "", int startingNumber = 1)
        {
            var named = items.Select((x, i) => (x, $"{prefix}{suffix}{startingNumber + i}")).ToList();
            foreach (var (item, name) in named)
                setName(item, name);
            return named;
        }
    }
}
