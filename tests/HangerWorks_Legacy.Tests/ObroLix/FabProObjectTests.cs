/*
 * The first test opens a model with two FabPro_MissingItem instances and one other family, and
 * fills their parameters with JSON connector and dimension strings. It puts only the pipe in an
 * assembly, then checks that FabProObjectFactory makes records for the missing items only, with
 * their cut or material data. The second test feeds hand-made records to RunItemsPreviewDataModel
 * and checks its row counts and summed totals, before and after grouping by description.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using BradeLia.Common.Enumerations;
using BradeLia.Controllers;
using Elements;
using global::ObroLix.ProjectManagement;
using global::ObroLix.ProjectManagement.DataModel;
using Xunit;

namespace HangerWorks_Legacy.Tests.ObroLix
{
    /// <summary> FabPro records of the items the fabrication data has but the model lacks (FabPro_MissingItem instances). </summary>
    public class FabProObjectTests
    {
        /// <summary>
        /// The instances are listed pipe, tee, other, and the test takes the first two in collector
        /// order as pipe and tee. The family's instance parameters are declared with typed
        /// defaults.
        /// </summary>
        const string MissingItems = @"{
  'title': 'Missing',
  'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'families': [
    { 'name': 'FabPro_MissingItem', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'Default', 'instanceParameters': {
        'CID': { 'value': 0, 'type': 'integer' }, 'Connectors': '', 'Dimensions': '', 'Name': '', 'Source Name': '', 'CAD Material Name': '',
        'Unique ID': '', 'CAD Weight': { 'value': 0, 'type': 'number' } } } ] },
    { 'name': 'Other', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'Default' } ] } ],
  'instances': [
    { 'key': 'pipe', 'family': 'FabPro_MissingItem', 'symbol': 'Default', 'location': [0, 0, 0] },
    { 'key': 'tee', 'family': 'FabPro_MissingItem', 'symbol': 'Default', 'location': [5, 0, 0] },
    { 'key': 'other', 'family': 'Other', 'symbol': 'Default', 'location': [9, 0, 0] } ]
}";

        /// <summary>
        /// Dispatches on the runtime type: strings and ints use their own Set overloads, and
        /// anything else is unboxed as double, so it must be a boxed double.
        /// </summary>
        static void set(Element e, string name, object value)
        {
            Parameter p = e.LookupParameter(name);
            if (value is string s) p.Set(s); else if (value is int i) p.Set(i); else p.Set((double)value);
        }

        /// <summary> A straight becomes a cut of its length (inches to feet) and a tee other material; both keep their spool and a stable global id. </summary>
        [Fact]
        public void MissingItemsBecomeCutsAndMaterialOfTheirSpool()
        {
            Document doc = Models.Open(MissingItems);
            List<FamilyInstance> instances = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).Cast<FamilyInstance>().ToList();
            FamilyInstance pipe = instances[0], tee = instances[1];
            // Two connectors ten units apart; only index 0 carries an InfoName. Single quotes are
            // turned into double quotes before the value is set.
            const string two = "[{'Index':0,'X':0,'Y':0,'Z':0,'InfoName':'Butt Weld'},{'Index':1,'X':10,'Y':0,'Z':0}]";
            Models.InTransaction(doc, () =>
            {
                // The string holds one "]", so the Replace appends a third connector for the tee,
                // giving three entries.
                foreach (var (e, name, cid, connectors) in new[] { (pipe, "Pipe", 2041, two), (tee, "Tee", 2875, two.Replace("]", ",{'Index':2,'X':5,'Y':1,'Z':0}]")) })
                {
                    set(e, "Name", name);
                    set(e, "Source Name", "4in");
                    set(e, "CID", cid);
                    set(e, "Connectors", connectors.Replace('\'', '"'));
                    set(e, "Dimensions", "[{\"Name\":\"Length\",\"Value\":120},{\"Name\":\"Diameter\",\"Value\":4}]");
                    set(e, "CAD Material Name", "Carbon Steel");
                    set(e, "CAD Weight", 12.5);
                }
                // Only the pipe goes into an assembly; its type name SP-1 becomes the pipe's
                // DrawingName, and the tee is left with an empty one.
                AssemblyInstance.Create(doc, new List<ElementId> { pipe.Id }, new ElementId(BuiltInCategory.OST_GenericModel)).AssemblyTypeName = "SP-1";
            });

            List<FabProObject> records = FabProObjectFactory.GetMissingItemRalriNoObjects(instances);

            Assert.Equal(2, records.Count);   // the other family is no missing item
            FabProObject cut = records.Single(x => x.ElementId == pipe.Id.ToString()), material = records.Single(x => x.ElementId == tee.Id.ToString());
            Assert.IsType<FabProObject_Revit>(cut);
            Assert.True(cut.FormType.IsStraight());
            // Dimensions give Length 120 in inches, and 120 / 12 = 10 ft.
            Assert.Equal(10, cut.Length);
            // The second connector has no InfoName and reads as Plain End.
            Assert.Equal(("Butt Weld", "Plain End"), (cut.EndPrep1, cut.EndPrep2));
            Assert.Equal("SP-1", cut.DrawingName);
            // Name and Source Name are joined with a space: "Pipe" + " " + "4in".
            Assert.Equal("Pipe 4in", cut.Description);
            // Diameter 4 in is stored as feet: 4 / 12 ≈ 0.333333.
            Assert.Equal((double)4 / 12, double.Parse(cut.Size), 6);
            Assert.Equal(MepType.MissingItem, cut.MepType);
            Assert.Equal(36, cut.GloballyUniqueId.Length);
            // The global id is 36 characters long and shares its first 28 with the element's
            // UniqueId.
            Assert.Equal(cut.UniqueId.Substring(0, 28), cut.GloballyUniqueId.Substring(0, 28));
            Assert.Equal(3, material.ConnectorDatas.Count);
            Assert.Null(material.EndPrep1);   // only straights take end preps from their connectors
            Assert.Equal(string.Empty, material.DrawingName);
        }
            /// <summary> The push preview: items alike in the checked properties make one row with their count and totals. </summary>
        [Fact]
        public void PreviewGroupsItemsAlikeInTheCheckedProperties()
        {
            FabProObject item(string description, double length) => new FabProObject_Revit { ObjectType = ObjectType.Cut, Description = description, Size = "4in", Length = length, Weight = 2 };
            // The job number and name combine as "J-7 - Tower", as checked below.
            var model = new RunItemsPreviewDataModel(null, new[] { item("Pipe", 10), item("Pipe", 10), item("Pipe", 5), item("Elbow", 0) }, "Tower", "J-7");

            // By default the two "Pipe", 10 items merge, while "Pipe", 5 and "Elbow", 0 stay
            // single, giving counts 2, 1, 1.
            Assert.Equal(new[] { 2, 1, 1 }, model.FabProObjects.Select(x => x.Count));
            Assert.Equal("J-7 - Tower", model.FabProObjects[0].JobName);
            model.ApplyGrouping(null, new List<FabProObjectProperty> { FabProObjectProperty.Description });
            var pipes = model.FabProObjects[0];
            // Grouped by description only, the three pipes give count 3, length 10 + 10 + 5 = 25
            // and weight 2 × 3 = 6.
            Assert.Equal(("Pipe", 3, 25.0, 6.0), (pipes.Description, pipes.Count, pipes.Length, pipes.Weight));
            Assert.Null(pipes.Size);   // not grouped by: left blank
        }
    }
}
