using System;
using System.Diagnostics;
using System.IO;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace BradeLia.Logging
{
    /// <summary>
    /// The add-in's log, written through NLog to a file per Revit year under the product's folder in
    /// the local application data. Until <see cref="Initialize"/> has run, NLog has no file target and
    /// the calls write only to the targets the host process configured, if any.
    /// </summary>
    public class Log : ILogTemplate
    {
        public static Log Instance { get; } = new Log();

        /// <summary>
        /// The Revit version year given to Initialize, e.g. "2022".
        /// </summary>
        public static string ApplicationYear { get; private set; }

        public static bool DebugModeEnabled { get; private set; }

        public static bool TraceModeEnabled { get; private set; }

        public static void ToggleDebugMode()
        {
            DebugModeEnabled = !DebugModeEnabled;
            Instance.applyLevel();
        }

        public static void ToggleTraceMode()
        {
            TraceModeEnabled = !TraceModeEnabled;
            Instance.applyLevel();
        }

        public bool IsInitialized { get; private set; }

        /// <summary>
        /// The file written since Initialize.
        /// </summary>
        public string LogFile { get; private set; }

        private readonly Logger _logger = LogManager.GetLogger("BradeLia");
        private LoggingRule _fileRule;

        private Log() { }

        public void Initialize(string addinSubPath, string applicationYear)
        {
            ApplicationYear = applicationYear;
            string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                (addinSubPath ?? string.Empty).Trim('\\', '/').Replace('\\', Path.DirectorySeparatorChar), "Logs");
            LogFile = Path.Combine(folder, $"{applicationYear}.log");

            var config = LogManager.Configuration ?? new LoggingConfiguration();
            if (_fileRule != null)
                config.LoggingRules.Remove(_fileRule);
            var file = new FileTarget("BradeLiaFile")
            {
                FileName = LogFile,
                Layout = "${longdate}|${level:uppercase=true}|${message}${onexception:${newline}${exception:format=tostring}}"
            };
            _fileRule = new LoggingRule("BradeLia", LogLevel.Info, file);
            config.LoggingRules.Add(_fileRule);
            LogManager.Configuration = config;
            IsInitialized = true;
            applyLevel();
        }

        private void applyLevel()
        {
            if (_fileRule == null)
                return;
            _fileRule.SetLoggingLevels(TraceModeEnabled ? LogLevel.Trace : DebugModeEnabled ? LogLevel.Debug : LogLevel.Info, LogLevel.Fatal);
            LogManager.ReconfigExistingLoggers();
        }

        public void Debug(string message) => _logger.Debug(message);

        public void Trace(string message) => _logger.Trace(message);

        public void Info(string message) => _logger.Info(message);

        /// <summary>
        /// With postDetails the settings text, when given, is written on the lines after the message.
        /// </summary>
        public void Info(string message, bool postDetails, string settings = null)
        {
            _logger.Info(postDetails && !string.IsNullOrEmpty(settings) ? message + Environment.NewLine + settings : message);
        }

        public void Error(Exception exception, string message) => _logger.Error(exception, message);

        public void Error(Exception exception) => _logger.Error(exception, exception?.Message);

        public void Error(string message) => _logger.Error(message);

        public void Error(string message, StackTrace stackTrace) => _logger.Error(message + Environment.NewLine + stackTrace);

        public void ShutDown()
        {
            LogManager.Flush();
            LogManager.Shutdown();
            IsInitialized = false;
        }
    }
}
