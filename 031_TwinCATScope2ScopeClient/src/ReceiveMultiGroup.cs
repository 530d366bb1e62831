using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Logging;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;

namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// TC3 scope client receive group object that represents a ADS connection.
    /// </summary>
    public class ReceiveMultiGroup
    {
        internal bool AutoReconnect = true;
        /// <summary>
        /// base timeout value in milli second for the ordered data response from the TC3 ADS server.
        /// 25 MilliSeconds per bound channel are added
        /// </summary>
        private int orderDataTimeout = 3000;

        /// <summary>
        /// reference to the TC3 scope client object that creates this group client object.
        /// </summary>
        TcAdsMultiScopeClient parent;

        /// <summary>
        /// incremental counter for used client group handles
        /// </summary>
        static int clientHandleCounter;

        /// <summary>
        /// list of channels that are assign to this group
        /// </summary>
        List<ClientChannel> channels;
        List<ClientChannel> singleInfoChannels;

        /// <summary>
        /// list with the internal subgroups to separate the connections to the different partners
        /// </summary>
        List<ReceiveSingleGroup> receiveGroups;

        /// <summary>
        /// maximum value of samples per frame
        /// </summary>
        int maxResolution;

        /// <summary>
        /// minimum view width
        /// </summary>
        private const long FrameWidthMinimum = 1000000;  // 1 ms

        /// <summary>
        /// buffer list to hold the values during a scope display
        /// </summary>
        Hashtable frameInfoBuffers;
        Hashtable frameDataBuffers;
        Hashtable orderDataBuffers;
        AutoResetEvent orderDataArrived;

        /// <summary>
        /// compression mode
        /// </summary>
        int compressionMode;

        /// <summary>
        /// clientHandle
        /// </summary>
        int clientHandle;

        /// <summary>
        /// display notification handle
        /// </summary>
        UInt32 notificationHandle;

        /// <summary>
        /// client data frame time
        /// </summary>
        long clientDataFrameTime;

        /// <summary>
        /// client info frame time
        /// </summary>
        long clientInfoFrameTime;

        /// <summary>
        /// client sample time
        /// </summary>
        long clientSampleTime;

        /// <summary>
        /// client samples per frame
        /// </summary>
        long clientSamplesPerFrame;

        /// <summary>
        /// client delay send time
        /// </summary>
        long clientDelaySendTime;

        /// <summary>
        /// flag to show connection state
        /// </summary>
        bool connected;

        /// <summary>
        /// flag to show live state
        /// </summary>
        bool live;

        /// <summary>
        /// maximum sample time of all channels in record mode - for live, historical frames
        /// </summary>
        long maxRecordSampleTime;

        /// <summary>
        /// minimum sample time of all channels in record mode
        /// </summary>
        long minRecordSampleTime;

        ScopeServerErrorCode OrderedDataErrorCode;

        /// <summary>
        /// client internal constructor
        /// </summary>
        /// <param name="parent">reference to TC3 scope client object that creates this object</param>
        internal ReceiveMultiGroup(TcAdsMultiScopeClient parent, long clientDataFrameTime, long clientInfoFrameTime, long clientSampleTime, long clientSamplesPerFrame, long clientDelaySendTime, int maxResolution)
        {
            receiveGroups = new List<ReceiveSingleGroup>();
            this.channels = new List<ClientChannel>();
            this.singleInfoChannels = new List<ClientChannel>();
            this.parent = parent;
            // Handles are unique per process and start at 1. The increment is not atomic, so
            // concurrent construction could produce duplicates.
            clientHandle = clientHandleCounter = clientHandleCounter + 1;
            this.clientDataFrameTime = clientDataFrameTime;
            this.clientInfoFrameTime = clientInfoFrameTime;
            this.clientSampleTime = clientSampleTime;
            this.clientSamplesPerFrame = clientSamplesPerFrame;
            this.clientDelaySendTime = clientDelaySendTime;
            this.maxResolution = maxResolution;
            frameDataBuffers = new Hashtable();
            frameInfoBuffers = new Hashtable();
            orderDataBuffers = new Hashtable();
            orderDataArrived = new AutoResetEvent(false);
        }

        public event EventHandler<FrameDataEventArgs> FrameDataEvent;
        public event EventHandler<FrameDataEventArgs> OrderedDataEvent;
        public event EventHandler<FrameInfoEventArgs> FrameInfoEvent;

        /// <summary>
        /// A changed compression mode is pushed to every existing sub group. Groups added later
        /// copy it in AddReceiveGroup.
        /// </summary>
        internal int CompressionMode
        {
            get { return compressionMode; }
            set { 
                if (value != compressionMode) {
                    compressionMode = value;
                    foreach (ReceiveSingleGroup rs in receiveGroups)
                    {
                        rs.CompressionMode = CompressionMode;
                    }
                } 
            }
        }

        internal TcAdsMultiScopeClient Parent
        {
            get { return parent; }
        }

        public int Handle
        {
            get { return clientHandle; }
        }

        internal UInt32 DisplayNotificationHandle
        {
            get { return notificationHandle; }
            set { notificationHandle = value; }
        }

        public long ClientDataFrameTime
        {
            get { return clientDataFrameTime; }
        }

        public long ClientInfoFrameTime
        {
            get { return clientInfoFrameTime; }
        }

        public long ClientSampleTime
        {
            get { return clientSampleTime; }
        }

        public long ClientSamplesPerFrame
        {
            get { return clientSamplesPerFrame; }
        }

        public long ClientDelaySendTime
        {
            get { return clientDelaySendTime; }
        }

        internal bool Connected
        {
            get { return connected; }
        }

        public bool Live
        {
            get { return live; }
            set { live = value; }
        }

        public long StartTime
        {
            get { return parent.RecordStartTime; }
        }

        public long EndTime
        {
            get { return parent.EndTime; }
        }

        internal long MaxRecordSampleTime
        {
            get { return maxRecordSampleTime; }
        }

        internal long MinRecordSampleTime
        {
            get { return minRecordSampleTime; }
        }

        /// <summary>
        /// One sub group exists per target and server address pair. It is created on the matching
        /// single client and its events are funnelled into the merge handlers.
        /// </summary>
        ReceiveSingleGroup AddReceiveGroup(AmsNetId amsNetId, AmsNetId ServerAddress)
        {
            var singleClient = parent.FindSingleClient(x => x.TargetNetId == amsNetId && x.ServerAddress == ServerAddress);
            ReceiveSingleGroup rg = singleClient.AddGroup(clientDataFrameTime, clientInfoFrameTime, clientSampleTime, clientSamplesPerFrame, clientDelaySendTime);
            rg.CompressionMode = CompressionMode;
            receiveGroups.Add(rg);
            rg.FrameDataEvent += receiveGroup_FrameDataEvent;
            rg.FrameInfoEvent += receiveGroup_FrameInfoEvent;
            rg.OrderedDataEvent += receiveGroup_OrderedDataEvent;
            return rg;
        }

        internal void UpdatePositionOffset(long singlePosition)
        {
            List<ClientChannel> queryChannels = new List<ClientChannel>();
            List<ClientChannel> ListChannel = new List<ClientChannel>(this.channels);
            ListChannel.AddRange(this.singleInfoChannels);
            foreach (var item in ListChannel)
            {
                // Each target and server pair is queried only once, even when several channels
                // share it.
                if (!queryChannels.Any(x => x.Target == item.Target && x.ServerAddress == item.ServerAddress)){
                    queryChannels.Add(item);
                }
            }
            foreach (var channel in queryChannels)
            {
                var singleClient = parent.FindSingleClient(sc => sc.TargetNetId == channel.Target && sc.ServerAddress == channel.ServerAddress);
                if (singleClient != null)
                {
                    foreach (var item in receiveGroups)
                    {
                        // The offset is sent only for the sub group handle belonging to this
                        // single client.
                        if (item.Target == channel.Target && item.ServerAddress == channel.ServerAddress)
                            singleClient.UpdatePositionOffset(singlePosition,item.ServerHandle);
                    }
                }
            }
        }

        void RemoveReciveGroup(ReceiveSingleGroup rGroup)
        {
            rGroup.Parent.RemoveGroup(rGroup);
            receiveGroups.Remove(rGroup);
        }

        #region scope display methods and events

        internal void ConnectGroup(long samples_per_display, scopeDisplayModes dispMode)
        {
            foreach (ReceiveSingleGroup rGroup in receiveGroups) {
                rGroup.ConnectGroup(samples_per_display, dispMode);
            }
            connected = true;
        }

        internal void DisconnectGroup()
        {
            connected = false;
            foreach (ReceiveSingleGroup rGroup in receiveGroups)
            {
                rGroup.DisconnectGroup();
            }
        }
        public void ReleaseAllBindings()
        {
            // Auto reconnect is switched off first so that unbinding the last channel of a sub
            // group does not trigger a reconnect.
            this.AutoReconnect = false;
            // UnbindChannel removes the channel from the list, so the loop always takes the first
            // element until the list is empty.
            while (this.channels.Count>0)
            {
                UnbindChannel(this.channels[0]);
            }
            while (this.singleInfoChannels.Count>0)
            {
                UnbindChannel(this.singleInfoChannels[0]);
            }
        }

        public bool IsBind(ClientChannel channel)
        {
            return channels.Contains(channel) || singleInfoChannels.Contains(channel);
        }
        public void BindChannel(ClientChannel channel, bool useAsSingleInfoChannel = false)
        {
            #region check for multi group limitations

            if (channel == null)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ChannelNotFound, "BindChannel");
            }

            // A time shift channel is validated through the channel it references, because the
            // shifted channel itself is not in the parent's list.
            if (channel is TimeShiftClientChannel tchannel)
            {
                if (!parent.Channels.Contains(tchannel.ReferencedClientChannel))
                {
                    throw new ScopeClientException(ScopeClientErrorCode.ChannelNotFound, "BindChannel");
                }
            }
            else
            {
                if (!parent.Channels.Contains(channel))
                {
                    throw new ScopeClientException(ScopeClientErrorCode.ChannelNotFound, "BindChannel");
                }
            }

            if (live)
            {
                throw new InvalidOperationException("Could not bind channel while MultiGroup is live.");
            }

            #endregion

            // The sub group is created on demand for the first channel of a new target and server
            // pair.
            ReceiveSingleGroup rGroup = receiveGroups.Find(rg => (rg.Target == channel.Target && rg.ServerAddress == channel.ServerAddress));
            if (rGroup == null)
            {
                rGroup = AddReceiveGroup(channel.Target, channel.ServerAddress);
            }
            rGroup.BindChannel(channel, useAsSingleInfoChannel);
            if (useAsSingleInfoChannel)
            {
                this.singleInfoChannels.Add(channel);
            }
            else
            {
                this.channels.Add(channel);
            }
           
            // A minimum of 0 means no channel has been bound yet, so the first channel sets it.
            // Both bounds are widened incrementally.
            maxRecordSampleTime = (maxRecordSampleTime > channel.RecordTimes.TargetSampleTime ? maxRecordSampleTime : channel.RecordTimes.TargetSampleTime);
            if (minRecordSampleTime == 0 | minRecordSampleTime > channel.RecordTimes.TargetSampleTime)
            {
                minRecordSampleTime = channel.RecordTimes.TargetSampleTime;
            }
            

        }

        public int UnbindChannel(ClientChannel channel)
        {
            if (channel == null)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ChannelNotFound, "BindChannel");
            }
            if (!channels.Contains(channel) && !singleInfoChannels.Contains(channel))
            {
                throw new ScopeClientException(ScopeClientErrorCode.ChannelNotConnected, "UnbindChannel");
            }
            if (live)
            {
                throw new InvalidOperationException("Could not unbind channel while MultiGroup is live.");
            }
            ReceiveSingleGroup rGroup = receiveGroups.Find(rg => (rg.ServerAddress == channel.ServerAddress && rg.Target == channel.Target));
            // A sub group left with no bound channels is removed from its single client and from
            // this group.
            if (rGroup?.UnbindChannel(channel, AutoReconnect) == 0){
                RemoveReciveGroup(rGroup);
            }
            if (channels.Contains(channel)) {
                channels.Remove(channel);
            }
            else if (singleInfoChannels.Contains(channel))
            {
                singleInfoChannels.Remove(channel);
            }
            // The bounds are rebuilt from the remaining channels only when the removed channel
            // defined one of them. With no channels left, both bounds fall back to 0.
            if (channel.RecordTimes.TargetSampleTime == maxRecordSampleTime || channel.RecordTimes.TargetSampleTime == minRecordSampleTime)
            {
                maxRecordSampleTime = 0;
                minRecordSampleTime = 0;
                foreach (var ch in this.channels)
                {
                    maxRecordSampleTime = (maxRecordSampleTime > ch.RecordTimes.TargetSampleTime ? maxRecordSampleTime : ch.RecordTimes.TargetSampleTime);
                    if (minRecordSampleTime == 0 | minRecordSampleTime > ch.RecordTimes.TargetSampleTime)
                    {
                        minRecordSampleTime = ch.RecordTimes.TargetSampleTime;
                    }
                }
                foreach (var ch in this.singleInfoChannels)
                {
                    maxRecordSampleTime = (maxRecordSampleTime > ch.RecordTimes.TargetSampleTime ? maxRecordSampleTime : ch.RecordTimes.TargetSampleTime);
                    if (minRecordSampleTime == 0 | minRecordSampleTime > ch.RecordTimes.TargetSampleTime)
                    {
                        minRecordSampleTime = ch.RecordTimes.TargetSampleTime;
                    }
                }
            }            
            // Returns the number of channels still bound, counting both normal and single info
            // channels.
            return channels.Count + singleInfoChannels.Count;
        }

        /// <summary>
        /// starts a continuous scope display
        /// </summary>
        /// <param name="start">start postion of live display</param>
        /// <param name="dataFrameTime">time resolution of the scope display and time offset of the TP / TPAR list</param>
        /// <param name="infoFrameTime">time offset of the IP / BT / LPTR / T0 lists</param>
        /// <param name="sampleTime">real sample time</param>
        /// <param name="samplesPerFrame">number of samples per frame that the server should pre calculate</param>
        /// <param name="displayWidth">displayed frame width. This is the width in time of the waveform display</param>
        /// <param name="delaySendTime">Send interval for notifications</param>
        public void StartDisplay(long start, long dataFrameTime, long infoFrameTime, long sampleTime, long samplesPerFrame, long displayWidth, long delaySendTime)
        {
            // States above RECORD are ignored silently. Only RECORD itself may start a display,
            // and any lower state throws.
            if (parent.State > ScopeClientStates.RECORD)
            {
                return;
            }

            #region test parameters
            if (parent.State != ScopeClientStates.RECORD)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ClientStateInvalid, parent.State);
            }
            if (start < StartTime || start > EndTime)
            {
                throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange,
                    String.Format("StartTime ({0}) > position ({1}) > endTime ({2})", StartTime, start, EndTime));
            }
            if (dataFrameTime < MinRecordSampleTime)
            {
                throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange,
                    String.Format("FrameWidth ({0}) > MinRecordSampleTime ({1})", dataFrameTime, MinRecordSampleTime));
            }
            if (dataFrameTime > parent.RecordLength)
            {
                throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange,
                    String.Format("FrameWidth ({0}) > recordLength ({1})", dataFrameTime, parent.RecordLength));
            }

            if (sampleTime > dataFrameTime)
            {
                throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange,
                    String.Format("SampleTime ({0}) > FrameWidth ({1})", sampleTime, dataFrameTime));
            }
            // Integer division limits the samples per frame. Example: a frame time of 10000000 and
            // a sample time of 10000 give 1000 samples, which must not exceed maxResolution. A
            // sampleTime of 0 throws DivideByZeroException.
            if ((dataFrameTime / sampleTime) > maxResolution)
            {
                throw new ScopeClientException(ScopeClientErrorCode.SamplesPerFrameOutOfRange, dataFrameTime / sampleTime);
            }
            #endregion


            if (this.live)
            {
                StopDisplay();
            }

            try
            {
                foreach (ReceiveSingleGroup rGroup in receiveGroups)
                {
                    rGroup.StartDisplay(start, dataFrameTime, infoFrameTime, sampleTime, samplesPerFrame, displayWidth, delaySendTime);
                }
                // Starting is all or nothing. If any sub group failed to go live, every group is
                // stopped and the client settings are left unchanged.
                foreach (ReceiveSingleGroup rGroup in receiveGroups)
                {
                    if (!rGroup.Live)
                    {
                        StopDisplay();
                        return;
                    }
                }
                clientDataFrameTime = dataFrameTime;
                clientInfoFrameTime = infoFrameTime;
                clientSampleTime = sampleTime;
                clientSamplesPerFrame = samplesPerFrame;
                this.clientDelaySendTime = delaySendTime;
                this.live = true;
            }
            catch (Exception)
            {
                StopDisplay();
                // The failure is swallowed when the client has left RECORD during the start,
                // because the stop is then expected. It is rethrown only while still recording.
                if (parent.State == ScopeClientStates.RECORD)
                {
                    throw;
                }
            }
            finally
            {
                // Partial frames buffered under the old frame time would map to the wrong frame
                // index afterwards, so every buffer is emptied.
                orderDataBuffers.Clear();
                frameDataBuffers.Clear();
                frameInfoBuffers.Clear();
            }
        }

        /// <summary>
        /// stops a continuous / live scope display
        /// </summary>
        public void StopDisplay()
        {
            // In a stopped state the server is not contacted and only the local flag is cleared.
            if (parent.State.IsStopped())
            {
                this.live = false;
                return;
            }
            if (parent.State < ScopeClientStates.RECORD)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ClientStateInvalid, parent.State);
            }

            foreach (ReceiveSingleGroup rGroup in receiveGroups)
            {
                // Each sub group is stopped independently so that one failing connection does not
                // keep the others live.
                try
                {
                    rGroup.StopDisplay();
                }
                catch
                {
                }
            }

            this.live = false;
        }

        /// <summary>
        /// recorded / historical data will be send to the client.
        /// the frame rate can be changed by starting the scope afterwards.
        /// </summary>
        /// <param name="start">start position</param>
        /// <param name="end">end position</param>
        /// <param name="dataFrameTime">time resolution of the scope display and time offset of the TP / TPAR list</param>
        /// <param name="infoFrameTime">time offset of the IP / BT / LPTR / T0 lists</param>
        /// <param name="sampleTime">real sample time</param>
        /// <param name="samplesPerFrame">number of samples per frame that the server should pre calculate</param>
        /// <param name="displayWidth">displayed frame width. This is the width in time of the waveform display</param>
        public void OrderData(long start, long end, long dataFrameTime, long infoFrameTime, long sampleTime, long samplesPerFrame, long displayWidth)
        {
            if (parent.State < ScopeClientStates.RECORD)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ClientStateInvalid, parent.State);
            }
            // The live state is remembered so that the live display can be restarted at the record
            // end once the historical data is delivered.
            bool doLive = live;
            if (live)
            {
                StopDisplay();
            }
            if (dataFrameTime < MinRecordSampleTime)
            {
                throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange,
                    String.Format("FrameWidth ({0}) > MaxRecordSampleTime ({1})", dataFrameTime, MaxRecordSampleTime));
            }
            if (dataFrameTime > parent.RecordLength)
            {
                throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange,
                    String.Format("FrameWidth ({0}) > recordLength ({1})", dataFrameTime, parent.RecordLength));
            }

            if (sampleTime > dataFrameTime)
            {
                throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange,
                    String.Format("SampleTime ({0}) > FrameWidth ({1})", sampleTime, dataFrameTime));
            }
            if ((dataFrameTime / sampleTime) > maxResolution)
            {
                throw new ScopeClientException(ScopeClientErrorCode.SamplesPerFrameOutOfRange, dataFrameTime / sampleTime);
            }
            clientDataFrameTime = dataFrameTime;
            clientInfoFrameTime = infoFrameTime;
            clientSampleTime = sampleTime;
            clientSamplesPerFrame = samplesPerFrame;            
            //request ordererd data - response is handled per event, as we do not know when all data will arrive

            lock (orderDataArrived)
            {
                // Clears any signal left over from an earlier request before the new requests go
                // out.
                orderDataArrived.Reset();
                int channels = 0;
                foreach (var rGroup in this.receiveGroups)
                {
                    rGroup.OrderData(start, end, dataFrameTime, infoFrameTime, sampleTime, clientSamplesPerFrame, displayWidth);
                    channels += rGroup.ChannelBindings;
                }
                // The timeout grows with the number of bound channels. Example: the base of 3000
                // ms plus 40 channels at 25 ms each gives 4000 ms.
                int timeToWait = this.orderDataTimeout + (channels * 25);
                if (!orderDataArrived.WaitOne(timeToWait, true))
                {
                    // While disconnecting, a missing response is expected and is not reported as a
                    // timeout.
                    if (!connected)
                    {
                        //we are disconnecting, so we do not wait for the ordered data to arrive all receive groups are available and communication may not be available anymore
                        return;
                    }
                    else
                    {
                        throw new ScopeClientException(ScopeClientErrorCode.TimeoutOnReceive, "Group " + clientHandle.ToString());
                    }
                }
            }

            if (OrderedDataErrorCode != 0)
            {
                throw new ScopeClientException(ScopeClientErrorCode.OrderedDataError, this);
            }
            if (doLive)
            {
                // Live display resumes at the current end of the record, not at the position it
                // had before the order.
                StartDisplay(this.EndTime, clientDataFrameTime, clientInfoFrameTime, clientSampleTime, clientSamplesPerFrame, displayWidth,this.ClientDelaySendTime);
            }
        }

        internal void OrderStatusTimes()
        {
            if (parent.State > ScopeClientStates.RECORD)
            {
                return;
            }
            if (parent.State != ScopeClientStates.RECORD)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ClientStateInvalid, parent.State);
            }

            //only ordered data in stop state is possible at the moment
            if (live)
            {
                return;
            }

            //request ordererd data - response is handled per event, as we do not know when all data will arrive
            foreach (ReceiveSingleGroup rGroup in receiveGroups)
            {
                rGroup.OrderStatusTimes();
            }
        }

        #endregion

        #region update handling
        void receiveGroup_FrameInfoEvent(object sender, FrameInfoEventArgs e)
        {
            lock (this)
            {
                // Without a subscriber nothing is buffered, so info frames that arrive before a
                // handler is attached are dropped rather than held.
                if (FrameInfoEvent == null) return;
                // Frames from all receive groups are matched by their index since record start,
                // not by raw time. Example: StartTime 0, clientDataFrameTime 10000000 and
                // FrameStartTime 35000000 give frame 3. A zero clientDataFrameTime throws
                // DivideByZeroException.
                long frameCount = (e.FrameStartTime - this.StartTime) / clientDataFrameTime;
                List<FrameInfoEventArgs> infoBuffer = (List<FrameInfoEventArgs>)frameInfoBuffers[frameCount];
                if (infoBuffer == null)
                {
                    infoBuffer = new List<FrameInfoEventArgs>();
                    frameInfoBuffers.Add(frameCount, infoBuffer);
                }

                infoBuffer.Add(e);
                // The combined info event fires only once every receive group has reported this
                // frame. If a group is added or removed while frames are pending, the count may
                // never match and the entry stays buffered.
                if (infoBuffer.Count == receiveGroups.Count)
                {
                    FrameInfoEvent(this, new FrameInfoEventArgs(clientHandle, e.FrameStartTime, e.FrameEndTime));                    
                    frameInfoBuffers.Remove(frameCount);
              
                }
            }
        }

        void receiveGroup_FrameDataEvent(object sender, FrameDataEventArgs e)
        {
            lock (this)
            {
                long frameCount = (e.FrameStartTime - this.StartTime) / clientDataFrameTime;
                List<FrameDataEventArgs> dataBuffer = (List<FrameDataEventArgs>)frameDataBuffers[frameCount];
                if (dataBuffer == null)
                {
                    dataBuffer = new List<FrameDataEventArgs>();
                    frameDataBuffers.Add(frameCount, dataBuffer);
                }
                dataBuffer.Add(e);
                // The merged event is raised once one partial frame per receive group is present.
                // The buffer entry is then removed so the same frame index can be collected again
                // later.
                if (dataBuffer.Count == receiveGroups.Count)
                {
                    //add all channel frames from all recive groups to one event
                    FrameDataEventArgs args = new FrameDataEventArgs(clientHandle, e.FrameStartTime, e.FrameEndTime, channels.Count + singleInfoChannels.Count);
                    int count = 0;
                    foreach (FrameDataEventArgs arg in dataBuffer)
                    {
                        for (int f = 0; f < arg.ChannelFrames.Count; f++)
                        {
                            args.SetFrame(count, arg.ChannelFrames[f]);
                            ++count;
                        }
                    }
                    FrameDataEvent?.Invoke(this, args);
                    frameDataBuffers.Remove(frameCount);
                }
            }
        }

        void receiveGroup_OrderedDataEvent(Object sender, FrameDataEventArgs e)
        {
            lock (this)
            {
                // The last error code received overwrites the stored one. A later successful frame
                // resets it to 0 before OrderData checks it.
                OrderedDataErrorCode = e.ErrorCode;
                //stop processing as soon as the first error appears
                if (OrderedDataErrorCode != 0)
                {
                    // An error wakes the waiting OrderData call at once instead of letting it run
                    // into the timeout.
                    orderDataArrived.Set();
                    return;
                }
                long frameCount = (e.FrameStartTime - this.StartTime) / clientDataFrameTime;
                List<FrameDataEventArgs> dataBuffer = (List<FrameDataEventArgs>)orderDataBuffers[frameCount];
                if (dataBuffer == null)
                {
                    dataBuffer = new List<FrameDataEventArgs>();
                    orderDataBuffers.Add(frameCount, dataBuffer);
                }
                dataBuffer.Add(e);
                if (dataBuffer.Count == receiveGroups.Count)
                {
                    //add all channel frames from all recive groups to one event
                    FrameDataEventArgs args = new FrameDataEventArgs(clientHandle, e.FrameStartTime, e.FrameEndTime, channels.Count + singleInfoChannels.Count);
                    int count = 0;
                    foreach (FrameDataEventArgs arg in dataBuffer)
                    {
                        for (int f = 0; f < arg.ChannelFrames.Count; f++)
                        {
                            args.SetFrame(count, arg.ChannelFrames[f]);
                            ++count;
                        }
                    }

                    OrderedDataEvent?.Invoke(this, args);
                    orderDataBuffers.Remove(frameCount);
                    // The wait in OrderData is released after the first fully merged frame. Frames
                    // that complete later are still raised as events but are not awaited.
                    orderDataArrived.Set();
                }
            }
        }
        #endregion
        #region per request data methods

        /// <summary>
        /// sends an async pick request to all receive sub groups 
        /// </summary>
        /// <param name="cm">the marker whose channels are picked at its time position</param>
        /// <returns>MarkerFrameEventArgs.MarkerFrame with the current picked values for all channels in this display group</returns>
        internal MarkerFrameEventArgs.MarkerFrame PickServerData(DisplayGroupMarker cm)
        {
            MarkerFrameEventArgs.MarkerFrame markerFrame = new MarkerFrameEventArgs.MarkerFrame() {
                Marker = cm,
                Channels = new List<ClientChannel>(),
                Values = new List<object>(),
                Timestamps = new List<long>()
            };

            //request data form used subgroups
            foreach (ReceiveSingleGroup rGroup in receiveGroups)
            {
                //add all channels used by the marker to the request
                List<int> channelHandles = new List<int>();
                List<long> timeShift = new List<long>();
                // Handles and time shifts are built in parallel, so index i in each array refers
                // to the same channel. Plain channels get a shift of 0.
                foreach (ClientChannel cc in cm.GetClientChannels().OfType<ClientChannel>())
                {
                    if (rGroup.Contains(cc))
                    {
                        channelHandles.Add(cc.ServerHandle);
                        if(cc is TimeShiftClientChannel ch)
                        {
                            timeShift.Add(ch.TimeShift);
                        }
                        else
                        {
                            timeShift.Add(0);
                        }
                    }
                }

                int[] handleMask = new int[channelHandles.Count];
                for (int i = 0; i < channelHandles.Count; i++)
                {
                    // Only the low 24 bits of each server handle go into the mask.
                    handleMask[i] = (channelHandles[i] & (int)0xFFFFFF);
                }
                PickChannelValuesRequest pCvreq = new PickChannelValuesRequest(cm.TimePosition, channelHandles.ToArray(), handleMask, timeShift.ToArray(),0);
                PickChannelValuesResponse pCvResp = rGroup.PickServerData(pCvreq);
                // Channels are mapped back from the handles returned by the response. An unknown
                // handle adds null, which keeps the Channels, Values and Timestamps lists aligned.
                foreach (int handle in pCvResp.ChannelHandles)
                {
                    markerFrame.Channels.Add(cm.GetClientChannels().Where(x => x.ServerHandle == handle).FirstOrDefault());
                }
                markerFrame.Values.AddRange((Object[])pCvResp.Values);
                markerFrame.Timestamps.AddRange(pCvResp.Timestamps);
            }
            return markerFrame;
        }

        /// <summary>
        /// sends an async pick request to the relevant receive sub groups 
        /// </summary>
        /// <param name="timePosition">time value used to pick value on latest cached scope frame</param>
        /// <param name="clientChannel">client channel to pick</param>
        /// <returns>PickChannelValuesResponse with the current picked values of the given channel</returns>
        internal PickChannelValuesResponse PickServerData(long timePosition, ClientChannel clientChannel, long valueOffset = 0)
        {
            // Only the sub group that holds the channel is asked. Returns null when the channel is
            // not bound to any sub group.
            ReceiveSingleGroup rGroup = receiveGroups.FirstOrDefault<ReceiveSingleGroup>(x => x.Contains(clientChannel));
            if (rGroup != null)
            {                
                PickChannelValuesRequest pCvreq;
                if(clientChannel is TimeShiftClientChannel)
                {
                    pCvreq = new PickChannelValuesRequest(timePosition,
                        new int[] {((TimeShiftClientChannel)clientChannel).ServerHandle},
                        new int[] { ((TimeShiftClientChannel)clientChannel).ServerHandle & (int)0xFFFFFF},
                        new long[] {((TimeShiftClientChannel)clientChannel).TimeShift},
                        valueOffset);
                }
                else {
                    pCvreq = new PickChannelValuesRequest(timePosition,
                        new int[] { clientChannel.ServerHandle },
                        new int[] { clientChannel.ServerHandle & (int)0xFFFFFF },
                        new long[1],
                        valueOffset);
                }
                return rGroup.PickServerData(pCvreq);
            }
            return null;
        }
        #endregion
    }
}
