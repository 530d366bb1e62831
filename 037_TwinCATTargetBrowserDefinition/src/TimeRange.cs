using System;
using System.IO;

namespace TwinCAT.TargetBrowser.Definition
{
    /// <summary>
    /// A time span from StartTime to EndTime. Binary form: both times as Int64 (DateTime.ToBinary),
    /// 16 bytes.
    /// </summary>
    [Serializable]
    public class TimeRange : ITimeRange
    {
        public TimeRange()
        {
        }

        public TimeRange(DateTime startTime, DateTime endTime)
        {
            this.StartTime = startTime;
            this.EndTime = endTime;
        }

        public TimeRange(BinaryReader reader)
        {
            Read(reader);
        }

        public DateTime StartTime { get; set; }

        public DateTime EndTime { get; set; }

        /// <summary>
        /// Length of the range in ticks (100 ns).
        /// </summary>
        public long TickRange
        {
            get { return this.EndTime.Ticks - this.StartTime.Ticks; }
        }

        /// <summary>
        /// True when start and end are the same point in time.
        /// </summary>
        public bool IsEmpty
        {
            get { return this.TickRange == 0; }
        }

        /// <summary>
        /// True when the range does not end before it starts.
        /// </summary>
        public bool IsValid
        {
            get { return this.TickRange >= 0; }
        }

        public TimeRange Clone()
        {
            return new TimeRange(this.StartTime, this.EndTime);
        }

        public static TimeRange Clone(TimeRange range)
        {
            return range == null ? null : range.Clone();
        }

        public void Read(BinaryReader reader)
        {
            this.StartTime = DateTime.FromBinary(reader.ReadInt64());
            this.EndTime = DateTime.FromBinary(reader.ReadInt64());
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(this.StartTime.ToBinary());
            writer.Write(this.EndTime.ToBinary());
        }

        public int GetBufferSize()
        {
            return 16;
        }

        public override bool Equals(object obj)
        {
            TimeRange other = obj as TimeRange;
            return other != null && other.StartTime == this.StartTime && other.EndTime == this.EndTime;
        }

        public override int GetHashCode()
        {
            return this.StartTime.GetHashCode() ^ this.EndTime.GetHashCode();
        }

        public override string ToString()
        {
            return this.StartTime + " - " + this.EndTime;
        }
    }
}
