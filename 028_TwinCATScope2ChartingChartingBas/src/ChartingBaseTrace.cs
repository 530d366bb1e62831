/*
 * Supplies two shared trace sources, one general and one for memory tracing. Their TraceError and
 * TraceWarning overloads discard their arguments and write nothing.
 */
namespace TwinCAT.Scope2.Charting.ChartingBase
{
    using System;
    using System.Diagnostics;

    // Static stubber class
    public static class ChartingBaseModule
    {

        public static DummyTraceSource ChartingBaseTrace = new DummyTraceSource("ChartingBaseTraceSource");
        public static DummyTraceSource ChartingBaseMemTrace = new DummyTraceSource("ChartingBaseMemoryTraceSource");

    }
    public class DummyTraceSource : TraceSource
    {
        public DummyTraceSource(string source)

            : base(source)
        {

        }

        /// <summary>
        /// The inherited TraceSource methods are untouched and behave as in the base class.
        /// </summary>
        public void TraceError(Exception ex)
        {
        }
        public void TraceError(string msg)
        {
        }
        public void TraceError(string msg, Exception ex)
        {
        }

        public void TraceWarning(string msg)
        {
        }
    }
}
