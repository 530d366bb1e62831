using System.Collections.Generic;
using System;
using TwinCAT.Scope2.ScopeClient;
using System.Threading;
using System.Linq;
using TwinCAT.Measurement.Scope.API.Properties;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Measurement.Scope.API.Export
{

    /// <summary>
    /// A <see cref="DataBaseExportChannelBuffer"/> object for all exported channels
    /// </summary>
    internal class DataBaseExportBuffer
    {
        #region Public Fields

        /// <summary>
        /// The latest recorded time
        /// </summary>
        internal long EndTime;


        /// <summary>
        /// An instance of the <see cref="DataBaseExportChannelBuffer"/> for every scope <see cref="ClientChannel"/> 
        /// </summary>
        internal Dictionary<ClientChannel, DataBaseExportChannelBuffer> ChannelBuffer;


        /// <summary>
        /// The buffer ready <see cref="AutoResetEvent"/>
        /// </summary>
        internal AutoResetEvent ReadyEvent;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="DataBaseExportBuffer"/> class.
        /// </summary>
        /// <param name="Channels">The channels.</param>
        /// <param name="IsArrayBar">if set to <c>true</c> the channel is an array.</param>
        /// <param name="StartTime">The start time.</param>
        /// <param name="ReadyEvent">The ready event.</param>
        /// <exception cref="System.ArgumentException">DataBaseExportBuffer need at least 1 Channel musst be binded to DisplayGroup</exception>
        public DataBaseExportBuffer(List<ClientChannel> Channels, List<bool> IsArrayBar, long StartTime, AutoResetEvent ReadyEvent)
        {

            // At least one channel is required, because GetTimes reads the time base from the
            // first channel buffer.
            if (Channels.Count == 0)
            {
                throw new ArgumentException(Resource.DataBaseExportBuffer_DataBaseExportBuffer_At_Least_1_Channel_musst_be_binded_to_DisplayGroup);
            }


            // One below StartTime, so a frame ending exactly at StartTime still counts as new
            // data.
            EndTime = StartTime - 1;

            ChannelBuffer = new Dictionary<ClientChannel, DataBaseExportChannelBuffer>();

            for (int i = 0; i < Channels.Count; i++)
            {
                // IsArrayBar must have at least as many entries as Channels and is matched to it
                // by index.
                if (IsArrayBar[i])
                    ChannelBuffer.Add(Channels[i], new DataBaseExportArrayChannelBuffer(StartTime));
                else
                    ChannelBuffer.Add(Channels[i], new DataBaseExportChannelBuffer(StartTime));
            }

            this.ReadyEvent = ReadyEvent;
        }
        #endregion

        internal bool Contains(ClientChannel channel)
        {
            return ChannelBuffer.ContainsKey(channel);
        }
        #region Internal Methods

        /// <summary>
        /// Gets the values.
        /// </summary>
        /// <param name="Channel">The channel.</param>
        /// <param name="StartTime">The start time.</param>
        /// <param name="EndTime">The end time.</param>
        /// <returns></returns>
        internal IEnumerable<object> GetValues(ClientChannel Channel, long StartTime, long EndTime, int idx)
        {
            return ChannelBuffer[Channel].GetValues(StartTime, EndTime, idx);
        }

        /// <summary>
        /// Adds the frames.
        /// </summary>
        /// <param name="Frame">The frame.</param>
        internal void AddFrames(DisplayFrameEventArgs Frame)
        {
            // Every channel in the frame must be a key of ChannelBuffer, or the lookup throws.
            foreach (KeyValuePair<ClientChannel, SingleChannelFrame> singleFrame in Frame.ChannelFrames.SelectMany(x => x.SingleFrames))
            {
                ChannelBuffer[singleFrame.Value.Channel].AddFrame(singleFrame.Value);
            }
            // The common end time is the smallest end time over all channels, so only times that
            // every channel has already received are treated as complete.
            EndTime = ChannelBuffer.Select(x => x.Value).Min(x => x.EndTime);
        }
        /// <summary>
        /// Gets the times.
        /// </summary>
        /// <param name="StartTime">The start time.</param>
        /// <param name="EndTime">The end time.</param>
        /// <returns></returns>
        internal IEnumerable<long> GetTimes(long StartTime, long EndTime)
        {
            // The first channel's corrected times form the row time base for all channels.
            return ChannelBuffer.First().Value.GetTimes(StartTime, EndTime);
        }

        /// <summary>
        /// Trims the buffer
        /// </summary>
        /// <param name="EndTime">The end time.</param>
        internal void Trim(long EndTime)
        {
            foreach (DataBaseExportChannelBuffer cBuffer in ChannelBuffer.Select(x => x.Value))
            {
                cBuffer.TrimBuffer(EndTime);
            }
        }
        #endregion
    }
}
