/*
 * Builds small models of generic-model hangers that carry a DCR instance parameter, and checks
 * FilterHelper.CreateFilter against them. With one hanger at 0.5 and one at 1.5, the double
 * "greater than" rule passes only the second. A second call with the same name still returns true
 * but leaves a single filter element. A model with no instances makes the call return false and
 * adds nothing. Each call goes through dcrFilter, which wraps it in its own committed transaction.
 */
using System.Collections.Generic;
using System.Linq;
using Autodesk.Revit.DB;
using MelleVik.Common;
using MelleVik.MepSystems;
using Xunit;
using Models = HangerWorks_Legacy.Tests.Commands.Models;

namespace HangerWorks_Legacy.Tests.MelleVik
{
    /// <summary> The view filters that show overloaded hangers (DCR above 1), built once per model from a real instance's parameter. </summary>
    public class FilterHelperTests
    {
        /// <summary>
        /// Makes the DCR filter for generic models inside its own committed transaction and returns
        /// what CreateFilter reported, so a test can call it twice on one document.
        /// </summary>
        static bool dcrFilter(Document doc)
        {
            using (var transaction = new Transaction(doc, "test"))
            {
                transaction.Start();
                // The rule compares DCR as a double with GreaterThan, and both the category list
                // and the last argument name OST_GenericModel, the category of the hangers'
                // family.
                bool created = FilterHelper.CreateFilter(doc, "DCR BRATERIO", new List<ElementId> { new ElementId(BuiltInCategory.OST_GenericModel) }, ParameterName.DCR, string.Empty, 1, 1,
                    FilterHelper.RuleFilterType.Double, FilterHelper.RuleFilterComparison.GreaterThan, BuiltInCategory.OST_GenericModel);
                transaction.Commit();
                return created;
            }
        }

        [Fact]
        public void TheDcrFilterPassesOnlyOverloadedHangersAndIsMadeOnce()
        {
            string hanger(double x) => "{ 'family': 'BRATERIO SVS', 'symbol': 'SVS 1', 'location': [" + x + ", 0, 9] }";
            Document doc = Models.Open("{ 'title': 'Filters', 'levels': [ { 'name': 'Level 1', 'elevation': 0 } ],"
                + " 'families': [ { 'name': 'BRATERIO SVS', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'SVS 1', 'instanceParameters': { '" + ParameterName.DCR + "': 0.0 } } ] } ],"
                + " 'instances': [ " + hanger(0) + ", " + hanger(5) + " ] }");
            var hangers = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).ToElements();
            // The DCR values are committed before any filter is made, one below and one above the
            // threshold of 1.
            using (var transaction = new Transaction(doc, "results"))
            {
                transaction.Start();
                hangers[0].LookupParameter(ParameterName.DCR).Set(0.5);
                hangers[1].LookupParameter(ParameterName.DCR).Set(1.5);
                transaction.Commit();
            }

            // Both calls report true; the single filter element found below shows that the second
            // call did not add another.
            Assert.True(dcrFilter(doc));
            Assert.True(dcrFilter(doc));

            var filter = Assert.Single(new FilteredElementCollector(doc).OfClass(typeof(ParameterFilterElement)).Cast<ParameterFilterElement>());
            Assert.Equal("DCR BRATERIO", filter.Name);
            // Running the filter's element filter over all family instances checks the rule
            // itself: 1.5 passes, 0.5 does not.
            var passing = new FilteredElementCollector(doc).OfClass(typeof(FamilyInstance)).WherePasses(filter.GetElementFilter()).ToElements();
            Assert.Equal(hangers[1].Id, Assert.Single(passing).Id);
        }

        [Fact]
        public void NoFilterIsMadeWithoutAnInstanceToTakeTheParameterFrom()
        {
            // Only a level, with no family or instance, so there is no instance to read the DCR
            // parameter from.
            Document doc = Models.Open("{ 'title': 'Empty', 'levels': [ { 'name': 'Level 1', 'elevation': 0 } ] }");
            Assert.False(dcrFilter(doc));
            Assert.Empty(new FilteredElementCollector(doc).OfClass(typeof(ParameterFilterElement)));
        }
    }
}
