using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using global::ObroLix.Spools;
using Xunit;

namespace HangerWorks_Legacy.Tests.ObroLix
{
    /// <summary> How new spools are named from the spools a model already has. </summary>
    public class SpoolNamingTests
    {
        static Dictionary<string, Pipe> pipes(Document doc)
            => new FilteredElementCollector(doc).OfClass(typeof(Pipe)).Cast<Pipe>()
                .ToDictionary(x => (x.MEPSystem == null ? "" : doc.GetElement(x.MEPSystem.GetTypeId()).Name.Substring(0, 1)) + ((LocationCurve)x.Location).Curve.GetEndPoint(0).Y);

        static AssemblyInstance spool(Document doc, string name, params Element[] members)
        {
            AssemblyInstance assembly = null;
            Models.InTransaction(doc, () =>
            {
                assembly = AssemblyInstance.Create(doc, members.Select(x => x.Id).ToList(), new ElementId(BuiltInCategory.OST_PipeCurves));
                assembly.AssemblyTypeName = name;
            });
            return assembly;
        }

        /// <summary> A spool is named one past the highest number of its prefix, padded as that name is, or by the first number skipped when skipped numbers are used. </summary>
        [Fact]
        public void PrefixNamesContinueTheNumbering()
        {
            Document doc = Models.Open(Models.Spools);
            Dictionary<string, Pipe> all = pipes(doc);
            spool(doc, "SP-001", all["C0"]);
            spool(doc, "SP-003", all["C2"]);
            spool(doc, "OTHER-9", all["H8"]);
            List<AssemblyInstance> spools = SpoolHelpers_Revit.GetModelAssemblies(doc);

            Assert.Equal("SP-004", SpoolHelpers_Revit.CreateSpoolNameByPrefix("SP-", spools, false, out bool skipped));
            Assert.False(skipped);
            Assert.Equal("SP-002", SpoolHelpers_Revit.CreateSpoolNameByPrefix("sp-", spools, true, out skipped).ToUpper());
            Assert.True(skipped);
            Assert.Equal("NEW1", SpoolHelpers_Revit.CreateSpoolNameByPrefix("NEW", spools, true, out skipped));
            Assert.Equal(3, SpoolHelpers_Revit.GetSuffixPrecedingZerosFromName(Spooling.SpoolHelpers.SpoolNameRegex, "SP-012"));
        }

        /// <summary>
        /// Named by service, a spool takes its system's abbreviation; calculated from existing
        /// spools, it follows the naming of the spools of its service.
        /// </summary>
        [Fact]
        public void ServiceNamesFollowTheSpoolsOfTheService()
        {
            Document doc = Models.Open(Models.Spools);
            Dictionary<string, Pipe> all = pipes(doc);
            spool(doc, "L2-CHW-07", all["C0"]);
            spool(doc, "CHW-1", all["C2"]);
            List<AssemblyInstance> spools = SpoolHelpers_Revit.GetModelAssemblies(doc);

            Assert.Equal("CHW-2", SpoolHelpers_Revit.CreateSpoolNameByServiceAbbreviation(new List<Element> { all["C4"] }, spools, false, out _));
            Assert.Equal("L2-CHW-08", SpoolHelpers_Revit.CreateSpoolNameByCustomConventionMatching(new List<Element> { all["C4"] }, doc, spools, false, out _));
            Assert.Equal("HW-1", SpoolHelpers_Revit.CreateSpoolNameByCustomConventionMatching(new List<Element> { all["H8"] }, doc, spools, false, out _));
            Assert.Equal(new[] { "Chilled Water" }, SpoolHelpers_Revit.GetAssemblyServices(spools[0]));
        }

        /// <summary> The naming dialog accepts a name only when it is not blank, has no invalid character and no other spool has it. </summary>
        [Fact]
        public void SpoolNamesMustBeFreeAndValid()
        {
            var model = new RunSpoolNaming_DataModel("SP-1", new List<string> { "SP-1", "SP-2" }, new List<string> { "SP-1" });
            Assert.True(model.IsSpoolNameValid);
            model.SpoolName = "sp-2";
            Assert.False(model.IsSpoolNameValid);
            model.SpoolName = "  ";
            Assert.False(model.IsSpoolNameValid);
            model.SpoolName = "SP-3";
            Assert.True(model.IsSpoolNameValid);
        }
    }
}
