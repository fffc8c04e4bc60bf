using BradeLia.ViewModels;

namespace CydeVio.Dialogs.ViewModels.Message
{
    /// <summary>
    /// What a message dialog shows: its title, a header, the message and the question that its
    /// buttons answer. With no arguments it is the message shown when a tool starts with nothing
    /// selected.
    /// </summary>
    public class BradeLiaMessage_ViewModel : IViewModel
    {
        public BradeLiaMessage_ViewModel()
            : this("Nothing Selected", "Nothing is selected, so the tool will work on the elements in the active view.", "Nothing Selected", "Proceed?")
        {
        }

        public BradeLiaMessage_ViewModel(string title, string message, string header, string question)
        {
            Title = title;
            Message = message;
            Header = header;
            Question = question;
        }

        public string Title { get => Get<string>(); set => SetNotify(value); }
        public string Message { get => Get<string>(); set => SetNotify(value); }
        public string Header { get => Get<string>(); set => SetNotify(value); }
        public string Question { get => Get<string>(); set => SetNotify(value); }
    }
}
