using System;
using System.Collections.Generic;
using System.Windows.Forms;


namespace TwinCAT.Scope2.Charting.ChartingBase
{
    /// <summary>
    /// variables that are passed with the ZoomEvent 
    /// </summary>
    public class ZoomEventArgs : EventArgs
    {
        /// <summary>
        /// all the yaxes with ranges, where a zoom was performed
        /// </summary> 
        public Dictionary<Axis, ValueRange> AxisRanges;

        /// <summary>
        /// constructor
        /// </summary>
        public ZoomEventArgs()
        {
            // Starts empty, so a handler always gets a dictionary to read, even when no axis was
            // zoomed; axes are keys, so each appears once.
            AxisRanges = new Dictionary<Axis,ValueRange>();
        }
    }
}
