using System;
using System.IO;

namespace CydeVio.UserControls.ViewModels
{
    /// <summary>
    /// A settings file offered in a list, shown by its file name; or one of the special choices
    /// (always ask, create new, open existing), shown as they are. Equal when the paths are.
    /// </summary>
    public class SettingsPath_View : IEquatable<SettingsPath_View>
    {
        public const string AlwaysAsk = "Ask me every time";
        public const string CreateNew = "Create New...";
        public const string OpenExisting = "Open Existing...";

        public SettingsPath_View(string fullPath)
        {
            FullPath = fullPath ?? string.Empty;
        }

        public string FullPath { get; }

        /// <summary> One of the special choices, which run an action rather than name a file. </summary>
        public bool IsActionColumn => FullPath == AlwaysAsk || FullPath == CreateNew || FullPath == OpenExisting;

        public string Name => IsActionColumn ? FullPath : Path.GetFileNameWithoutExtension(FullPath);

        public static implicit operator SettingsPath_View(string fullPath) => new SettingsPath_View(fullPath);

        public bool Equals(SettingsPath_View other) => other != null && string.Equals(FullPath, other.FullPath, StringComparison.OrdinalIgnoreCase);

        public override bool Equals(object obj) => Equals(obj as SettingsPath_View);

        public override int GetHashCode() => FullPath.ToLowerInvariant().GetHashCode();

        public override string ToString() => Name;
    }
}
