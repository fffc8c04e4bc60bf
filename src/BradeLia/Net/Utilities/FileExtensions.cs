/*
 * Reads the default extension and file-dialog filter that a FileExtension member declares through
 * attributes, giving empty text when it declares none, and maps each FileExportDelimiter member to
 * the character it stands for.
 */
using BradeLia.Common.Attributes;
using BradeLia.Net.Extensions.Primitives;

namespace BradeLia.Net.Utilities
{
    public static class FileExtensions
    {
        /// <summary>
        /// Empty, not null, when the member carries no DefaultExtension attribute.
        /// </summary>
        public static string GetDefaultExtension(this FileExtension extension)
            => extension.GetAttribute<DefaultExtensionAttribute, string>(x => x.DefaultExtension) ?? string.Empty;

        public static string GetFileDialogFilter(this FileExtension extension)
            => extension.GetAttribute<FileDialogFilterAttribute, string>(x => x.Filter) ?? string.Empty;

        /// <summary> The character the delimiter stands for ("\t" for Tab); empty for None. </summary>
        public static string GetStringLiteral(this FileExportDelimiter delimiter)
        {
            switch (delimiter)
            {
                case FileExportDelimiter.Comma: return ",";
                case FileExportDelimiter.Tab: return "\t";
                case FileExportDelimiter.Space: return " ";
                case FileExportDelimiter.Semicolon: return ";";
                // None, and any value without a case here, including an undefined cast number,
                // gives empty text.
                default: return string.Empty;
            }
        }
    }
}
