namespace CydeVio
{
    /// <summary>
    /// Glyphs of the Segoe MDL2 Assets font that the views show as status icons.
    /// </summary>
    public static class Icons
    {
        public const string CompleteSolidCheckMark = "\uEC61";
        public const string StatusErrorFull = "\uEB90";
    }
}
