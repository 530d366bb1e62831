/*
 * Manages one display group of scope channels for a parent single-scope client: it binds and
 * unbinds channels, asks the parent for live or ordered display data and raises events for the
 * frames that return. Bound channels sit in two tables keyed by server handle. Every bind and
 * unbind updates the group's minimum and maximum target sample times, which are used to validate
 * frame widths. StartDisplay, StopDisplay and OrderData check the parent's state and the requested
 * timing, store the timing in fields and forward a request to the parent. Received frames are
 * decoded block by block in makeDataFrame and passed to FrameDataEvent or OrderedDataEvent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.Tools;
using Logging;
namespace TwinCAT.Scope2.ScopeClient
{
    internal class ReceiveSingleGroup
    {
        TcAdsSingleScopeClient parent;
        /// <summary>
        /// Normal channels keyed by their server handle; only these count toward ChannelBindings.
        /// </summary>
        Hashtable channels;

        /// <summary>
        /// Single information channels, also keyed by server handle; makeDataFrame and Contains
        /// search both tables.
        /// </summary>
        Hashtable singleInfoChannels;

        /// <summary>
        /// Shared by all instances and pre-incremented in the constructor, so the first group gets
        /// handle 1 and later groups count up from there.
        /// </summary>
        private static int ClientHandleCounter;
        const Int64 FrameWidthMinimum = (Int64)1E6;

        /// <summary>
        /// Upper bound on dataFrameTime / sampleTime accepted by StartDisplay and OrderData.
        /// </summary>
        int maxResolution;

        #region Constructor

        internal ReceiveSingleGroup(TcAdsSingleScopeClient parent, 
            Int64 clientFrameTime, 
            Int64 clientSampleTime, 
            Int64 clientSamplesPerFrame,
            Int64 clientDelaySendTime,
            int maxResolution)
        {
            this.channels = new Hashtable();
            this.singleInfoChannels = new Hashtable();
            this.parent = parent;
            this.clientHandle = ++ReceiveSingleGroup.ClientHandleCounter;
            // Holds -1 until the owner assigns the server-side handle through ServerHandle;
            // requests built here send whatever value it has at that moment.
            this.serverHandle = -1;
            this.clientDataFrameTime = clientFrameTime;
            this.clientSampleTime = clientSampleTime;
            this.clientSamplesPerFrame = clientSamplesPerFrame;
            this.clientDelaySendTime = clientDelaySendTime;
            this.maxResolution = maxResolution;
        }

        #endregion 

        #region Events

        /// <summary>
        /// Raised by ReceiveDisplayFrame for live display frames.
        /// </summary>
        public event EventHandler<FrameDataEventArgs> FrameDataEvent;

        /// <summary>
        /// Raised by ReceiveOrderedFrame, both for frames ordered through OrderData and for
        /// notification errors that carry only an error code.
        /// </summary>
        public event EventHandler<FrameDataEventArgs> OrderedDataEvent;

        /// <summary>
        /// Raised by ReceiveDisplayInfoFrame with a time window but no data.
        /// </summary>
        public event EventHandler<FrameInfoEventArgs> FrameInfoEvent;
        #endregion

        #region Properties

        internal TcAdsSingleScopeClient Parent
        {
            get
            {
                return this.parent;
            }
        }

        public int Handle
        {
            get
            {
                return this.clientHandle;
            }
        }

        private int clientHandle;

        internal int ServerHandle
        {
            get
            {
                return this.serverHandle;
            }
            set
            {
                this.serverHandle = value;
            }
        }

        int serverHandle;

        internal int DisplayNotificationHandle
        {
            get
            {
                return this.notificationHandle;
            }
            set
            {
                this.notificationHandle = value;
            }
        }

        /// <summary>
        /// Returned by the parent when ConnectGroup registers the notification, and passed back to
        /// DelDisplayNotification on disconnect.
        /// </summary>
        int notificationHandle;

        public long ClientDataFrameTime
        {
            get
            {
                return this.clientDataFrameTime;
            }
        }

        long clientDataFrameTime;

        public long ClientInfoFrameTime
        {
            get
            {
                return this.clientInfoFrameTime;
            }
        }

        /// <summary>
        /// Stays 0 until StartDisplay or OrderData sets it, because the constructor takes no info
        /// frame time.
        /// </summary>
        long clientInfoFrameTime;

        public long ClientSampleTime
        {
            get
            {
                return this.clientSampleTime;
            }
        }

        long clientSampleTime;

        public long ClientSamplesPerFrame
        {
            get
            {
                return this.clientSamplesPerFrame;
            }
        }

        long clientSamplesPerFrame;

        public long ClientDelaySendTime
        {
            get
            {
                return this.clientDelaySendTime;
            }
        }

        long clientDelaySendTime;

        internal bool Connected
        {
            get
            {
                return this.connected;
            }
            set
            {
                this.connected = value;
            }
        }

        /// <summary>
        /// Stops ConnectGroup from registering a second notification, and stops DisconnectGroup
        /// from deleting one that was never added.
        /// </summary>
        bool connected;

        public bool Live
        {
            get
            {
                return this.live;
            }
            set
            {
                this.live = value;
            }
        }

        /// <summary>
        /// True between a successful StartDisplay and StopDisplay; while it is set, binding is
        /// refused and OrderStatusTimes does nothing.
        /// </summary>
        bool live;

        public long StartTime
        {
            get
            {
                return this.parent.RecordStartTime;
            }
        }

        public long EndTime
        {
            get
            {
                return this.parent.EndTime;
            }
        }

        public int CompressionMode
        {
            get
            {
                return this.compressionMode;
            }
            set
            {
                if (value != this.compressionMode)
                {
                    this.compressionMode = value;
                }
            }
        }

        int compressionMode;

        internal AmsNetId Target
        {
            get
            {
                return this.Parent.TargetNetId;
            }
        }

        internal AmsNetId ServerAddress
        {
            get
            {
                return this.Parent.ServerAddress;
            }
        }

        internal long MaxRecordSampleTime
        {
            get
            {
                return this.maxRecordSampleTime;
            }
        }
        /// <summary>
        /// Largest target sample time among bound channels, or 0 when none is bound.
        /// </summary>
        long maxRecordSampleTime;

        internal long MinRecordSampleTime
        {
            get
            {
                return this.minRecordSampleTime;
            }


        }
        /// <summary>
        /// Smallest target sample time among bound channels; the bind code treats 0 as unset.
        /// StartDisplay and OrderData reject frame widths below it.
        /// </summary>
        long minRecordSampleTime;

        #endregion 
        
        public int ChannelBindings
        {
            get
            {
                if (this.channels == null)
                {
                    return 0;
                }
                return this.channels.Count;
            }
        }
        public int SingleInformationChannelBindings
        {
            get
            {
                if (this.singleInfoChannels == null)
                {
                    return 0;
                }
                return this.singleInfoChannels.Count;
            }
        }

        /// <summary>
        /// Estimates the byte size of a display frame so the parent can size the notification: the
        /// header plus one term per channel. Outside SingleValue mode each channel adds
        /// DataPointSize * 2 * (maxSamples + 3); for example, 4-byte points and 100 samples give 4
        /// * 2 * 103 = 824 bytes. A ByteImage single information channel adds 20 plus one image
        /// size instead, and any other image channel falls back to the sample term.
        /// </summary>
        private Int64 GetMaxLength(Int64 maxSamples, scopeDisplayModes dispMode)
        {
            Int64 requestMaxLength = ResDisplayFrame.HeaderLength;
            if (dispMode != scopeDisplayModes.SingleValue)
            {
                foreach (ClientChannel channel in this.channels.Values)
                {
                    requestMaxLength += channel.DataPointSize * 2 * (maxSamples + 3);
                }
                foreach (ClientChannel channel in this.singleInfoChannels.Values)
                {
                    if (DataTypeConverter.IsImage(channel.Description.DataType))
                    {
                        ClientChannel<ByteImage> singleInfoChannel = channel as ClientChannel<ByteImage>;
                        if (singleInfoChannel != null)
                        {
                            requestMaxLength += 20 + singleInfoChannel.ops.GetSize(1);
                            continue;
                        }
                    }

                    requestMaxLength += channel.DataPointSize * 2 * (maxSamples + 3);
                }
            }
            else
            {
                // look at max overhead 
                foreach (ClientChannel channel in this.channels.Values)
                {
                    // Each channel reserves one value, 20 bytes of block overhead and 16 bytes per
                    // array element, with at least one element: an 8-byte scalar adds 20 + 8 + 16
                    // = 44 bytes.
                    requestMaxLength += 20 + channel.DataPointSize + 16 * System.Math.Max(channel.ArrayLength, 1);
                }
                foreach (ClientChannel channel in this.singleInfoChannels.Values)
                {
                    requestMaxLength += 20 + channel.DataPointSize + 16 * System.Math.Max(channel.ArrayLength, 1);
                }
            }

            return requestMaxLength;
        }
        #region SubIntf

        /// <summary>
        /// Registers a display notification sized by GetMaxLength and marks the group connected; a
        /// call made while already connected returns without registering again.
        /// </summary>
        internal void ConnectGroup(Int64 samples_per_display, scopeDisplayModes dispMode)
        {
            if (this.connected)
            {
                return;
            }
            Int64 requestMaxLength = this.GetMaxLength(samples_per_display, dispMode);
            this.notificationHandle = this.Parent.AddDisplayNotification(serverHandle, requestMaxLength);
            this.connected = true;
        }

        /// <summary>
        /// Deletes the notification if one was registered. ADS errors from the parent are ignored
        /// and other exceptions are logged. In both cases connected is cleared, so a later
        /// ConnectGroup registers anew.
        /// </summary>
        internal void DisconnectGroup()
        {
            try
            {
                if (!this.connected)
                {
                    return;
                }
                
                this.Parent.DelDisplayNotification(this.notificationHandle);
            }
            catch (Exception x)
            { 
                if (!(x is AdsErrorException))
                {
                    this.Errorhandler(x);

                }
            }
            this.connected = false;
        }

        #endregion 
        
        #region Receive

        /// <summary>
        /// Decodes the data buffer as a sequence of channel blocks. Each block is an Int32 server
        /// handle and an Int64 sample count, followed by data that the matching channel's ReadFrame
        /// consumes. The loop stops once the reader position reaches DataLength, so each ReadFrame
        /// must leave the stream at the start of the next block.
        /// </summary>
        private FrameDataEventArgs makeDataFrame(ResDisplayFrame serverFrame)
        {
            AdsStream stream = new AdsStream(serverFrame.DataBuffer);
            AdsBinaryReader reader = new AdsBinaryReader(stream);

            FrameDataEventArgs frame =
                new FrameDataEventArgs(clientHandle, serverFrame.FrameStartTime,
                                       serverFrame.FrameEndTime, this.channels.Count + singleInfoChannels.Count);

            try
            {
                int i = 0;
                Int64 dataPos = 0;
                while (dataPos < serverFrame.DataLength)
                {
                    int channelServerHandle = reader.ReadInt32();

                    Int64 samples = reader.ReadInt64();
                    ClientChannel channel = null;
                    // The handle is looked up in the normal table first, then in the single
                    // information table.
                    if (this.channels.ContainsKey(channelServerHandle) == true)
                    {
                        channel = (ClientChannel)this.channels[channelServerHandle];
                    }
                    else if (this.singleInfoChannels.ContainsKey(channelServerHandle) == true)
                    {
                        channel = (ClientChannel)this.singleInfoChannels[channelServerHandle];
                    }

                    IChannelFrame channelFrame = channel.ReadFrame(reader, samples);
                    frame.SetFrame(i, channelFrame);

                    dataPos = reader.BaseStream.Position;
                    i++;
                } 
            }
            finally
            {
                // Runs even when decoding throws, so the reader and stream are released before the
                // exception reaches the caller.
                reader.Close();
                reader.Dispose();
                stream.Close();
                stream.Dispose();

            }
            return frame;
        }

        /// <summary>
        /// Decodes an ordered frame and raises OrderedDataEvent; with no subscriber the decoded
        /// frame is dropped.
        /// </summary>
        internal void ReceiveOrderedFrame(ResDisplayFrame serverFrame)
        {
            FrameDataEventArgs frame = makeDataFrame(serverFrame);
            
            if (this.OrderedDataEvent != null)
            {
                this.OrderedDataEvent(this, frame);
            }
        }
        /// <summary>
        /// Reports a failed ordered request as an error frame: an ADS error keeps its own code,
        /// cast to ScopeServerErrorCode, and any other exception becomes StatusNotificationFailed.
        /// </summary>
        internal void ReceiveOrderedFrame(Exception err)
        {

            ScopeServerErrorCode errorCode = ScopeServerErrorCode.StatusNotificationFailed;
            if (err is AdsErrorException)        
            {
                errorCode = (ScopeServerErrorCode)(err as AdsErrorException).ErrorCode;
            }
            FrameDataEventArgs frame = new FrameDataEventArgs(this.clientHandle, errorCode);
            
            if (this.OrderedDataEvent != null)
            {
                this.OrderedDataEvent(this, frame);
            }
        }

        /// <summary>
        /// Same decoding as ReceiveOrderedFrame, but raises FrameDataEvent, which carries live
        /// display frames.
        /// </summary>
        internal void ReceiveDisplayFrame(ResDisplayFrame serverFrame)
        {

            FrameDataEventArgs frame = makeDataFrame(serverFrame);
            
            if (this.FrameDataEvent != null)
            {
                this.FrameDataEvent(this, frame);
            }
        }

        /// <summary>
        /// Derives the frame window from the server's end time: with EndTime 5,000,000 and
        /// clientDataFrameTime 1,000,000, the event gets start 4,000,000 and end 5,000,000.
        /// </summary>
        internal void ReceiveDisplayInfoFrame(ServerStatusTimes serverStatusTimes)
        {
            
            if (this.FrameInfoEvent != null)
            {
                this.FrameInfoEvent(this, new FrameInfoEventArgs(
                    this.clientHandle, 
                    (serverStatusTimes.EndTime - this.clientDataFrameTime),
                    serverStatusTimes.EndTime));
            }             
        }

        #endregion

        #region Channel binding

        /// <summary>
        /// Only disconnects the notification; both channel tables keep their entries.
        /// </summary>
        internal void ReleaseBindings()
        {
            this.DisconnectGroup();

        }

        /// <summary>
        /// Searches the values of both tables, so a channel bound as single information also
        /// counts.
        /// </summary>
        internal bool Contains(ClientChannel clientChannel)
        {
            return this.channels.ContainsValue(clientChannel) || singleInfoChannels.ContainsValue(clientChannel);
        }

        #endregion 

        internal PickChannelValuesResponse PickServerData(PickChannelValuesRequest req)
        {
            return parent.PickServerData(req);
        }



        /// <summary>
        /// Writes the exception text to the log at error severity; used where exceptions are caught
        /// and not rethrown.
        /// </summary>
        private void Errorhandler(Exception err)
        {
            LoggingManager.LogLine(new ClientLog(ScopeClientHelper.ToStringNoNewLine(err), Severity.Error, null, "Scope Client", null, this));
        }

        /// <summary>
        /// Routes the channel to the single information path or the normal binding path.
        /// </summary>
        internal void BindChannel(ClientChannel channel, bool useAsSingleInfoChannel)
        {
            if (useAsSingleInfoChannel)
            {
                BindSingleInformationChannel(channel);
            }
            else
            {
                BindChannel(channel);
            }
        }

        /// <summary>
        /// Rejects a null channel, a channel the parent does not hold, a server handle already in
        /// the single information table, and any binding while live. Only after these checks does
        /// it ask the parent to bind and record the channel.
        /// </summary>
        private void BindSingleInformationChannel(ClientChannel channel)
        {
            if (channel == null)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ArgumentNull, typeof(ClientChannel));
            }
            if (!this.parent.Channels.Contains(channel))
            {
                throw new ScopeClientException(ScopeClientErrorCode.ChannelNotConnected, channel);
            }
            // Hashtable returns null for a missing key, so a non-null entry means the handle is
            // already bound here.
            if (this.singleInfoChannels[channel.ServerHandle] != null)
            {

                throw new ScopeClientException(ScopeClientErrorCode.ChannelStillConnected, channel);
            }
            if (this.live)
            {
                throw new InvalidOperationException(
                    "Could not bind single information channel while SingleGroup is live.");

            }
            // The parent is called before the table is updated, so if the parent throws, the
            // channel is not recorded.
            this.Parent.BindChannelToReceiveGroup(this, channel);
            this.singleInfoChannels.Add(channel.ServerHandle, channel);

            // Widens the sample time range: binding channels at 100 and then at 10 leaves max 100
            // and min 10.
            if (channel.RecordTimes.TargetSampleTime > this.MaxRecordSampleTime)
            {
                this.maxRecordSampleTime = channel.RecordTimes.TargetSampleTime;
            }
            if (this.minRecordSampleTime == 0 || (channel.RecordTimes.TargetSampleTime < this.minRecordSampleTime))
            {
                this.minRecordSampleTime = channel.RecordTimes.TargetSampleTime;
            }
        }

        /// <summary>
        /// Binds a normal channel. A time-shift channel is validated through the channel it
        /// references, and is bound on the server with the referenced handle, its own handle and
        /// its shift. Any other channel is bound directly.
        /// </summary>
        internal void BindChannel(ClientChannel channel)
        {
            if (channel == null)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ArgumentNull, typeof(ClientChannel));
            }
            if (channel is TimeShiftClientChannel)
            {

                if (!this.parent.Channels.Contains(((TimeShiftClientChannel)channel).ReferencedClientChannel))
                {
                    throw new ScopeClientException(ScopeClientErrorCode.ChannelNotConnected, channel);
                }
            }
            else
            {
                if (!this.parent.Channels.Contains(channel))
                {
                    throw new ScopeClientException(ScopeClientErrorCode.ChannelNotConnected, channel);
                }
            }
            if (this.channels[channel.ServerHandle] != null)
            {

                throw new ScopeClientException(ScopeClientErrorCode.ChannelStillConnected, channel);
            }
            if (this.live)
            {

                throw new InvalidOperationException("Could not bind channel while SingleGroup is live.");
            }

            if (channel is TimeShiftClientChannel)
            {
                TimeShiftClientChannel tsChannel = (TimeShiftClientChannel)channel;
                this.Parent.BindChannelToReceiveGroup(this,
                    tsChannel.ReferencedClientChannel.ServerHandle,
                    tsChannel.ServerHandle,
                    tsChannel.TimeShift);
            }
            else
            {
                this.Parent.BindChannelToReceiveGroup(this, channel);
            }
            // Keyed by the channel's own server handle, also for time-shift channels.
            this.channels.Add(channel.ServerHandle, channel);

            if (channel.RecordTimes.TargetSampleTime > this.MaxRecordSampleTime)
            {
                this.maxRecordSampleTime = channel.RecordTimes.TargetSampleTime;
            }
            if (this.minRecordSampleTime == 0 || (channel.RecordTimes.TargetSampleTime < this.minRecordSampleTime))
            {
                this.minRecordSampleTime = channel.RecordTimes.TargetSampleTime;
            }
        }

        /// <summary>
        /// Releases a channel from the parent, drops it from whichever table holds it and returns
        /// how many channels remain bound. Any exception, including the argument and state checks
        /// thrown here, is caught, logged as ChannelInvalidOperation and turned into a return value
        /// of 0.
        /// </summary>
        internal int UnbindChannel(ClientChannel channel, bool AutoReconnect)
        {
            try
            {
                if (channel == null)
                {
                    throw new ScopeClientException(ScopeClientErrorCode.ArgumentNull, typeof(ClientChannel));
                }
                if (!(channel is TimeShiftClientChannel))
                {
                    if (!this.Parent.Channels.Contains(channel))
                    {
                        // If the parent holds no channels at all, there is nothing to release and
                        // 0 is returned without error.
                        if (this.Parent.Channels.Count == 0)
                        {
                            return 0;
                        }
                        else
                        {
                            throw new ScopeClientException(ScopeClientErrorCode.ChannelNotConnected, channel);
                        }
                    }
                }
                // Unbinding while live is refused only when the parent state is below
                // CONNECTED.
                if (this.live && (this.parent.State < ScopeClientStates.CONNECTED))
                {
                    throw new InvalidOperationException("Could not unbind channel while SingleGroup is live.");

                }

                // The finally block removes the local entry even when the parent call fails, so
                // the group and its sample time range no longer include the channel.
                try
                {
                    this.Parent.ReleaseChannelFromReceiveGroup(this, channel);
                }
                finally
                {
                    lock (this)
                    {
                        if (this.channels.ContainsKey(channel.ServerHandle))
                        {
                            this.channels.Remove(channel.ServerHandle);
                        }
                        else if (this.singleInfoChannels.ContainsKey(channel.ServerHandle))
                        {
                            this.singleInfoChannels.Remove(channel.ServerHandle);
                        }
                        
                    }

                    // A full rescan happens only when the removed channel had the largest target
                    // sample time: removing the 100 channel from {100, 10} rescans and leaves both
                    // max and min at 10.
                    if (channel.RecordTimes.TargetSampleTime >= maxRecordSampleTime)
                    {
                        this.maxRecordSampleTime = 0;
                        this.minRecordSampleTime = 0;
                        foreach (ClientChannel ch in this.channels.Values)
                        {
                            if (ch.RecordTimes.TargetSampleTime > this.MaxRecordSampleTime)
                            {
                                this.maxRecordSampleTime = ch.RecordTimes.TargetSampleTime;
                            }
                            if (this.minRecordSampleTime == 0 || (ch.RecordTimes.TargetSampleTime < this.minRecordSampleTime))
                            {
                                this.minRecordSampleTime = ch.RecordTimes.TargetSampleTime;
                            }
                        }
                        foreach (ClientChannel ch in this.singleInfoChannels.Values)
                        {
                            if (ch.RecordTimes.TargetSampleTime > this.MaxRecordSampleTime)
                            {
                                this.maxRecordSampleTime = ch.RecordTimes.TargetSampleTime;
                            }
                            if (this.MinRecordSampleTime == 0 || (ch.RecordTimes.TargetSampleTime < this.minRecordSampleTime))
                            {
                                this.minRecordSampleTime = ch.RecordTimes.TargetSampleTime;
                            }
                        }
                    }
                }
                return this.channels.Count + this.singleInfoChannels.Count;
            }

            
            catch (Exception)
            {
                ScopeClientException swifterr = new ScopeClientException(ScopeClientErrorCode.ChannelInvalidOperation, channel);
                Errorhandler(swifterr);
            }
            return 0;
        }

        /// <summary>
        /// Requests recorded data from start to end as ordered frames. It requires at least RECORD
        /// state and pauses a live display. It validates the frame width against the group's
        /// minimum sample time, the record length and maxResolution, stores the timing and sends
        /// the parent a ReqDisplayFrame with its own buffer size estimate. A display that was live
        /// is restarted afterwards; if validation throws after the stop, the display stays stopped.
        /// </summary>
        public void OrderData(Int64 start, Int64 end, Int64 dataFrameTime, Int64 infoFrameTime, Int64 sampleTime,
                              Int64 samplesPerFrame, Int64 displayWidth)
        {

            if (this.parent.State < ScopeClientStates.RECORD)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ClientStateInvalid, this.parent.State);
            }

            bool wasLive = this.live;
            if (this.live)
            {
                this.StopDisplay();
            }

            if (dataFrameTime < this.MinRecordSampleTime)
            {
                throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange, string.Format("FrameWidth ({0}) > MaxRecordSampleTime ({1})", dataFrameTime, this.MaxRecordSampleTime)); 
            }
            if (dataFrameTime > this.parent.RecordLength)
            {
                throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange, string.Format("FrameWidth ({0}) > recordLength ({1})", dataFrameTime, this.parent.RecordLength)); 
            }
            if (sampleTime > dataFrameTime)
            {
                throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange, string.Format("SampleTime ({0}) > FrameWidth ({1})", sampleTime, dataFrameTime)); 
            }
            // A sampleTime of 0 makes this division throw DivideByZeroException. For example, a
            // frame width of 1,000,000 at sampleTime 100 asks for 10,000 samples and is refused if
            // maxResolution is lower.
            if ((dataFrameTime / sampleTime) > this.maxResolution)
            {
                throw new ScopeClientException(ScopeClientErrorCode.SamplesPerFrameOutOfRange, dataFrameTime / sampleTime);
            }


            this.clientDataFrameTime = dataFrameTime;
            this.clientInfoFrameTime = infoFrameTime;
            this.clientSampleTime = sampleTime;
            this.clientSamplesPerFrame = samplesPerFrame;
            Int64 requestMaxLength = ResDisplayFrame.HeaderLength;

            // A single sample per frame needs one slot; otherwise four slots per sample over the
            // range, plus three. For example, start 0, end 1,000 and sampleTime 10 give 4 * (100 +
            // 3) = 412.
            Int64 samples_per_display = samplesPerFrame == 1 ? 1 : 4 * ((end - start) / sampleTime + 3);

            foreach (ClientChannel channel in this.channels.Values)
            {
                // The 4 and 8 bytes match the Int32 handle and Int64 sample count that
                // makeDataFrame reads at the start of each channel block.
                requestMaxLength += 4; 
                requestMaxLength += 8; 
                
                requestMaxLength += samples_per_display * channel.DataPointSize;
                
                if (channel.Description.ArrayLength > 0)
                {
                    requestMaxLength += 16 * channel.Description.ArrayLength; 
                }
                else
                {
                    requestMaxLength += 16;
                }
            }
            // Single information channels reserve one value each: a ByteImage channel takes 20
            // bytes plus one image, anything else 16 bytes plus one data point.
            foreach (ClientChannel channel in this.singleInfoChannels.Values)
            {
                if (DataTypeConverter.IsImage(channel.Description.DataType))
                {
                    ClientChannel<ByteImage> singleInfoChannel = channel as ClientChannel<ByteImage>;
                    if (singleInfoChannel != null)
                    {
                        requestMaxLength += 20;
                        requestMaxLength += (Int64)singleInfoChannel.ops.GetSize(1);
                        continue;
                    }
                }
                requestMaxLength += 16;
                requestMaxLength += channel.DataPointSize;
            }

            ReqDisplayFrame tsFrame = new ReqDisplayFrame(start, end,
                                            new SendFrameTimes(this.serverHandle, this.clientSampleTime, this.clientSamplesPerFrame,
                                                this.clientDataFrameTime, infoFrameTime, this.clientDelaySendTime), requestMaxLength,
                                            this.serverHandle, displayWidth, this.CompressionMode);

            this.parent.OrderData(tsFrame);

            // Restarts from the parent's EndTime, not from start, using the timing just stored.
            if (wasLive)
            {
                this.StartDisplay(this.EndTime, this.clientDataFrameTime, this.clientInfoFrameTime, this.clientSampleTime,
                                   this.clientSamplesPerFrame, displayWidth, this.ClientDelaySendTime);

            }
        }


        /// <summary>
        /// Asks the parent for status times; requires at least RECORD state and is ignored while
        /// live.
        /// </summary>
        internal void OrderStatusTimes()
        {
            if (this.parent.State < ScopeClientStates.RECORD)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ClientStateInvalid, this.parent.State);
            }
            if (this.live)
            {
                return;
            }
            this.parent.OrderStatusTimes();
            
        }
        
        /// <summary>
        /// Starts a live display from start. Only RECORD state proceeds. The start must lie between
        /// the parent's record start and end times, and the timing must pass the same width and
        /// resolution checks as OrderData. A live group is stopped first and the timing is stored.
        /// live is set only after the parent accepts the request, so a throwing parent leaves it
        /// false.
        /// </summary>
        public void StartDisplay(Int64 start, Int64 dataFrameTime, Int64 infoFrameTime, Int64 sampleTime,
            Int64 samplesPerFrame, Int64 displayWidth, Int64 delaySendTime)
        {
            // Any state at or above REPLY means the display already runs, and the call is
            // silently ignored.
            if (this.parent.State >= ScopeClientStates.REPLY)
            {
                return;
            }

            if (this.parent.State != ScopeClientStates.RECORD)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ClientStateInvalid, this.parent.State);
            }

            // With a recording from 0 to 10,000, for example, a start of 12,000 is rejected.
            if ((start < this.StartTime) || (start > this.EndTime))
            {
                throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange, string.Format("StartTime ({0}) > position ({1}) > endTime ({2})", this.StartTime, start, this.EndTime)); 
            }

            if (dataFrameTime < this.MinRecordSampleTime)
            {
                throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange, string.Format("FrameWidth ({0}) > MinRecordSampleTime ({1})", dataFrameTime, this.MinRecordSampleTime)); 
            }
            if (dataFrameTime > this.parent.RecordLength)
            {
                throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange, string.Format("FrameWidth ({0}) > recordLength ({1})", dataFrameTime, this.parent.RecordLength)); 
            }
            if (sampleTime > dataFrameTime)
            {
                throw new ScopeClientException(ScopeClientErrorCode.TimeValueOutOffRange, string.Format("SampleTime ({0}) > FrameWidth ({1})", sampleTime, dataFrameTime)); 
            }
            if ((dataFrameTime / sampleTime) > this.maxResolution)
            {
                throw new ScopeClientException(ScopeClientErrorCode.SamplesPerFrameOutOfRange, dataFrameTime / sampleTime); 
            }
            if (this.live)
            {
                this.StopDisplay();
            }
          
            this.clientDataFrameTime = dataFrameTime;
            this.clientInfoFrameTime = infoFrameTime;
            this.clientSampleTime = sampleTime;
            this.clientSamplesPerFrame = samplesPerFrame;
            this.clientDelaySendTime = delaySendTime;

            DisplayModeDescription description = new DisplayModeDescription(start, 
                new SendFrameTimes(this.serverHandle, this.clientSampleTime, this.clientSamplesPerFrame,
                    this.clientDataFrameTime, this.clientInfoFrameTime, this.clientDelaySendTime), displayWidth, this.CompressionMode);
            this.parent.StartDisplay(description);
            this.live = true; 
            
        }

        /// <summary>
        /// Stops a live display; requires at least RECORD state and does nothing when not live.
        /// </summary>
        public void StopDisplay()
        {
            if (this.parent.State < ScopeClientStates.RECORD)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ClientStateInvalid, this.parent.State);
            }
            if (!this.live)
            {
                return;
            }
            // Only in RECORD state is the stop request sent to the parent, carrying the server
            // handle as bytes in machine byte order; in higher states live is just cleared.
            if (this.parent.State == ScopeClientStates.RECORD)
            {
                byte[] ret = BitConverter.GetBytes(this.serverHandle);
                this.Parent.StopDisplay(ret);
            }
            this.live = false;

        }
    }
}
