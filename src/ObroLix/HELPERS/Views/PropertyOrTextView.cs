using BradeLia.ViewModels;

namespace ObroLix.HELPERS.Views
{
    /// <summary>
    /// One part of a mapped value, at its place (Order, from 1) in the parts: a property of the
    /// element, or text the user enters.
    /// </summary>
    public class PropertyOrTextView : IViewModel
    {
        public PropertyOrTextView() { }

        public PropertyOrTextView(PropertyView property)
        {
            Property = property;
        }

        public PropertyOrTextView(string text)
        {
            IsTextEntry = true;
            Text = text;
        }

        public PropertyView Property { get; set; }
        public bool IsTextEntry { get; set; }
        public string Source => Property?.Source;
        public int Order { get => Get<int>(); set => SetNotify(value); }

        /// <summary> The text entered, or the property's name. </summary>
        public string Text
        {
            get => IsTextEntry ? Get<string>() : Property?.PropertyName;
            set { if (IsTextEntry) SetNotify(value); }
        }
    }
}
