using BradeLia.ViewModels;

namespace CydeVio
{
    /// <summary>
    /// A grid column shown by its header, which the user can show or hide.
    /// </summary>
    public class ManagedDataGridColumn : IViewModel, IManagedDataGridColumn
    {
        public string Header { get => Get<string>(); set => SetNotify(value); }

        public bool IsVisible { get => Get<bool>(); set => SetNotify(value); }
    }
}
