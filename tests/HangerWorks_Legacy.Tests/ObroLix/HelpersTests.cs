using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using static BradeLia.Data.KeyDefs.BIMPro;
using BradeLia.Revit.Application;
using BradeLia.XMLSettings;
using ObroLix.HELPERS;
using ObroLix.HELPERS.Creation;
using ObroLix.HELPERS.Families;
using BradeLia.Revit.ElementDistillation;
using Xunit;

namespace HangerWorks_Legacy.Tests.ObroLix
{
    public class HelpersTests
    {
        static List<FamilyInstance> instances(Document doc, string family)
            => new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(x => x.Symbol.FamilyName == family).OrderBy(x => ((LocationPoint)x.Location).Point.X).ToList();

        /// <summary> The attachments of runs are told apart by the FP Owner ID they carry: other families and attachments without an owner are left out. </summary>
        [Fact]
        public void AttachmentsAreGroupedByTheirOwner()
        {
            Document doc = Models.Open(Models.Runs);
            List<Pipe> pipes = new FilteredElementCollector(doc).OfClass(typeof(Pipe)).Cast<Pipe>().OrderBy(x => x.Id.IntegerValue).ToList();
            List<FamilyInstance> attachments = instances(doc, "FabPro_Attachment");
            Models.InTransaction(doc, () =>
            {
                attachments[0].get_Parameter(FpOwnerId.GUID).Set(pipes[0].Id.ToString());
                attachments[1].get_Parameter(FpOwnerId.GUID).Set(pipes[1].Id.ToString());
                attachments[2].get_Parameter(FpOwnerId.GUID).Set(pipes[0].Id.ToString());
                instances(doc, "Old_Attachment")[0].LookupParameter("FP Owner ID").Set(pipes[0].Id.ToString());
            });

            Dictionary<string, List<FamilyInstance>> owners = FamilyUtils.GetFamiliesToOwnerMap(doc, "FabPro_Attachment");

            Assert.Equal(new[] { pipes[0].Id.ToString(), pipes[1].Id.ToString() }.OrderBy(x => x), owners.Keys.OrderBy(x => x));
            Assert.Equal(new[] { attachments[0].Id, attachments[2].Id }, owners[pipes[0].Id.ToString()].Select(x => x.Id));
        }

        /// <summary> A key's parameter is the shared one by GUID; families older than the shared parameter give theirs by name. </summary>
        [Fact]
        public void KeyParameterFallsBackToTheFamilyParameterOfTheSameName()
        {
            Document doc = Models.Open(Models.Runs);
            FamilyInstance current = instances(doc, "FabPro_Attachment")[0];
            FamilyInstance old = instances(doc, "Old_Attachment")[0];

            Assert.Equal(FpOwnerId.GUID, FpOwnerId.GetPotentiallyDepricatedFamilyParameter(current).GUID);
            Assert.False(FpOwnerId.GetPotentiallyDepricatedFamilyParameter(old).IsShared);
            Assert.Null(FpJobId.GetPotentiallyDepricatedFamilyParameter(old));
        }

        /// <summary> Parameter values are read as their stored types, and as null when the element lacks the parameter or it holds no value. </summary>
        [Fact]
        public void ParameterValuesAreReadAsTheirStoredType()
        {
            Document doc = Models.Open(Models.Runs);
            Pipe pipe = new FilteredElementCollector(doc).OfClass(typeof(Pipe)).Cast<Pipe>().First(x => x.Diameter == 0.5);

            Assert.Equal(0.125, (double)pipe.GetParameterValue("Insulation Thickness"));
            Assert.Null(pipe.GetParameterValue("No Such Parameter"));
            FamilyInstance attachment = instances(doc, "FabPro_Attachment")[0];
            Assert.Null(attachment.Id.GetParameterValue("FP Attachment ID", doc));
            Models.InTransaction(doc, () => attachment.get_Parameter(FpAttachmentId.GUID).SetParameterValue("H1-1"));
            Assert.Equal("H1-1", attachment.Id.GetParameterValue("FP Attachment ID", doc));
        }

        /// <summary> The walk from a pipe's connector finds the pipe joined to it. </summary>
        [Fact]
        public void WalkFromAPipeFindsThePipeJoinedToIt()
        {
            Document doc = Models.Open(@"{ 'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' } ],
  'curves': [ { 'kind': 'pipe', 'type': 'Standard', 'start': [0, 0, 10], 'end': [10, 0, 10], 'diameter': 0.5 },
              { 'kind': 'pipe', 'type': 'Standard', 'start': [10, 0, 10], 'end': [20, 0, 10], 'diameter': 0.5 } ] }");
            List<Pipe> pipes = new FilteredElementCollector(doc).OfClass(typeof(Pipe)).Cast<Pipe>().OrderBy(x => x.Id.IntegerValue).ToList();
            Connector end = pipes[0].ConnectorManager.Connectors.Cast<Connector>().Single(x => x.IsConnected);
            var visited = new List<ElementId>();

            Assert.Equal(pipes[1].Id, global::ObroLix.ProjectManagement.InventoryUtils.GetNextConnectedElement(end, pipes[0], ref visited)?.Id);
        }

        /// <summary> Each kind of settings has one file for the user and one per model, whatever form the model's name is given in. </summary>
        [Fact]
        public void SettingsFilesAreNamedByKindAndModel()
        {
            string folder = RevitRunTime.SettingsFileLocation;
            RevitRunTime.SettingsFileLocation = Path.Combine(Path.GetTempPath(), "settings");
            try
            {
                Assert.Equal(Path.Combine(Path.GetTempPath(), "settings", "UploadSpoolsSettings.xml"),
                             DocUtils.GetModelOrUserSettingsPathName(SettingsType.UploadDrawingsSettings, string.Empty));
                string byTitle = DocUtils.GetModelOrUserSettingsPathName(SettingsType.SpoolMapSettings, "Tower");
                Assert.Equal(Path.Combine(Path.GetTempPath(), "settings", "SpoolMapSettings_Tower.xml"), byTitle);
                Assert.Equal(byTitle, DocUtils.GetModelOrUserSettingsPathName(SettingsType.SpoolMapSettings, Path.Combine("C:", "Models", "Tower.rvt")));
            }
            finally
            {
                RevitRunTime.SettingsFileLocation = folder;
            }
        }
    }
}
