/*
 * Checks schedule creation in three steps. The manual entry point is cancelled. A run on a
 * one-hanger model then builds sixteen distinctly named schedules, whose templates take their
 * fields from that hanger's parameters. A second run swaps those schedules for new ones rather
 * than adding more.
 */
using System.Linq;
using Autodesk.Revit.DB;
using Autodesk.Revit.UI;
using MelleVik.Commands;
using Xunit;

namespace HangerWorks_Legacy.Tests.Commands
{
    public class ScheduleCommandTests
    {
        /// <summary>
        /// The schedules are built from the columns the model's hangers have (through a template of each), and a second run
        /// replaces them instead of adding more.
        /// </summary>
        [Fact]
        public void CreateSchedulesIsRefusedWithoutLoginAndBuildsEachScheduleOnceFromTheModelsColumns()
        {
            Assert.Equal(Result.Cancelled, new HW.Commands.Create.RunCreateSchedules().ExecuteManually());

            var doc = Models.Open(@"{ 'levels': [ { 'name': 'L1', 'elevation': 0 } ],
  'families': [ { 'name': 'BRATERIO SVS', 'category': 'OST_GenericModel', 'symbols': [ { 'name': 'SVS-1', 'parameters': { 'Hanger Cost': 2.5 }, 'instanceParameters': { 'Prefab ID': 'H-01' } } ] } ],
  'instances': [ { 'key': 'a', 'family': 'BRATERIO SVS', 'symbol': 'SVS-1', 'location': [0,0,0] } ] }");
            // Templates are filtered out so the counts cover only the schedules. It is a local
            // function, so each call collects the document again after a run.
            ViewSchedule[] schedules() => new FilteredElementCollector(doc).OfClass(typeof(ViewSchedule)).Cast<ViewSchedule>().Where(s => !s.IsTemplate).ToArray();

            Assert.Equal(Result.Succeeded, new CreateSchedules().Run(doc));
            var first = schedules();
            Assert.Equal(16, first.Select(s => s.Name).Distinct().Count());
            // The fields are read from the schedule's view template, not the schedule. The
            // expected order is Count, then the instance parameter Prefab ID, then the type
            // parameter Hanger Cost.
            var hangerCount = ((ViewSchedule)doc.GetElement(first.Single(s => s.Name == "BRATERIO Hanger Count").ViewTemplateId)).Definition;
            Assert.Equal(new[] { "Count", "Prefab ID", "Hanger Cost" }, Enumerable.Range(0, hangerCount.GetFieldCount()).Select(i => hangerCount.GetField(i).GetName()));
            Assert.False(hangerCount.IsItemized);

            Assert.Equal(Result.Succeeded, new CreateSchedules().Run(doc));
            Assert.Equal(first.Length, schedules().Length);
            // The count matches but no id is shared, so the first run's schedules were replaced
            // rather than kept.
            Assert.DoesNotContain(schedules(), s => first.Any(f => f.Id == s.Id));
        }
    }
}
