// Stand-in for the host's API (Revit): dockable panes, registered at start and looked up by id.
using System;
using System.Collections.Generic;

namespace Autodesk.Revit.UI
{
    public enum DockPosition { Top, Left, Right, Bottom, Floating, Tabbed }

    public class DockablePaneId
    {
        public DockablePaneId(Guid guid) { Guid = guid; }
        public Guid Guid { get; }
        public override bool Equals(object obj) => obj is DockablePaneId other && other.Guid == Guid;
        public override int GetHashCode() => Guid.GetHashCode();
    }

    public class DockablePaneState
    {
        public DockPosition DockPosition { get; set; } = DockPosition.Floating;
    }

    /// <summary>The pane's content keeps its host type in the signature and is stored as object.</summary>
    public class DockablePaneProviderData
    {
        private object frameworkElement;
        public System.Windows.FrameworkElement FrameworkElement { get => (System.Windows.FrameworkElement)frameworkElement; set => frameworkElement = value; }
        public DockablePaneState InitialState { get; set; }
    }

    public interface IDockablePaneProvider
    {
        void SetupDockablePane(DockablePaneProviderData data);
    }

    /// <summary>Nothing is drawn here: a registered pane only keeps its title and whether it is shown, under its id.</summary>
    public class DockablePane
    {
        private class State { public string Title; public bool Shown = true; }
        private static readonly Dictionary<DockablePaneId, State> panes = new Dictionary<DockablePaneId, State>();

        public DockablePane(DockablePaneId id) { Id = id; }

        public DockablePaneId Id { get; }
        private State Registered => panes.TryGetValue(Id, out var state) ? state : throw new Autodesk.Revit.Exceptions.InvalidOperationException("No pane with this id is registered.");
        public string GetTitle() => Registered.Title;
        public bool IsShown() => Registered.Shown;
        public void Show() => Registered.Shown = true;
        public void Hide() => Registered.Shown = false;

        /// <summary>The host asks the provider for its content and initial state as the pane is registered.</summary>
        internal static void Register(DockablePaneId id, string title, IDockablePaneProvider provider)
        {
            if (panes.ContainsKey(id)) throw new Autodesk.Revit.Exceptions.ArgumentException("A pane with this id is already registered.");
            provider.SetupDockablePane(new DockablePaneProviderData { InitialState = new DockablePaneState() });
            panes[id] = new State { Title = title };
        }

        internal static DockablePane Get(DockablePaneId id) => panes.ContainsKey(id) ? new DockablePane(id) : throw new Autodesk.Revit.Exceptions.ArgumentException("No pane with this id is registered.");
    }
}
