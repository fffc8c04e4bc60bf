using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using Autodesk.Revit.DB;
using MelleVik.HELPERS.Reports.Models;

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

        /// <summary>
        /// ProjectSettings.Instance can't finish under Mono (ValidatePluginVersion names FabPro1, whose field is of
        /// a WPF type): the document's settings are put where Instance keeps the settings it has validated. Without
        /// settings given, new ones with seismic off and the default material settings.
        /// </summary>
        internal static ProjectSettings CacheSettings(Document doc, ProjectSettings settings = null)
        {
            if (settings == null)
            {
                settings = (ProjectSettings)FormatterServices.GetUninitializedObject(typeof(ProjectSettings));
                settings.MaterialSettings = new MaterialSpecificationSettings();
            }
            var key = doc.PathName + doc.ProjectInformation.UniqueId;
            var flags = BindingFlags.NonPublic | BindingFlags.Static;
            ((Dictionary<string, ProjectSettings>)typeof(ProjectSettings).GetField("_ProjectSettings", flags).GetValue(null))[key] = settings;
            ((Dictionary<string, bool>)typeof(ProjectSettings).GetField("_ProjectSettingsStored", flags).GetValue(null))[key] = true;
            return settings;
        }
    }
}
