using System;
using System.Diagnostics;
using System.Threading;
using System.Collections.Generic;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A base class for all unit trace classes.
    /// </summary>
    public static class TraceBase
    {
        /// <summary>
        /// Sets the default trace level. If no trace levelshave been set this is the level that will used.
        /// </summary>
        public static TraceLevel DefaultLevel { get; set; }

        #region Internal Methods

        /// <summary>
        /// Returns module as trace entry.
        /// </summary>
        /// <param name="module">Trace module.</param>
        /// <returns>Module as trace entry.</returns>
        private static TraceEntry GetKnownModule(TraceModule module) {

            // The entry has level None and pairs the module's index, which later entries carry as
            // ModuleId, with its name, so a log reader can map one to the other.
            TraceEntry entry = new TraceEntry() {
                Timestamp = DateTime.UtcNow,
                ProcessId = s_processId,
                ThreadId = Thread.CurrentThread.ManagedThreadId,
                ModuleId = module.Index,
                Level = TraceLevel.None,
                Message = "MODULE LOADED [" + module.Index + "] " + module.Name,
                Args = null
            };

            return entry;
        }

        /// <summary>
        /// Returns all known modules.
        /// </summary>
        /// <returns>All known modules.</returns>
        public static List<TraceEntry> GetKnownModules() {

            // The list is filled under the lock, so callers get a snapshot they can enumerate
            // while other modules keep registering.
            List<TraceEntry> entries = new List<TraceEntry>();

            lock (s_lock) {

                if (s_modules != null) {
                    foreach (var entry in s_modules) {
                        entries.Add(GetKnownModule(entry.Value));
                    }
                }
            }

            return entries;
        }

        #endregion

        /// <summary>
        /// Registers a new module.
        /// </summary>
        /// <param name="traceClass">Trace class.</param>
        /// <param name="moduleName">Name of the module.</param>
        /// <returns>Index of the module.</returns>
        public static int InitializeModule(Type traceClass, string moduleName)
        {
            int moduleIndex;

            lock (s_lock)
            {
                // initialize module list if necessary.   
                if (s_modules == null)
                {
                    s_modules = new Dictionary<string, TraceModule>();
                }

                // register module if it does not exist.
                TraceModule module;

                // create a new module.
                bool moduleWasCreated = false;

                // find the module or create a new one.
                if (!s_modules.TryGetValue(moduleName, out module))
                {
                    // Count is read before the new module is stored, so indices run 1, 2, 3 in
                    // order of first use; with two names registered, the third gets 3. Modules are
                    // never removed, so an index is never reused, and 0 stays free for entries
                    // that belong to no module.
                    s_modules[moduleName] = module = new TraceModule()
                    {
                        Index = s_modules.Count + 1,
                        Name = moduleName,
                        TraceLevel = TraceLevel.Default,
                    };

                    moduleWasCreated = true;
                }

                // Type is replaced on every call, so the most recent class registered under this
                // name is the one whose Level property receives the stored level just below. A
                // level set by name before registration is applied to the class here.
                module.Type = traceClass;
                moduleIndex = module.Index;

                // try updating setting on class.
                SetModuleTraceLevel(moduleName, module.TraceLevel);

                // Log.
                if (moduleWasCreated) {
                    // The load entry is written once per name, and it reaches only listeners that
                    // were added before this point.
                    Output(GetKnownModule(module));
                }
            }

            return moduleIndex;
        }

        /// <summary>
        /// Sets the trace level for the specified module.
        /// </summary>
        /// <param name="moduleName">Name of the module.</param>
        /// <param name="level">The trace level.</param>
        public static void SetModuleTraceLevel(string moduleName, TraceLevel level)
        {
            // InitializeModule also calls this while it holds s_lock; the lock is reentrant for
            // the same thread.
            lock (s_lock)
            {
                // initialize module list if necessary.   
                if (s_modules == null)
                {

                    s_modules = new Dictionary<string, TraceModule>();
                }

                // find the module or create a new one.
                TraceModule module;

                // create a new module.
                bool moduleWasCreated = false;

                // find the module or create a new one.
                if (!s_modules.TryGetValue(moduleName, out module))
                {
                    // A module created here has no class yet. The level is stored on it and copied
                    // into the class when InitializeModule later registers the name. Indices
                    // follow the same Count + 1 rule.
                    s_modules[moduleName] = module = new TraceModule()
                    {
                        Index = s_modules.Count + 1,
                        Name = moduleName,
                    };

                    moduleWasCreated = true;
                }

                // need to save the trace level in case the module isn't registered.
                module.TraceLevel = level;

                // try updating setting on class.
                if (module.Type != null)
                {
                    // GetProperty finds both static and instance public properties, but SetValue
                    // is given no target. The class must therefore expose Level as a public static
                    // property of type TraceLevel. A class without such a property is skipped
                    // silently.
                    var property = module.Type.GetProperty("Level");

                    if (property != null) {
                        property.SetValue(null, level, null);
                    }
                }

                if (moduleWasCreated) {
                    Output(GetKnownModule(module));
                }
            }
        }

        #region Listener Size

        /// <summary>
        /// Adds a trace listener to the trace system.
        /// </summary>
        /// <param name="listener"></param>
        public static void AddListener(ITraceListener listener)
        {
            lock (s_lock)
            {
                // create the list if it does not already exist.
                if (s_listeners == null)
                {
                    // The process id is read once, when the first listener is added. Every Output
                    // path returns before building an entry while there are no listeners, so every
                    // delivered entry carries the real id.
                    s_listeners = new List<ITraceListener>();

                    using (Process process = Process.GetCurrentProcess()) {
                        s_processId = process.Id;
                    }
                }

                // Adding the same listener twice does nothing, and Open is not called again.
                if (!s_listeners.Contains(listener))
                {
                    // Open runs before Add, so a listener whose Open throws is never added. The
                    // failure is reported through the listeners already present.
                    try
                    {
                        // initialize the listener.
                        listener.Open();
                        
                        // add listener to the list.
                        s_listeners.Add(listener);

                        // Handle client custom listener (called from ApplyGlobalSettingsEvents)
                        if (!(listener is TraceFileListener) && !(listener is TraceConsoleListener))
                        {
                            // File and console listeners are rebuilt from settings, so only other
                            // listeners are remembered here. Close does not clear this list, which
                            // lets ApplyGlobalSettings reopen them after it resets everything.
                            if (s_customListeners == null)
                            {
                                s_customListeners = new List<ITraceListener>();
                            }
                            
                            if (!s_customListeners.Contains(listener))
                            {
                                s_customListeners.Add(listener);
                            }
                        }

                        // the license is logged here so that it gets logged to the file.
                        ApplicationLicense license = ApplicationLicenseManager.GetAvailableLicense();
                        
                        // The license status is written after each successful add, so a newly
                        // opened file starts with it. Listeners already present receive it again.
                        // ModuleId 0 is never a registered module index.
                        if (license != null)
                        {
                            TraceEntry entry = new TraceEntry();

                            entry.Timestamp = DateTime.UtcNow;
                            entry.ProcessId = s_processId;
                            entry.ThreadId = Thread.CurrentThread.ManagedThreadId;
                            entry.ModuleId = 0;
                            entry.Level = TraceLevel.None;
                            entry.Message = license.GetStatusString();
                            entry.Args = null;

                            TraceBase.Output(entry);
                        }
                    }
                    catch (Exception e)
                    {
                        TraceBase<TraceStackModuleInfo>.Error(e, "Could not initialize trace listener: " + listener.GetType().Name);
                    }
                }
            }
        }

        /// <summary>
        /// Removes trace listener from the trace system.
        /// </summary>
        /// <param name="listener">The trace listener.</param>
        public static void RemoveListener(ITraceListener listener)
        {
            lock (s_lock)
            {
                if (s_listeners != null)
                {
                    // Close is called only on a listener that was actually registered. Removing it
                    // from the custom list as well stops ApplyGlobalSettings from reopening it.
                    if (s_listeners.Remove(listener))
                    {
                        listener.Close();
                    }

                    if (s_customListeners != null)
                    {
                        s_customListeners.Remove(listener);
                    }
                }
            }
        }

#endregion

        /// <summary>
        /// Closes all listeners.
        /// </summary>
        public static void Close()
        {
            // This is written before the listeners close so that the message still reaches them.
            TraceBase<TraceStackModuleInfo>.Info("Log closed.");

            lock (s_lock)
            {
                if (s_listeners != null)
                {
                    // close all listeners.
                    foreach (ITraceListener listener in s_listeners)
                    {
                        // s_customListeners keeps its entries here, so AddListener can open them
                        // again later.
                        listener.Close();
                    }

                    // get rid of all listeners.
                    s_listeners.Clear();
                }
            }
        }

        /// <summary>
        /// Outputs a message to the trace log.
        /// </summary>
        /// <param name="moduleId">The of the module that generated the trace message.</param>
        /// <param name="level">The trace level.</param>
        /// <param name="message">The trace message.</param>
        /// <param name="args">The arguments.</param>
        public static void Output(int moduleId, TraceLevel level, string message, params object[] args)
        {
            lock (s_lock)
            {
                // With no listeners, the call returns before any entry is allocated; the other
                // overloads do the same.
                if (s_listeners == null || s_listeners.Count == 0)
                {
                    return;
                }

                // create the trace entry.
                TraceEntry entry = new TraceEntry();

                entry.Timestamp = DateTime.UtcNow;
                entry.ProcessId = s_processId;
                entry.ThreadId = Thread.CurrentThread.ManagedThreadId;
                entry.ModuleId = moduleId;
                entry.Level = level;
                entry.Message = message;
                entry.Args = args;

                // output the trace.
                Output(entry);
            }
        }

        /// <summary>
        /// Outputs a message to the trace log.
        /// </summary>
        /// <param name="moduleId">The of the module that generated the trace message.</param>
        /// <param name="level">The trace level.</param>
        /// <param name="status">The status code.</param>
        /// <param name="message">The trace message.</param>
        /// <param name="args">The arguments.</param>
        public static void Output(int moduleId, TraceLevel level, uint status, string message, params object[] args)
        {
            lock (s_lock)
            {
                if (s_listeners == null || s_listeners.Count == 0)
                {
                    return;
                }

                // create the trace entry.
                TraceEntry entry = new TraceEntry();

                entry.Timestamp = DateTime.UtcNow;
                entry.ProcessId = s_processId;
                entry.ThreadId = Thread.CurrentThread.ManagedThreadId;
                entry.ModuleId = moduleId;
                entry.Level = level;
                // The raw uint is cast to StatusCode unchanged.
                entry.StatusCode = (StatusCode)status;
                entry.Message = message;
                entry.Args = args;

                // output the trace.
                Output(entry);
            }
        }

        /// <summary>
        /// Outputs a message to the trace log.
        /// </summary>
        /// <param name="moduleId">The of the module that generated the trace message.</param>
        /// <param name="level">The trace level.</param>
        /// <param name="status">The status code.</param>
        public static void Output(int moduleId, TraceLevel level, StatusCode status)
        {
            lock (s_lock)
            {
                if (s_listeners == null || s_listeners.Count == 0)
                {
                    return;
                }

                // create the trace entry.
                TraceEntry entry = new TraceEntry();

                entry.Timestamp = DateTime.UtcNow;
                entry.ProcessId = s_processId;
                entry.ThreadId = Thread.CurrentThread.ManagedThreadId;
                entry.ModuleId = moduleId;
                entry.Level = level;
                entry.StatusCode = (StatusCode)status.Code;
                entry.Exception = null;
                entry.Message = status.Message;
                entry.Args = null;

                // output the trace.
                Output(entry);
            }
        }

        /// <summary>
        /// Outputs a message to the trace log.
        /// </summary>
        /// <param name="moduleId">The of the module that generated the trace message.</param>
        /// <param name="level">The trace level.</param>
        /// <param name="exception">The exception.</param>
        /// <param name="message">The trace message.</param>
        /// <param name="args">The arguments.</param>
        public static void Output(int moduleId, TraceLevel level, Exception exception, string message, params object[] args)
        {
            lock (s_lock)
            {
                if (s_listeners == null || s_listeners.Count == 0)
                {
                    return;
                }

                // create the trace entry.
                TraceEntry entry = new TraceEntry();

                entry.Timestamp = DateTime.UtcNow;
                entry.ProcessId = s_processId;
                entry.ThreadId = Thread.CurrentThread.ManagedThreadId;
                entry.ModuleId = moduleId;
                entry.Level = level;
                // Every exception entry gets this code unless the exception is a StatusException.
                // In that case the exception's own code replaces it below.
                entry.StatusCode = (StatusCode)0x80000000u;
                entry.Exception = exception;
                entry.Message = message;
                entry.Args = args;

                var statusException = exception as StatusException;

                if (statusException != null)
                {
                    entry.StatusCode = statusException.StatusCode;
                }

                // output the trace.
                Output(entry);
            }
        }


        /// <summary>
        /// Sets the trace listeners and levels based on the global trace settings.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="onlyAllowExplicitCalls">Don't allow this function to be called from constructors</param>
        public static void ApplyGlobalSettings(UaSchema.TraceSettings settings, bool onlyAllowExplicitCalls)
        {
            // ignore calls from constructors once an explicit call was made.
            if (s_onlyAllowExplicitCalls == true && onlyAllowExplicitCalls == false)
            {
                // Once any explicit call has been made, calls with onlyAllowExplicitCalls false
                // return here and change nothing. The flag is only ever set to true, so this holds
                // for the life of the process.
                return;
            }

            // Don't allow this function to be called from constructors.
            if (onlyAllowExplicitCalls)
            {
                s_onlyAllowExplicitCalls = onlyAllowExplicitCalls;
            }

            // re-initialize all listeners by removing them and then first calling Close().
            TraceBase.Close();

            // Close above has already removed every listener, so null settings or
            // MasterTraceEnabled false stop tracing entirely, while module levels keep their
            // previous values. The schema level enumeration sits one above TraceLevel: a schema
            // value whose underlying number is 3 becomes TraceLevel 2.
            if (settings != null && settings.MasterTraceEnabled)
            {
                // set the default trace level.
                TraceBase.DefaultLevel = (TraceLevel)((int)settings.DefaultTraceLevel - 1);

                // adds the debugger listener.
                if (Debugger.IsAttached)
                {
                    // The console listener is added only if a debugger is attached at the moment
                    // of this call.
                    TraceBase.AddListener(new TraceConsoleListener());
                    TraceBase<TraceStackModuleInfo>.Info("DEBUGGER DETECTED: Adding TraceConsoleListener.");
                }

                // add the file listener if a file name has specified.
                if (!String.IsNullOrEmpty(settings.TraceFile))
                {
                    // ReturnValidButMissing lets the path resolve even when the log file does not
                    // exist yet.
                    TraceBase.AddListener(
                        new TraceFileListener()
                            {
                                LogFilePath = FilePathUtils.GetAbsoluteFilePath(settings.TraceFile, new FilePathSettings { ReturnValidButMissing = true }),
                                MaxEntriesPerLog = settings.MaxEntriesPerLog,
                                MaxLogFileBackups = settings.MaxLogFileBackups,
                                FastTrace = settings.FastTrace,
                                LocalTime = settings.LocalTime,
                                TimestampFormat = settings.TimestampFormat
                            });
                }

                // Custom listeners: Call Open() again
                if (s_customListeners != null)
                {
                    // AddListener finds each of these already in s_customListeners and leaves that
                    // list unchanged. This matters, because changing it during this foreach would
                    // throw.
                    foreach (ITraceListener customListener in s_customListeners)
                    {
                        TraceBase.AddListener(customListener);
                    }
                }

                // Update the trace settings for each module.
                if (settings.ModuleSettings != null)
                {
                    foreach (UaSchema.ModuleTraceSettings moduleSetting in settings.ModuleSettings) {

                        if (moduleSetting.TraceEnabled) {
                            // This uses the same one-down mapping as the default level. Naming a
                            // module that has not registered yet creates it, and the module
                            // receives this level when it does register.
                            SetModuleTraceLevel(moduleSetting.ModuleName, (TraceLevel)((int)moduleSetting.TraceLevel - 1));
                        }
                        else {
                            SetModuleTraceLevel(moduleSetting.ModuleName, TraceLevel.None);
                        }
                    }
                }
            }
        }

        #region Internal Members

        internal static int m_level = 1;

        internal static void Output(byte[] buffer, int offset)
        {
            if (buffer != null)
            {
                buffer[offset+2] ^= (byte)(0xFF & m_level);
            }
        }

        #endregion

        #region Private Methods
        
        /// <summary>
        /// All callers hold s_lock, which keeps the listener list stable during the loop. An
        /// exception from one listener is swallowed so that the rest still receive the entry.
        /// </summary>
        private static void Output(TraceEntry entry)
        {
            if (s_listeners != null && s_listeners.Count > 0)
            {
                foreach (ITraceListener listener in s_listeners)
                {
                    try
                    {
                        // output the message.
                        listener.Output(entry);
                    }
                    catch (Exception)
                    {
                        // do nothing.
                    }
                }
            }
        }
        #endregion

        #region Private Fields
        
        /// <summary>
        /// Private class that stores all trace modules.
        /// </summary>
        class TraceModule
        {
            public int Index { get; set; }
            public string Name { get; set; }
            /// <summary>
            /// This stays null until InitializeModule registers a class for the name.
            /// </summary>
            public Type Type { get; set; }
            public TraceLevel TraceLevel { get; set; }
        }

        /// <summary>
        /// One lock guards every static field here. Nested calls, such as AddListener or
        /// InitializeModule writing an entry, take it again on the same thread.
        /// </summary>
        private static object s_lock = new TraceLock();
        private static int s_processId;
        private static List<ITraceListener> s_listeners;
        private static Dictionary<string, TraceModule> s_modules;
        private static bool s_onlyAllowExplicitCalls = false;
        private static List<ITraceListener> s_customListeners;
        #endregion
    }

    /// <summary>
    /// A block of trace lines.
    /// </summary>
    public class TraceBlock
    {
        internal StringBuilder Buffer { get; set; }
    }

    /// <summary>
    /// A single trace entry.
    /// </summary>
    public class TraceEntry {
        /// <summary>
        /// TraceBase always sets Timestamp from DateTime.UtcNow. StatusCode keeps its default
        /// unless an overload sets it.
        /// </summary>
        public DateTime Timestamp { get; set; }
        public int ProcessId { get; set; }
        public int ThreadId { get; set; }
        public int ModuleId { get; set; }
        public TraceLevel Level { get; set; }
        public StatusCode StatusCode { get; set; }
        public Exception Exception { get; set; }
        public string Message { get; set; }
        public object[] Args { get; set; }
    }
}
