using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;
using IG = TwinCAT.Scope2.Communications.ScopeReservedIndexGroups;

namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// The connection of a scope client to the Scope Server for one target: the server's record of
    /// the target's channels, its send groups and trigger groups, and the notifications (status,
    /// display frames, trigger releases) that come back from it.
    /// </summary>
    public class TcAdsSingleScopeClient : IDisposable
    {
        /// <summary>
        /// Sent with each trigger subscription as the number of trigger samples one release
        /// notification carries.
        /// </summary>
        private const int TriggerSamplesPerNotification = 16;

        private readonly TcAdsScopeClient owner;
        private readonly List<ReceiveSingleGroup> groups = new List<ReceiveSingleGroup>();
        private readonly List<SingleTriggerGroup> triggerGroups = new List<SingleTriggerGroup>();
        private readonly Dictionary<int, Action<byte[]>> notifications = new Dictionary<int, Action<byte[]>>();
        /// <summary>
        /// Trigger group handle to ADS notification handle, so rebinding a group replaces its
        /// earlier subscription instead of adding a second one.
        /// </summary>
        private readonly Dictionary<uint, int> triggerNotifications = new Dictionary<uint, int>();
        private TcAdsClient ads;
        /// <summary>
        /// Set by a stop trigger time (kind 1) and cleared by StartRecord. It decides whether the
        /// server's REPLY state reads as a trigger stop or an automatic stop.
        /// </summary>
        private bool triggeredStop;

        internal TcAdsSingleScopeClient(TcAdsScopeClient owner, AmsNetId target, AmsNetId serverAddress, int connectionId)
        {
            this.owner = owner;
            TargetNetId = target;
            ServerAddress = serverAddress;
            ConnectionId = connectionId;
            Channels = new List<ClientChannel>();
        }

        public AmsNetId TargetNetId { get; }

        public AmsNetId ServerAddress { get; }

        /// <summary>The server's id of this connection; -1 before the first connect.</summary>
        public int ConnectionId { get; private set; }

        public ScopeClientStates State { get; private set; } = ScopeClientStates.CONFIG;

        public List<ClientChannel> Channels { get; }

        public long RunStartTime { get; private set; }

        public long RecordStartTime { get; private set; }

        public long EndTime { get; private set; }

        public long RecordLength => owner.RecordLength;

        public long ReceivedBytes { get; private set; }

        /// <summary>
        /// True once an ADS client exists, not once the server has answered.
        /// </summary>
        internal bool Connected => ads != null;

        #region connection

        /// <summary>
        /// Connects to the server (a connection id from an earlier connect or detach attaches to
        /// that connection) and subscribes to its status.
        /// </summary>
        internal void Connect(ConnectScopeWriteData settings)
        {
            try
            {
                ads = new TcAdsClient();
                ads.Connect(ServerAddress, (int)ScopeServerConstants.PORT);
                ads.AdsNotification += OnNotification;
                settings.NetIDString = TargetNetId.ToString();
                // -1 asks for a new connection, and a kept id reattaches. The id the server
                // answers with replaces it.
                settings.OldConnectionID = ConnectionId;
                ConnectionId = new ConnectScopeReadData(Call(IG.CONNECTSCOPE, 0, settings.ToAdsBuffer(), ConnectScopeReadData.Size)).ConnectionId;
                // The server answers with the byte length of its status notifications as a 4-byte
                // int.
                int length = BitConverter.ToInt32(Call(IG.ADDSTATUSNOTIFICATION, ConnectionId, new byte[0], 4), 0);
                Subscribe(IG.READSERVERSTATUS, ConnectionId, length, data => Status(new StatusNotificationSample(data)));
                // Sets State and the times at once instead of waiting for the first status
                // notification.
                OrderStatusTimes();
            }
            catch (Exception)
            {
                // Leaves ads null, so Connected is false and later Calls throw TargetNotConnected.
                // ConnectionId keeps whatever the connect answer already set.
                Close();
                throw;
            }
        }

        /// <summary>Ends the connection; with delete the server forgets its record too.</summary>
        internal void Disconnect(bool delete)
        {
            // Without an ADS client nothing happens, not even the reset of ConnectionId for
            // delete.
            if (ads == null) return;
            try
            {
                if (delete) Call(IG.DELETESCOPE, ConnectionId, new byte[0], 0);
            }
            finally
            {
                // Runs even when DELETESCOPE fails, so the local connection always ends. The
                // server's exception still reaches the caller.
                Close();
                // -1 makes the next Connect ask for a new server connection rather than reattach
                // to the deleted one.
                if (delete) ConnectionId = -1;
                State = ScopeClientStates.CONFIG;
                triggerNotifications.Clear();
            }
        }

        /// <summary>Leaves the connection running on the server without this client.</summary>
        internal void Detach()
        {
            // If this call throws, the ADS client stays open and State is unchanged.
            Call(IG.DETACHCLIENT, ConnectionId, new byte[0], 4);
            Close();
            State = ScopeClientStates.CONFIG;
            triggerNotifications.Clear();
        }

        private void Close()
        {
            // Handlers go first, so notifications still arriving are dropped by OnNotification.
            notifications.Clear();
            ads?.Dispose();
            ads = null;
        }

        /// <summary>
        /// Keeps the server's record (delete is false), so a later Connect with the same
        /// ConnectionId can attach to it again.
        /// </summary>
        public void Dispose() => Disconnect(false);

        #endregion

        #region server calls

        /// <summary>
        /// One request to the server; its errors become ScopeClientExceptions (see ToClientException).
        /// </summary>
        internal byte[] Call(IG indexGroup, int indexOffset, byte[] write, int readLength, object tag = null)
        {
            if (ads == null)
                throw new ScopeClientException(ScopeClientErrorCode.TargetNotConnected, TargetNetId);
            // The answer is cut to the length ReadWrite reports. A 1024-byte buffer with 200 bytes
            // returned gives a 200-byte array.
            var read = new AdsStream(readLength);
            try
            {
                int length = ads.ReadWrite(indexGroup, (uint)indexOffset, read, new AdsStream(write));
                return read.ToArray().Take(length).ToArray();
            }
            catch (AdsErrorException e)
            {
                // Without a tag, the index group names the failing request in the exception.
                throw ToClientException(e, tag ?? (object)indexGroup);
            }
        }

        /// <summary>
        /// The client error for an ADS error: a scope server error (code at or above 160) by its
        /// server code, an unreachable server as ScopeServerNotFound, others as ServerResponseError.
        /// </summary>
        public static ScopeClientException ToClientException(AdsErrorException e, object tag)
        {
            if (e.IsScopeServerError(out ScopeServerErrorCode code, out uint handle))
                return new ScopeClientException(ToClientErrorCode(code), tag, e);
            if (e.ErrorCode == AdsErrorCode.TargetPortNotFound || e.ErrorCode == AdsErrorCode.TargetMachineNotFound)
                return new ScopeClientException(ScopeClientErrorCode.ScopeServerNotFound, tag, e);
            return new ScopeClientException(ScopeClientErrorCode.ServerResponseError, tag, e);
        }

        internal static ScopeClientErrorCode ToClientErrorCode(ScopeServerErrorCode code)
        {
            switch (code)
            {
                case ScopeServerErrorCode.NoError: return ScopeClientErrorCode.NoError;
                case ScopeServerErrorCode.SymbolNameNotFound: return ScopeClientErrorCode.SymbolnameNotFound;
                case ScopeServerErrorCode.ArrayTypeIsNotSupported: return ScopeClientErrorCode.ArrayTypeIsNotSupported;
                case ScopeServerErrorCode.InvalidDataTypeId:
                case ScopeServerErrorCode.InputTypeNotSupported: return ScopeClientErrorCode.ChannelInvalidDatatype;
                case ScopeServerErrorCode.InvalidSampleTime: return ScopeClientErrorCode.ChannelInvalidSampleTime;
                case ScopeServerErrorCode.InvalidIndexGroup:
                case ScopeServerErrorCode.InvalidIndexOffset:
                case ScopeServerErrorCode.InvalidConnectionParameter: return ScopeClientErrorCode.ChannelInvalidParameter;
                case ScopeServerErrorCode.TargetPortNotFound: return ScopeClientErrorCode.ChannelNotReachable;
                case ScopeServerErrorCode.TargetNotConnected: return ScopeClientErrorCode.TargetNotConnected;
                case ScopeServerErrorCode.ServerOutOffMemory: return ScopeClientErrorCode.ServerOutOffMemory;
                case ScopeServerErrorCode.WorkfolderNotFound: return ScopeClientErrorCode.ServerWorkfolderNotFound;
                case ScopeServerErrorCode.InvalidLicence:
                case ScopeServerErrorCode.InvalidProgramLevel: return ScopeClientErrorCode.ServerInvalidProductLevel;
                case ScopeServerErrorCode.RecorderIsEmpty:
                case ScopeServerErrorCode.RecorderError: return ScopeClientErrorCode.ServerRecorderError;
                case ScopeServerErrorCode.ChannelTimeDivergence: return ScopeClientErrorCode.ChannelTimeDiverge;
                case ScopeServerErrorCode.RequestTimeout:
                case ScopeServerErrorCode.TimeoutOnConnectVariable: return ScopeClientErrorCode.TimeOut;
                case ScopeServerErrorCode.OpcServerNotTrusted: return ScopeClientErrorCode.OpcServerNotTrusted;
                case ScopeServerErrorCode.OpcErrorOnConnect: return ScopeClientErrorCode.OpcErrorOnConnect;
                case ScopeServerErrorCode.OpcWrongCredentials: return ScopeClientErrorCode.OpcWrongCredentials;
                case ScopeServerErrorCode.OpcWrongRevisedSampleTime: return ScopeClientErrorCode.OpcWrongRevisedSampleTime;
                case ScopeServerErrorCode.OpcBadChannel: return ScopeClientErrorCode.OpcBadChannel;
                case ScopeServerErrorCode.MqttTopicNotFound: return ScopeClientErrorCode.MqttTopicNotFound;
                case ScopeServerErrorCode.MqttRecordNotFound: return ScopeClientErrorCode.MqttRecordNotFound;
                case ScopeServerErrorCode.MqttStreamNotFound: return ScopeClientErrorCode.MqttStreamNotFound;
                case ScopeServerErrorCode.MqttHostNotFound: return ScopeClientErrorCode.MqttHostNotFound;
                case ScopeServerErrorCode.MqttInvaldiPass: return ScopeClientErrorCode.MqttInvaldiPass;
                case ScopeServerErrorCode.MqttNotAuthorized: return ScopeClientErrorCode.MqttNotAuthorized;
                case ScopeServerErrorCode.MqttNotConnected: return ScopeClientErrorCode.MqttNotConnected;
                case ScopeServerErrorCode.AnalyticsWriteParameterFailed:
                case ScopeServerErrorCode.AnalyticsResetModulesFailed: return ScopeClientErrorCode.InvalidParameterValue;
                case ScopeServerErrorCode.AnalyticsRecordFailed: return ScopeClientErrorCode.AnalyticsRecordFailed;
            }
            // Server codes not listed above all become ServerResponseError.
            return ScopeClientErrorCode.ServerResponseError;
        }

        private int Subscribe(IG indexGroup, int indexOffset, int length, Action<byte[]> handler)
        {
            int handle = ads.AddDeviceNotification(indexGroup, (uint)indexOffset, new AdsStream(length));
            // The handler is stored only after AddDeviceNotification returns. A notification
            // arriving before that finds no handler and is dropped.
            lock (notifications) notifications[handle] = handler;
            return handle;
        }

        private void Unsubscribe(int handle)
        {
            // The handler is removed first, so no callback runs for a handle being deleted. ads
            // may already be null after Close.
            lock (notifications) notifications.Remove(handle);
            ads?.DeleteDeviceNotification(handle);
        }

        private void OnNotification(object sender, AdsNotificationEventArgs e)
        {
            Action<byte[]> handler;
            lock (notifications)
                if (!notifications.TryGetValue(e.NotificationHandle, out handler)) return;
            byte[] data = new byte[e.Length];
            // The event's stream may hold more than this notification. Only Length bytes from
            // Offset belong to it.
            Array.Copy(e.DataStream.ToArray(), e.Offset, data, 0, e.Length);
            try
            {
                handler(data);
            }
            catch (Exception x)
            {
                // Handler failures go to the owner's error handler and are not thrown back into
                // the ADS notification callback.
                owner.Errorhandler(x, ErrorType.InternalErrors);
            }
        }

        private void Status(StatusNotificationSample status)
        {
            SetTimes(status.Times);
            ReceivedBytes = status.ReceivedBytes;
            switch (status.state)
            {
                case ScopeServerState.CONNECTED: State = ScopeClientStates.CONNECTED; break;
                case ScopeServerState.RUN: State = ScopeClientStates.RUNNING; break;
                case ScopeServerState.RECORD: State = ScopeClientStates.RECORD; break;
                // The same server state means a trigger stop or an automatic stop, depending on
                // triggeredStop.
                case ScopeServerState.REPLY: State = triggeredStop ? ScopeClientStates.SERVERTRIGGERSTOP : ScopeClientStates.AUTOSTOP; break;
                case ScopeServerState.ROUTERSTOP: State = ScopeClientStates.ROUTERSTOP; break;
                case ScopeServerState.OVERLOADSTOP: State = ScopeClientStates.OVERLOADSTOP; break;
                case ScopeServerState.UNEXPECTEDSTOP: State = ScopeClientStates.UNEXPECTEDSTOP; break;
                // Any server state not listed becomes INVALID.
                default: State = ScopeClientStates.INVALID; break;
            }
            // The owner is told only after State and the times are updated.
            owner.OnSingleClientStatus();
        }

        private void SetTimes(ServerStatusTimes times)
        {
            RunStartTime = times.RunStartTime;
            RecordStartTime = times.RecordStartTime;
            EndTime = times.EndTime;
        }

        /// <summary>Reads the server's status now instead of waiting for its notification.</summary>
        internal void OrderStatusTimes()
        {
            var read = new AdsStream(StatusNotificationSample.BufferLength);
            // Goes to ads directly, not through Call, so a failure here surfaces as an ADS
            // exception rather than a ScopeClientException.
            ads.Read((uint)IG.READSERVERSTATUS, (uint)ConnectionId, read);
            Status(new StatusNotificationSample(read.ToArray()));
        }

        #endregion

        #region channels and record

        internal int AddChannel(ClientChannel channel)
        {
            // The channel joins Channels only after the server accepted it, so a server error
            // leaves the list unchanged.
            int handle = BitConverter.ToInt32(Call(IG.ADDCHANNEL, ConnectionId, channel.Description.ToAdsBuffer(), 4, channel.Name), 0);
            Channels.Add(channel);
            return handle;
        }

        internal void SetRecordProperties(long recordLength)
        {
            // Record times are sent in the order of Channels.
            var times = Channels.Select(c => c.RecordTimes).ToArray();
            Call(IG.SETRECORDPROPERTIES, ConnectionId, new RunModeDescription(recordLength, times).ToAdsBuffer(), 0);
        }

        internal void StartRecord()
        {
            // Each record starts as an automatic stop until a stop trigger time is set.
            triggeredStop = false;
            Call(IG.STARTRECORD, ConnectionId, new byte[0], 0);
        }

        internal void StopRecord(long endTime) => Call(IG.STOPRECORD, ConnectionId, BitConverter.GetBytes(endTime), 0);

        /// <summary>Tells the server the time a trigger starts (kind 0) or stops (kind 1) the record at.</summary>
        internal void SetTriggerActionTime(int kind, long time)
        {
            // Once a stop time is set, it stays set until the next StartRecord.
            triggeredStop |= kind == 1;
            // 4-byte kind followed by the 8-byte time: 12 bytes in BitConverter order.
            Call(IG.SETTRIGGERACTIONTIME, ConnectionId, BitConverter.GetBytes(kind).Concat(BitConverter.GetBytes(time)).ToArray(), 0);
        }

        internal ChannelRecordInfo GetRecordInfo(ClientChannel channel, long start, long end)
        {
            // Channel handle, start and end in that order. The answer may be up to 1024 bytes.
            byte[] request = BitConverter.GetBytes(channel.ServerHandle).Concat(BitConverter.GetBytes(start)).Concat(BitConverter.GetBytes(end)).ToArray();
            return new ChannelRecordInfo(Call(IG.GETCHANNELRECINFO, ConnectionId, request, 1024, channel.Name));
        }

        /// <summary>
        /// Writes the channel's recorded data block (or its sub data) to the stream, frame by frame
        /// as the server sends it; returns the number of bytes written.
        /// </summary>
        internal long SaveChannel(ClientChannel channel, bool subData, Stream target)
        {
            long written = 0;
            // Starting at 1 makes sure the first frame is requested. Each answer then sets the
            // total, so a FrameCount of 3 fetches frames 0, 1 and 2, and a FrameCount of 0 or 1
            // stops after the first.
            int frames = 1;
            for (int frame = 0; frame < frames; frame++)
            {
                var request = new MemoryStream();
                new SaveDataRequest(channel.ServerHandle, frame).ToStream(request);
                byte[] answer = Call(subData ? IG.SAVESUBDATA : IG.SAVEDATA, ConnectionId, request.ToArray(), SaveDataResponse.MaxBlockSize, channel.Name);
                var response = new SaveDataResponse(new MemoryStream(answer));
                frames = response.FrameCount;
                target.Write(response.Data, 0, response.Data.Length);
                written += response.Data.Length;
            }
            return written;
        }

        internal void CreateSubData(ClientChannel channel, long start, long end)
        {
            var request = new MemoryStream();
            new CreateSubDataRequest(channel.ServerHandle, start, end).ToStream(request);
            Call(IG.CREATESUBDATA, ConnectionId, request.ToArray(), 0, channel.Name);
        }

        internal void CancelSubData() => Call(IG.CANCELSUBDATA, ConnectionId, new byte[0], 0);

        internal void WriteDetachedConfig(string config) => Call(IG.DETACHEDCONFING, ConnectionId, Encoding.UTF8.GetBytes(config), 0);

        #endregion

        #region send groups and display

        internal ReceiveSingleGroup AddGroup(long dataFrameTime, long infoFrameTime, long sampleTime, long samplesPerFrame, long delaySendTime)
        {
            // The local group is built first because its Handle goes into the frame times sent to
            // the server.
            var group = new ReceiveSingleGroup(this, dataFrameTime, sampleTime, samplesPerFrame, delaySendTime, TcAdsScopeClient.MaxResolution);
            var times = new SendFrameTimes(group.Handle, sampleTime, samplesPerFrame, dataFrameTime, infoFrameTime, delaySendTime);
            group.ServerHandle = BitConverter.ToInt32(Call(IG.ADDSENDGROUP, ConnectionId, new SendGroupDescription(times).ToAdsBuffer(), 4), 0);
            // Added only after the server returned a handle. The lock is needed because
            // notification threads search this list through Group.
            lock (groups) groups.Add(group);
            return group;
        }

        internal void RemoveGroup(ReceiveSingleGroup group)
        {
            // Bindings are released and the group is unlisted even when disconnected. Only the
            // server removal needs a connection.
            group.ReleaseBindings();
            lock (groups) groups.Remove(group);
            if (ads != null) Call(IG.REMOVESENDGROUP, group.ServerHandle, new byte[0], 0);
        }

        internal void UpdatePositionOffset(long position, int serverHandle) =>
            Call(IG.SETSENDGROUPOFFSET, serverHandle, BitConverter.GetBytes(position), 0);

        internal void BindChannelToReceiveGroup(ReceiveSingleGroup group, ClientChannel channel) =>
            Call(IG.BINDCHANNELTOGROUP, group.ServerHandle, BitConverter.GetBytes(channel.ServerHandle), 0, channel.Name);

        internal void BindChannelToReceiveGroup(ReceiveSingleGroup group, int referencedHandle, int handle, long timeShift) =>
            Call(IG.BINDCHANNELTOGROUP, group.ServerHandle,
                BitConverter.GetBytes(referencedHandle).Concat(BitConverter.GetBytes(handle)).Concat(BitConverter.GetBytes(timeShift)).ToArray(), 0);

        internal void ReleaseChannelFromReceiveGroup(ReceiveSingleGroup group, ClientChannel channel) =>
            Call(IG.RELCHANNELFROMGROUP, group.ServerHandle, BitConverter.GetBytes(channel.ServerHandle), 0, channel.Name);

        /// <summary>Display frames of the send group come as notifications of this length.</summary>
        internal int AddDisplayNotification(int serverHandle, long maxLength)
        {
            // The server is told the maximum frame length, and the subscription uses a buffer of
            // the same size.
            Call(IG.ADDDISPLNOTIFY, serverHandle, BitConverter.GetBytes(maxLength), 4);
            return Subscribe(IG.GETDISP, serverHandle, (int)maxLength, data =>
            {
                var frame = new ResDisplayFrame(data);
                // Every display frame updates the times, even one for an unknown group.
                SetTimes(frame.ServerStatusTimes);
                var group = Group(frame.Handle);
                // Frames for groups already removed are ignored.
                if (group == null) return;
                // A frame without data is an info frame that carries only status times.
                if (frame.DataLength > 0) group.ReceiveDisplayFrame(frame);
                else group.ReceiveDisplayInfoFrame(frame.ServerStatusTimes);
            });
        }

        internal void DelDisplayNotification(int notificationHandle) => Unsubscribe(notificationHandle);

        internal void StartDisplay(DisplayModeDescription description) =>
            Call(IG.STARTDISPLAY, description.SendFrameTimes.Handle, description.ToAdsBuffer(), 0);

        /// <summary>
        /// The first four bytes of the array are the index offset. The whole array also goes as the
        /// request data.
        /// </summary>
        internal void StopDisplay(byte[] serverHandle) =>
            Call(IG.STOPDISPLAY, BitConverter.ToInt32(serverHandle, 0), serverHandle, 0);

        /// <summary>Asks for the recorded data of a time range; the frame goes to its group.</summary>
        internal void OrderData(ReqDisplayFrame request)
        {
            // The group is looked up before the request so a failure can be handed to it.
            var group = Group(request.ServerHandle);
            ResDisplayFrame frame;
            try
            {
                frame = new ResDisplayFrame(Call(IG.GETDISP, request.ServerHandle, request.ToAdsBuffer(), (int)request.ReadBufferSize));
            }
            catch (Exception e)
            {
                // A failed request goes to the group, not the caller. For ADS errors Call wraps,
                // the group gets the inner ADS exception. Without a group the failure is dropped.
                group?.ReceiveOrderedFrame(e.InnerException ?? e);
                return;
            }
            SetTimes(frame.ServerStatusTimes);
            group?.ReceiveOrderedFrame(frame);
        }

        internal PickChannelValuesResponse PickServerData(PickChannelValuesRequest request) =>
            new PickChannelValuesResponse(Call(IG.PICKDATAVALUE, ConnectionId, request.ToAdsBuffer(), 64 * 1024));

        private ReceiveSingleGroup Group(int serverHandle)
        {
            lock (groups) return groups.FirstOrDefault(g => g.ServerHandle == serverHandle);
        }

        #endregion

        #region triggers and images

        internal void AddSingleTriggerGroup(SingleTriggerGroup group)
        {
            lock (triggerGroups) triggerGroups.Add(group);
        }

        /// <summary>Sends the trigger groups' sets to the server and subscribes to their releases.</summary>
        internal void BindTriggerGroups()
        {
            List<SingleTriggerGroup> list;
            // A copy is used so the server calls below run without holding the list lock.
            lock (triggerGroups) list = triggerGroups.ToList();
            foreach (var group in list)
            {
                uint handle = group.SingleGroupHandle;
                Call(IG.BINDTRIGGERGROUP, ConnectionId, new BindTriggerGroupSettings(handle, group.SingleSettings, group.SingleDirSettings).ToAdsBuffer(), 0, group.ParentTriggerGroup);
                // 4-byte group handle then the 4-byte sample count 16: an 8-byte request.
                byte[] request = BitConverter.GetBytes(handle).Concat(BitConverter.GetBytes(TriggerSamplesPerNotification)).ToArray();
                int length = BitConverter.ToInt32(Call(IG.ADDTRIGGERNOTIFICATION, ConnectionId, request, 4), 0);
                // A group bound again gets its old subscription removed first, so each group has
                // one release stream.
                if (triggerNotifications.TryGetValue(handle, out int old))
                    Unsubscribe(old);
                triggerNotifications[handle] = Subscribe(IG.ADDTRIGGERNOTIFICATION, (int)handle, length,
                    data => group.OnTriggerNotification(new TriggerNotificationHeader(data).AllSamples.ToArray()));
            }
        }

        internal GetImageInfoResponse PickImageMetaData(string path) =>
            new GetImageInfoResponse(Call(IG.GETIMAGE, ConnectionId, ImageRequest(false, path), GetImageInfoResponse.GetMaxBufferSize(), path));

        /// <summary>
        /// The buffer holds the image bytes plus the largest possible info part.
        /// </summary>
        internal GetFullImageResponse PickImageData(GetImageInfoResponse info) =>
            new GetFullImageResponse(Call(IG.GETIMAGE, ConnectionId, ImageRequest(true, info.FilePath), info.ImageSize + GetImageInfoResponse.GetMaxBufferSize(), info.FilePath));

        private static byte[] ImageRequest(bool full, string path)
        {
            var ms = new MemoryStream();
            var w = new BinaryWriter(ms, Encoding.UTF8);
            // One byte for the full-image flag, then the path as length-prefixed UTF-8, as
            // BinaryWriter writes strings.
            w.Write(full);
            w.Write(path);
            return ms.ToArray();
        }

        #endregion
    }
}
