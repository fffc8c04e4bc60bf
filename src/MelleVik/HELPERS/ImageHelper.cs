/*
 * Produces cropped, fixed-size PNG snapshots of Revit elements and measures the non-background
 * area of an image file. ExportTo2DImage turns the document's 3D view toward one of five sides.
 * Inside a transaction that is always rolled back, it hides everything except the requested
 * elements and their nested subcomponents, exports the view to the temp folder, renames the file,
 * then crops and pads it. ExportTo3DImage exports a caller-supplied 3D view unchanged and applies
 * the same naming and post-processing. Both rely on FindImageExtents to find the drawn content
 * against white, so the white application background set during export and the white crop colour
 * must stay in step.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using ImageProcessor;
using ImageProcessor.Imaging;
using BradeLia.Logging;
using MelleVik.Common;
using Color = Autodesk.Revit.DB.Color;
using Rectangle = System.Drawing.Rectangle;

namespace MelleVik.HELPERS
{
    public class ImageHelper
    {
        /// <summary>
        /// Chooses the side of the model that ExportTo2DImage looks at; each value maps to one
        /// direction passed to View3D.OrientTo, and its name becomes part of the output file name,
        /// e.g. Top gives "... - Top View.png".
        /// </summary>
        public enum Image2DView
        {
            Top = 0,
            Front = 1,
            Right = 2,
            Back = 3,
            Left = 4
        }

        /// <summary>
        /// Renders the specified elements from a 2D view and saves to an image file.  Returns the path to the file or empty string if not successful.
        /// </summary>
        /// <param name="document">The document.</param>
        /// <param name="elementIds">The element ids.</param>
        /// <param name="bOnlyShowGenericModels">if set to <c>true</c> [b only show generic models].</param>
        /// <param name="imagePixelWidth">Width of the image pixel.</param>
        /// <param name="imagePixelHeight">Height of the image pixel.</param>
        /// <param name="image2DView">The image2 d view.</param>
        /// <param name="displayStyle">The display style.</param>
        /// <returns></returns>
        public static string ExportTo2DImage(Document document, List<ElementId> elementIds, bool bOnlyShowGenericModels, int imagePixelWidth, int imagePixelHeight, Image2DView image2DView, DisplayStyle displayStyle)
        {
            // A null document or a null or empty id list returns an empty string without logging,
            // the same result the method gives for every later failure.
            if (document == null || (elementIds == null || elementIds.Count == 0))
                return string.Empty;

            string rn;
            string imagePath;
            try
            {
                // A random name with a .png extension in the temp folder, e.g. "ab12cd34.png";
                // Revit writes its own suffixed file beside it, so this path only serves as the
                // base for the names derived after export.
                rn = Path.ChangeExtension(Path.GetRandomFileName(), "png");
                imagePath = Path.Combine(Path.GetTempPath(), rn);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return string.Empty;
            }

            // The export is drawn from this view; when it cannot be obtained the failure is logged
            // and nothing is exported.
            View3D view3D = ViewHelper.GetView3D(document);
            if (view3D == null)
            {
                Log.Instance.Error("Call to get the system view failed.  Cannot export 2D image.");
                return string.Empty;
            }

            using (var tran = new Transaction(document))
            {
                // A white background makes the empty part of the exported image match the colour
                // FindImageExtents treats as background; the previous colour is restored in
                // finally.
                Color newBackgroundColor = new Color(255, 255, 255);
                Color oldBackgroundColor = document.Application.BackgroundColor;
                document.Application.BackgroundColor = newBackgroundColor;

                try
                {
                    // Every view change below (orientation, display style, hidden categories and
                    // elements) happens inside this transaction and is undone by the rollback in
                    // finally, which also runs when the method returns from inside try.
                    tran.Start("BRATERIO HangerWorks - Export Image 2D");

                    IList<ElementId> viewAndSheetExCat = new List<ElementId>();
                    List<ElementId> viewExCat = new List<ElementId>();

                    // if any subcomponents found, then explicitly add their elementIds
                    //  explicitly add everything since we are using render region in the view (rather than cropped region)
                    foreach (ElementId eid in elementIds)
                    {
                        // Only family instances are searched for subcomponents; any other element
                        // is kept exactly as given.
                        var fi = document.GetElement(eid) as FamilyInstance;
                        if (fi == null)
                            continue;

                        foreach (ElementId subEid in fi.GetSubComponentIds())
                        {
                            FamilyHelper.RecursivelyAddSubComponents(document, subEid, viewExCat);
                        }
                    }
                    // Appends the nested subcomponents to the caller's list, so the list passed in
                    // grows. This must happen before the hide query below, or the subcomponents
                    // would count as not requested and be hidden.
                    elementIds.AddRange(viewExCat);

                    switch (image2DView)
                    {
                        // Top looks straight down along -Z, Front along +Y, Back along -Y, Right
                        // along -X and Left along +X. A value outside the enum leaves the view's
                        // current orientation.
                        case Image2DView.Top:
                            view3D.OrientTo(-XYZ.BasisZ);
                            break;
                        case Image2DView.Front:
                            view3D.OrientTo(XYZ.BasisY);
                            break;
                        case Image2DView.Right:
                            view3D.OrientTo(-XYZ.BasisX);
                            break;
                        case Image2DView.Back:
                            view3D.OrientTo(-XYZ.BasisY);
                            break;
                        case Image2DView.Left:
                            view3D.OrientTo(XYZ.BasisX);
                            break;
                    }

                    view3D.DisplayStyle = displayStyle;
                    if (bOnlyShowGenericModels)
                    {
                        foreach (Autodesk.Revit.DB.Category category in document.Settings.Categories)
                        {
                            // The test compares the category's display name: every other category
                            // is hidden and Generic Models is explicitly shown, wherever the view
                            // permits the change.
                            bool bHide = (category.Name != "Generic Models");
                            if (view3D.CanCategoryBeHidden(category.Id))
                            {
                                view3D.SetCategoryHidden(category.Id, bHide);
                            }
                        }
                    }

                    // hide elements not needed for export (we are using render region, not crop)
                    //  these will pass to our export options later
                    var toHide = from e in document.GetElementsForView(view3D.Id, true)
                                 where !elementIds.Contains(e.Id)
                                 select e;

                    // Collects the ids that HideElements receives in one call; elements already
                    // hidden or not hideable in this view are left out.
                    var hideIDs = new List<ElementId>();
                    foreach (Element el in toHide)
                    {
                        if (el.CanBeHidden(view3D) && !el.IsHidden(view3D))
                        {
                            hideIDs.Add(el.Id);
                        }
                    }

                    // explicitly hide elements that we do not wish to export
                    if (hideIDs.Any())
                    {
                        // HideElements is only called with a non-empty list.
                        view3D.HideElements(hideIDs);
                    }

                    viewAndSheetExCat.Add(view3D.Id);
                    // PixelSize sets only the exported width; the final size comes from the
                    // pad-resize after cropping. ViewName is a fixed value, while the written file
                    // name is built from the view's own Name.
                    ImageExportOptions exportOptions = new ImageExportOptions
                    {
                        FilePath = imagePath,
                        FitDirection = FitDirectionType.Horizontal,
                        HLRandWFViewsFileType = ImageFileType.PNG,
                        ImageResolution = ImageResolution.DPI_600,
                        PixelSize = imagePixelWidth,
                        ShadowViewsFileType = ImageFileType.PNG,
                        ShouldCreateWebSite = false,  // do not export html
                        ZoomType = ZoomFitType.FitToPage,
                        ViewName = "tmp"
                    };

                    if (viewAndSheetExCat.Count > 0)
                    {
                        exportOptions.SetViewsAndSheets(viewAndSheetExCat);
                        exportOptions.ExportRange = ExportRange.SetOfViews;
                    }
                    else
                    {
                        exportOptions.ExportRange = ExportRange.VisibleRegionOfCurrentView;
                    }

                    // Regenerating first lets the export reflect the new orientation, display
                    // style and hidden elements.
                    document.Regenerate();
                    document.ExportImage(exportOptions);

                    // Revit inserts " - 3D View - <view name>" before the extension, e.g.
                    // "ab12cd34.png" becomes "ab12cd34 - 3D View - MyView.png" for a view named
                    // MyView.
                    string suffix = string.Format(" - 3D View - {0}.png", view3D.Name);
                    var newImagePath = imagePath.Replace(".png", suffix);

                    // The final name uses the enum name, e.g. "ab12cd34 - Front View.png"; the
                    // Revit file is copied there and then deleted, leaving one file.
                    suffix = string.Format(" - {0} View.png", image2DView);
                    imagePath = imagePath.Replace(".png", suffix);

                    // as of Revit 2018.9, the image file is now named by the view/sheet name and not "Image.png"
                    File.Copy(newImagePath, imagePath);
                    File.Delete(newImagePath);

                    // find the extents (crop out white space)
                    Rectangle cropRectangle = FindImageExtents(imagePath);

                    // now replace new image with crop (do before we resize)
                    using (ImageFactory imgFactory = new ImageFactory(false))
                    {
                        // Crops to the content rectangle first, then fits it into imagePixelWidth
                        // by imagePixelHeight without distortion, centring it and filling the
                        // padding with white, overwriting the same file.
                        imgFactory.Load(imagePath).Crop(cropRectangle)
                        .Resize(new ResizeLayer(new System.Drawing.Size(imagePixelWidth, imagePixelHeight), ResizeMode.Pad, AnchorPosition.Center))
                        .BackgroundColor(System.Drawing.Color.White).Save(imagePath);
                    }

                    return imagePath;
                }
                catch (Exception ex)
                {
                    // Any Revit, file or image failure is logged, then the method falls through to
                    // return an empty string after the rollback.
                    Log.Instance.Error(ex);
                }
                finally
                {
                    tran.RollBack();
                    document.Application.BackgroundColor = oldBackgroundColor;
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Exports the given view without changing its orientation or visibility and without a
        /// transaction. Unlike ExportTo2DImage, exceptions from export, renaming or image
        /// processing are not caught here and reach the caller. The result is named "&lt;random&gt;
        /// - 3D View.png".
        /// </summary>
        public static string ExportTo3DImage(Document document, View3D view3D, List<ElementId> elementIds, bool bOnlyShowGenericModels, int imagePixelWidth, int imagePixelHeight, DisplayStyle displayStyle)
        {
            string rn;
            string imagePath;
            try
            {
                rn = Path.ChangeExtension(Path.GetRandomFileName(), "png");
                imagePath = Path.Combine(Path.GetTempPath(), rn);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return string.Empty;
            }

            if (view3D == null)
            {
                Log.Instance.Error("Call to get the system view failed.  Cannot export 3D image.");
                return string.Empty;
            }

            IList<ElementId> viewAndSheetExCat = new List<ElementId>();
            viewAndSheetExCat.Add(view3D.Id);

            ImageExportOptions exportOptions = new ImageExportOptions
                {
                    FilePath = imagePath,
                    FitDirection = FitDirectionType.Horizontal,
                    HLRandWFViewsFileType = ImageFileType.PNG,
                    ImageResolution = ImageResolution.DPI_600,
                    PixelSize = imagePixelWidth,
                    ShadowViewsFileType = ImageFileType.PNG,
                    ShouldCreateWebSite = false,  // do not export html
                    ZoomType = ZoomFitType.FitToPage,
                    ViewName = "tmp"
                };

            if (viewAndSheetExCat.Count > 0)
            {
                exportOptions.SetViewsAndSheets(viewAndSheetExCat);
                exportOptions.ExportRange = ExportRange.SetOfViews;
            }
            else
            {
                exportOptions.ExportRange = ExportRange.VisibleRegionOfCurrentView;
            }

            document.ExportImage(exportOptions);

            string suffix = string.Format(" - 3D View - {0}.png", view3D.Name);
            var newImagePath = imagePath.Replace(".png", suffix);

            // The Revit-named file is moved rather than copied, so only the renamed file remains;
            // the label is the fixed " - 3D View" instead of a side name.
            suffix = " - 3D View.png";
            imagePath = imagePath.Replace(".png", suffix);

            // as of Revit 2018.9, the image file is now named by the view/sheet name and not "Image.png"
            File.Move(newImagePath, imagePath);

            // find the extents (crop out white space)
            Rectangle cropRectangle = FindImageExtents(imagePath);

            // now replace new image with crop (do before we resize)
            using (ImageFactory imgFactory = new ImageFactory(false))
            {
                // Same crop, pad-resize and white fill as the 2D export, overwriting the renamed
                // file.
                imgFactory.Load(imagePath).Crop(cropRectangle)
                .Resize(new ResizeLayer(new System.Drawing.Size(imagePixelWidth, imagePixelHeight), ResizeMode.Pad, AnchorPosition.Center))
                .BackgroundColor(System.Drawing.Color.White).Save(imagePath);
            }

            return imagePath;
        }

        /// <summary>
        /// Finds the image extents.
        /// </summary>
        /// <param name="imageFilePath">The image file path.</param>
        /// <returns></returns>
        public static Rectangle FindImageExtents(string imageFilePath)
        {
            // White matches the background the exporters set, so this is the overload both of them
            // use.
            return FindImageExtents(imageFilePath, System.Drawing.Color.White);
        }

        /// <summary>
        /// Finds the image extents.
        /// </summary>
        /// <param name="imageFilePath">The image file path.</param>
        /// <param name="backgroundColor">The background color.</param>
        /// <returns></returns>
        public static Rectangle FindImageExtents(string imageFilePath, System.Drawing.Color backgroundColor)
        {
            // A missing file yields an empty rectangle (0, 0, 0, 0).
            if (!File.Exists(imageFilePath))
                return new Rectangle();

            // Only every fourth row and column is sampled, which speeds the scan but can put a
            // found edge up to three pixels inside the true content; the margins added below
            // compensate.
            int nStep = 4;
            // An image that is not a Bitmap makes the cast null and yields an empty rectangle.
            // Disposing the bitmap releases the file, which the callers then overwrite.
            using (System.Drawing.Bitmap bm = System.Drawing.Image.FromFile(imageFilePath) as System.Drawing.Bitmap)
            {
                if (bm != null && bm.Height > 0 && bm.Width > 0)
                {
                    // Scans columns left to right, each one top to bottom, stopping at the first
                    // sampled pixel whose ARGB differs from the background; r1 stays 0 when
                    // nothing differs.
                    int r1 = 0;  // left
                    for (int x = 0; x < bm.Width; x += nStep)
                    {
                        for (int y = 0; y < bm.Height; y += nStep)
                        {
                            var pixel = bm.GetPixel(x, y);
                            if(backgroundColor.A != pixel.A ||
                               backgroundColor.R != pixel.R ||
                               backgroundColor.G != pixel.G || 
                               backgroundColor.B != pixel.B)
                            {
                                r1 = x;
                                break;
                            }
                        }
                        if (r1 > 0)
                            break;
                    }

                    // The same scan starting from the right; r2 stays at the last column when no
                    // pixel differs.
                    int r2 = bm.Width - 1;  // right
                    for (int x = bm.Width - 1; x >= 0; x -= nStep)
                    {
                        for (int y = 0; y < bm.Height; y += nStep)
                        {
                            var pixel = bm.GetPixel(x, y);
                            if(backgroundColor.A != pixel.A ||
                               backgroundColor.R != pixel.R ||
                               backgroundColor.G != pixel.G || 
                               backgroundColor.B != pixel.B)
                            {
                                r2 = x;
                                break;
                            }
                        }

                        if (r2 < bm.Width - 1)
                            break;
                    }

                    // Rows are scanned top-down for the top edge here, and bottom-up below for c2,
                    // with the same defaults.
                    int c1 = 0;  // top
                    for (int y = 0; y < bm.Height; y += nStep)
                    {
                        for (int x = 0; x < bm.Width; x += nStep)
                        {
                            var pixel = bm.GetPixel(x, y);
                            if(backgroundColor.A != pixel.A ||
                               backgroundColor.R != pixel.R ||
                               backgroundColor.G != pixel.G || 
                               backgroundColor.B != pixel.B)
                            {
                                c1 = y;
                                break;
                            }
                        }

                        if (c1 > 0)
                            break;
                    }

                    int c2 = bm.Height - 1;  // bottom
                    for (int y = bm.Height - 1; y >= 0; y -= nStep)
                    {
                        for (int x = 0; x < bm.Width; x += nStep)
                        {
                            var pixel = bm.GetPixel(x, y);
                            if(backgroundColor.A != pixel.A ||
                               backgroundColor.R != pixel.R ||
                               backgroundColor.G != pixel.G || 
                               backgroundColor.B != pixel.B)
                            {
                                c2 = y;
                                break;
                            }
                        }
                        if (c2 < bm.Height - 1)
                            break;
                    }

                    // The origin is pulled back one sampling step from the found edge and clamped
                    // at 0.
                    int x0 = r1 - nStep; if (r1 < 0) x0 = 0;
                    int y0 = c1 - nStep; if (c1 < 0) y0 = 0;
                    if (x0 < 0)
                        x0 = 0;
                    if (y0 < 0)
                        y0 = 0;

                    // The width and height reach one step past each far edge and are clipped to
                    // the bitmap. Example: a 100x80 image with r1=20, r2=79, c1=12, c2=60 gives
                    // x0=16, y0=8, width 79-16+8=71 (cap 84) and height 60-8+8=60 (cap 72), so
                    // Rectangle(16, 8, 71, 60).
                    int width = r2 - x0 + 2 * nStep;
                    if (width > bm.Width - x0) width = bm.Width - x0;

                    int height = c2 - y0 + 2 * nStep;
                    if (height > bm.Height - y0) height = bm.Height - y0;

                    // A readable bitmap never yields a zero or negative size, so the crop always
                    // keeps at least one pixel.
                    if (width <= 0) width = 1;
                    if (height <= 0) height = 1;

                    return new Rectangle(x0, y0, width, height);
                }
            }

            // Reached when the file does not load as a Bitmap or the bitmap has no pixels.
            return new Rectangle();
        }
    }
}
