namespace TwinCAT.Scope2.Tools
{
    /// <summary>
    /// Trace source of a scope component (name and event id), on the TwinCAT trace sources.
    /// </summary>
    public class TcTraceSource : TwinCAT.Tracing.TcTraceSource
    {
        public TcTraceSource(string name, int id)
            : base(name, id)
        {
        }
    }
}
