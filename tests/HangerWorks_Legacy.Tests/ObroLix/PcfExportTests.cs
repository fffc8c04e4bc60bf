/*
 * Exports a spool, made of two pipes joined by an elbow plus a hanger, as a PCF file. It checks
 * the file name, the headers, the components and their points in inches, and that a spool holding
 * only the hanger gives no file.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using global::ObroLix.HELPERS;
using global::ObroLix.HELPERS.Creation;
using global::ObroLix.HELPERS.PCF;
using global::ObroLix.Spools;
using PriraFen.Controllers_2_5;
using Xunit;

namespace HangerWorks_Legacy.Tests.ObroLix
{
    /// <summary> A spool exported as a piping component file. </summary>
    public class PcfExportTests
    {
        /// <summary> Two pipes joined by an elbow, and a hanger on the first. </summary>
        const string Spool = @"{
  'title': 'Pcf',
  'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],
  'curveTypes': [ { 'name': 'Standard', 'kind': 'pipe', 'shape': 'round' } ],
  'curves': [
    { 'key': 'p1', 'kind': 'pipe', 'type': 'Standard', 'start': [0, 0, 10], 'end': [10, 0, 10], 'diameter': 0.5 },
    { 'key': 'p2', 'kind': 'pipe', 'type': 'Standard', 'start': [10.5, 0.5, 10], 'end': [10.5, 10.5, 10], 'diameter': 0.5 } ],
  'families': [
    { 'name': 'Elbow', 'category': 'OST_PipeFitting', 'symbols': [ { 'name': 'Standard', 'partType': 'Elbow', 'connectors': [
        { 'origin': [-0.5, 0, 0], 'direction': [-1, 0, 0], 'radius': 0.25 }, { 'origin': [0, 0.5, 0], 'direction': [0, 1, 0], 'radius': 0.25 } ] } ] },
    { 'name': 'Clevis', 'category': 'OST_FabricationHangers', 'symbols': [ { 'name': 'Standard' } ] } ],
  'instances': [
    { 'key': 'e1', 'family': 'Elbow', 'symbol': 'Standard', 'location': [10.5, 0, 10] },
    { 'key': 'h1', 'family': 'Clevis', 'symbol': 'Standard', 'location': [5, 0, 10] } ]
}";

        [Fact]
        public void SpoolIsWrittenAsPipesAndFittingsWithTheirPoints()
        {
            Document doc = Models.Open(Spool);
            // This keeps the two pipes, the elbow and the hanger, four elements, and leaves out
            // types and the level.
            List<Element> members = new FilteredElementCollector(doc).WhereElementIsNotElementType().ToElements()
                .Where(x => x is MEPCurve || x is FamilyInstance).ToList();
            // It is declared outside the lambda so the assembly created inside the transaction can
            // be used afterwards.
            AssemblyInstance assembly = null;
            Models.InTransaction(doc, () =>
            {
                assembly = AssemblyInstance.Create(doc, members.Select(x => x.Id).ToList(), new ElementId(BuiltInCategory.OST_PipeCurves));
                assembly.AssemblyTypeName = "SP/01";
            });
            var pool = new BIMProElementPool(doc, members);
            // Each member is looked up in the pool by id, and OfType keeps only the Revit elements
            // the spool takes.
            var spool = new SpoolAssembly(members.Select(x => pool[x.Id]).OfType<BIMProElement_Revit>().ToList(), assembly);

            PcfFile file = PcfFile.Create(spool, new Job { JobNumber = "J-7" }, new Package { PackageName = "Level 1" });

            // The file name is the assembly name "SP/01" without its slash.
            Assert.Equal("SP01.pcf", file.Name);
            Assert.Contains("PIPELINE-REFERENCE SP/01", file.Headers);
            Assert.Contains("    PROJECT-IDENTIFIER J-7", file.Headers);
            Assert.Equal(new[] { "ELBOW", "PIPE", "PIPE" }, file.Items.Select(x => x.Name).OrderBy(x => x));   // the hanger is no component
            PcfItem pipe = file.Items.First(x => x.Name == "PIPE" && x.EndPoints.Any(p => p.X == 0));
            // The first pipe runs from x 0 to 10 feet, which is 0 and 120 inches at 12 inches to
            // the foot.
            Assert.Equal(new[] { 0.0, 120.0 }, pipe.EndPoints.Select(x => x.X).OrderBy(x => x));
            // A diameter of 0.5 feet is 6 inches.
            Assert.All(pipe.EndPoints, x => Assert.Equal(6, x.Size));
            Assert.Null(pipe.CenterPoint);
            PcfItem elbow = file.Items.Single(x => x.Name == "ELBOW");
            Assert.Equal(new[] { 120.0, 126.0 }, elbow.EndPoints.Select(x => x.X).OrderBy(x => x));
            // The elbow's location (10.5, 0, 10) in feet gives 126, 0, 120 in inches.
            Assert.Equal((126.0, 0.0, 120.0), (elbow.CenterPoint.X, elbow.CenterPoint.Y, elbow.CenterPoint.Z));
            Assert.Empty(elbow.BranchPoints);
            Assert.Equal("ELPL", elbow.SKey);   // unnamed connectors are plain ends

            // A spool of the hanger alone has no components, and Create returns null for it even
            // with no job or package.
            Assert.Null(PcfFile.Create(new SpoolAssembly(new List<BIMProElement_Revit> { (BIMProElement_Revit)pool[members.Single(x => x.Category.Id.IntegerValue == (int)BuiltInCategory.OST_FabricationHangers).Id] }, assembly), null, null));
        }
    }
}
