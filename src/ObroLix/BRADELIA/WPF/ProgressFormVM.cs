using BradeLia.ViewModels;

namespace ObroLix.BRADELIA.WPF
{
    /// <summary>
    /// What the progress form shows: title, header and message, the progress as Current of Total,
    /// and whether it can be cancelled.
    /// </summary>
    internal class ProgressFormVM : IViewModel
    {
        public string Title { get => Get<string>(); set => SetNotify(value); }
        public string Header { get => Get<string>(); set => SetNotify(value); }
        public string Message { get => Get<string>(); set => SetNotify(value); }
        public int Total { get => Get<int>(); set => SetNotify(value); }
        public int Current { get => Get<int>(); set => SetNotify(value); }
        public bool IsCancellable { get => Get<bool>(); set => SetNotify(value); }
        public bool ShowPercent { get => Get<bool>(); set => SetNotify(value); }
        public bool ShowCurrent { get => Get<bool>(); set => SetNotify(value); }
    }
}
