namespace CydeVio
{
    /// <summary>
    /// The colours of the themed windows, as strings a BrushConverter reads.
    /// </summary>
    public static class Theme
    {
        public const string BackgroundPrimary = "#FFFFFFFF";
        public const string ForegroundPrimary = "#FF000000";
    }
}
