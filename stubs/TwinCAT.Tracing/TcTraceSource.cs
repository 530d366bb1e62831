// Stand-in for the TwinCAT.Tracing library: trace sources of the components, on top of
// System.Diagnostics.TraceSource.
namespace TwinCAT.Tracing
{
    using System;
    using System.Diagnostics;
    using System.Reflection;

    /// <summary>Event ids of the trace categories.</summary>
    public static class AmsCategories
    {
        public const int TCScope = 8443;
    }

    public class TcTraceSource : TraceSource
    {
        public TcTraceSource(string name, int id)
            : this(name, id, SourceLevels.Warning, false, false)
        {
        }

        /// <summary>
        /// Listeners come from the application's configuration; the two flags ask for extra
        /// listeners (a hidden one, the event log) that this process does not have.
        /// </summary>
        public TcTraceSource(string name, int id, SourceLevels level, bool addHiddenTraceListener, bool useEventLogForDefaultTraceListener)
            : base(name, level)
        {
            Id = id;
        }

        /// <summary>The event id written with each message.</summary>
        public int Id { get; private set; }

        /// <summary>When set, each message starts with the type and method that traced it.</summary>
        public bool DumpCaller { get; set; }

        public void TraceError(Exception ex)
        {
            Write(TraceEventType.Error, ex.ToString());
        }

        public void TraceError(string message, Exception ex)
        {
            Write(TraceEventType.Error, message + ": " + ex);
        }

        public void TraceError(string format, params object[] args)
        {
            Write(TraceEventType.Error, Format(format, args));
        }

        public void TraceWarning(string format, params object[] args)
        {
            Write(TraceEventType.Warning, Format(format, args));
        }

        public void TraceVerbose(string format, params object[] args)
        {
            Write(TraceEventType.Verbose, Format(format, args));
        }

        private static string Format(string format, object[] args)
        {
            return args == null || args.Length == 0 ? format : string.Format(format, args);
        }

        internal void Write(TraceEventType type, string message)
        {
            if (DumpCaller)
                message = Caller() + ": " + message;
            TraceEvent(type, Id, message);
        }

        /// <summary>The first method on the stack outside the tracing classes.</summary>
        private static string Caller()
        {
            foreach (StackFrame frame in new StackTrace(1).GetFrames())
            {
                MethodBase method = frame.GetMethod();
                Type type = method.DeclaringType;
                if (type != null && !typeof(TcTraceSource).IsAssignableFrom(type) && !typeof(MethodTrace).IsAssignableFrom(type))
                    return type.Name + "." + method.Name;
            }
            return string.Empty;
        }
    }

    /// <summary>Traces the entry of a method when created and its exit when disposed.</summary>
    public class MethodTrace : IDisposable
    {
        private readonly TcTraceSource _source;

        public MethodTrace(TcTraceSource source, string message, params object[] args)
        {
            _source = source;
            string text = message == null ? string.Empty : (args == null || args.Length == 0 ? message : string.Format(message, args));
            _source.Write(TraceEventType.Verbose, "Enter " + text);
        }

        public void Dispose()
        {
            _source.Write(TraceEventType.Verbose, "Leave");
        }
    }
}
