using TwinCAT.Scope2.Tools;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// Provides extensions for the Scope module. 
    /// Holds trace sources and so on.
    /// </summary>
    public static class ScopeControlModule
    {
        /// <summary>
        /// Gets the trace source.
        /// </summary>
        public static TcTraceSource ScopeControlTrace
            = new TcTraceSource("ScopeControlTraceSource", 8443);

        /// <summary>
        /// Uses the same numeric id as ScopeControlTrace and differs only by name, keeping memory
        /// tracing switchable separately.
        /// </summary>
        public static TcTraceSource ScopeControlMemTrace
           = new TcTraceSource("ScopeControlMemoryTraceSource", 8443);
    }
}
