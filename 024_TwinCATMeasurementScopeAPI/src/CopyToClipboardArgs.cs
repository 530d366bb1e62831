/*
 * Two event argument types for copying charts to the clipboard. CopyClipboardStartupArgs holds a
 * chart, its rectangle and a pair of doubles for each axis. CopyToClipboardArgs gathers a list of
 * these, one entry per chart.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using TwinCAT.Measurement.Scope.API.Model;

namespace TwinCAT.Measurement.Scope.API
{
    public class CopyClipboardStartupArgs : EventArgs
    {
        /// <summary>
        /// Stores the given references as they are, without checks, so null arguments reach the
        /// properties unchanged.
        /// </summary>
        public CopyClipboardStartupArgs(Chart chart, Rectangle size, Dictionary<Axis, Tuple<double, double>> axisScaling)
        {
            Chart = chart;
            ChartSize = size;
            AxisScalings = axisScaling;
        }

        public Rectangle ChartSize
        {
            get;
            private set;
        }

        public Chart Chart
        {
            get;
            private set;
        }

        public Dictionary<Axis, Tuple<double, double>> AxisScalings
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Carries the caller's list itself, so any change to that list later is seen through
    /// StartupArgs.
    /// </summary>
    public class CopyToClipboardArgs : EventArgs
    {
        public CopyToClipboardArgs(List<CopyClipboardStartupArgs> startupArgs)
        {
            StartupArgs = startupArgs;
        }

        public List<CopyClipboardStartupArgs> StartupArgs
        {
            get;
            private set;
        }

    }
}
