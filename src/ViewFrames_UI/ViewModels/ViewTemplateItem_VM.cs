using BradeLia.ViewModels;

namespace ViewFrames_UI.ViewModels
{
    /// <summary> A view template offered for a schedule, by name. </summary>
    public class ViewTemplateItem_VM : IViewModel
    {
        public string Name { get => Get<string>(); set => SetNotify(value); }
    }
}
