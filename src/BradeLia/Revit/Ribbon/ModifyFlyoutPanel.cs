/*
 * Adds a product-specific panel to Revit's Modify ribbon tab, then shows or hides it together with
 * the product's own tabs depending on whether a family document is active. The constructor picks a
 * builder from the product name. BIMPro gets two rows of large buttons made through
 * createPanelButton. "HangerWorks Legacy" gets a row of two buttons with a row of labels beneath
 * them. Any other product gets no panel. Each builder stores its panel in a property that
 * SetModifyFlyOutButtonVisibilities reads later, so the constructor must run for the active
 * product before visibility is set.
 */
using Autodesk.Windows;
using System;
using System.Linq;
using System.Windows.Interop;
using BradeLia.Common.Products;
using BradeLia.UI.Extensions;

namespace BradeLia.Revit.Ribbon
{
    public class ModifyFlyoutPanel
    {
        /// <summary>
        /// Used as the title of the BIMPro panel.
        /// </summary>
        private string BIMTabName = "BIMPro";

        /// <summary>
        /// Assigned only by createCustomFpPanel and null until then.
        /// </summary>
        internal RibbonPanel CustomRibbonPanelBIM { get; private set; }
        /// <summary>
        /// Assigned only by createBrateRioCustomPanel and null until then.
        /// </summary>
        private RibbonPanel CustomRibbonPanelHW { get; set; }

        public enum BtnType
        {
            None,
            ViewSpool,
            BreakSpool,
            CreateSpool,
            InventoryPush,
            SpoolsPush,
            SelectAllLike,
            ManageSpools,
            ItemNumber
        }
        public ModifyFlyoutPanel()
        {
            // FirstOrDefault yields null when no tab has the Id "Modify", and the two matched
            // cases below call Panels on the result.
            var modifyTab = ComponentManager.Ribbon.Tabs.FirstOrDefault(x => x.Id == "Modify");
            // The match is on the exact product name string. Any other name adds nothing and
            // leaves both panel properties null.
            switch (BradeLiaProducts.ApplicationProduct.Name)
            {
                case "BIMPro":
                    modifyTab.Panels.Add(createCustomFpPanel());
                    break;
                case "HangerWorks Legacy":
                    modifyTab.Panels.Add(createBrateRioCustomPanel());
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// For example, with a family document open, isNotFamilyEditor is false. Every tab whose
        /// name contains the product's tab name is hidden, and so are the product's panel and its
        /// items.
        /// </summary>
        internal void SetModifyFlyOutButtonVisibilities(Autodesk.Revit.DB.Document doc)
        {
            // A null document counts as the project environment, so it shows the tabs.
            bool isNotFamilyEditor = doc == null || !doc.IsFamilyDocument;

            //We need to hide our flyoutButtons when we are not in the project environment.

            if (BradeLiaProducts.ApplicationProduct == BradeLiaProducts.BIMPro ||
                BradeLiaProducts.ApplicationProduct == BradeLiaProducts.HangerWorks_Legacy)
            {
                // The match is a substring test, so any tab whose name includes "HangerWorks" or
                // "BIMPro" is affected. Tabs with a null Name are skipped.
                var tabname = BradeLiaProducts.ApplicationProduct == BradeLiaProducts.BIMPro ? "BIMPro" : "HangerWorks";
                ComponentManager.Ribbon.Tabs.Where(ribbonTab => ribbonTab.Name != null && ribbonTab.Name.Contains(tabname))
                    .ToList()
                    .ForEach(ribbonTab => { ribbonTab.IsVisible = isNotFamilyEditor; });
                // Passes the panel that the constructor built for this product. The constructor
                // matched on the product name, while this method compares product objects.
                if (BradeLiaProducts.ApplicationProduct == BradeLiaProducts.BIMPro)
                {
                    SetRibbonPanelVisibility(CustomRibbonPanelBIM, isNotFamilyEditor);
                }
                else
                {
                    SetRibbonPanelVisibility(CustomRibbonPanelHW, isNotFamilyEditor);
                }
            }
        }
        /// <summary>
        /// Gives the panel and each top-level item in its source the same value. In the family
        /// editor they are hidden whatever VisibilityDefault returns. For these panels the
        /// top-level items are row panels and row breaks, not the buttons nested inside the rows.
        /// </summary>
        private void SetRibbonPanelVisibility(RibbonPanel ribbonPanel, bool isNotFamilyEditor)
        {
            ribbonPanel.IsVisible = RibbonBuilder.VisibilityDefault() && isNotFamilyEditor;
            foreach (RibbonItem ribbonItem in ribbonPanel.Source.Items)
            {
                ribbonItem.IsVisible = RibbonBuilder.VisibilityDefault() && isNotFamilyEditor;
            }
        }
        /// <summary>
        /// Builds a panel with a 32-high row holding two large buttons split by a breaking-line
        /// separator, then a row break, then a 16-high row of labels. The labels are added in the
        /// same order as the buttons, so each label sits under its button.
        /// </summary>
        private RibbonPanel createBrateRioCustomPanel()
        {
            const string titleRP = "BRATERIO";
            const string subRP = "ID_BRATERIO_CUSTOMPANEL";

            var source = new RibbonPanelSource
            {
                Title = titleRP,
                IsSlideOutPanelVisible = true
            };
            // The panel starts hidden and stays hidden until SetRibbonPanelVisibility sets
            // IsVisible.
            var ribbonPanel = new RibbonPanel
            {
                Source = source,
                IsVisible = false,
                IsEnabled = true
            };
            // Both rows get their own source object, because items are added to each row's
            // Source.Items, even though the two sources share the same Id.
            var source1 = new RibbonSubPanelSource()
            {
                Description = null,
                Id = subRP,
                Name = null,
                Tag = null,
                UID = null
            };
            var source2 = new RibbonSubPanelSource()
            {
                Description = null,
                Id = subRP,
                Name = null,
                Tag = null,
                UID = null
            };
            // This row is as tall as the 32-pixel icons, and rpRow below it is half that height to
            // hold the single line of labels.
            var pRow = new RibbonRowPanel
            {
                Height = 32,
                IsEnabled = true,
                IsVisible = true,
                Source = source1
            };
            var rpRow = new RibbonRowPanel
            {
                Height = 16,
                IsEnabled = true,
                IsVisible = true,
                Source = source2
            };
            // This one separator instance is added to both the button row and the label row.
            var bSep = new RibbonSeparator
            {
                SeparatorStyle = RibbonSeparatorStyle.BreakingLine
            };
            
            // The embedded bitmap handle is converted at a fixed 32 by 32 size for a large image.
            var icon = EmbeddedResource.RunOfHangers_32.IntPtr;
            var buttonCreate = new RibbonButton
            {
                Name = "Hangers",
                LargeImage = Imaging.CreateBitmapSourceFromHBitmap(icon, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(32, 32)),
                Id = "ID_BRATERIO_CREATEHANGERS",
                AllowInStatusBar = true,
                AllowInToolBar = true,
                GroupLocation = Autodesk.Private.Windows.RibbonItemGroupLocation.None,
                MinHeight = 0.0,
                MinWidth = 0.0,
                Height = 32.0,
                Width = 32.0,
                IsCheckable = true,
                IsEnabled = true,
                IsVisible = true,
                ShowImage = true,
                ShowText = true,
                Size = RibbonItemSize.Large,
                ResizeStyle = RibbonItemResizeStyles.ShowImage
            };
            // The icon variable is reused for the Select button's bitmap.
            icon = EmbeddedResource.Select_32.IntPtr;
            var buttonSelect = new RibbonButton
            {
                Name = "Select",
                LargeImage = Imaging.CreateBitmapSourceFromHBitmap(icon, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(32, 32)),
                Id = "ID_BRATERIO_SELECTHANGERS",
                AllowInStatusBar = true,
                AllowInToolBar = true,
                GroupLocation = Autodesk.Private.Windows.RibbonItemGroupLocation.None,
                MinHeight = 0.0,
                MinWidth = 0.0,
                Height = 32.0,
                Width = 32.0,
                IsCheckable = true,
                IsEnabled = true,
                IsVisible = true,
                ShowImage = true,
                ShowText = true,
                Size = RibbonItemSize.Large,
                ResizeStyle = RibbonItemResizeStyles.ShowImage
            };
            // The order of these adds sets the left-to-right layout: create button, separator,
            // select button.
            pRow.Source.Items.Add(buttonCreate);
            pRow.Source.Items.Add(bSep);
            pRow.Source.Items.Add(buttonSelect);
            ribbonPanel.Source.Items.Add(pRow);
            // The row break starts a new row, so rpRow is placed below pRow.
            ribbonPanel.Source.Items.Add(new RibbonRowBreak());
            var labelCreate = new RibbonLabel { Text = "Run Of\nHangers" };
            var labelSelect = new RibbonLabel { Text = "Select" };
            rpRow.Source.Items.Add(labelCreate);
            rpRow.Source.Items.Add(bSep);
            rpRow.Source.Items.Add(labelSelect);

            ribbonPanel.Source.Items.Add(rpRow);

            // Stored so SetModifyFlyOutButtonVisibilities can reach this panel.
            CustomRibbonPanelHW = ribbonPanel;
            return ribbonPanel;
        }

        /// <summary>
        /// Builds a visible panel with two rows. The first holds Select All Like, Manage Spools and
        /// Item Number with separators between them. After a row break, the second holds Create
        /// Spool and Break Spool, each followed by a separator. Because isDarkTheme is 0, every
        /// isDarkTheme &gt; 0 test picks the light icon.
        /// </summary>
        internal RibbonPanel createCustomFpPanel()
        {
            int isDarkTheme = 0;
            string titleRP = BIMTabName;
            const string subRP = "fabpro_shr";
            // The panel source and both row sources share the Id "fabpro_shr".
            var source = new RibbonPanelSource
            {
                Title = titleRP,
                Id = subRP,
                IsSlideOutPanelVisible = true,
                Description = null,
                DialogLauncher = null,
                UID = null,
                Tag = null,
                Name = null
            };
            var source1 = new RibbonSubPanelSource()
            {
                Description = null,
                Id = subRP,
                Name = null,
                Tag = null,
                UID = null
            };
            var source2 = new RibbonSubPanelSource()
            {
                Description = null,
                Id = subRP,
                Name = null,
                Tag = null,
                UID = null
            };
            // Unlike the HangerWorks panel, this one starts visible.
            var ribbonPanel = new RibbonPanel
            {
                Source = source,
                IsVisible = true,
                IsEnabled = true
            };
            var pRow1 = new RibbonRowPanel
            {
                Height = 32,
                Id = "pRow1",
                IsEnabled = true,
                IsVisible = true,
                Source = source1
            };
            var pRow2 = new RibbonRowPanel
            {
                Height = 32,
                Id = "pRow1",
                IsEnabled = true,
                IsVisible = true,
                Source = source2
            };
            // The same separator instance is reused between every pair of buttons in both rows.
            var bSep = new RibbonSeparator
            {
                SeparatorStyle = RibbonSeparatorStyle.Line
            };
            var icon = isDarkTheme > 0 ? EmbeddedResource.SelectAll_32_Dark.IntPtr : EmbeddedResource.SelectAll_32.IntPtr;
            var text = "Select All\nLike";
            // The display string goes into the buttonName parameter and becomes the button's Name.
            // The fourth argument, empty here, becomes its Text.
            var button = createPanelButton(icon, text, "id_fpselectalllike", string.Empty, BtnSize.Large);
            pRow1.Source.Items.Add(button);
            pRow1.Source.Items.Add(bSep);
            icon = isDarkTheme > 0 ? EmbeddedResource.SpoolManager_32_Dark.IntPtr : EmbeddedResource.SpoolManager_32.IntPtr;
            text = "Manage Spools";
            button = createPanelButton(icon, text, "id_fpmanageSpools", "", BtnSize.Large);
            pRow1.Source.Items.Add(button);
            pRow1.Source.Items.Add(bSep);
            icon = isDarkTheme > 0 ? EmbeddedResource.ItemNumber_32_Dark.IntPtr : EmbeddedResource.ItemNumber_32.IntPtr;
            text = "Item Number";
            button = createPanelButton(icon, text, "id_fpitemNumber", "", BtnSize.Large);
            pRow1.Source.Items.Add(button);
            ribbonPanel.Source.Items.Add(pRow1);
            // Moves pRow2 onto a new row beneath pRow1.
            ribbonPanel.Source.Items.Add(new RibbonRowBreak());
            icon = isDarkTheme > 0 ? EmbeddedResource.CreateSpool_32_Dark.IntPtr : EmbeddedResource.CreateSpool_32.IntPtr;
            text = "Create Spool";
            button = createPanelButton(icon, text, "id_fpcreatespool", "", BtnSize.Large);
            pRow2.Source.Items.Add(button);
            pRow2.Source.Items.Add(bSep);
            icon = isDarkTheme > 0 ? EmbeddedResource.BreakSpool_32_Dark.IntPtr : EmbeddedResource.BreakSpool_32.IntPtr;
            text = "Break Spool";
            button = createPanelButton(icon, text, "id_fpbreakspool", "", BtnSize.Large);
            pRow2.Source.Items.Add(button);
            pRow2.Source.Items.Add(bSep);
            ribbonPanel.Source.Items.Add(pRow2);
            // Stored so SetModifyFlyOutButtonVisibilities can reach this panel.
            CustomRibbonPanelBIM = ribbonPanel;
            return ribbonPanel;
        }

        /// <summary>
        /// Small gives a 16 by 16 Image with Standard size and vertical orientation. Large gives a
        /// 32 by 32 LargeImage with Large size. A buttonSize matching neither case leaves rbBtn
        /// null, and null is returned.
        /// </summary>
        private RibbonButton createPanelButton(IntPtr icon, string buttonName, string id, string text, BtnSize buttonSize)
        {
            RibbonButton rbBtn = null;
            switch (buttonSize)
            {
                case BtnSize.Small:
                    // The bitmap goes to Image, the small-image slot, scaled to 16 by 16.
                    rbBtn = new RibbonButton
                    {
                        Name = buttonName,
                        Image = Imaging.CreateBitmapSourceFromHBitmap(icon, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(16, 16)),
                        Id = id,
                        AllowInStatusBar = true,
                        AllowInToolBar = true,
                        GroupLocation = Autodesk.Private.Windows.RibbonItemGroupLocation.None,
                        MinHeight = 0.0,
                        MinWidth = 0.0,
                        Height = 16.0,
                        Width = 16.0,
                        IsCheckable = true,
                        IsEnabled = true,
                        IsVisible = true,
                        ShowImage = true,
                        ShowText = true,
                        Orientation = System.Windows.Controls.Orientation.Vertical,
                        Text = text,
                        Size = RibbonItemSize.Standard,
                        ResizeStyle = RibbonItemResizeStyles.ShowImage
                    };
                    break;
                case BtnSize.Large:
                    // The bitmap goes to LargeImage scaled to 32 by 32, and Image is left unset.
                    rbBtn = new RibbonButton
                    {
                        Name = buttonName,
                        LargeImage = Imaging.CreateBitmapSourceFromHBitmap(icon, IntPtr.Zero, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromWidthAndHeight(32, 32)),
                        Id = id,
                        AllowInStatusBar = true,
                        AllowInToolBar = true,
                        GroupLocation = Autodesk.Private.Windows.RibbonItemGroupLocation.None,
                        MinHeight = 0.0,
                        MinWidth = 0.0,
                        Height = 32.0,
                        Width = 32.0,
                        IsCheckable = true,
                        IsEnabled = true,
                        IsVisible = true,
                        ShowImage = true,
                        ShowText = true,
                        Text = text,
                        Size = RibbonItemSize.Large,
                        ResizeStyle = RibbonItemResizeStyles.ShowImage
                    };
                    break;
            }
            return rbBtn;
        }


    }
}
