// Stand-in for the logging framework library (namespace Logging) that the scope parts log
// through: a log line (ILog), its severity and the manager that takes the lines; a line is
// written to System.Diagnostics.Trace under its category.
using System;
using System.Diagnostics;

namespace Logging
{
    public enum Severity
    {
        Verbose,
        Info,
        Warning,
        Error,
        Critical
    }

    public interface ILog
    {
        string Category { get; }
        DateTime Timestamp { get; }
        Severity Severity { get; }
        string Message { get; }
        string Stack { get; }
        object Data { get; set; }
    }

    public static partial class LoggingManager
    {
        public static void LogLine(ILog line)
        {
            Trace.WriteLine(line.Timestamp.ToString("o") + " " + line.Severity + ": " + line.Message, line.Category);
            Dispatch(line);
        }
    }
}
