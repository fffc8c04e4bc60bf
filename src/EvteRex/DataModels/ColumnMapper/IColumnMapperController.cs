/*
 * Saves a column mapper view model to extensible storage and loads it back.
 */
namespace EvteRex.DataModels.ColumnMapper
{
    internal interface IColumnMapperController
    {
        void SaveToExtensibleStorage(ColumnMapperViewModel viewModel);
        void LoadFromExtensibleStorage(ColumnMapperViewModel viewModel);
    }
}
