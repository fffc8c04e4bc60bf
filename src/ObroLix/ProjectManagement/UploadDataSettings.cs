/*
 * Upload settings holding a version and a list of view entries; each entry raises change
 * notifications through Get and SetNotify and compares equal by ViewName alone.
 */
using System.Collections.Generic;
using BradeLia.XMLSettings;
using BradeLia.ViewModels;

namespace ObroLix.ProjectManagement
{
    public class UploadDataSettings : ISettingsXML
    {
        public BRADELIA_Version SettingsVersion { get; set; }

        public List<ViewView> SpoolingViewViews { get; set; } = new List<ViewView>();
    }

    public class ViewView : IViewModel
    {
        public bool IsSelected
        {
            get => Get<bool>();
            set => SetNotify(value);
        }

        public string ViewName
        {
            get => Get<string>();
            set => SetNotify(value);
        }

        /// <summary>
        /// IsSelected is ignored, so list lookups and Contains match entries by name whatever their
        /// selection state.
        /// </summary>
        public override bool Equals(object obj)
        {
            ViewView view = obj as ViewView;
            return view != null && ViewName == view.ViewName;
        }

        public override int GetHashCode()
        {
            // Hashes ViewName only, consistent with Equals.
            return -1352749357 + EqualityComparer<string>.Default.GetHashCode(ViewName);
        }
    }
}
