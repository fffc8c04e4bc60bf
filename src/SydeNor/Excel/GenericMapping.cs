namespace SydeNor.Excel
{
    /// <summary>
    /// Mappings between engineering properties and the workbook cells that calculate them.
    /// </summary>
    public static class GenericMapping
    {
        /// <summary>
        /// A property mapping held by an engineering calculation data set.
        /// </summary>
        public interface IEngineeringCalcPropertyMapping
        {
        }
    }
}
