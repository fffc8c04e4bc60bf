using System;
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Logging;

namespace ObroLix.HELPERS.Extensions
{
    /// <summary>
    /// Switching and closing views without throwing: what Revit refuses is logged and skipped.
    /// </summary>
    public static class UIDocumentExtensions
    {
        /// <summary>
        /// Makes the view active, which opens it; false when there is no view or Revit refuses.
        /// </summary>
        public static bool SetActiveView_Safe(this UIDocument uiDocument, View view)
        {
            if (view == null)
                return false;
            try
            {
                if (uiDocument.ActiveView?.Id != view.Id)
                    uiDocument.ActiveView = view;
                return true;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return false;
            }
        }

        /// <summary>
        /// Closes every open view whose id is not among the views to keep.
        /// </summary>
        public static void CloseExtraViews_Safe(this UIDocument uiDocument, ICollection<ElementId> viewIdsToKeep)
        {
            foreach (UIView uiView in uiDocument.GetOpenUIViews().Where(x => !viewIdsToKeep.Contains(x.ViewId)))
            {
                try
                {
                    uiView.Close();
                }
                catch (Exception ex)
                {
                    Log.Instance.Error(ex);
                }
            }
        }
    }
}
