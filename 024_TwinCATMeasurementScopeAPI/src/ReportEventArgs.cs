/*
 * Report event arguments that hold a chart background and a legend font size in public fields. The
 * manual and automatic kinds derive from ReportArgs, and the automatic one also holds a start and
 * end time.
 */
using System;

namespace TwinCAT.Measurement.Scope.API
{
    public class ReportArgs : EventArgs
    {
        public ReportChartBackground chartBackground;
        public long LegendFontSize;

        /// <summary>
        /// Leaves chartBackground at its default value and LegendFontSize at 0.
        /// </summary>
        public ReportArgs() { }

        public ReportArgs(ReportChartBackground chartBackground, long legendFontSize)
        {
            this.chartBackground = chartBackground;
            this.LegendFontSize = legendFontSize;
        }
    }

    public class ReportManualArgs : ReportArgs
    {
        public ReportManualArgs() : base() { }

        public ReportManualArgs(ReportChartBackground chartBackground, long legendFontSize) : base(chartBackground, legendFontSize) { }
    }

    /// <summary>
    /// StartTime and EndTime are public fields that any constructor leaves at 0 when not passed.
    /// </summary>
    public class ReportAutomaticArgs : ReportArgs
    {
        public long StartTime;
        public long EndTime;

        public ReportAutomaticArgs() : base() { }

        /// <summary>
        /// The base is called with no arguments, so background and font size keep their defaults.
        /// </summary>
        public ReportAutomaticArgs(long startTime, long endTime) : base()
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
        }

        /// <summary>
        /// Only EndTime is set; StartTime stays 0, so a call with 500 gives a range from 0 to 500.
        /// </summary>
        public ReportAutomaticArgs(long endTime) : base()
        {
            this.EndTime = endTime;
        }

        public ReportAutomaticArgs(ReportChartBackground chartBackground, long legendFontSize) : base(chartBackground, legendFontSize) { }

        public ReportAutomaticArgs(ReportChartBackground chartBackground, long legendFontSize, long startTime, long endTime) : base(chartBackground, legendFontSize)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
        }
    }
}
