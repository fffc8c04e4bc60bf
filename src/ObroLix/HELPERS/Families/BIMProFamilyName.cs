using System;
using System.ComponentModel;
using ObroLix.HELPERS.Sheets;

namespace ObroLix.HELPERS.Families
{
    /// <summary> Family types named as one text, "Family: Type", as the lists of titleblocks and tags show them. </summary>
    internal static class BIMProFamilyName
    {
        private const string _separator = ": ";

        internal static string GetFullName(string familyName, string symbolName) => familyName + _separator + symbolName;

        /// <summary> The family and type of a full name; a name without the separator is the family name, with no type. </summary>
        internal static void GetSplitName(string fullName, out string familyName, out string symbolName)
        {
            int index = fullName?.IndexOf(_separator, StringComparison.Ordinal) ?? -1;
            familyName = index < 0 ? fullName : fullName.Substring(0, index);
            symbolName = index < 0 ? string.Empty : fullName.Substring(index + _separator.Length);
        }

        /// <summary> The name of the add-in's titleblock of a sheet size (family and type alike), e.g. "B - 11" x 17"". </summary>
        internal static string GetTitleblockName(TitleBlockSize size)
        {
            var description = (DescriptionAttribute)Attribute.GetCustomAttribute(typeof(TitleBlockSize).GetField(size.ToString()), typeof(DescriptionAttribute));
            return description?.Description ?? size.ToString();
        }
    }
}
