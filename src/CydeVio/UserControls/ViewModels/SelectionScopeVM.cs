using System;

namespace CydeVio.UserControls.ViewModels
{
    /// <summary>
    /// Where a tool looks for its items (the selection, a view, or the whole model), under the name
    /// the scope list shows; ViewId is the view's id for a view scope. Equal when scope and view are,
    /// so a scope made anew selects its entry in the list.
    /// </summary>
    public class SelectionScopeVM : IEquatable<SelectionScopeVM>
    {
        public SelectionScopeVM(SelectionScope scope, string name)
        {
            Scope = scope;
            Name = name;
        }

        public SelectionScope Scope { get; }

        public string Name { get; }

        public int ViewId { get; set; } = -1;

        public bool Equals(SelectionScopeVM other) => other != null && Scope == other.Scope && ViewId == other.ViewId;

        public override bool Equals(object obj) => Equals(obj as SelectionScopeVM);

        public override int GetHashCode() => ((int)Scope * 397) ^ ViewId;

        public override string ToString() => Name;
    }
}
