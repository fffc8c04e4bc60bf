/*
 * Opens the Runs model and builds an ElementDataPool over its FabPro_Attachment instances, with
 * parameters included. It then checks that data sets are cached per element, that properties are
 * found by key, and that setting a model value writes the Revit parameter.
 */
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Data;
using ObroLix.HELPERS.Creation;
using Xunit;
using static BradeLia.Data.KeyDefs.BIMPro;

namespace HangerWorks_Legacy.Tests.ObroLix
{
    /// <summary> The property data of elements, as the element pools give it to the commands (read by key, written back to the model). </summary>
    public class ElementDataTests
    {
        [Fact]
        public void PropertiesAreReadAndWrittenByTheirKeys()
        {
            Document doc = Models.Open(Models.Runs);
            var attachments = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>()
                .Where(x => x.Symbol.FamilyName == "FabPro_Attachment").ToList();

            var pool = new ElementDataPool(doc, ElementDataPool.Include.Parameters, attachments);
            ItemDataSet data = pool.GetElementDataSet(attachments[0]);

            Assert.Equal(3, pool.Objects.Count);
            // Asking twice for one element gives back the same cached set, not a new one.
            Assert.Same(data, pool.GetElementDataSet(attachments[0]));
            Assert.Contains(pool.UniqueProperties, x => x.Key == FpAttachmentId.Key);
            Assert.Null(data.GetProperty(FpJobId, true));

            // The write goes through to the element's shared parameter, which is read back by GUID
            // below.
            data.GetProperty(FpAttachmentId, true).SetModelValue("H7-2", true);

            Assert.Equal("H7-2", attachments[0].get_Parameter(FpAttachmentId.GUID).AsString());
            Assert.Equal("H7-2", data.GetProperty(FpAttachmentId).DisplayValue);
            // The Type key comes from the built-in Revit key set, so it is fully qualified; the
            // static using imports the BIMPro keys only.
            Assert.Equal(attachments[0].Symbol.Name, data.GetProperty(global::BradeLia.Data.KeyDefs.BuiltInRevit.Type, true)?.DisplayValue);
        }
    }
}
