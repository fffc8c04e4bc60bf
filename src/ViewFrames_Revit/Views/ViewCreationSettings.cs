/*
 * ViewCreationSettings holds one view's options for a spool sheet, and the three empty subclasses
 * tell isometric, plan and elevation settings apart. ViewCreationSettingView<T> is the editing
 * model for one such setting: each of its properties reads straight from the wrapped setting. Each
 * setter passes the assignment, as a lambda, to NotifyPropertyChanged. Placement is edited as its
 * description text and mapped back to the enum value, and the typed subclasses fix T for each kind
 * of view.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Net.Extensions.Primitives;
using BradeLia.ViewModels;
using ViewFrames.Sheets;

namespace ViewFrames_Revit.Views
{
    /// <summary>
    /// How a spool sheet view is made: its title suffix, orientation, place on the sheet, view
    /// template, and which annotations it gets.
    /// </summary>
    public abstract class ViewCreationSettings
    {
        public string TitleSuffix { get; set; }
        public ViewOrientationOptions Orientation { get; set; }
        public SheetPositionType Placement { get; set; }
        public string ViewTemplateName { get; set; }
        /// <summary>
        /// All four annotation flags start true, so a new setting gets every annotation until one
        /// is turned off.
        /// </summary>
        public bool HasDimensions { get; set; } = true;
        public bool HasNodeTags { get; set; } = true;
        public bool HasSizeTags { get; set; } = true;
        public bool HasContinuationTexts { get; set; } = true;

        /// <summary> The sheet area (sheet feet) of a Custom placement. </summary>
        public double? MinX { get; set; }
        /// <summary>
        /// Nullable, so a setting with no custom area stores none; SetBoundaries sets all four
        /// together.
        /// </summary>
        public double? MinY { get; set; }
        public double? MaxX { get; set; }
        public double? MaxY { get; set; }

        /// <summary> Sets the Custom area from picked bounds (minX, maxX, minY, maxY); none leaves it as it is. </summary>
        public void SetBoundaries((double, double, double, double)? boundaries)
        {
            // The tuple order is minX, maxX, minY, maxY, not the order the properties are declared
            // in: (0, 2, 0.5, 1.5) gives MinX 0, MaxX 2, MinY 0.5, MaxY 1.5.
            if (boundaries == null)
                return;
            (MinX, MaxX, MinY, MaxY) = boundaries.Value;
        }
    }

    public class ViewCreationIsometricSetting : ViewCreationSettings { }
    public class ViewCreationPlanSetting : ViewCreationSettings { }
    public class ViewCreationElevationSetting : ViewCreationSettings { }

    /// <summary>
    /// A view setting being edited, with the view templates it can use; the placement is shown and
    /// chosen by its description.
    /// </summary>
    public abstract class ViewCreationSettingView<T> : IViewModel where T : ViewCreationSettings
    {
        /// <summary>
        /// The setting passed in is kept by reference, so every edit lands on that same object and
        /// GetSetting returns it.
        /// </summary>
        private readonly T _setting;

        protected ViewCreationSettingView(Document doc, T setting, List<string> viewTemplateNames)
        {
            _setting = setting;
            // A null list becomes an empty one, so the template choices are never null.
            ViewTemplateNames = viewTemplateNames ?? new List<string>();
        }

        public List<string> ViewTemplateNames { get; }
        /// <summary>
        /// Rebuilt from the description map on each read, in the order of that map's values.
        /// </summary>
        public List<string> PlacementOptions => EnumExtensions.GetDescriptionMap<SheetPositionType>().Values.ToList();

        public T GetSetting() => _setting;

        public string TitleSuffix { get => _setting.TitleSuffix; set => NotifyPropertyChanged(() => _setting.TitleSuffix = value); }
        public string ViewTemplateName { get => _setting.ViewTemplateName; set => NotifyPropertyChanged(() => _setting.ViewTemplateName = value); }
        public ViewOrientationOptions Orientation { get => _setting.Orientation; set => NotifyPropertyChanged(() => _setting.Orientation = value); }
        public string PlacementDisplay
        {
            get => _setting.Placement.GetDescription();
            // Text that matches no description gives the default pair, so Placement becomes the
            // enum's zero value.
            set => NotifyPropertyChanged(() => _setting.Placement = EnumExtensions.GetDescriptionMap<SheetPositionType>().FirstOrDefault(p => p.Value == value).Key);
        }
        public bool HasDimensions { get => _setting.HasDimensions; set => NotifyPropertyChanged(() => _setting.HasDimensions = value); }
        public bool HasNodeTags { get => _setting.HasNodeTags; set => NotifyPropertyChanged(() => _setting.HasNodeTags = value); }
        public bool HasSizeTags { get => _setting.HasSizeTags; set => NotifyPropertyChanged(() => _setting.HasSizeTags = value); }
        public bool HasContinuationTexts { get => _setting.HasContinuationTexts; set => NotifyPropertyChanged(() => _setting.HasContinuationTexts = value); }
    }

    /// <summary>
    /// Fixes T to the isometric setting type; the plan and elevation views below do the same for
    /// theirs.
    /// </summary>
    public class ViewCreationIsometricSettingView : ViewCreationSettingView<ViewCreationIsometricSetting>
    {
        public ViewCreationIsometricSettingView(Document doc, ViewCreationIsometricSetting setting, List<string> viewTemplateNames) : base(doc, setting, viewTemplateNames) { }
    }

    public class ViewCreationPlanSettingView : ViewCreationSettingView<ViewCreationPlanSetting>
    {
        public ViewCreationPlanSettingView(Document doc, ViewCreationPlanSetting setting, List<string> viewTemplateNames) : base(doc, setting, viewTemplateNames) { }
    }

    public class ViewCreationElevationSettingView : ViewCreationSettingView<ViewCreationElevationSetting>
    {
        public ViewCreationElevationSettingView(Document doc, ViewCreationElevationSetting setting, List<string> viewTemplateNames) : base(doc, setting, viewTemplateNames) { }
    }
}
