namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary> The data behind the fabrication properties table: columns loaded on demand, saved back to the model. </summary>
    public interface IFabricationPropertiesDataModel
    {
        bool AllowShowInModel { get; }

        void LoadDataIntoTrackedTable(string columnName);

        void ShowSelectedItemInModel();

        void SaveData();
    }
}
