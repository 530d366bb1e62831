/*
 * Groups a list of time stamps with lists of x and y values. The constructor stores the given list
 * references as they are, without copying them.
 */
using System.Collections.Generic;
namespace TwinCAT.Measurement.Scope.API.Export
{
    internal struct ExportBufferObject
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
