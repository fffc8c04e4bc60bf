namespace BradeLia.Maths.Units
{
    /// <summary>
    /// Package Layered Architecture.
    /// </summary>
    public interface IDisplayValue
    {
        // Public Member(s)

        #region Properties

        string DisplayValue { get; }

        #endregion Properties
    }
}
