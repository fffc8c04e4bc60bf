using System.Collections.Generic;
using BradeLia.ViewModels;

namespace ObroLix.DrawingAndProductivity.DataModel
{
    /// <summary> A row of the item source list: a category of the items (Id, its name) with the ids of its items, numbered when checked. </summary>
    public class ItemStructure : IViewModel
    {
        public string Id { get; set; }
        public List<string> ItemIds { get; set; } = new List<string>();

        public bool IsChecked
        {
            get => Get(true);
            set => SetNotify(value);
        }
    }
}
