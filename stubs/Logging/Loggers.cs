// Stand-in for the loggers of the logging framework library (namespace Logging, Logging.Logger):
// loggers attached to the manager get every line at or above their trace level and of one of
// their categories. The ring buffer logger appends the lines to a text file and, when the file
// grows past its size, keeps its newer half; the event log logger writes them to
// System.Diagnostics.Trace under its source (there is no system event log here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace Logging
{
    public interface ILogger
    {
        Severity TraceLevel { get; set; }

        void Log(ILog line);
    }

    public static partial class LoggingManager
    {
        private static readonly Dictionary<int, ILogger> loggers = new Dictionary<int, ILogger>();
        private static int nextKey;

        /// <summary>The attached loggers.</summary>
        public static IList<ILogger> LoggerList
        {
            get { lock (loggers) return loggers.Values.ToList(); }
        }

        /// <summary>Attaches the logger; the key returned detaches it.</summary>
        public static int AttachLogger(ILogger logger)
        {
            lock (loggers)
            {
                loggers.Add(nextKey, logger);
                return nextKey++;
            }
        }

        public static void DetachLogger(int key)
        {
            lock (loggers) loggers.Remove(key);
        }

        private static void Dispatch(ILog line)
        {
            foreach (ILogger logger in LoggerList)
                if (line.Severity >= logger.TraceLevel)
                    logger.Log(line);
        }
    }
}

namespace Logging.Logger
{
    public abstract class LoggerBase : ILogger
    {
        private readonly string[] categories;

        protected LoggerBase(string[] categories)
        {
            this.categories = categories ?? new string[0];
        }

        public Severity TraceLevel { get; set; }

        public void Log(ILog line)
        {
            if (categories.Length == 0 || categories.Contains(line.Category))
                Write(string.Format("{0:o} {1} [{2}] {3}", line.Timestamp, line.Severity, line.Category, line.Message));
        }

        protected abstract void Write(string text);
    }

    public class Logger_BinaryRingbuffer : LoggerBase
    {
        private readonly string path;
        private readonly long size;

        public Logger_BinaryRingbuffer(string directory, string fileName, bool create, long size, int blockSize, string[] categories)
            : base(categories)
        {
            if (create)
                Directory.CreateDirectory(directory);
            path = Path.Combine(directory, fileName);
            this.size = Math.Max(size, blockSize);
        }

        protected override void Write(string text)
        {
            lock (this)
            {
                File.AppendAllText(path, text + Environment.NewLine, Encoding.UTF8);
                if (new FileInfo(path).Length > size)
                {
                    string[] lines = File.ReadAllLines(path, Encoding.UTF8);
                    File.WriteAllLines(path, lines.Skip(lines.Length / 2), Encoding.UTF8);
                }
            }
        }
    }

    public class Logger_EventLog : LoggerBase
    {
        private readonly string source;

        public Logger_EventLog(string source, int eventId, string[] categories)
            : base(categories)
        {
            this.source = source;
        }

        protected override void Write(string text)
        {
            System.Diagnostics.Trace.WriteLine(text, source);
        }
    }
}
