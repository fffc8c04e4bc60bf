/*
 * Holds the settings for one ribbon button (names, group, tooltip, light and dark icon handles, a
 * visibility predicate, a refresh callback and a sort order) and swaps its icons when the theme
 * changes. UpdateTheme finds the live ribbon item through RibbonUtils, picks the dark or light
 * pair, and hands them to SetIcons, which turns each nonzero bitmap handle into a WPF image.
 */
using System;
using Autodesk.Windows;

namespace BradeLia.Revit.Ribbon
{
    public class BradeLiaButton
    {
        public string ButtonName { get; set; }
        public string ButtonID { get; set; }
        public Func<bool> VisibilityPredicate { get; set; }
        public string GroupName { get; set; }
        public string ToolTip { get; set; }
        public IntPtr SmallIcon { get; set; }
        public IntPtr LargeIcon { get; set; }
        public IntPtr LargeDarkIcon { get; set; }
        public IntPtr SmallDarkIcon { get; set; }
        public Action RefreshButton { get; set; }

        /// <summary>
        /// Double.MaxValue is the largest double, so any order that is set explicitly is less than
        /// or equal to this default.
        /// </summary>
        public double Order { get; set; } = Double.MaxValue;
        public virtual void UpdateTheme(bool isDarkTheme)
        {
            RibbonItem button;
            // Split buttons are looked up by group, split name and ButtonName; other buttons are
            // looked up by group and ButtonID.
            if (this is BradeLiaSplitButton splitButton)
            {
                button = RibbonUtils.GetSplitButton(splitButton.GroupName, splitButton.SplitName, splitButton.ButtonName);
            }
            else
            {
                // The as cast turns any item that is not a RibbonButton into null, which the check
                // below then skips.
                button = RibbonUtils.GetButton(GroupName, ButtonID) as RibbonButton;
            }
            if (button != null)
            {
                var largeIcon = isDarkTheme ? LargeDarkIcon : LargeIcon;
                var smallIcon = isDarkTheme ? SmallDarkIcon : SmallIcon;
                SetIcons(button, largeIcon, smallIcon);
            }
        }
        /// <summary>
        /// A zero handle leaves the existing image in place. For example, a dark theme with
        /// LargeDarkIcon set and SmallDarkIcon zero replaces only LargeImage.
        /// </summary>
        protected void SetIcons(RibbonItem ribbonButton, IntPtr largeIcon, IntPtr smallIcon)
        {
            if (largeIcon != IntPtr.Zero)
            {
                // Converts the whole bitmap at its own size, with no palette.
                var imageLarge = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(largeIcon, IntPtr.Zero,
                    System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                if (imageLarge != null)
                {
                    ribbonButton.LargeImage = imageLarge;
                }
            }

            if (smallIcon != IntPtr.Zero)
            {
                var imageSmall = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(smallIcon, IntPtr.Zero,
                    System.Windows.Int32Rect.Empty,
                    System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
                if (imageSmall != null)
                {
                    ribbonButton.Image = imageSmall;
                }
            }
        }
    }

    /// <summary>
    /// UpdateTheme needs SplitName to find the button inside its split group.
    /// </summary>
    internal class BradeLiaSplitButton : BradeLiaButton
    {
        public string SplitName { get; set; }
    }


    /// <summary>
    /// Adds no members of its own.
    /// </summary>
    internal class BradeLiaStackedButton : BradeLiaButton
    {
    }

    /// <summary>
    /// Inherits SplitName, so UpdateTheme uses the split lookup for it.
    /// </summary>
    internal class BradeLiaStackedSplitButton : BradeLiaSplitButton
    {
    }
}
