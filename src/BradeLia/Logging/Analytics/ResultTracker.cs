using System;
using System.Collections;
using System.Diagnostics;
using System.Linq;
using BradeLia.Common.Products;
using BradeLia.Logging.Analytics.Results;
using BradeLia.Logging.Commands;
using Newtonsoft.Json;

namespace BradeLia.Logging.Analytics
{
    /// <summary>
    /// Records one run of a command or event handler: it becomes the last tracker of the
    /// <see cref="CommandStack"/> when created and writes the outcome and duration to the log when
    /// disposed (at Info once an outcome is set, else at Debug). Use it in a using block around the run.
    /// </summary>
    public class ResultTracker : IDisposable
    {
        private readonly Stopwatch _stopwatch = Stopwatch.StartNew();
        private bool _disposed;

        public IMSuiteCommand Command { get; }

        public CommandResults Results { get; } = new CommandResults();

        /// <summary>
        /// What the run produced or worked on, if the caller hands it in; its count is logged.
        /// </summary>
        public IEnumerable ResultList { get; set; }

        /// <summary>
        /// When set, the model and network details are written with the outcome.
        /// </summary>
        public bool PostDetails { get; }

        public ResultTracker(IMSuiteCommand command) : this(command, null, false)
        {
        }

        /// <summary>
        /// Tracks a named step of the last command, in the last command's model and product.
        /// </summary>
        public ResultTracker(string name, IEnumerable resultList)
            : this(new LogEventHandler(name, CommandStack.ModelName, CommandStack.ModelYear ?? Log.ApplicationYear, BradeLiaProducts.CommandProduct), resultList, false)
        {
        }

        public ResultTracker(IMSuiteCommand command, IEnumerable resultList, bool postDetails)
        {
            Command = command;
            ResultList = resultList;
            PostDetails = postDetails;
            CommandStack.Push(this);
        }

        public void Dispose()
        {
            if (_disposed)
                return;
            _disposed = true;
            _stopwatch.Stop();

            string message = $"{Command?.ProductPrefix}|{Command?.SubGroup}|{Command?.Name}: {Results.ResultStatus} in {_stopwatch.ElapsedMilliseconds} ms";
            if (ResultList != null)
                message += $", {ResultList.Cast<object>().Count()} result(s)";
            if (PostDetails)
                Log.Instance.Info(message, true, JsonConvert.SerializeObject(new { Command?.ModelName, Command?.ModelYear, Command?.ModelInfo, Command?.NetworkInfo }));
            else if (Results.ResultStatus != Status.None)
                Log.Instance.Info(message);
            else
                Log.Instance.Debug(message);
        }
    }
}
