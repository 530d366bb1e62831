/*
 * Hands out two static trace sources, each built on the first read of its property and then
 * returned unchanged on every later read, so all callers share one instance per source.
 */
using TwinCAT.Scope2.Tools;

namespace TwinCAT.Measurement.Scope.API.Export
{
    /// <summary>
    /// Export module
    /// </summary>
    public static class ExportModule
    {
        /// <summary>
        /// Stays null until ExportTrace is first read, which is the only place it is assigned.
        /// </summary>
        private static TcTraceSource _ExportTrace;
        private static TcTraceSource _ExportToolMemTrace;

        /// <summary>
        /// Trace source for export
        /// </summary>
        public static TcTraceSource ExportTrace
        {
            get
            {
                if(_ExportTrace == null)
                {
                    _ExportTrace = new TcTraceSource("ExportToolTraceSource", 8450);
                }
                return _ExportTrace;
            }
        }

        /// <summary>
        /// Trace source for memory events
        /// </summary>
        public static TcTraceSource ExportToolMemTrace
        {
            get
            {
                if(_ExportToolMemTrace == null)
                {
                    // Takes the same numeric argument as the export trace source but a different
                    // source name.
                    _ExportToolMemTrace = new TcTraceSource("ExportToolMemoryTraceSource", 8450);
                }
                return _ExportToolMemTrace;
            }
        }
    }
}
