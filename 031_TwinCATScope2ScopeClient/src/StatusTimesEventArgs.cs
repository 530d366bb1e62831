using System;

namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// deliveres all times for by the last given status message
    /// </summary>
    public class StatusTimesEventArgs : EventArgs
    {
        /// <summary>
        /// All three times are discrete time stamps and are copied as given, with no ordering
        /// check.
        /// </summary>
        long runStartTime;
        long recordStartTime;
        long endTime;

        /// <summary>
        /// Holds the times taken from one status message. Handlers read them together, so they stay
        /// consistent with each other.
        /// </summary>
        internal StatusTimesEventArgs(long runStartTime, long recordStartTime, long endTime)
        {
            this.runStartTime = runStartTime;
            this.recordStartTime = recordStartTime;
            this.endTime = endTime;
        }

        /// <summary>
        /// the discrete time of the display start
        /// </summary>
        public long RunStartTime
        {
            get { return this.runStartTime; }
        }

        /// <summary>
        /// the discrete time (standing after runStartTime) of the record start
        /// </summary>
        public long RecordStartTime
        {
            get { return this.recordStartTime; }
        }

        /// <summary>
        /// the discrete end time
        /// </summary>
        public long EndTime
        {
            get { return this.endTime; }
        }
    }
}
