using System;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The trace of one module: T names the module (its Name property). The module registers
    /// itself with TraceBase on first use; its Level decides which entries it writes, and
    /// TraceLevel.Default means the level of TraceBase.DefaultLevel.
    /// </summary>
    public class TraceBase<T> where T : new()
    {
        /// <summary>
        /// Runs once for each T, on first use of any member, and registers the module.
        /// </summary>
        static TraceBase()
        {
            // The new() constraint allows this instance; it is used only to read Name.
            object info = new T();
            System.Reflection.PropertyInfo name = typeof(T).GetProperty("Name");
            s_level = TraceLevel.Default;
            // Name must be a string property; without it the type name is used.
            s_moduleId = TraceBase.InitializeModule(typeof(TraceBase<T>), name != null ? (string)name.GetValue(info, null) : typeof(T).Name);
        }

        /// <summary>The level of the module (set by TraceBase.SetModuleTraceLevel).</summary>
        public static TraceLevel Level
        {
            get { return s_level; }
            set { s_level = value; }
        }

        public static int ModuleId { get { return s_moduleId; } }

        private static bool Includes(TraceLevel level)
        {
            // Default defers to TraceBase.DefaultLevel; if that is also Default, nothing is
            // written.
            TraceLevel current = (s_level == TraceLevel.Default) ? TraceBase.DefaultLevel : s_level;
            // An entry is written when its level is at or below the effective level.
            return current != TraceLevel.Default && level <= current;
        }

        public static bool IncludeError { get { return Includes(TraceLevel.Error); } }
        public static bool IncludeWarning { get { return Includes(TraceLevel.Warning); } }
        public static bool IncludeSystem { get { return Includes(TraceLevel.System); } }
        public static bool IncludeInfo { get { return Includes(TraceLevel.Info); } }
        public static bool IncludeInterfaceCall { get { return Includes(TraceLevel.InterfaceCall); } }
        public static bool IncludeData { get { return Includes(TraceLevel.Data); } }

        public static void Error(string message, params object[] args) { Write(TraceLevel.Error, message, args); }
        public static void Error(Exception e, string message, params object[] args) { if (Includes(TraceLevel.Error)) TraceBase.Output(s_moduleId, TraceLevel.Error, e, message, args); }
        public static void Error(StatusCode status) { if (Includes(TraceLevel.Error)) TraceBase.Output(s_moduleId, TraceLevel.Error, status); }
        public static void Warning(string message, params object[] args) { Write(TraceLevel.Warning, message, args); }
        public static void Warning(Exception e, string message, params object[] args) { if (Includes(TraceLevel.Warning)) TraceBase.Output(s_moduleId, TraceLevel.Warning, e, message, args); }
        public static void System(string message, params object[] args) { Write(TraceLevel.System, message, args); }
        public static void System(Exception e, string message, params object[] args) { if (Includes(TraceLevel.System)) TraceBase.Output(s_moduleId, TraceLevel.System, e, message, args); }
        public static void Info(string message, params object[] args) { Write(TraceLevel.Info, message, args); }
        public static void InterfaceCall(string message, params object[] args) { Write(TraceLevel.InterfaceCall, message, args); }
        public static void Data(string message, params object[] args) { Write(TraceLevel.Data, message, args); }

        /// <summary>Starts a block of data lines that is written as one entry.</summary>
        public static TraceBlock StartDataBlock()
        {
            return new TraceBlock() { Buffer = new StringBuilder() };
        }

        /// <summary>Adds a line to a data block.</summary>
        public static void Data(TraceBlock block, string message, params object[] args)
        {
            // Without a block, the line is written as its own entry.
            if (block == null) { Data(message, args); return; }
            // Lines are separated by line breaks, with none before the first.
            if (block.Buffer.Length > 0) block.Buffer.AppendLine();
            // Without args the message is used as it is, so braces need no escaping; with args, it
            // is formatted in the invariant culture.
            block.Buffer.Append(args == null || args.Length == 0 ? message : String.Format(global::System.Globalization.CultureInfo.InvariantCulture, message, args));
        }

        /// <summary>Writes the lines of a data block as one entry.</summary>
        public static void EndDataBlock(TraceBlock block)
        {
            // An empty block writes nothing. The level is checked only here, when the block is
            // written.
            if (block != null && block.Buffer.Length > 0) Write(TraceLevel.Data, block.Buffer.ToString(), null);
        }

        private static void Write(TraceLevel level, string message, object[] args)
        {
            if (Includes(level)) TraceBase.Output(s_moduleId, level, message, args);
        }

        private static TraceLevel s_level;
        private static readonly int s_moduleId;
    }

    /// <summary>
    /// A trace listener that writes each entry as a line on the console.
    /// </summary>
    public class TraceConsoleListener : ITraceListener
    {
        public void Open() { }

        public void Output(TraceEntry entry)
        {
            string text = (entry.Args == null || entry.Args.Length == 0) ? entry.Message : String.Format(global::System.Globalization.CultureInfo.InvariantCulture, entry.Message, entry.Args);
            // Time, then the module id as two digits, the numeric level, the text and, if there is
            // one, the exception's message, separated by '|'.
            Console.WriteLine("{0:HH:mm:ss.fff}|{1:00}|{2}|{3}{4}", entry.Timestamp, entry.ModuleId, (int)entry.Level, text, entry.Exception != null ? "|" + entry.Exception.Message : "");
        }

        public void Close() { }

        public void Dispose() { }
    }
}
