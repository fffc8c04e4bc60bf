namespace SydeNor.Converters
{
    /// <summary>
    /// This class holds the external unit converters.
    /// </summary>
    public static class ExternalConverters
    {
        /// <summary>
        /// Static field set from outside; it is null until assigned, so check it before use.
        /// </summary>
        public static IFeetAndInchesConverter FeetAndInchesConverter;
    }
}
