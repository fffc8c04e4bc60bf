namespace SydeNor.Data.Interfaces
{
    /// <summary>
    /// A report template definition, as shown in the report template list.
    /// </summary>
    public interface IReportDefinition
    {
    }
}
