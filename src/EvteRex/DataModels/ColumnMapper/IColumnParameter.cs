/*
 * Lets a column parameter report, through isAssigned, whether it has been assigned.
 */
namespace EvteRex.DataModels.ColumnMapper
{
    internal interface IColumnParameter
    {
        bool isAssigned();
    }
}
