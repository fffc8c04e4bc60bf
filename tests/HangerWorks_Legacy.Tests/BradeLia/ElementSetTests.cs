/*
 * The test builds a small model from JSON and opens it as a Document. It sets the FP Owner ID of
 * the point, attachment and other instances inside a transaction. It then checks which instances
 * HangerSetFactory puts in each hanger's set and the names RenumberSequentially gives. The test
 * assumes the collector returns the instances in the order the JSON lists them.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Net.Extensions.System_Classes;
using BradeLia.Revit.ElementSets;
using Xunit;

namespace HangerWorks_Legacy.Tests.BradeLia
{
    public class ElementSetTests
    {
        private static Document open()
        {
            // The JSON is written with single quotes so it fits in a verbatim string, and they are
            // turned into double quotes before it is saved. FP Owner ID starts empty on every
            // instance that is not a hanger.
            string model = @"{ 'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'families': [
    { 'name': 'Hanger', 'category': 'OST_FabricationHangerInSystem', 'symbols': [ { 'name': 'Clevis' } ] },
    { 'name': 'FabPro_FieldPoint', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'BIMPro', 'instanceParameters': { 'FP Owner ID': '' } } ] },
    { 'name': 'FabPro_Attachment', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'Default', 'instanceParameters': { 'FP Owner ID': '' } } ] },
    { 'name': 'Other', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'Default', 'instanceParameters': { 'FP Owner ID': '' } } ] } ],
  'instances': [
    { 'key': 'h1', 'family': 'Hanger', 'symbol': 'Clevis', 'location': [0, 0, 10] },
    { 'key': 'h2', 'family': 'Hanger', 'symbol': 'Clevis', 'location': [5, 0, 10] },
    { 'key': 'p1', 'family': 'FabPro_FieldPoint', 'symbol': 'BIMPro', 'location': [0, 0, 0] },
    { 'key': 'p2', 'family': 'FabPro_FieldPoint', 'symbol': 'BIMPro', 'location': [0, 1, 0] },
    { 'key': 'a1', 'family': 'FabPro_Attachment', 'symbol': 'Default', 'location': [5, 0, 11] },
    { 'key': 'o1', 'family': 'Other', 'symbol': 'Default', 'location': [0, 0, 11] } ] }".Replace('\'', '"');
            string path = Path.Combine(Path.GetTempPath(), "hwl-sets-" + System.Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, model);
            // The temporary file is deleted as soon as the open returns or throws, so the Document
            // must already hold what it needs from the file by then.
            try { return new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path); }
            finally { File.Delete(path); }
        }

        /// <summary>
        /// Re-Number: each hanger's set holds the points and attachments whose FP Owner ID names it (a
        /// point's may name several); hangers are numbered from the start number, their points and
        /// attachments after their hanger's new name.
        /// </summary>
        [Fact]
        public void HangerSetsTakeWhatNamesTheirHangerAndAreNumberedInOrder()
        {
            Document doc = open();
            List<FamilyInstance> all = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
            FamilyInstance h1 = all[0], h2 = all[1], p1 = all[2], p2 = all[3], a1 = all[4], o1 = all[5];
            // Setting parameters needs a started transaction; the values are committed before the
            // sets are built.
            using (var transaction = new Transaction(doc, "owners"))
            {
                transaction.Start();
                p1.LookupParameter("FP Owner ID").Set(h1.Id.IntegerValue.ToString());
                // p2 names h1 and also 99999, an id no element here has. It is still expected in
                // h1's set, so any one matching id in the comma-separated list is enough.
                p2.LookupParameter("FP Owner ID").Set($"{h1.Id.IntegerValue}, 99999");
                a1.LookupParameter("FP Owner ID").Set(h2.Id.IntegerValue.ToString());
                // o1 names h1 but belongs to neither the field-point family nor the attachment
                // family. The asserts below leave it out of both of h1's lists.
                o1.LookupParameter("FP Owner ID").Set(h1.Id.IntegerValue.ToString());
                transaction.Commit();
            }

            // The asserts take sets[0] and sets[1] to follow the order of the hangers passed in,
            // h1 then h2.
            List<HangerSet> sets = new HangerSetFactory(new Element[] { h1, h2 }, doc.ActiveView).GetHangerSets();
            Assert.Equal(new[] { p1.Id, p2.Id }, sets[0].Points.Select(x => x.Id));
            Assert.Empty(sets[0].Attachments);
            Assert.Equal(new[] { a1.Id }, sets[1].Attachments.Select(x => x.Id));

            var names = new Dictionary<ElementId, string>();
            // With prefix "A " and start 5, h1 becomes "A 5" and h2 becomes "A 6". Each returned
            // pair carries the set (Item1) and the name it was given (Item2).
            var numbered = sets.RenumberSequentially((x, y) => names[x.Hanger.Id] = y, "A ", startingNumber: 5);
            foreach (var set in numbered)
                set.Item1.Points.Concat(set.Item1.Attachments).RenumberSequentially((x, y) => names[x.Id] = y, set.Item2, suffix: ".");
            Assert.Equal(new[] { "A 5", "A 6", "A 5.1", "A 5.2", "A 6.1" }, new[] { h1, h2, p1, p2, a1 }.Select(x => names[x.Id]));
        }
    }
}
