using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.Plumbing;
using global::ObroLix.Spools;
using Xunit;

namespace HangerWorks_Legacy.Tests.ObroLix
{
    /// <summary> What a spool is made of from the selection. </summary>
    public class SpoolCreationTests
    {
        /// <summary>
        /// A selection makes a new spool of its parts that no spool has yet; with an assembly
        /// selected, its parts are added to it; parts all spooled already make no spool.
        /// </summary>
        [Fact]
        public void SelectionMakesOrGrowsASpoolOfItsUnspooledParts()
        {
            Document doc = Models.Open(Models.Spools);
            List<Element> pipes = new FilteredElementCollector(doc).OfClass(typeof(Pipe)).ToElements().ToList();
            AssemblyInstance spool = null;
            Models.InTransaction(doc, () => spool = AssemblyInstance.Create(doc, new List<ElementId> { pipes[0].Id }, new ElementId(BuiltInCategory.OST_PipeCurves)));
            var settings = new CreateSpoolSettings();

            var fresh = new SpoolElementRetriever(doc, pipes.Take(3).ToList(), settings);
            Assert.True(fresh.IsNewSpool);
            Assert.False(fresh.InvalidElementSelection);
            Assert.Equal(new[] { pipes[1].Id, pipes[2].Id }, fresh.NewValidMemberIds);

            var grown = new SpoolElementRetriever(doc, new List<Element> { spool, pipes[3] }, settings);
            Assert.False(grown.IsNewSpool);
            Assert.Equal(new[] { pipes[0].Id, pipes[3].Id }, grown.AllValidMemberIds);
            Assert.Equal(2, grown.AllPotentialMembers.Count);

            Assert.True(new SpoolElementRetriever(doc, new List<Element> { pipes[0] }, settings).InvalidElementSelection);
        }
    }
}
