/*
 * Holds one queued batch, the sample times with matching X and Y values, as list references until
 * the writer thread formats them.
 */
using System.Collections.Generic;

namespace TwinCAT.Scope2.ScopeClient.Exporter
{
    struct ExportBufferObject
    {
        public List<long> Times;
        public List<object> xValues;
        public List<object> yValues;

        public ExportBufferObject(List<long> Times, List<object> xValues, List<object> yValues)
        {
            this.Times = Times;
            this.xValues = xValues;
            this.yValues = yValues;
        }
    }
}
