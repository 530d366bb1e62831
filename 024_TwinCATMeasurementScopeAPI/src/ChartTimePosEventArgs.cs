using System;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Event args to notify xwaxis client of visible timeframe change
    /// </summary>
    public class ChartTimePosEventArgs : EventArgs
    {
        #region properties
        /// <summary>
        /// Visible time frame start time
        /// </summary>
        public long ChartStartTime
        {
            get;
            private set;
        }

        /// <summary>
        /// Visible time frame end time
        /// </summary>
        public long ChartEndTime
        {
            get;
            private set;
        }
        #endregion properties

        #region constructor
        /// <summary>
        /// Internal constructor, so only this assembly can raise the event. Start and end are
        /// stored unchanged and are not checked for order.
        /// </summary>
        internal ChartTimePosEventArgs(long start, long end)
        {
            ChartStartTime = start;
            ChartEndTime = end;
        }
        #endregion constructor
    }
}
