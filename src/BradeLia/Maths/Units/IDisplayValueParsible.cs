namespace BradeLia.Maths.Units
{
    /// <summary>
    /// Package Layered Architecture.
    /// </summary>
    public interface IDisplayValueParsible
    {
        // Public Member(s)

        #region Properties

        double Value { get; }

        /// <summary>
        /// This has a setter, unlike IDisplayValue.DisplayValue. Implementations parse the text
        /// that is set, and Value is read-only.
        /// </summary>
        string DisplayValue { get; set; }

        #endregion Properties
    }
}
