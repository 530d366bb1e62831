/*
 * Holds the run start, record start and record end as Windows file times, exposing them raw, as
 * local DateTime values and as the recorded span; only the end can change after construction.
 */
using System;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    public class ScopeStatusTimes
    {
        long startRun;
        public long StartRun
        {
            get { return startRun; }
        }

        long startRecord;
        public long StartRecord
        {
            get { return startRecord; }
        }

        long recordEnd;
        public long RecordEnd
        {
            get { return recordEnd; }
            set { recordEnd = value; }
        }

        public long RecordBuffer
        {
            // The difference is in 100-nanosecond file-time units, so an end minus start of
            // 50,000,000 means 5 seconds.
            get { return recordEnd - startRecord; }
        }

        public DateTime StartRun_DT
        {
            // FromFileTime gives local time and throws for a negative or out-of-range stamp.
            get { return DateTime.FromFileTime(startRun); }
        }

        public DateTime StartRecord_DT
        {
            get { return DateTime.FromFileTime(startRecord); }
        }

        public DateTime RecordEnd_DT
        {
            get { return DateTime.FromFileTime(recordEnd); }
        }

        public TimeSpan RecordBuffer_TS
        {
            // File-time units and TimeSpan ticks are both 100 ns, so no scaling is needed.
            get { return new TimeSpan(this.RecordBuffer); }
        }

        internal ScopeStatusTimes(long startRun, long startRecord, long endRecord)
        {
            this.startRun = startRun;
            this.startRecord = startRecord;
            this.recordEnd = endRecord;
        }
    }
}
