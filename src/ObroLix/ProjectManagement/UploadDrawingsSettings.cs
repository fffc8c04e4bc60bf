/*
 * Drawing upload settings saved to and loaded from an XML file with XmlSerializer. Both directions
 * catch every exception and log it, so a failed load returns null and a failed save leaves no
 * exception for the caller.
 */
using System.Collections.Generic;
using ObroLix.ProjectManagement.Views;
using System.Xml.Serialization;
using System.IO;
using System;
using Autodesk.Revit.UI;
using BradeLia.Logging;
using PriraFen.Controllers_2_5;

namespace ObroLix.ProjectManagement
{
    public class UploadDrawingsSettings
    {
        public string Area { get; set; }
        public string PdfPath { get; set; }
        public bool UseExistingPackages { get; set; }
        public bool UploadFamilyInstanceSubComponents { get; set; }
        public bool UploadFabricationAncillaries { get; set; }
        public bool UploadHangerCuts { get; set; }
        /// <summary>
        /// XmlSerializer writes only public members, so this and the other internal members below
        /// are not persisted and come back at their defaults after a load.
        /// </summary>
        internal bool IgnoreRevisions { get; set; }

        internal Dictionary<string,SpoolView> SelectedSpoolViews { get; set; } = new Dictionary<string, SpoolView>();

        internal List<Job> Jobs;
        internal Job Job { get; set; }
        internal Package Package { get; set; }
        internal Workflow Workflow { get; set; }

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to create the object before
        /// filling the public properties.
        /// </summary>
        public UploadDrawingsSettings()
        {
            SelectedSpoolViews = new Dictionary<string, SpoolView>();
            Jobs = new List<Job>();
        }

        internal static UploadDrawingsSettings DeSerializeFromXml(string filePathName)
        {
            UploadDrawingsSettings settings = null;
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(UploadDrawingsSettings));
                using (TextReader reader = new StreamReader(filePathName))
                {
                    settings = (UploadDrawingsSettings)serializer.Deserialize(reader);
                    reader.Close();
                }
            }
            catch (Exception ex)
            {
                // A missing file or malformed XML ends here, so callers must handle a null result.
                Log.Instance.Error(ex);
            }
            return settings;
        }

        internal void SerializeToXml(string filePathName)
        {
            try
            {
                string directroryPath = Path.GetDirectoryName(filePathName);
                // Creates the target folder first so writing to a new location does not fail.
                if (!Directory.Exists(directroryPath))
                {
                    Directory.CreateDirectory(directroryPath);
                }
                
                XmlSerializer serializer = new XmlSerializer(typeof(UploadDrawingsSettings));
                // StreamWriter replaces any existing file at this path.
                using (TextWriter writer = new StreamWriter(filePathName))
                {
                    serializer.Serialize(writer, this);
                }
            }
            catch (Exception ex)
            {
                Log.Instance.Error(ex);
            }
        }
    }
}
