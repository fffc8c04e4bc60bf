using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace ObroLix.HELPERS
{
    internal static class DrawingUtils
    {
        /// <summary> The document's image type for the image file at path: the one already imported from it, else a new import. </summary>
        internal static ElementType GetImageType(Document doc, string path, bool useRelativePath)
        {
            ImageType existing = new FilteredElementCollector(doc).OfClass(typeof(ImageType)).Cast<ImageType>()
                .FirstOrDefault(x => string.Equals(x.Path, path, StringComparison.OrdinalIgnoreCase));
            return existing ?? ImageType.Create(doc, new ImageTypeOptions(path, useRelativePath, ImageTypeSource.Import));
        }
    }
}
