using System;
using System.IO;

namespace CydeVio
{
    /// <summary>
    /// Glyphs of the Segoe MDL2 Assets font that the views show as status icons, and the SF Pro font of the
    /// themed windows: a font family "./Fonts/#SF Pro Display" under the add-in's folder (where no such font
    /// lies, WPF falls back to the system font).
    /// </summary>
    public static class Icons
    {
        public const string CompleteSolidCheckMark = "\uEC61";
        public const string StatusErrorFull = "\uEB90";

        public static readonly string SFProFontPath =
            new Uri(Path.GetDirectoryName(typeof(Icons).Assembly.Location) + Path.DirectorySeparatorChar).AbsoluteUri;
        public const string SFProFontName = "./Fonts/#SF Pro Display";
    }
}
