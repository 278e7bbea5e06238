/*
 * Process-wide logger that formats a message with a type name, optional exception details and a
 * level label, then writes one line through System.Diagnostics.Trace, so output goes to whichever
 * trace listeners are configured. All three public overloads pass typeof(AGS3Service), so every
 * line carries that prefix whoever the caller is.
 */
using System;
using System.Diagnostics;

namespace OneApp.IGCCNext.CoreLibrary.CLI.Logging
{
    class LoggingService
    {
        private static readonly LoggingService instance_ = new LoggingService();
        public static LoggingService Instance
        {
            get { return LoggingService.instance_; }
        }

        private void WriteLine(Type type, string message, LogLevel logLevel, Exception exception = null)
        {
            string typeName = type.Name;

            message = String.Format("{0}.{1}", typeName, message);

            if (exception != null)
            {
                // Example: Log("Invoke", LogLevel.Error, ex) produces "Error: AGS3Service.Invoke,
                // exception: " followed by ex.Message, then ", inner exception: " and the inner
                // exception text, which is empty when there is none.
                message = String.Format("{0}, exception: {1}, inner exception: {2}", message, exception.Message, exception.InnerException);
            }

            var level = "";
            switch (logLevel)
            {
                case LogLevel.Trace: level = "Trace"; break;
                case LogLevel.Debug: level = "Debug"; break;
                case LogLevel.Info: level = "Info"; break;
                case LogLevel.Warning: level = "Warning"; break;
                case LogLevel.Error: level = "Error"; break;
                case LogLevel.Fatal: level = "Fatal"; break;
                // Values outside the listed levels are labelled "Default".
                default: level = "Default"; break;
            }

            message = String.Format("{0}: {1}", level, message);

            Trace.WriteLine(message);
        }
        public void Log(string message, LogLevel logLevel, Exception exception)
        {
            WriteLine(typeof(OneApp.IGCCNext.CoreLibrary.CLI.AutoGameScan.AGS3Service), message, logLevel, exception);
        }

        public void Log(string message, LogLevel logLevel)
        {
            WriteLine(typeof(OneApp.IGCCNext.CoreLibrary.CLI.AutoGameScan.AGS3Service), message, logLevel, null);
        }

        public void LogMessage(string message, LogLevel logLevel)
        {
            WriteLine(typeof(OneApp.IGCCNext.CoreLibrary.CLI.AutoGameScan.AGS3Service), message, logLevel, null);
        }

        /// <summary>
        /// Private constructors leave instance_ as the only instance.
        /// </summary>
        private LoggingService(LoggingService other)
        {
        }

        private LoggingService()
        {
        }
    }
}
