/*
 * Holds model texts shared by the ObroLix tests and opens any such text as a Revit Document. Open
 * rewrites the text into JSON, replacing its GUID tokens with the GUIDs of the BIMPro key
 * definitions. It then writes the result to a temporary file, opens that file and deletes it.
 * InTransaction wraps model edits, such as setting parameters or creating assemblies, in a
 * committed transaction.
 */
using System;
using System.IO;
using System.Reflection;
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

        /// <summary> Points of the field point family on the level, with their FP parameters (by GUID, written #FP name#). </summary>
        internal const string Points = @"{
  'title': 'Points',
  'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'families': [
    { 'name': 'FabPro_FieldPoint', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'BIMPro',
        'instanceParameters': {
          'FP Point Name': { 'value': '', 'guid': '#FP Point Name#' }, 'FP Point Description': { 'value': '', 'guid': '#FP Point Description#' },
          'FP Point Type': { 'value': '', 'guid': '#FP Point Type#' }, 'FP Status': { 'value': '', 'guid': '#FP Status#' },
          'FP Owner ID': { 'value': '', 'guid': '#FP Owner ID#' }, 'FP Point ID': { 'value': '', 'guid': '#FP Point ID#' } } } ] } ],
  'instances': [
    { 'key': 'p1', 'family': 'FabPro_FieldPoint', 'symbol': 'BIMPro', 'location': [1, 2, 3],
      'parameters': { 'FP Point Name': { 'value': 'L1', 'guid': '#FP Point Name#' }, 'FP Point Description': { 'value': 'Corner', 'guid': '#FP Point Description#' }, 'FP Point Type': { 'value': 'Layout', 'guid': '#FP Point Type#' }, 'FP Status': { 'value': 'Stake Out', 'guid': '#FP Status#' } } },
    { 'key': 'p2', 'family': 'FabPro_FieldPoint', 'symbol': 'BIMPro', 'location': [10, 0, 0],
      'parameters': { 'FP Point Name': { 'value': 'H1', 'guid': '#FP Point Name#' }, 'FP Point Type': { 'value': 'Hanger', 'guid': '#FP Point Type#' } } } ]
}";

        /// <summary> Six pipes: four of the chilled water system (CHW), two of the hot water system (HW). </summary>
        internal const string Spools = @"{
  'title': 'Spools',
  'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'systemTypes': [ { 'name': 'Chilled Water', 'abbreviation': 'CHW', 'classification': 'SupplyHydronic' },
                   { 'name': 'Hot Water', 'abbreviation': 'HW', 'classification': 'SupplyHydronic' } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' } ],
  'curves': [
    { 'key': 'c1', 'kind': 'pipe', 'type': 'Standard', 'system': 'Chilled Water', 'start': [0, 0, 10], 'end': [10, 0, 10], 'diameter': 0.5 },
    { 'key': 'c2', 'kind': 'pipe', 'type': 'Standard', 'system': 'Chilled Water', 'start': [0, 2, 10], 'end': [10, 2, 10], 'diameter': 0.5 },
    { 'key': 'c3', 'kind': 'pipe', 'type': 'Standard', 'system': 'Chilled Water', 'start': [0, 4, 10], 'end': [10, 4, 10], 'diameter': 0.5 },
    { 'key': 'c4', 'kind': 'pipe', 'type': 'Standard', 'system': 'Chilled Water', 'start': [0, 6, 10], 'end': [10, 6, 10], 'diameter': 0.5 },
    { 'key': 'h1', 'kind': 'pipe', 'type': 'Standard', 'system': 'Hot Water', 'start': [0, 8, 10], 'end': [10, 8, 10], 'diameter': 0.5 },
    { 'key': 'h2', 'kind': 'pipe', 'type': 'Standard', 'system': 'Hot Water', 'start': [0, 9, 10], 'end': [10, 9, 10], 'diameter': 0.5 } ]
}";

        /// <summary>
        /// The text uses single quotes and #name# tokens. The document that comes back no longer
        /// has its file on disk.
        /// </summary>
        internal static Document Open(string json)
        {
            // A GUID in the file name keeps tests that open models at the same time from writing
            // over one another's files.
            string path = Path.Combine(Path.GetTempPath(), "obrolix-" + Guid.NewGuid().ToString("N") + ".json");
            // Every single quote becomes a double quote, so the verbatim texts need no doubled
            // quotes, but no value in them can hold an apostrophe. The #OWNER# and #ATTACHMENT#
            // tokens become the FP Owner ID and FP Attachment ID key GUIDs.
            json = json.Replace('\'', '"')
                .Replace("#OWNER#", FpOwnerId.GUID.ToString())
                .Replace("#ATTACHMENT#", FpAttachmentId.GUID.ToString());
            // Every public static BIMPro field that holds a KeyDefinition replaces the token made
            // of its PropertyName between # signs with its GUID. Tokens that no key matches stay
            // in the text as written.
            foreach (FieldInfo field in typeof(global::BradeLia.Data.KeyDefs.BIMPro).GetFields(BindingFlags.Public | BindingFlags.Static))
                if (field.GetValue(null) is global::BradeLia.Data.KeyDefinition key)
                    json = json.Replace("#" + key.PropertyName + "#", key.GUID.ToString());
            File.WriteAllText(path, json);
            // The finally block deletes the temporary file whether opening succeeds or throws.
            try
            {
                // Each call creates a new Application to open the file.
                return new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        /// <summary>
        /// Runs the action between Start and Commit of a transaction named "test", because Revit
        /// allows model changes only inside an open transaction. If the action throws, Commit is
        /// skipped and the exception reaches the test.
        /// </summary>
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
