/*
 * Lists file kinds, each tagged with a Description, a default extension that includes the leading
 * dot, and a file dialog filter string.
 */
using BradeLia.Common.Attributes;

namespace BradeLia.Net.Utilities
{
    public enum FileExtension
    {
        /// <summary>
        /// None has an empty default extension and a filter that matches all files.
        /// </summary>
        [System.ComponentModel.Description("None")]
        [DefaultExtension("")]
        [FileDialogFilter("All Files (*.*) | *.*")]
        None = 0,
        [System.ComponentModel.Description("CSV")]
        [DefaultExtension(".csv")]
        [FileDialogFilter("CSV Files (*.csv) | *.csv")]
        CSV = 1,
        [System.ComponentModel.Description("DAT")]
        [DefaultExtension(".dat")]
        [FileDialogFilter("DAT Files (*.dat) | *.dat")]
        DAT = 2,
        [System.ComponentModel.Description("TXT")]
        [DefaultExtension(".txt")]
        [FileDialogFilter("TXT Files (*.txt) | *.txt")]
        TXT = 3
    }
}
