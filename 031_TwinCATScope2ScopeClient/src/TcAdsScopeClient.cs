using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using Logging;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;
using TwinCAT.Tracing;

namespace TwinCAT.Scope2.ScopeClient
{
    /// <summary>
    /// The client of the Scope Server: it connects to the servers of its targets, adds channels,
    /// starts and stops records, creates the display groups that read the recorded data, runs the
    /// trigger groups, and saves and exports record data.
    /// </summary>
    public class TcAdsScopeClient : TcAdsMultiScopeClient, ITcAdsScopeClient
    {
        /// <summary>The most samples one frame of a group may ask for.</summary>
        public const int MaxResolution = 100000;
        private const long DefaultFrameTime = 1000000, DefaultSampleTime = 10000;

        private readonly Dictionary<int, DisplayGroup> displayGroups = new Dictionary<int, DisplayGroup>();
        private readonly List<TriggerGroup> triggerGroups = new List<TriggerGroup>();
        private ConnectScopeWriteData settings;
        private long subSaveStart, subSaveLength, subStart, subEnd;
        private bool subSaveRunning, subDataReady, reattached;

        /// <summary>Where errors of all scope clients are traced as well (none when null).</summary>
        public static TcTraceSource ErrorTrace { get; set; }

        public event EventHandler<StateEventArgs> scopeStateChangedEvent;
        public event EventHandler<StatusTimesEventArgs> ScopeTimesChanged;
        public event EventHandler<ClientErrorEventArgs> ScopeClientError;
        /// <summary>A trigger stops the record after its post trigger time: the remaining window is to be shown.</summary>
        public event EventHandler<EventArgs> ShowRemainingTriggerWindow;

        /// <summary>Set while record data is saved (also by the host around its own saving).</summary>
        public bool IsSaving { get; set; }

        public bool Disposed { get; private set; }

        public long ReceivedBytes
        {
            get { lock (SingleClients) return SingleClients.Sum(c => c.ReceivedBytes); }
        }

        public IEnumerable<DisplayGroup> DisplayGroups
        {
            get { lock (displayGroups) return displayGroups.Values.ToList(); }
        }

        protected override void OnStateChanged(ScopeClientStates oldState, ScopeClientStates newState) =>
            scopeStateChangedEvent?.Invoke(this, new StateEventArgs(oldState, newState));

        #region connection

        /// <summary>
        /// Adds a target whose channels are recorded by the scope server on the target itself, or
        /// by the local one; a connection id from a detach attaches to that connection.
        /// </summary>
        public void AddTarget(AmsNetId target, bool useLocalServer, TargetConnectionId connection = null)
        {
            AmsNetId server = useLocalServer ? AmsNetId.Local : target;
            if (FindSingleClient(c => c.TargetNetId == target && c.ServerAddress == server) != null)
                return;
            var single = new TcAdsSingleScopeClient(this, target, server, connection?.ConnectionId ?? -1);
            lock (SingleClients) SingleClients.Add(single);
            if (settings != null)
                Connect(single);
        }

        /// <summary>Connects to the scope servers of all targets added.</summary>
        public void ConnectServer(RunMode runMode, StopMode stopMode, string workFolder, bool useFileStore, string clientName)
        {
            State.ValidateStoppedOr(ScopeClientStates.CONFIG, ScopeClientStates.CONNECTED);
            settings = new ConnectScopeWriteData(runMode, stopMode, workFolder, useFileStore, false, string.Empty, clientName, 1);
            try
            {
                foreach (var single in SingleClients.ToList())
                    if (!single.Connected) Connect(single);
            }
            catch (Exception)
            {
                DisconnectServer();
                throw;
            }
            State = CombinedState();
        }

        private void Connect(TcAdsSingleScopeClient single)
        {
            settings.UseLocalServer = single.ServerAddress != single.TargetNetId;
            try
            {
                single.Connect(settings);
            }
            catch (ScopeClientException e)
            {
                throw new ScopeClientException(ScopeClientErrorCode.ConnectServerFailed, single.ServerAddress, e);
            }
        }

        /// <summary>Connects again to the connections that were left on the servers by DetachClient.</summary>
        public void AttachClient(RunMode runMode, StopMode stopMode, string workFolder, bool useFileStore, string clientName, long recordTime, bool isShaddow)
        {
            RecordLength = recordTime;
            ConnectServer(runMode, stopMode, workFolder, useFileStore, clientName);
            settings.IsShaddow = isShaddow;
            reattached = true;
        }

        /// <summary>Leaves the records running on the servers and returns their connections.</summary>
        public List<TargetConnectionId> DetachClient()
        {
            var connections = GetTargetConnections();
            foreach (var single in SingleClients.Where(c => c.Connected).ToList())
                single.Detach();
            settings = null;
            Forget();
            return connections;
        }

        public List<TargetConnectionId> GetTargetConnections()
        {
            lock (SingleClients)
                return SingleClients.Select(c => new TargetConnectionId { Target = c.TargetNetId, ConnectionId = c.ConnectionId }).ToList();
        }

        /// <summary>Ends the connections and their records on the servers.</summary>
        public void DisconnectServer()
        {
            foreach (var group in DisplayGroups)
                RemoveGroup(group.ClientHandle);
            foreach (var single in SingleClients.ToList())
            {
                try
                {
                    single.Disconnect(true);
                }
                catch (Exception e)
                {
                    Errorhandler(e, ErrorType.ExternalErrors);
                }
            }
            settings = null;
            Forget();
        }

        private void Forget()
        {
            Channels.Clear();
            reattached = false;
            foreach (var single in SingleClients) single.Channels.Clear();
            State = ScopeClientStates.CONFIG;
        }

        public void Dispose()
        {
            if (Disposed) return;
            if (settings != null)
                DisconnectServer();
            Disposed = true;
        }

        /// <summary>Called when a target's server reports its status.</summary>
        internal void OnSingleClientStatus()
        {
            if (settings == null) return;
            State = CombinedState();
            ScopeTimesChanged?.Invoke(this, new StatusTimesEventArgs(RunStartTime, RecordStartTime, EndTime));
        }

        #endregion

        #region channels and record

        /// <summary>
        /// Adds a channel of the target to its server. The data type of the description chooses the
        /// sample type; a file handle above 0 (one read from a data file) replaces the channel's own.
        /// </summary>
        public ClientChannel AddChannel(string name, AmsNetId target, bool useLocalServer, ChannelDescription description, long sampleTime, int fileHandle = -1)
        {
            // After an attach the channels of the running record are added again.
            State.Validate(reattached || State.IsStopped(), ScopeClientStates.CONNECTED);
            AmsNetId server = useLocalServer ? AmsNetId.Local : target;
            var single = FindSingleClient(c => c.TargetNetId == target && c.ServerAddress == server);
            if (single == null || !single.Connected)
                throw new ScopeClientException(ScopeClientErrorCode.TargetNotConnected, target);
            Type sampleType = SampleType(description.DataType) ?? throw new ScopeClientException(ScopeClientErrorCode.ChannelInvalidDatatype, description.DataType);
            var channel = (ClientChannel)Activator.CreateInstance(typeof(ClientChannel<>).MakeGenericType(sampleType),
                BindingFlags.Instance | BindingFlags.NonPublic, null, new object[] { name, target, server, description, sampleTime }, null);
            if (fileHandle > 0)
                channel.FileHandle = fileHandle;
            channel.ServerHandle = single.AddChannel(channel);
            Channels.Add(channel);
            return channel;
        }

        private static Type SampleType(Scope2DataType type)
        {
            switch (type)
            {
                case Scope2DataType.BIT: return typeof(bool);
                case Scope2DataType.INT8: return typeof(sbyte);
                case Scope2DataType.UINT8:
                case Scope2DataType.BIT_ARRAY_8: return typeof(byte);
                case Scope2DataType.INT16: return typeof(short);
                case Scope2DataType.UINT16: return typeof(ushort);
                case Scope2DataType.INT32: return typeof(int);
                case Scope2DataType.UINT32: return typeof(uint);
                case Scope2DataType.INT64: return typeof(long);
                case Scope2DataType.UINT64: return typeof(ulong);
                case Scope2DataType.REAL32: return typeof(float);
                case Scope2DataType.REAL64: return typeof(double);
                case Scope2DataType.IMAGE: return typeof(ByteImage);
            }
            return type.IsString() ? typeof(StringVar) : null;
        }

        /// <summary>The length of the next records (100 ns).</summary>
        public void SetRecordMode(long recordTime)
        {
            RecordLength = recordTime;
            foreach (var single in SingleClients.Where(c => c.Connected).ToList())
                single.SetRecordProperties(recordTime);
        }

        /// <summary>Starts a record on all servers with the channels, record length and triggers.</summary>
        public void StartRecord()
        {
            State.ValidateStoppedOr(ScopeClientStates.CONNECTED);
            if (Channels.Count == 0)
                throw new ScopeClientException(ScopeClientErrorCode.NoElementConnected, "StartRecord");
            lock (triggerGroups)
                foreach (var group in triggerGroups)
                    group.StartByTriggerArmed = (settings.StartMode & RunMode.TrigerStart) != 0;
            State = ScopeClientStates.RUNNING;
            reattached = false;
            try
            {
                foreach (var single in SingleClients.Where(c => c.Connected).ToList())
                {
                    single.SetRecordProperties(RecordLength);
                    single.BindTriggerGroups();
                    single.StartRecord();
                }
            }
            catch (ScopeClientException e)
            {
                State = CombinedState();
                throw new ScopeClientException(ScopeClientErrorCode.StartRecordFailed, "StartRecord", e);
            }
            State = CombinedState();
        }

        public void StopRecord() => StopRecord(0);

        /// <summary>Stops the records at the end time (now when 0).</summary>
        public void StopRecord(long endTime)
        {
            State.Validate(ScopeClientStates.RUNNING, ScopeClientStates.RECORD);
            foreach (var single in SingleClients.Where(c => c.Connected).ToList())
                single.StopRecord(endTime);
            State = CombinedState();
        }

        /// <summary>A start trigger released: the record starts at the time.</summary>
        internal void SetTriggerStartRecord(long time)
        {
            foreach (var single in SingleClients.Where(c => c.Connected).ToList())
                single.SetTriggerActionTime(0, time);
        }

        /// <summary>A stop trigger released: the record ends at the time.</summary>
        internal void AddTriggeredStopTime(long time)
        {
            foreach (var single in SingleClients.Where(c => c.Connected).ToList())
                single.SetTriggerActionTime(1, time);
            ShowRemainingTriggerWindow?.Invoke(this, EventArgs.Empty);
        }

        public ChannelRecordInfo GetRecordInfo(ClientChannel channel, long start, long end) =>
            (GetSingleClient(channel) ?? throw new ScopeClientException(ScopeClientErrorCode.ChannelNotConnected, channel)).GetRecordInfo(channel, start, end);

        /// <summary>Leaves the configuration with the connections on the servers.</summary>
        public void WriteDetachedConfig(string config)
        {
            foreach (var single in SingleClients.Where(c => c.Connected).ToList())
                single.WriteDetachedConfig(config);
        }

        #endregion

        #region display groups

        public DisplayGroup CreateGroup(scopeDisplayModes displayMode = scopeDisplayModes.XT, int speedIndex = 0)
        {
            var baseGroup = new ReceiveMultiGroup(this, DefaultFrameTime, DefaultFrameTime, DefaultSampleTime, DefaultFrameTime / DefaultSampleTime, 0, MaxResolution);
            DisplayGroup group = displayMode == scopeDisplayModes.YTOverwrite
                ? new OverwriteDisplayGroup(this, baseGroup, MaxResolution)
                : new DisplayGroup(this, baseGroup, MaxResolution, displayMode, speedIndex);
            lock (displayGroups) displayGroups[group.ClientHandle] = group;
            return group;
        }

        public int AddGroup(scopeDisplayModes displayMode) => CreateGroup(displayMode).ClientHandle;

        public DisplayGroup GetGroup(int clientHandle)
        {
            lock (displayGroups)
                return displayGroups.TryGetValue(clientHandle, out var group) ? group : null;
        }

        /// <summary>Stops the group, releases its channels on the servers and forgets it.</summary>
        public void RemoveGroup(int clientHandle)
        {
            var group = GetGroup(clientHandle);
            if (group == null) return;
            group.ReleaseAllBindings();
            try
            {
                group.BaseGroup.ReleaseAllBindings();
            }
            catch (Exception e)
            {
                Errorhandler(e, ErrorType.InternalErrors);
            }
            lock (displayGroups) displayGroups.Remove(clientHandle);
        }

        #endregion

        /// <summary>
        /// Exports the record with the exporter of the configuration's format; false when the
        /// export was cancelled or failed. The owner (of a progress box) is not used: the
        /// exporters' progress boxes stand alone.
        /// </summary>
        public bool Export(ExportKonfiguration konfiguration, object owner)
        {
            using (ScopeExporter exporter = ScopeExporter.CreateInstanze(konfiguration, this))
                return exporter.Export();
        }

        #region triggers

        public IClientTriggerGroup AddTriggerGroup(TriggerEventAction triggerAction)
        {
            var group = new TriggerGroup(this, triggerAction);
            lock (triggerGroups) triggerGroups.Add(group);
            return group;
        }

        /// <summary>Sends the trigger groups to the servers again (after an attach).</summary>
        public void ReAttachTrigger()
        {
            foreach (var single in SingleClients.Where(c => c.Connected).ToList())
                single.BindTriggerGroups();
        }

        /// <summary>A start sub-save trigger released: the sub-save begins at the time, at most length long.</summary>
        internal void StartSubSave(long time, long length)
        {
            subSaveStart = time;
            subSaveLength = length;
            subSaveRunning = true;
        }

        /// <summary>
        /// A stop sub-save trigger released: the servers cut the sub data from the sub-save start
        /// (without one, from the record start; with chop, not before the pretrigger time) to the
        /// stop time, once their record reaches it. False when there is no record.
        /// </summary>
        internal bool StopSubSave(long stopTime, bool chopPreTrigger, long pretriggerTime)
        {
            if (State < ScopeClientStates.RECORD)
                return false;
            long start = subSaveRunning ? subSaveStart : RecordStartTime;
            if (chopPreTrigger && pretriggerTime > 0)
                start = Math.Max(start, stopTime - pretriggerTime);
            if (subSaveLength > 0 && stopTime - start > subSaveLength)
                start = stopTime - subSaveLength;
            subSaveRunning = false;
            if (stopTime <= start)
                return false;
            foreach (var channel in Channels)
                GetSingleClient(channel).CreateSubData(channel, start, stopTime);
            subStart = start;
            subEnd = stopTime;
            subDataReady = true;
            return true;
        }

        #endregion

        #region saving

        /// <summary>
        /// Writes the record data of the channels named in the file header at the start of the
        /// stream (by file handle; only those of handles when given) behind the header, and the
        /// header again with their places. False when cancelled.
        /// </summary>
        public bool SaveData(Stream stream, BackgroundWorker worker, DoWorkEventArgs e, List<int> handles = null) =>
            WriteChannels(stream, worker, e, false, handles);

        /// <summary>As SaveData, for the channels' data from start to end.</summary>
        public bool ExportData(Stream stream, BackgroundWorker worker, DoWorkEventArgs e, long start, long end, int channelCount)
        {
            foreach (var channel in Channels)
                GetSingleClient(channel).CreateSubData(channel, start, end);
            try
            {
                return WriteChannels(stream, worker, e, true, null);
            }
            finally
            {
                CancelSubData();
            }
        }

        /// <summary>
        /// Writes the data of the last sub-save as SaveData does; recordTime gets its length. A null
        /// stream drops the sub-save. False when there is none.
        /// </summary>
        public bool SaveSubData(Stream stream, out long recordTime)
        {
            recordTime = 0;
            if (stream == null || !subDataReady)
            {
                CancelSubData();
                return false;
            }
            try
            {
                recordTime = subEnd - subStart;
                return WriteChannels(stream, null, null, true, null);
            }
            finally
            {
                CancelSubData();
            }
        }

        private void CancelSubData()
        {
            subDataReady = false;
            foreach (var single in SingleClients.Where(c => c.Connected).ToList())
                single.CancelSubData();
        }

        private bool WriteChannels(Stream stream, BackgroundWorker worker, DoWorkEventArgs e, bool subData, List<int> handles)
        {
            IsSaving = true;
            try
            {
                stream.Position = 0;
                var header = new DataConfigFileHeader(stream);
                long position = header.BufferSize;
                var infos = header.ChannelInfos;
                for (int i = 0; i < infos.Length; i++)
                {
                    if (worker != null && worker.CancellationPending)
                    {
                        if (e != null) e.Cancel = true;
                        return false;
                    }
                    var channel = Channels.FirstOrDefault(c => c.FileHandle == infos[i].Handle);
                    if (channel == null || handles != null && !handles.Contains(infos[i].Handle))
                        continue;
                    stream.Position = position;
                    infos[i].ChannelStart = position;
                    infos[i].ChannelSize = GetSingleClient(channel).SaveChannel(channel, subData, stream);
                    position += infos[i].ChannelSize;
                    worker?.ReportProgress((i + 1) * 100 / infos.Length);
                }
                stream.Position = 0;
                var writer = new BinaryWriter(stream);
                header.ToStream(writer);
                writer.Flush();
                stream.Position = position;
                return true;
            }
            finally
            {
                IsSaving = false;
            }
        }

        #endregion

        #region analytics

        /// <summary>Writes an analytics parameter on the servers; returns the value they hold.</summary>
        public string WriteAnalyticsParameter(string symbol, string value)
        {
            string result = null;
            var request = new AnalyticsWriteMultiParameterRequest(new List<string> { symbol }, value);
            foreach (var single in SingleClients.Where(c => c.Connected).ToList())
                result = System.Text.Encoding.UTF8.GetString(single.Call(ScopeReservedIndexGroups.WRITEANALYTICSPARAMETER, single.ConnectionId, request.ToAdsStream().ToArray(), 64 * 1024, symbol));
            return result;
        }

        public bool WriteAnalyticsParameter(List<string> parameters, List<string> values)
        {
            var request = new AnalyticsWriteMultiParameterRequest(parameters, values).ToAdsStream().ToArray();
            foreach (var single in SingleClients.Where(c => c.Connected).ToList())
                single.Call(ScopeReservedIndexGroups.WRITEANALYTICSPARAMETER, single.ConnectionId, request, 64 * 1024);
            return true;
        }

        public void ResetAnalticsModules(List<string> modules)
        {
            var request = new AnalyticsResetRequest(modules).ToAdsStream().ToArray();
            foreach (var single in SingleClients.Where(c => c.Connected).ToList())
                single.Call(ScopeReservedIndexGroups.RESETANALYTICSMODULES, single.ConnectionId, request, 0);
        }

        #endregion

        #region messages

        internal void Errorhandler(Exception exception, ErrorType type)
        {
            LoggingManager.LogLine(new ClientLog(ScopeClientHelper.ToStringNoNewLine(exception), type == ErrorType.OperationalErrors ? Severity.Warning : Severity.Error, null, "Scope Client", null, this));
            ErrorTrace?.TraceError(exception);
            ScopeClientError?.Invoke(this, new ClientErrorEventArgs(exception, type));
        }

        internal void Informationhandler(string message) =>
            LoggingManager.LogLine(new ClientLog(message, Severity.Info, null, "Scope Client", null, this));

        internal void Warninghandler(string message) =>
            LoggingManager.LogLine(new ClientLog(message, Severity.Warning, null, "Scope Client", null, this));

        #endregion
    }
}
