// Stand-in for the host's API (Revit): export options; an image export writes blank images (Document.ExportImage), the other exports write nothing.
using System.Collections.Generic;

namespace Autodesk.Revit.DB
{
    public enum ExportRange { CurrentView, VisibleRegionOfCurrentView, SetOfViews }
    public enum ImageResolution { DPI_72, DPI_150, DPI_300, DPI_600 }
    public enum ImageFileType { BMP, JPEGLossless, JPEGMedium, JPEGSmart, PNG, TARGA, TIFF }
    public enum FitDirectionType { Horizontal, Vertical }
    public enum ZoomFitType { FitToPage, Zoom }

    public class ImageExportOptions : APIObject
    {
        readonly List<ElementId> views = new List<ElementId>();
        public ExportRange ExportRange { get; set; } = ExportRange.CurrentView;
        public string FilePath { get; set; } = "";
        public ImageFileType HLRandWFViewsFileType { get; set; } = ImageFileType.PNG;
        public ImageFileType ShadowViewsFileType { get; set; } = ImageFileType.PNG;
        public ImageResolution ImageResolution { get; set; } = ImageResolution.DPI_150;
        public FitDirectionType FitDirection { get; set; }
        public ZoomFitType ZoomType { get; set; }
        public int PixelSize { get; set; } = 512;
        public int Zoom { get; set; } = 50;
        public string ViewName { get; set; } = "";
        public bool ShouldCreateWebSite { get; set; }
        public void SetViewsAndSheets(IList<ElementId> ids) { views.Clear(); views.AddRange(ids); }
        public IList<ElementId> GetViewsAndSheets() => views.ToArray();
        public static string GetFileName(Document doc, ElementId viewId) => doc.Title + " - " + (doc.GetElement(viewId)?.Name ?? viewId.ToString());
    }
    /// <summary>
    /// The document and the name are ignored and a fresh default object is returned; Revit reads
    /// the named export setup from the document.
    /// </summary>
    public class DWGExportOptions : APIObject { public bool MergedViews { get; set; } public static DWGExportOptions GetPredefinedOptions(Document doc, string name) => new DWGExportOptions(); }
    public class DXFExportOptions : APIObject { public bool MergedViews { get; set; } }
    /// <summary>
    /// The option is discarded in this stub, while Revit keeps each name and value pair and passes
    /// them to the IFC exporter.
    /// </summary>
    public class IFCExportOptions : APIObject { public ElementId FilterViewId { get; set; } = ElementId.InvalidElementId; public void AddOption(string name, string value) { } }
}
