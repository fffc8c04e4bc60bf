using System.Collections.Generic;
using BradeLia.Logging.Commands;

namespace BradeLia.Logging.Analytics
{
    /// <summary>
    /// The runs tracked so far, the last on top: each ResultTracker pushes itself when made. The
    /// last command's model and product are what later log lines and feedback are filed under.
    /// </summary>
    public static class CommandStack
    {
        private const int kept = 20;
        private static readonly LinkedList<ResultTracker> trackers = new LinkedList<ResultTracker>();

        public static void Push(ResultTracker tracker)
        {
            if (tracker == null)
                return;
            lock (trackers)
            {
                trackers.AddFirst(tracker);
                while (trackers.Count > kept)
                    trackers.RemoveLast();
            }
        }

        public static ResultTracker LastTracker
        {
            get { lock (trackers) return trackers.First?.Value; }
        }

        public static ResultTracker SecondToLastTracker
        {
            get { lock (trackers) return trackers.First?.Next?.Value; }
        }

        public static IMSuiteCommand LastCommand => LastTracker?.Command;

        public static string ModelName => LastCommand?.ModelName;

        public static string ModelYear => LastCommand?.ModelYear;
    }
}
