/*
 * Captures Trace output with a temporary listener and checks what LoggingService writes: the
 * level, the message prefixed with "AGS3Service.", and the messages of the outer and inner
 * exceptions.
 */
using System;
using System.Diagnostics;
using System.IO;
using OneApp.IGCCNext.CoreLibrary.CLI.Logging;
using Xunit;

namespace OneApp.IGCCNext.CoreLibrary.CLI.Tests
{
    public class LoggingServiceTests
    {
        [Fact]
        public void Log_WritesLevelTypeMessageAndExceptionsToTrace()
        {
            var writer = new StringWriter();
            var listener = new TextWriterTraceListener(writer);
            Trace.Listeners.Add(listener);
            try
            {
                LoggingService.Instance.Log("Invoke", LogLevel.Warning, new Exception("outer", new Exception("inner")));
                LoggingService.Instance.LogMessage("Done", LogLevel.Fatal);
            }
            finally
            {
                // Trace.Listeners is shared by the whole process, so the listener is removed in
                // finally to keep it out of other tests.
                Trace.Listeners.Remove(listener);
            }

            Assert.Contains("Warning: AGS3Service.Invoke, exception: outer, inner exception: System.Exception: inner", writer.ToString());
            Assert.Contains("Fatal: AGS3Service.Done", writer.ToString());
        }
    }
}
