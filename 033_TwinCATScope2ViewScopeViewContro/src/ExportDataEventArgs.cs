using System;
using System.Collections.Generic;
using TCCommunications = TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// Argument of the export trace data event.
    /// </summary>
    public class ExportDataEventArgs : System.ComponentModel.CancelEventArgs
    {
        /// <summary>
        /// One entry per exported channel of the current frame; entries may be XYChannelFrame
        /// instances.
        /// </summary>
        private ExportDataEventArgs.ChannelFrame[] channelFrames;
        private uint frameCount;
        private uint frameNumber;
        private DateTime frameStartTime;
        private ExportMode mode;
        private long recordEndTime;
        private long recordStartTime;

        /// <summary>
        /// Gets the start time of the current record.
        /// </summary>
        public long RecordStartTime
        {
            get
            {
                return this.recordStartTime;
            }
        }

        /// <summary>
        /// Gets the end time of the current record.
        /// </summary>
        public long RecordEndTime
        {
            get
            {
                return this.recordEndTime;
            }
        }

        /// <summary>
        /// Gets the start time of the current frame as a <see cref="T:System.DateTime"/>.
        /// </summary>
        public DateTime FrameStartTime
        {
            get
            {
                return this.frameStartTime;
            }
        }

        /// <summary>
        /// Gets the export mode.
        /// </summary>
        public ExportMode Mode
        {
            get
            {
                return this.mode;
            }
        }

        /// <summary>
        /// Gets the Framecount. The total number of frames.
        /// </summary>
        public uint FrameCount
        {
            get
            {
                return this.frameCount;
            }
        }

        /// <summary>
        /// Gets the Framenumber. The number of the currently written frame.
        /// </summary>
        public uint FrameNumber
        {
            get
            {
                return this.frameNumber;
            }
        }

        /// <summary>
        /// Gets the channelframes of the currently written frame.
        /// </summary>
        public ExportDataEventArgs.ChannelFrame[] ChannelFrames
        {
            get
            {
                return this.channelFrames;
            }
        }

        /// <summary>
        /// Record times are passed through as raw longs, while only the frame start is converted to
        /// a local DateTime, so callers compare record bounds in the FILETIME tick domain.
        /// </summary>
        internal ExportDataEventArgs(long recordStartTime, long recordEndTime, long frameStartTime, ExportMode mode, uint frameCount, uint frameNumber, ExportDataEventArgs.ChannelFrame[] channelFrames)
        {
            this.recordStartTime = recordStartTime;
            this.recordEndTime = recordEndTime;
            // FromFileTime expects 100-nanosecond ticks since 1601 UTC and returns local time; a
            // negative value or one beyond DateTime.MaxValue throws ArgumentOutOfRangeException.
            this.frameStartTime = DateTime.FromFileTime(frameStartTime);
            this.mode = mode;
            this.frameCount = frameCount;
            this.frameNumber = frameNumber;
            // The array is stored by reference, so subscribers see and can alter the same frames
            // the exporter holds.
            this.channelFrames = channelFrames;
        }

        /// <summary>
        /// A single channel frame.
        /// </summary>
        /// <summary>The frame of the scope client's export, its channels those of this control.</summary>
        internal ExportDataEventArgs(TCCommunications.CommunicationsExportEventArgs e)
            : this(e.RecordStartTime, e.RecordEndTime, e.FrameStartTime.ToFileTime(), (ExportMode)(int)e.Mode, e.FrameCount, e.FrameNumber,
                  Array.ConvertAll(e.ChannelFrames, f => f is TCCommunications.CommunicationsExportEventArgs.XYChannelFrame
                      ? new XYChannelFrame((TCCommunications.CommunicationsExportEventArgs.XYChannelFrame)f)
                      : new ChannelFrame(f)))
        {
        }

        public class ChannelFrame
        {
            private ScopeViewControlChannel channel;
            private List<long> times;
            private List<object> values;

            public ScopeViewControlChannel Channel
            {
                get
                {
                    return this.channel;
                }
            }

            public List<long> Times
            {
                get
                {
                    return this.times;
                }
            }

            public List<object> Values
            {
                get
                {
                    return this.values;
                }
            }

            /// <summary>
            /// Times and Values are expected to be parallel lists, one value per timestamp; the
            /// lists are kept by reference, not copied.
            /// </summary>
            internal ChannelFrame(ScopeViewControlChannel channel, List<long> times, List<object> values)
            {
                this.channel = channel;
                this.times = times;
                this.values = values;
            }

            /// <summary>
            /// The "as" cast yields a null Channel when the communications channel is not a
            /// ScopeViewControlChannel, rather than throwing.
            /// </summary>
            internal ChannelFrame(TCCommunications.CommunicationsExportEventArgs.ChannelFrame frame)
                : this(frame.Channel as ScopeViewControlChannel, frame.Times, frame.Values)
            {
            }
        }

        /// <summary>
        /// A single XY channel frame.
        /// </summary>
        public class XYChannelFrame : ExportDataEventArgs.ChannelFrame
        {
            private List<object> xValues;

            public List<object> XValues
            {
                get
                {
                    return this.xValues;
                }
            }

            /// <summary>
            /// XValues is expected to pair index by index with Values, giving the X coordinate of
            /// each Y sample.
            /// </summary>
            internal XYChannelFrame(ScopeViewControlChannel channel, List<long> times, List<object> values, List<object> xValues)
                : base(channel, times, values)
            {
                this.xValues = xValues;
            }

            /// <summary>
            /// Same null-on-mismatch cast as the base conversion constructor.
            /// </summary>
            internal XYChannelFrame(TCCommunications.CommunicationsExportEventArgs.XYChannelFrame frame)
                : this(frame.Channel as ScopeViewControlChannel, frame.Times, frame.Values, frame.XValues)
            {
            }
        }
    }
}
