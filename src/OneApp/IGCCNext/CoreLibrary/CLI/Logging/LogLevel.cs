/*
 * Log severities, from Trace up to Fatal.
 */
namespace OneApp.IGCCNext.CoreLibrary.CLI.Logging
{
    enum LogLevel
    {
        Trace,
        Debug,
        Info,
        Warning,
        Error,
        Fatal
    }
}
