/*
 * Marks whether a custom column applies to items or to drawings.
 */
namespace EvteRex.DataModels.ColumnMapper
{
    public enum CustomColumnContext
    {
        Item,
        Drawing
    }
}
