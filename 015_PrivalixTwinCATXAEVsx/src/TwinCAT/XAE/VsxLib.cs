/*
 * Sets up the library's shared trace sources, exposes two folder-path helpers, and provides small
 * MethodTrace subclasses that bind method tracing to a specific source. The static constructor
 * runs once, before the first access to any static member of VsxLibModule. As a result, the
 * sources are configured before any wrapper passes one to MethodTrace. The path properties are
 * recomputed on every read.
 */
using Microsoft.VisualStudio.Shell.Interop;
using TCatSysManagerLib;
using TwinCAT.XAE;
using EnvDTE;
using TwinCAT.Tracing;
using TwinCAT.Core;
using System.Xml.XPath;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using Microsoft.VisualStudio.Shell;
using System.Windows.Forms;

namespace TwinCAT.XAE
{
    /// <summary>
    /// Module of the TcXaeVsx library. It holds the trace sources of the library and some path helpers.
    /// </summary>
    public static class VsxLibModule
    {
        /// <summary>
        /// General TraceSource for the TcXaeVsx library.
        /// </summary>
        public static TcTraceSource Trace = new TcTraceSource("TcXaeVsx", 10000, SourceLevels.Warning, false, false);
        /// <summary>
        /// Each source is created with its own name and number and with the Warning level.
        /// </summary>
        public static TcTraceSource TraceAutomation = new TcTraceSource("AutomationInterface", 10001, SourceLevels.Warning, false, false);
        public static TcTraceSource TraceGlobalFind = new TcTraceSource("GlobalFind", 10013, SourceLevels.Warning, false, false);
        public static TcTraceSource TraceCCW = new TcTraceSource("RcwReferences", 10014, SourceLevels.Warning, false, false);

        /// <summary>
        /// Static initialization of the Vsx Library
        /// </summary>
        static VsxLibModule()
        {
            // initialize the trace sources
            Trace.DumpCaller = true;
            // DumpCaller is set on all four sources before any banner line is written.
            TraceAutomation.DumpCaller = true;
            TraceGlobalFind.DumpCaller = true;
            TraceCCW.DumpCaller = true;

            // The banner is an empty line, a rule, the message and the rule again, written in the
            // same order to each source so every log marks where the module was initialized.
            string msg = "=               VsxLibModule instantiated                   =";
            string dummy = "=============================================================";

            Trace.TraceInformation("");
            Trace.TraceInformation(dummy);
            Trace.TraceInformation(msg);
            Trace.TraceInformation(dummy);

            TraceAutomation.TraceInformation("");
            TraceAutomation.TraceInformation(dummy);
            TraceAutomation.TraceInformation(msg);
            TraceAutomation.TraceInformation(dummy);

            TraceGlobalFind.TraceInformation("");
            TraceGlobalFind.TraceInformation(dummy);
            TraceGlobalFind.TraceInformation(msg);
            TraceGlobalFind.TraceInformation(dummy);

            TraceCCW.TraceInformation("");
            TraceCCW.TraceInformation(dummy);
            TraceCCW.TraceInformation(msg);
            TraceCCW.TraceInformation(dummy);
        }

        /// <summary>
        /// Return the folder of the current IDE process.
        /// </summary>
        public static string ApplicationPath
        {
            // Application.ExecutablePath is the executable of the running process, so this gives
            // the host's folder, not the folder of this assembly; DllDirectoryPath gives that.
            get { return Path.GetDirectoryName(Application.ExecutablePath); }
        }

        /// <summary>
        /// Folder where this assembly is located
        /// </summary>
        public static string DllDirectoryPath
        {
            // Uses the location of the assembly holding this code, which can differ from
            // ApplicationPath when the library is loaded from another folder.
            get { return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location); }
        }
    }

    /// <summary>
    /// Each wrapper forwards its optional message and format arguments to MethodTrace with a fixed
    /// source; TraceCCW has no wrapper in this file.
    /// </summary>
    public class MethodTraceVsx : MethodTrace
    {
        public MethodTraceVsx(string message = null, params object[] args) : base(VsxLibModule.Trace, message, args) { }
    }
    public class MethodTraceAutomation : MethodTrace
    {
        public MethodTraceAutomation(string message = null, params object[] args) : base(VsxLibModule.TraceAutomation, message, args) { }
    }
    public class MethodTraceFind : MethodTrace
    {
        public MethodTraceFind(string message = null, params object[] args) : base(VsxLibModule.TraceGlobalFind, message, args) { }
    }

}
