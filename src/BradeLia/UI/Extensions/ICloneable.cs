namespace BradeLia.UI.Extensions
{
    /// <summary>
    /// Clone must return a deep copy, so edits to the copy leave the original unchanged.
    /// </summary>
    public interface ICloneable<T> where T :class
    {
        /// <summary>
        /// Performs deep clone.
        /// </summary>
        /// <returns></returns>
        T Clone();
    }
}
