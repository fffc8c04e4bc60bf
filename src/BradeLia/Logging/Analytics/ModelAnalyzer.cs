using Autodesk.Revit.DB;

namespace BradeLia.Logging.Analytics
{
    public static class ModelAnalyzer
    {
        /// <summary>
        /// Null without a document. Counting the elements walks the whole model, so it is done only
        /// when countElements is set.
        /// </summary>
        public static ModelInfo GetModelInfo(Document doc, bool countElements)
        {
            if (doc == null)
                return null;
            return new ModelInfo
            {
                Title = doc.Title,
                PathName = doc.PathName,
                IsFamilyDocument = doc.IsFamilyDocument,
                IsWorkshared = doc.IsWorkshared,
                ElementCount = countElements ? new FilteredElementCollector(doc).WhereElementIsNotElementType().ToElementIds().Count : (int?)null
            };
        }
    }
}
