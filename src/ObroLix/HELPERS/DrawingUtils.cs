using System;
using System.Linq;
using Autodesk.Revit.DB;

namespace ObroLix.HELPERS
{
    /// <summary> Images for drawings (sheets). </summary>
    public static class DrawingUtils
    {
        /// <summary>
        /// The image type of the file at path: the model's one of that file, else one imported
        /// now (kept with a path relative to the model when useRelativePath). Needs an open
        /// transaction when it imports.
        /// </summary>
        public static ElementType GetImageType(Document doc, string path, bool useRelativePath)
        {
            ImageType existing = new FilteredElementCollector(doc).OfClass(typeof(ImageType)).Cast<ImageType>()
                .FirstOrDefault(x => string.Equals(x.Path, path, StringComparison.OrdinalIgnoreCase));
            return existing ?? ImageType.Create(doc, new ImageTypeOptions(path, useRelativePath, ImageTypeSource.Import));
        }
    }
}
