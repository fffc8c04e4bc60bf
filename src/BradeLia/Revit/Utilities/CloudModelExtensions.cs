using System;
using Autodesk.Revit.DB;

namespace BradeLia.Revit.Utilities
{
    public static class CloudModelExtensions
    {
        /// <summary>
        /// True for a model kept in the cloud (BIM 360 / Autodesk Docs), whose PathName is a URL-like
        /// "BIM 360://project/model.rvt" rather than a file path.
        /// </summary>
        public static bool IsBIM360Model(this Document document)
        {
            string path = document?.PathName ?? string.Empty;
            return path.StartsWith("BIM 360://", StringComparison.OrdinalIgnoreCase)
                || path.StartsWith("Autodesk Docs://", StringComparison.OrdinalIgnoreCase);
        }
    }
}
