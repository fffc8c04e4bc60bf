/*
 * Starts the log in a fresh sub-folder, runs two tracked commands through ResultTracker, and reads
 * the log file back to check which lines were written. The first tracker logs an error and is
 * marked cancelled, so its Info event line must read "Place Hangers: Cancelled in". The second,
 * for Idling with no model, must write no line at all. The folder is removed in finally, so the
 * next run starts with no leftover files.
 */
using System;
using System.IO;
using BradeLia.Common.Products;
using BradeLia.Logging;
using BradeLia.Logging.Analytics;
using BradeLia.Logging.Analytics.Results;
using Xunit;

namespace HangerWorks_Legacy.Tests.Start
{
    [Collection(MelleVik.EngineeringCalculationsTests.StartedApp)] // the start sets up the log this test reads
    public class LogTests
    {
        [Fact]
        public void ATrackedRunWritesItsOutcomeToTheLogFile()
        {
            // A new GUID on each run keeps this run's log folder apart from the folders of earlier
            // runs.
            string subPath = "\\HangerWorks_Legacy_Tests_" + Guid.NewGuid().ToString("N") + "\\";
            Log.Instance.Initialize(subPath, "2024");
            try
            {
                ResultTracker tracker;
                using (tracker = new ResultTracker(new LogEventHandler("Place Hangers", "Model A", "2024", BradeLiaProducts.HangerWorks_Legacy)))
                {
                    Assert.Same(tracker, CommandStack.LastTracker);
                    // Debug is below Info, so this line must not reach the file; the
                    // DoesNotContain check below proves the level filter.
                    Log.Instance.Debug("not at Info");
                    Log.Instance.Error(new InvalidOperationException("boom"), "Placing failed");
                    tracker.Results.ResultStatus = Status.Cancelled;
                }
                using (new ResultTracker(new LogEventHandler("Idling", null, "2024", BradeLiaProducts.HangerWorks_Legacy)))
                {
                }
                // NLog may buffer writes, so flushing first makes sure the file holds every line
                // before it is read.
                NLog.LogManager.Flush();

                Assert.Equal("2024", Log.ApplicationYear);
                string log = File.ReadAllText(Log.Instance.LogFile);
                Assert.Contains("|ERROR|Placing failed", log);
                Assert.Contains("InvalidOperationException: boom", log);
                Assert.Contains("|INFO|HW|Event|Place Hangers: Cancelled in ", log);
                Assert.DoesNotContain("not at Info", log);
                Assert.DoesNotContain("Idling", log);
            }
            finally
            {
                Log.Instance.ShutDown();
                Directory.Delete(Path.GetDirectoryName(Path.GetDirectoryName(Log.Instance.LogFile)), true);
            }
        }
    }
}
