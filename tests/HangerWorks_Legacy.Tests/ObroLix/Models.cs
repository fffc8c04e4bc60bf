using System;
using System.IO;
using Autodesk.Revit.DB;
using static BradeLia.Data.KeyDefs.BIMPro;

namespace HangerWorks_Legacy.Tests.ObroLix
{
    /// <summary> Opens small models of the Revit stand-in's model file format for the ObroLix tests. </summary>
    static class Models
    {
        /// <summary> A model of one level, the two pipes and the families the add-in places on runs (points and attachments, with their FP parameters). </summary>
        internal const string Runs = @"{
  'title': 'Runs',
  'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' } ],
  'curves': [
    { 'key': 'pipe1', 'kind': 'pipe', 'type': 'Standard', 'start': [0, 0, 10], 'end': [20, 0, 10], 'diameter': 0.5,
      'parameters': { 'Insulation Thickness': 0.125 } },
    { 'key': 'pipe2', 'kind': 'pipe', 'type': 'Standard', 'start': [0, 3, 12], 'end': [20, 3, 12], 'diameter': 1.0 },
    { 'key': 'riser', 'kind': 'pipe', 'type': 'Standard', 'start': [0, 6, 10], 'end': [10, 6, 12], 'diameter': 0.25 } ],
  'families': [
    { 'name': 'FabPro_Attachment', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'Default',
        'instanceParameters': { 'FP Owner ID': { 'value': '', 'guid': '#OWNER#' }, 'FP Attachment ID': { 'value': '', 'guid': '#ATTACHMENT#' } } } ] },
    { 'name': 'Old_Attachment', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'Default',
        'instanceParameters': { 'FP Owner ID': '' } } ] } ],
  'instances': [
    { 'key': 'a1', 'family': 'FabPro_Attachment', 'symbol': 'Default', 'location': [5, 0, 11] },
    { 'key': 'a2', 'family': 'FabPro_Attachment', 'symbol': 'Default', 'location': [15, 0, 11] },
    { 'key': 'a3', 'family': 'FabPro_Attachment', 'symbol': 'Default', 'location': [9, 3, 13] },
    { 'key': 'old', 'family': 'Old_Attachment', 'symbol': 'Default', 'location': [1, 0, 11] } ]
}";

        internal static Document Open(string json)
        {
            string path = Path.Combine(Path.GetTempPath(), "obrolix-" + Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, json.Replace('\'', '"')
                .Replace("#OWNER#", FpOwnerId.GUID.ToString())
                .Replace("#ATTACHMENT#", FpAttachmentId.GUID.ToString()));
            try
            {
                return new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        internal static void InTransaction(Document doc, Action action)
        {
            using (var transaction = new Transaction(doc, "test"))
            {
                transaction.Start();
                action();
                transaction.Commit();
            }
        }
    }
}
