/*
 * Checks which data components the Revit data retriever reports for each element of a small model,
 * and that data mapper command values show their descriptions. The first test writes the JSON
 * model to a temp file, opens it as a document, puts one pipe into an assembly, builds a parameter
 * data pool over every non-type element, and then asks the retriever about each element in turn.
 * The second test needs no document and only reads the descriptions of two command values.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Net.Extensions.Primitives;
using DataMapper;
using ObroLix.DrawingAndProductivity;
using Xunit;

namespace HangerWorks_Legacy.Tests.BradeLia
{
    public class DataMapperTests
    {
        /// <summary>
        /// One level, two parallel pipes 5 ft apart along X at elevation 10, and one instance each
        /// of an attachment family and a field-point family placed above the first pipe.
        /// </summary>
        private const string model = @"{ ""levels"": [ { ""name"": ""Level 1"", ""elevation"": 0 } ],
  ""curveTypes"": [ { ""name"": ""Standard"", ""kind"": ""pipe"", ""shape"": ""round"" } ],
  ""curves"": [ { ""key"": ""p"", ""kind"": ""pipe"", ""type"": ""Standard"", ""start"": [0, 0, 10], ""end"": [10, 0, 10], ""diameter"": 0.25 },
               { ""key"": ""q"", ""kind"": ""pipe"", ""type"": ""Standard"", ""start"": [0, 5, 10], ""end"": [10, 5, 10], ""diameter"": 0.25 } ],
  ""families"": [ { ""name"": ""FabPro_Attachment"", ""category"": ""OST_GenericModel"", ""symbols"": [ { ""name"": ""A"" } ] },
                  { ""name"": ""FabPro_FieldPoint"", ""category"": ""OST_GenericModel"", ""symbols"": [ { ""name"": ""P"" } ] } ],
  ""instances"": [ { ""key"": ""a"", ""family"": ""FabPro_Attachment"", ""symbol"": ""A"", ""location"": [5, 0, 11] },
                   { ""key"": ""f"", ""family"": ""FabPro_FieldPoint"", ""symbol"": ""P"", ""location"": [5, 0, 12] } ] }";

        /// <summary> The data mapper offers each property of the model for the parts of a spool or hanger that carry it. </summary>
        [Fact]
        public void ElementsStandForThePartsOfASpoolOrHangerTheyAre()
        {
            // A GUID in the file name keeps concurrent runs from writing to the same path.
            string path = Path.Combine(Path.GetTempPath(), "hwl-datamapper-" + System.Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, model);
            Document doc;
            // The temp file is deleted in finally whether or not opening succeeds, so the test
            // relies on the opened document not needing the file afterwards.
            try { doc = new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path); }
            finally { File.Delete(path); }
            var pipes = new FilteredElementCollector(doc).OfCategory(BuiltInCategory.OST_PipeCurves).WhereElementIsNotElementType().ToList();
            AssemblyInstance spool;
            using (var t = new Transaction(doc, "spool"))
            {
                t.Start();
                // Only the first pipe goes into the assembly, so pipes[0] should report
                // AssemblyElements and pipes[1] should not. Creating the assembly changes the
                // document, so it runs inside a transaction.
                spool = AssemblyInstance.Create(doc, new[] { pipes[0].Id }, pipes[0].Category.Id);
                t.Commit();
            }
            // The pool is built after the commit so that it includes the new assembly instance
            // along with the pipes and family instances.
            var pool = new global::ObroLix.HELPERS.Creation.ElementDataPool(doc, global::ObroLix.HELPERS.Creation.ElementDataPool.Include.Parameters,
                new FilteredElementCollector(doc).WhereElementIsNotElementType().ToElements());
            var retriever = new DataComponentRetriever_Revit();
            // The components are turned into an array, so each Assert.Equal below checks their
            // order as well as which ones are present.
            DataComponent[] of(Element e) => retriever.GetItemDataComponents(pool.GetElementDataSet(e)).ToArray();

            Assert.Equal(new[] { DataComponent.Assembly }, of(spool));
            Assert.Equal(new[] { DataComponent.AssemblyElements, DataComponent.SupportedStraights }, of(pipes[0]));
            Assert.Equal(new[] { DataComponent.SupportedStraights }, of(pipes[1]));
            var instances = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
            Assert.Equal(new[] { DataComponent.HangerAttachments }, of(instances.Single(x => x.Symbol.FamilyName == "FabPro_Attachment")));
            Assert.Equal(new[] { DataComponent.FieldPoints }, of(instances.Single(x => x.Symbol.FamilyName == "FabPro_FieldPoint")));
            // A level carries none of the components, so it yields an empty set.
            Assert.Empty(of(new FilteredElementCollector(doc).OfClass(typeof(Level)).FirstElement()));
        }

        /// <summary> Each data mapper command shows its own description. </summary>
        [Fact]
        public void DataMapperCommandsShowTheirOwnDescriptions()
        {
            // The description can differ from the enum name: ManageSpools_Rebuild shows "Manage
            // Spools >> Rebuild".
            Assert.Equal("DIY Spool Sheets", DataMapperCommands.DIYSpoolSheets.GetDescription());
            Assert.Equal("Manage Spools >> Rebuild", DataMapperCommands.ManageSpools_Rebuild.GetDescription());
        }
    }
}
