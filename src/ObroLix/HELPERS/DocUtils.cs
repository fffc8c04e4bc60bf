using System.ComponentModel;
using System.IO;
using BradeLia.Revit.Application;
using BradeLia.XMLSettings;

namespace ObroLix.HELPERS
{
    internal static class DocUtils
    {
        /// <summary>
        /// The XML file of one kind of settings in the add-in's settings folder: the user's file
        /// for an empty model name, else the model's own file (e.g. SpoolMapSettings_Tower.xml).
        /// A model path or a title with its extension names the same file as the bare title.
        /// </summary>
        internal static string GetModelOrUserSettingsPathName(SettingsType settingsType, string modelTitle)
        {
            var description = (DescriptionAttribute)typeof(SettingsType).GetField(settingsType.ToString())
                .GetCustomAttributes(typeof(DescriptionAttribute), false)[0];
            string modelName = string.IsNullOrWhiteSpace(modelTitle) ? string.Empty : Path.GetFileNameWithoutExtension(modelTitle);
            string fileName = modelName.Length == 0 ? description.Description : $"{description.Description}_{modelName}";
            return Path.Combine(RevitRunTime.SettingsFileLocation ?? string.Empty, string.Concat(fileName.Split(Path.GetInvalidFileNameChars())) + ".xml");
        }
    }
}
