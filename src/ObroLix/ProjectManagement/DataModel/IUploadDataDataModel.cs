namespace ObroLix.ProjectManagement.DataModel
{
    /// <summary> The views chosen for upload to the fabrication server, edited in the upload data dialog. </summary>
    internal interface IUploadDataDataModel
    {
        void AddView(ViewView view);
        void DuplicateView(ViewView view);
        void DeleteView(ViewView view);
        void UpdateSettingsAndSerialize();
    }
}
