using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using BradeLia.Logging;
using ObroLix.HELPERS.Families;

namespace ObroLix.Spools
{
    /// <summary>
    /// A spool map: a sheet of the given title block showing the spools of the chosen services in
    /// a default view and, if asked, a second one, with an optional schedule. Kept as XML per
    /// model, with the last one as the default for new models.
    /// </summary>
    public class SpoolMapSettings
    {
        public string Name { get; set; }
        public List<string> ServiceNames { get; set; } = new List<string>();
        public string TitleblockSymbolName { get; set; }
        public FamilySymbolSize TitleblockSize { get; set; }
        public bool CreateSchedule { get; set; }
        public bool AddSecondView { get; set; }
        public SpoolMapViewSettings DefaultView { get; set; } = new SpoolMapViewSettings();
        public SpoolMapViewSettings SecondView { get; set; } = new SpoolMapViewSettings { ViewType = SpoolMapViewTypeOption.SEIsometric };

        /// <summary> A map needs a name, a service and a title block; what is missing is told to the user. </summary>
        internal bool IsValid()
        {
            string missing = string.IsNullOrWhiteSpace(Name) ? "a name"
                : ServiceNames.Count == 0 ? "at least one service"
                : TitleblockSize == null ? "a title block" : null;
            if (missing != null)
                TaskDialog.Show("Create Spool Map", "Please give the spool map " + missing + ".");
            return missing == null;
        }

        /// <summary> The settings of the file; a title block the model no longer has is dropped. Null when the file can't be read (logged). </summary>
        internal static SpoolMapSettings DeSerializeFromXml(Document doc, string filePathName)
        {
            try
            {
                SpoolMapSettings settings;
                using (TextReader reader = new StreamReader(filePathName))
                    settings = (SpoolMapSettings)new XmlSerializer(typeof(SpoolMapSettings)).Deserialize(reader);
                bool hasTitleblock = new FilteredElementCollector(doc).OfClass(typeof(FamilySymbol)).OfCategory(BuiltInCategory.OST_TitleBlocks)
                    .Cast<FamilySymbol>().Any(x => x.FamilyName + ": " + x.Name == settings.TitleblockSymbolName);
                if (!hasTitleblock)
                {
                    settings.TitleblockSymbolName = null;
                    settings.TitleblockSize = null;
                }
                return settings;
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
                return null;
            }
        }

        /// <summary> Writes the file, making its folder; a failure is logged. </summary>
        internal void SerializeToXml(string filePathName)
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(filePathName));
                using (TextWriter writer = new StreamWriter(filePathName))
                    new XmlSerializer(typeof(SpoolMapSettings)).Serialize(writer, this);
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }
    }

    /// <summary> A view of a spool map: its direction, template, how other elements show, and its tags and dimensions. </summary>
    public class SpoolMapViewSettings
    {
        public SpoolMapViewTypeOption ViewType { get; set; } = SpoolMapViewTypeOption.Plan;
        public bool AddSpoolTags { get; set; }
        public bool ColorCodeView { get; set; }
        public bool ApplyViewTemplate { get; set; }
        public string ViewTemplateName { get; set; }
        public SpoolMapVisibilityOptions SpoolMapVisibilityOption { get; set; } = SpoolMapVisibilityOptions.Halftone;
        public bool LayoutDimensions { get; set; }
        public bool GridToGrid { get; set; }
    }
}
