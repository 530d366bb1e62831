namespace TwinCAT.BaseUI
{
    using System.Diagnostics;
    using System.Reflection;
    using System.IO;
    using TwinCAT.Tracing;
    using System.Windows.Forms;

    /// <summary>
    /// Class with common functions for all windows applications
    /// </summary>
    public static class BaseUIModule
    {
        #region Trace
        /// <summary>
        /// Common TraceSource for the whole scope
        /// </summary>
        public static TcTraceSource Trace = new TcTraceSource("BaseUITraceSource", AmsCategories.TCScope, SourceLevels.Warning, false/*AddHiddenTraceListener*/, false/*UseEventLogForDefaultTraceListener*/);
        #endregion

        #region Properties
        /// <summary>
        /// Returns the directory of the .exe without trailing backslash
        /// </summary>
        public static string ApplicationPath
        {
            get
            {
                // Example: C:\Tools\app.exe gives C:\Tools.
                string path = Application.ExecutablePath;
                return Path.GetDirectoryName(path);
            }
        }

        /// <summary>
        /// Returns the directory of the executing assembly without trailing backslash
        /// </summary>
        public static string DllDirectoryPath
        {
            get
            {
                // This is the assembly that holds BaseUIModule, so the result can differ from
                // ApplicationPath when this library is loaded from another folder.
                Assembly assembly = Assembly.GetExecutingAssembly();
                return Path.GetDirectoryName(assembly.Location);
            }
        }
        #endregion
    }
}
