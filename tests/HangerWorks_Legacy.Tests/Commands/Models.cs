using System.IO;
using Autodesk.Revit.DB;

namespace HangerWorks_Legacy.Tests.Commands
{
    /// <summary>
    /// Opens a model file of the Revit stand-in written inline (single quotes for double quotes).
    /// </summary>
    static class Models
    {
        internal static Document Open(string json)
        {
            var path = Path.GetTempFileName();
            File.WriteAllText(path, json.Replace('\'', '"'));
            return new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
        }
    }
}
