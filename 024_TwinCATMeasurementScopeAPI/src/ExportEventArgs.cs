using System;
using System.Collections.Generic;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Model;
using TwinCAT.Scope2.ScopeClient;

namespace TwinCAT.Measurement.Scope.API
{
    /// <summary>
    /// Provides data to diadem connector
    /// </summary>
    public class ExportEventArgs:System.ComponentModel.CancelEventArgs
    {
        #region nested classes
        /// <summary>
        /// Provides channel related data
        /// </summary>
        public class ChannelFrame
        {
            /// <summary>
            /// Instance of diadem-channel-frame
            /// </summary>
            /// <param name="channel">Channel on which Times and Values belongs</param>
            /// <param name="times">List of Times were databuffers have been read</param>
            /// <param name="values">Value list of requestd read data buffers</param>
            public ChannelFrame(Channel channel, List<long> times, List<object> values)
            {
                // Times and Values are stored as passed; nothing here checks that the two lists
                // have the same length.
                this.Channel = channel;
                this.Times = times;
                this.Values = values;
            }

            /// <summary>
            /// Data buffers which had been read for data sequence
            /// </summary>
            public Channel Channel
            {
                get;
                private set;
            }

            /// <summary>
            /// Position in time of read data 
            /// </summary>
            public List<long> Times
            {
                get;
                private set;
            }
            /// <summary>
            /// Data of selected databuffer
            /// </summary>
            public List<object> Values
            {
                get;
                private set;
            }
        }

        /// <summary>
        /// Provides channel related data
        /// </summary>
        public class XYChannelFrame : ChannelFrame
        {
            /// <summary>
            /// Instance of diadem-channel-frame
            /// </summary>
            /// <param name="channel">Channel on which Times and Values belongs</param>
            /// <param name="times">List of Times were databuffers have been read</param>
            /// <param name="values">Value list of requestd read data buffers</param>
            /// <param name="xValues">XValues list of XY-sequence</param>
            public XYChannelFrame(Channel channel, List<long> times, List<object> values,List<object>xValues)
                :base(channel,times,values)
            {
                // XValues sit alongside Values for X(Y) sequences; nothing here checks that the
                // lengths match.
                XValues = xValues;
            }

            /// <summary>
            /// XValues list of XY-sequence
            /// </summary>
            public List<object> XValues
            {
                get;
                private set;
            }
        }
        #endregion nested classes

        #region constructor
        /// <summary>
        /// Instance of export-event-arguments
        /// </summary>
        /// <param name="recordStartTime">first background Timestamp from first sample of all attached channels contained in a project</param>
        /// <param name="recordEndTime">last background Timestamp on last sample of all attached channels contained in a project</param>
        /// <param name="frameStartTime">time which can be used for time calculation in the different diadem exports</param>
        /// <param name="mode">specifies the eventmode of diadem export</param>
        /// <param name="frameCount">total event count</param>
        /// <param name="frameNumber">current event count</param>
        /// <param name="channelFrames">ExportEventArgs.ChannelFrame Array contains data of all attched channels and their ChannelName</param>
        public ExportEventArgs(long recordStartTime, long recordEndTime, long frameStartTime, EventExportMode mode, uint frameCount, uint frameNumber, ChannelFrame[] channelFrames)
        {
            // Record start and end are kept as raw long values, unlike the frame start.
            RecordStartTime = recordStartTime;
            RecordEndTime = recordEndTime;
            // frameStartTime is read as a Windows file time, counted in 100 ns ticks from 1601 UTC
            // and converted to local time. Out-of-range values throw ArgumentOutOfRangeException.
            FrameStartTime = DateTime.FromFileTime(frameStartTime);
            Mode = mode;
            // FrameNumber is the current frame and FrameCount is the total, so a run that exports
            // 3 frames sends FrameCount 3 with FrameNumber set for each frame in turn.
            FrameCount = frameCount;
            FrameNumber = frameNumber;
            // The array is stored as passed, not copied.
            ChannelFrames = channelFrames;
        }
        #endregion constructor

        #region properties

        /// <summary>
        /// first background Timestamp from first sample of all attached channels contained in a project
        /// 
        /// framestart time should be chosen after Y(t) -> Y value will be displayed on timeaxis in diadem
        /// framestart time should be chosen after X(t) -> X value will be displayed diadem in relation to the first background Timestamp in project
        /// </summary>
        public long RecordStartTime
        {
            get;
            private set;
        }

        /// <summary>
        /// last background Timestamp on last sample of all attached channels contained in a project
        /// </summary>
        public long RecordEndTime
        {
            get;
            private set;
        }

        /// <summary>
        /// time which can be used for time calculation in the different diadem exports
        /// </summary>
        public DateTime FrameStartTime
        {
            get;
            private set;
        }

        /// <summary>
        /// mode of export event to diadem
        /// </summary>
        public EventExportMode Mode
        {
            get;
            private set;
        }

        /// <summary>
        /// total event count
        /// </summary>
        public uint FrameCount
        {
            get;
            private set;
        }


        /// <summary>
        /// current event count
        /// </summary>
        public uint FrameNumber
        {
            get;
            private set;
        }

        /// <summary>
        /// ExportEventArgs.ChannelFrame Array contains data of all attched channels and their ChannelName
        /// </summary>
        public ChannelFrame[] ChannelFrames
        {
            get;
            private set;
        }
        #endregion properties
    }
}
