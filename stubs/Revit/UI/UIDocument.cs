// Stand-in for the host's API (Revit): a document as the user interface shows it.
using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;

namespace Autodesk.Revit.UI
{
    public class UIDocument
    {
        private UIApplication application;

        public UIDocument(Document document) { Document = document; }

        internal UIDocument(Document document, UIApplication application) : this(document) { this.application = application; }

        public Document Document { get; }

        public UIApplication Application => application ?? (application = new UIApplication(Document.Application));

        public Selection.Selection Selection => new global::Autodesk.Revit.UI.Selection.Selection(Document);

        private readonly List<ElementId> openViews = new List<ElementId>();

        /// <summary>Making a view active opens it; it stays open until its UIView is closed.</summary>
        public View ActiveView
        {
            get => Document.ActiveView;
            set
            {
                Document.ActiveView = value;
                if (value != null && !openViews.Contains(value.Id)) openViews.Add(value.Id);
            }
        }

        public void RequestViewChange(View view) => ActiveView = view;

        public void RefreshActiveView() { }

        /// <summary>Nothing is drawn here: showing elements zooms nowhere.</summary>
        public void ShowElements(ElementId elementId) { }

        public void ShowElements(ICollection<ElementId> elementIds) { }

        public void ShowElements(Element element) { }

        public IList<UIView> GetOpenUIViews()
        {
            if (ActiveView != null && !openViews.Contains(ActiveView.Id)) openViews.Add(ActiveView.Id);
            return openViews.Select(id => new UIView(this, id)).ToList();
        }

        /// <summary>The last open view can't be closed; closing the active one activates another open view.</summary>
        internal bool Close(ElementId viewId)
        {
            if (openViews.Count < 2 || !openViews.Remove(viewId)) return false;
            if (ActiveView?.Id == viewId) Document.ActiveView = Document.GetElement(openViews[0]) as View;
            return true;
        }
    }

    public class UIView
    {
        private readonly UIDocument document;

        internal UIView(UIDocument document, ElementId viewId)
        {
            this.document = document;
            ViewId = viewId;
        }

        public ElementId ViewId { get; }

        public bool Close() => document.Close(ViewId);
    }
}
