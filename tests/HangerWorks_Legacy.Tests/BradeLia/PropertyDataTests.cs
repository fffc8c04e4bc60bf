/*
 * Tests reading and writing element properties through their key definitions on a model opened
 * from JSON. The model holds one Anchor instance whose parameters each test supplies. m_area is
 * given the GUID that KeyDefinition.SharedParameterGuid derives from its name, so the property
 * definition finds it by GUID, reads it and writes it, while the absent m_job_id gives null. The
 * owner id is also read from a family parameter carrying its name, and key definitions are
 * compared for equality.
 */
using System.IO;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Data;
using BradeLia.Data.KeyDefs;
using BradeLia.Revit.ElementDistillation;
using BradeLia.Revit.PropertyData;
using KeyDefs = BradeLia.Data.KeyDefs;
using Xunit;

namespace HangerWorks_Legacy.Tests.BradeLia
{
    public class PropertyDataTests
    {
        /// <summary>
        /// Splices the given parameters JSON into a model with one level, one family and one
        /// instance, writes it to a uniquely named temp file and opens it. The finally block
        /// deletes the file whether or not opening succeeds, and the document is still used
        /// afterwards.
        /// </summary>
        private static Document open(string parameters)
        {
            string model = @"{ ""levels"": [ { ""name"": ""Level 1"", ""elevation"": 0 } ],
  ""families"": [ { ""name"": ""Anchor"", ""category"": ""OST_GenericModel"", ""symbols"": [ { ""name"": ""A"" } ] } ],
  ""instances"": [ { ""key"": ""a"", ""family"": ""Anchor"", ""symbol"": ""A"", ""location"": [0, 0, 0], ""parameters"": " + parameters + @" } ] }";
            string path = Path.Combine(Path.GetTempPath(), "hwl-props-" + System.Guid.NewGuid().ToString("N") + ".json");
            File.WriteAllText(path, model);
            try { return new Autodesk.Revit.ApplicationServices.Application().OpenDocumentFile(path); }
            finally { File.Delete(path); }
        }

        /// <summary>
        /// Single throws unless exactly one family instance exists, which is the case in every
        /// model open builds.
        /// </summary>
        private static FamilyInstance instance(Document doc) => new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().Single();

        [Fact]
        public void SpoolParametersAreFoundByTheirGuidAndWritten()
        {
            // The GUID is computed from the name, so the JSON parameter and PropDefs.BIMPro.m_area
            // agree on it.
            string guid = KeyDefinition.SharedParameterGuid("m_area").ToString();
            Document doc = open(@"{ ""m_area"": { ""value"": ""Area 1"", ""type"": ""text"", ""guid"": """ + guid + @""" },
                                   ""FP Owner ID"": ""1234"" }");
            FamilyInstance anchor = instance(doc);

            ElementProperty area = PropDefs.BIMPro.m_area.GetProperty(anchor);
            Assert.Equal("Area 1", area.Value);
            // The write is checked through the raw parameter found by the same GUID, not through
            // the property object.
            area.WriteValue("Area 2", true);
            Assert.Equal("Area 2", anchor.get_Parameter(PropDefs.BIMPro.m_area.Guid).AsString());
            Assert.Null(PropDefs.BIMPro.m_job_id.GetProperty(anchor));

            // an attachment of an older family keeps the owner id in a family parameter of that name
            Assert.Equal("1234", KeyDefs.BIMPro.FpOwnerId.GetPotentiallyDepricatedFamilyParameter(anchor).AsString());
            // The owner id's GUID equals the one derived from its display name. Its key still
            // differs from the tag number's, and a KeyDefinition built from a name and a source
            // equals the predefined one.
            Assert.Equal(KeyDefs.BIMPro.FpOwnerId.GUID, KeyDefinition.SharedParameterGuid("FP Owner ID"));
            Assert.NotEqual(KeyDefs.BIMPro.FpOwnerId.Key, KeyDefs.BIMPro.FpTagNumber.Key);
            Assert.Equal(KeyDefs.HangerWorks.PrefabID, new KeyDefinition("Prefab ID", PropertySource.HangerWorksFamilyParameter));
        }
    }
}
