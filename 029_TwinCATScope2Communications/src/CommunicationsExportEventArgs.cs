using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Contains all information about Export event
    /// </summary>
    public class CommunicationsExportEventArgs:CancelEventArgs
    {
        /// <summary>
        /// The record times stay as raw FILETIME values, while frame start time is converted in the
        /// constructor.
        /// </summary>
        long recordStartTime;
        long recordEndTime;
        DateTime frameStartTime;
        ExportEventMode mode;
        uint frameCount;
        uint frameNumber;
        ChannelFrame[] channelFrames;

        /// <summary>
        /// Start date and time of the records
        /// </summary>
        public long RecordStartTime
        {
            get
            {
                return recordStartTime;
            }
        }

        /// <summary>
        /// End date and time of the records
        /// </summary>
        public long RecordEndTime
        {
            get
            {
                return recordEndTime;
            }
        }

        /// <summary>
        /// Start date and time for the current frame
        /// </summary>
        public DateTime FrameStartTime
        {
            get
            {
                return frameStartTime;
            }
        }

        /// <summary>
        /// Current event mode
        /// </summary>
        public ExportEventMode Mode
        {
            get
            {
                return mode;
            }
        }
            
        /// <summary>
        /// Sum of all frames
        /// </summary>
        public uint FrameCount
        {
            get
            {
                return frameCount;
            }
        }
            
        /// <summary>
        /// Current frame number
        /// </summary>
        public uint FrameNumber
        {
            get
            {
                return frameNumber;
            }
        }
            
        /// <summary>
        /// Channel frames of the all channel containing the values and times of the current frame
        /// </summary>
        public ChannelFrame[] ChannelFrames
        {
            get
            {
                return channelFrames;
            }
        }

        /// <summary>
        ///Creates CommunicationsExportEventArgs from start time, end time, start time of frame, event mode, amout of frames, current frame number, channel frames
        /// </summary>
        /// <param name="recordStartTime">Start date and time of the records</param>
        /// <param name="recordEndTime">End date and time of the records</param>
        /// <param name="frameStartTime">Start date and time for the current frame</param>
        /// <param name="mode">Current event mode</param>
        /// <param name="frameCount">Sum of all frames</param>
        /// <param name="frameNumber">Current frame number</param>
        /// <param name="channelFrames">>Channel frames of the all channel containing the values and times of the current frame</param>
        public CommunicationsExportEventArgs(long recordStartTime, long recordEndTime, long frameStartTime, ExportEventMode mode, uint frameCount, uint frameNumber, ChannelFrame[] channelFrames)
        {
            this.recordStartTime = recordStartTime;
            this.recordEndTime = recordEndTime;
            // FromFileTime yields local time and throws for negative or out-of-range values.
            this.frameStartTime = DateTime.FromFileTime(frameStartTime);
            this.mode = mode;
            this.frameCount = frameCount;
            this.frameNumber = frameNumber;
            // The array and the lists are kept by reference, so later changes by the caller show
            // through.
            this.channelFrames = channelFrames;
        }

        /// <summary>
        /// Container-class for channnel frames
        /// </summary>
        public class ChannelFrame
        {
            IScopeChannel channel;
            List<long> times;
            List<Object> values;

            /// <summary>
            /// Corresponding data channel
            /// </summary>
            public IScopeChannel Channel
            {
                get
                {
                    return channel;
                }
            }

            /// <summary>
            /// FileTimes of the frame
            /// </summary>
            public List<long> Times
            {
                get
                {
                    return times;
                }
            }

            /// <summary>
            /// Signal values of the frame, can be also enumeration
            /// </summary>
            public List<object> Values
            {
                get
                {
                    return values;
                }
            }

            /// <summary>
            /// Creates a ChannelFrame from a channel, FileTimes, Signal Values
            /// </summary>
            /// <param name="channel">Corresponding data channel</param>
            /// <param name="times">List of FileTimes, time must be in FileTime</param>
            /// <param name="values">List of signal values</param>
            public ChannelFrame(IScopeChannel channel, List<long> times, List<object> values)
            {
                this.channel = channel;
                // Times is expected to be FILETIME values that match Values one to one.
                this.times = times;
                this.values = values;
            }
        }

        /// <summary>
        /// Container-class for xy-Mode channel frames
        /// </summary>
        public class XYChannelFrame : ChannelFrame
        {
            List<Object> xValues;

            /// <summary>
            /// X-Values of xy-Mode
            /// </summary>
            public List<Object> XValues
            {
                get
                {
                    return xValues;
                }
            }

            /// <summary>
            /// Creates an <see cref="XYChannelFrame"/> from a channel, times, y values, x values.
            /// </summary>
            /// <param name="channel">Corresponding data channel</param>
            /// <param name="times">List of FileTimes, time must be in FileTime</param>
            /// <param name="values">List of y signal values</param>
            /// <param name="xValues">List of x signal values</param>
            public XYChannelFrame(IScopeChannel channel, List<long> times, List<object> values, List<object> xValues) : base(channel, times, values)
            {
                this.xValues = xValues;
            }
        }
    }
}
