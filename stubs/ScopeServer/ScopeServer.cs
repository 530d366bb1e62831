// Stand-in for the Scope Server, the service on a TwinCAT target that records channels for the
// scope clients (the real one is a native service; it is not rebuilt here). new ScopeServer(netId)
// registers an in-process ADS device of the ADS stand-in at netId, port 14001, that understands
// the messages of the scope communications (029) a client sends: connect, status notification,
// channels, record properties, start and stop of a record, send groups with their channels, live
// display, ordered data, marker picks, trigger groups and their notifications, saving of record
// and sub data, replay of a saved data file (a view-only connection whose work folder is the file), record info, detached configuration, attach and detach, analytics parameters,
// shadow clients of a headless server (the configuration kept under a new id until stopped; the
// shadow project itself is not run).
// While recording it samples each channel's value from the target device (ADS stand-in) at the
// channel's sample time, on its own clock (FILETIME, 100 ns), and answers with data blocks and
// display frames. Index offsets: the connection id for connection commands, the send group handle
// for group commands. Directory triggers are kept but not watched; array channels are refused. An
// image channel (IMAGE) samples the image the target holds as it holds it: an Int64 byte count,
// then the image's bytes (kept and sent as given, no value for minimum, maximum or triggers).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using TwinCAT.Ads;
using TwinCAT.Scope2.Communications;
using IG = TwinCAT.Scope2.Communications.ScopeReservedIndexGroups;

namespace ScopeServer
{
    public class ScopeServer : IDisposable
    {
        public const int Port = (int)ScopeServerConstants.PORT;
        /// <summary>SETTRIGGERACTIONTIME kinds: start the record at, stop the record at.</summary>
        public const int TriggerStartRecord = 0, TriggerStopRecord = 1;

        private readonly AdsDevice device;
        private readonly object sync = new object();
        private readonly Dictionary<int, Connection> connections = new Dictionary<int, Connection>();
        private readonly Dictionary<string, string> analytics = new Dictionary<string, string>();
        private readonly Dictionary<Guid, string> shadows = new Dictionary<Guid, string>();
        private readonly Thread thread;
        private volatile bool running = true;
        private int nextConnection = 1, nextChannel = 1, nextGroup = 1;

        public ScopeServer(AmsNetId netId)
        {
            device = new AdsDevice(new AmsAddress(netId, Port), "Scope Server");
            foreach (IG g in new[] { IG.READSERVERSTATUS, IG.GETDISP, IG.ADDTRIGGERNOTIFICATION, IG.CONNECTIONS, IG.DETACHEDCONFING })
                device.ObjectGroups.Add((uint)g);
            device.ReadWriteHandler = Handle;
            thread = new Thread(Run) { IsBackground = true, Name = "Scope Server" };
            thread.Start();
        }

        public AmsNetId NetId => device.Address.NetId;

        /// <summary>The analytics parameters written, by name.</summary>
        public IDictionary<string, string> AnalyticsParameters
        {
            get { lock (sync) return new Dictionary<string, string>(analytics); }
        }

        /// <summary>The configuration a client left with the connection (null when none).</summary>
        public string DetachedConfig(int connectionId)
        {
            lock (sync) return connections.TryGetValue(connectionId, out var c) ? c.DetachedConfig : null;
        }

        /// <summary>The configurations of the running shadow clients, by id.</summary>
        public IDictionary<Guid, string> Shadows
        {
            get { lock (sync) return new Dictionary<Guid, string>(shadows); }
        }

        public void Dispose()
        {
            running = false;
            thread.Join(1000);
            lock (sync)
            {
                foreach (var c in connections.Values) c.Close();
                connections.Clear();
            }
            device.Dispose();
        }

        private static long Now => DateTime.UtcNow.ToFileTimeUtc();

        private static AdsErrorException Error(ScopeServerErrorCode code, int handle = 0, string text = null) =>
            new AdsErrorException(text ?? code.ToString(), (AdsErrorCode)(((uint)handle << 16) | (uint)code));

        #region requests

        private byte[] Handle(uint indexGroup, uint indexOffset, byte[] data, int readLength)
        {
            var writes = new List<Tuple<uint, uint, byte[]>>();
            byte[] answer;
            lock (sync)
            {
                answer = Dispatch((IG)indexGroup, (int)indexOffset, data ?? new byte[0], readLength, writes);
                ListConnections(writes);
            }
            Flush(writes);
            return answer;
        }

        private Connection Conn(int id) =>
            connections.TryGetValue(id, out var c) ? c : throw Error(ScopeServerErrorCode.ClientNotFound, id);

        private Group GroupOf(int handle) =>
            connections.Values.SelectMany(c => c.Groups.Values).FirstOrDefault(g => g.Handle == handle) ?? throw Error(ScopeServerErrorCode.ClientNotFound, handle);

        private byte[] Dispatch(IG ig, int io, byte[] data, int readLength, List<Tuple<uint, uint, byte[]>> writes)
        {
            var reader = new BinaryReader(new MemoryStream(data));
            switch (ig)
            {
                case IG.CONNECTSCOPE:
                    {
                        var w = new ConnectScopeWriteData(data);
                        if (!connections.TryGetValue(w.OldConnectionID, out var c))
                        {
                            c = new Connection(nextConnection++, new AmsNetId(w.NetIDString)) { RunStart = Now };
                            connections.Add(c.Id, c);
                        }
                        c.Info = w;
                        c.Attached = true;
                        if (Replay(c)) c.State = ScopeServerState.REPLY;
                        return new ConnectScopeReadData(c.Id).ToAdsBuffer();
                    }
                case IG.ADDSTATUSNOTIFICATION:
                    writes.Add(Status(Conn(io)));
                    return BitConverter.GetBytes(StatusNotificationSample.BufferLength);
                case IG.ADDCHANNEL:
                    {
                        var c = Conn(io);
                        int handle = AddChannel(c, new ChannelDescription(data));
                        if (Replay(c)) writes.Add(Status(c));
                        return BitConverter.GetBytes(handle);
                    }
                case IG.SETRECORDPROPERTIES:
                    {
                        var c = Conn(io);
                        var run = new RunModeDescription(data);
                        c.RecordLength = run.RecordLength;
                        foreach (var t in run.ChannelTimes)
                            if (c.Channels.TryGetValue(t.Handle, out var ch) && t.TargetSampleTime > 0) ch.SampleTime = t.TargetSampleTime;
                        return new byte[0];
                    }
                case IG.STARTRECORD:
                    {
                        var c = Conn(io);
                        long now = Now;
                        foreach (var ch in c.Channels.Values) { ch.Samples.Clear(); ch.Next = now; }
                        foreach (var t in c.Triggers.Values) t.Reset(now);
                        c.RunStart = c.RecordStart = c.End = now;
                        c.StopAt = 0;
                        c.State = (c.Info.StartMode & RunMode.TrigerStart) != 0 ? ScopeServerState.RUN : ScopeServerState.RECORD;
                        writes.Add(Status(c));
                        return new byte[0];
                    }
                case IG.STOPRECORD:
                    {
                        var c = Conn(io);
                        long end = data.Length >= 8 ? reader.ReadInt64() : 0;
                        if (end <= 0 || end <= c.End) c.Stop(end <= 0 ? c.End : end, ScopeServerState.REPLY);
                        else c.StopAt = end;
                        writes.Add(Status(c));
                        return new byte[0];
                    }
                case IG.SETTRIGGERACTIONTIME:
                    {
                        var c = Conn(io);
                        int kind = reader.ReadInt32();
                        long time = reader.ReadInt64();
                        if (kind == TriggerStartRecord && c.State == ScopeServerState.RUN)
                        {
                            c.RecordStart = time;
                            c.State = ScopeServerState.RECORD;
                        }
                        else if (kind == TriggerStopRecord)
                            c.StopAt = Math.Max(time, c.RecordStart);
                        writes.Add(Status(c));
                        return new byte[0];
                    }
                case IG.ADDSENDGROUP:
                    {
                        var c = Conn(io);
                        var g = new Group(nextGroup++, c, new SendGroupDescription(data).SendFrameTimes);
                        c.Groups.Add(g.Handle, g);
                        return BitConverter.GetBytes(g.Handle);
                    }
                case IG.REMOVESENDGROUP:
                    {
                        var g = GroupOf(io);
                        g.Owner.Groups.Remove(g.Handle);
                        return new byte[0];
                    }
                case IG.BINDCHANNELTOGROUP:
                    {
                        var g = GroupOf(io);
                        int source = reader.ReadInt32();
                        int report = data.Length >= 8 ? reader.ReadInt32() : source;
                        long shift = data.Length >= 16 ? reader.ReadInt64() : 0;
                        if (!g.Owner.Channels.ContainsKey(source)) throw Error(ScopeServerErrorCode.TargetChannelNotFoundInTriggerGroup, source);
                        g.Members.RemoveAll(m => m.Report == report);
                        g.Members.Add(new Member { Source = source, Report = report, Shift = shift });
                        return new byte[0];
                    }
                case IG.RELCHANNELFROMGROUP:
                    {
                        int report = reader.ReadInt32();
                        GroupOf(io).Members.RemoveAll(m => m.Report == report);
                        return new byte[0];
                    }
                case IG.ADDDISPLNOTIFY:
                    {
                        var g = GroupOf(io);
                        g.NotifyLength = (int)reader.ReadInt64();
                        writes.Add(Tuple.Create((uint)IG.GETDISP, (uint)g.Handle, new byte[g.NotifyLength]));
                        return BitConverter.GetBytes(g.Handle);
                    }
                case IG.STARTDISPLAY:
                    {
                        var g = GroupOf(io);
                        var d = new DisplayModeDescription(data);
                        g.Times = d.SendFrameTimes;
                        g.Next = d.DisplayStartTime;
                        g.Live = g.NotifyLength > 0;
                        return new byte[0];
                    }
                case IG.STOPDISPLAY:
                    GroupOf(io).Live = false;
                    return new byte[0];
                case IG.GETDISP:
                    {
                        var g = GroupOf(io);
                        var req = new ReqDisplayFrame(data);
                        byte[] frame = g.Frame(req.StartTime, req.EndTime, true, req.SendFrameTimes.SampleTime, (int)req.ReadBufferSize - ResDisplayFrame.HeaderLength);
                        return new ResDisplayFrame(g.Handle, g.Owner.Times, req.StartTime, req.EndTime, frame).ToAdsBuffer();
                    }
                case IG.PICKDATAVALUE:
                    return Pick(Conn(io), new PickChannelValuesRequest(data)).ToAdsBuffer();
                case IG.GETCHANNELRECINFO:
                    {
                        var ch = Conn(io).Channel(reader.ReadInt32());
                        long start = reader.ReadInt64(), end = reader.ReadInt64();
                        var s = ch.Samples.Where(x => x.Time >= start && x.Time <= end).ToList();
                        return new ChannelRecordInfo(ch.Handle, s.Count > 0 ? s[0].Time : 0, s.Count > 0 ? s[s.Count - 1].Time : 0, s.Count, s.Count * (8L + ch.Description.VariableSize))
                        { FilePath = string.Empty }.ToAdsBuffer();
                    }
                case IG.SAVEDATA:
                case IG.SAVESUBDATA:
                    {
                        var c = Conn(io);
                        var req = new SaveDataRequest(reader);
                        var ch = c.Channel(req.ChannelHandle);
                        byte[] block;
                        if (ig == IG.SAVEDATA) block = ch.Block(c.RecordStart, c.End);
                        else if (c.PendingSubData.Any(p => p.ChannelHandle == req.ChannelHandle)) throw Error(ScopeServerErrorCode.RecorderIsEmpty, req.ChannelHandle);
                        else if (!c.SubData.TryGetValue(req.ChannelHandle, out block)) throw Error(ScopeServerErrorCode.AdditionalRecordNotFound, req.ChannelHandle);
                        int max = SaveDataResponse.MaxDataSize, frames = Math.Max(1, (block.Length + max - 1) / max);
                        byte[] chunk = block.Skip(req.Frame * max).Take(max).ToArray();
                        return new SaveDataResponse(req.ChannelHandle, frames, req.Frame, chunk).ToBuffer();
                    }
                case IG.CREATESUBDATA:
                    {
                        var c = Conn(io);
                        var req = new CreateSubDataRequest(data);
                        c.Channel(req.ChannelHandle);
                        c.SubData.Remove(req.ChannelHandle);
                        c.PendingSubData.Add(req);
                        c.CutSubData(false);
                        return new byte[0];
                    }
                case IG.CANCELSUBDATA:
                    Conn(io).SubData.Clear();
                    Conn(io).PendingSubData.Clear();
                    return new byte[0];
                case IG.BINDTRIGGERGROUP:
                    {
                        var c = Conn(io);
                        var settings = new BindTriggerGroupSettings(data);
                        foreach (var s in settings.singleSettings)
                            if (!c.Channels.ContainsKey(s.serverChannelHandle)) throw Error(ScopeServerErrorCode.TargetChannelNotFoundInTriggerGroup, s.serverChannelHandle);
                        c.Triggers[settings.triggerGroupHandle] = new TriggerState(settings);
                        return new byte[0];
                    }
                case IG.ADDTRIGGERNOTIFICATION:
                    {
                        var c = Conn(io);
                        uint handle = reader.ReadUInt32();
                        if (!c.Triggers.TryGetValue(handle, out var t)) throw Error(ScopeServerErrorCode.TriggerGroupStillConnected, (int)handle);
                        t.NotifyLength = TriggerNotificationHeader.GetBufferSize(reader.ReadInt32());
                        writes.Add(Tuple.Create((uint)IG.ADDTRIGGERNOTIFICATION, handle, new byte[t.NotifyLength]));
                        return BitConverter.GetBytes(t.NotifyLength);
                    }
                case IG.DETACHEDCONFING:
                    {
                        var c = Conn(io);
                        if (data.Length > 0) c.DetachedConfig = Encoding.UTF8.GetString(data);
                        return Encoding.UTF8.GetBytes(c.DetachedConfig ?? string.Empty);
                    }
                case IG.SHADDOWCLIENT:
                    if (io == 1)
                    {
                        if (!shadows.Remove(new Guid(data))) throw Error(ScopeServerErrorCode.ClientNotFound);
                        return new byte[0];
                    }
                    {
                        var id = Guid.NewGuid();
                        shadows[id] = Encoding.UTF8.GetString(data);
                        return id.ToByteArray();
                    }
                case IG.DETACHCLIENT:
                    Conn(io).Attached = false;
                    return BitConverter.GetBytes(io);
                case IG.CONNECTIONS:
                    {
                        var ms = new MemoryStream();
                        var w = new BinaryWriter(ms);
                        w.Write(connections.Count);
                        foreach (var c in connections.Values) { w.Write(c.Id); w.Write(c.Target.ToString()); }
                        return ms.ToArray();
                    }
                case IG.DELETESCOPE:
                    {
                        var c = Conn(io);
                        c.Close();
                        connections.Remove(c.Id);
                        return new byte[0];
                    }
                case IG.WRITEANALYTICSPARAMETER:
                    {
                        var req = new AnalyticsWriteMultiParameterRequest(data);
                        for (int i = 0; i < req.ParameterNames.Count; i++)
                            analytics[req.ParameterNames[i]] = req.Values[Math.Min(i, req.Values.Count - 1)];
                        return Encoding.UTF8.GetBytes(string.Join(";", req.ParameterNames.Select(n => analytics[n])));
                    }
                case IG.SETSENDGROUPOFFSET:
                    GroupOf(io).PositionOffset = reader.ReadInt64();
                    return new byte[0];
                case IG.GETIMAGE:
                    {
                        bool full = reader.ReadBoolean();
                        string path = reader.ReadString();
                        var file = Directory.Exists(path)
                            ? new DirectoryInfo(path).GetFiles().OrderBy(f => f.LastWriteTimeUtc).LastOrDefault()
                            : File.Exists(path) ? new FileInfo(path) : null;
                        if (file == null) throw Error(ScopeServerErrorCode.FileNotFound, 0, path);
                        long time = file.LastWriteTimeUtc.ToFileTimeUtc();
                        return full ? new GetFullImageResponse(file.FullName, time, true, new ByteImage(File.ReadAllBytes(file.FullName))).ToAdsBuffer()
                            : new GetImageInfoResponse(file.FullName, time, true, (int)file.Length).ToAdsBuffer();
                    }
                case IG.RESETANALYTICSMODULES:
                    foreach (string module in new AnalyticsResetRequest(data).ModuleNames)
                        foreach (string key in analytics.Keys.Where(k => k == module || k.StartsWith(module + ".")).ToList())
                            analytics.Remove(key);
                    return new byte[0];
            }
            throw Error(ScopeServerErrorCode.UnknownIndication, (int)ig);
        }

        private int AddChannel(Connection c, ChannelDescription d)
        {
            // the same channel again (an attach), whatever file handle the client gives it now
            var same = c.Channels.Values.FirstOrDefault(x => x.Description.ToAdsBuffer().SequenceEqual(new ChannelDescription(d) { FileHandle = x.Description.FileHandle }.ToAdsBuffer()));
            if (same != null)
                return same.Handle;
            int handle = nextChannel++;
            if (d.IsArrayType && !d.UseOversamplingArray)
                throw Error(ScopeServerErrorCode.ArrayTypeIsNotSupported, handle);
            if (SampleType(d.DataType) == null)
                throw Error(ScopeServerErrorCode.InputTypeNotSupported, handle);
            var ch = new Channel(handle, d, c.Target) { Next = Now };
            if (Replay(c))
            {
                ch.Load(c.Info.ServerWorkFolder);
                c.Channels.Add(handle, ch);
                var times = c.Channels.Values.SelectMany(x => x.Samples).Select(x => x.Time).DefaultIfEmpty().ToList();
                c.RunStart = c.RecordStart = times.Min();
                c.End = times.Max();
                return handle;
            }
            try
            {
                ch.Connect();
            }
            catch (AdsErrorException e)
            {
                ch.Close();
                if (e.ErrorCode == AdsErrorCode.DeviceSymbolNotFound) throw Error(ScopeServerErrorCode.SymbolNameNotFound, handle, e.Message);
                if (e.ErrorCode == AdsErrorCode.DeviceInvalidGroup) throw Error(ScopeServerErrorCode.InvalidIndexGroup, handle, e.Message);
                if (e.ErrorCode == AdsErrorCode.DeviceInvalidOffset) throw Error(ScopeServerErrorCode.InvalidIndexOffset, handle, e.Message);
                throw Error(ScopeServerErrorCode.TargetPortNotFound, handle, e.Message);
            }
            c.Channels.Add(handle, ch);
            return handle;
        }

        /// <summary>A view-only connection replays the data file named as its work folder (.svdx).</summary>
        private static bool Replay(Connection c) => (c.Info.StartMode & RunMode.ViewOnly) != 0 && File.Exists(c.Info.ServerWorkFolder);

        private static PickChannelValuesResponse Pick(Connection c, PickChannelValuesRequest req)
        {
            var handles = new List<int>();
            var values = new List<object>();
            var times = new List<long>();
            for (int i = 0; i < req.ChannelHandles.Length; i++)
            {
                if (!c.Channels.TryGetValue(req.ChannelDataHandles[i], out var ch)) continue;
                long shift = i < req.TimeShifts.Length ? req.TimeShifts[i] : 0;
                // the sample at or before the time (else the first), then the value position shift in samples
                int k = Math.Max(0, ch.Samples.FindLastIndex(x => x.Time <= req.TimeStamp - shift)) + (int)req.ValuePositionShift;
                if (k < 0 || k >= ch.Samples.Count) continue;
                var s = ch.Samples[k];
                if (s.Value == null) continue;
                handles.Add(req.ChannelHandles[i]);
                values.Add(s.Value);
                times.Add(s.Time + shift);
            }
            return new PickChannelValuesResponse(req.TimeStamp, handles.ToArray(), values.ToArray(), times.ToArray());
        }

        private Tuple<uint, uint, byte[]> Status(Connection c) =>
            Tuple.Create((uint)IG.READSERVERSTATUS, (uint)c.Id, new StatusNotificationSample(c.State, c.Times, c.ReceivedBytes, 1).ToAdsBuffer());

        /// <summary>
        /// The connection list that clients read: its length at offset 0, the i-th connection at
        /// offset i + 1 (its index is the connection id), and its detached configuration at that id.
        /// </summary>
        private void ListConnections(List<Tuple<uint, uint, byte[]>> writes)
        {
            writes.Add(Tuple.Create((uint)IG.CONNECTIONS, 0u, BitConverter.GetBytes(connections.Count)));
            int i = 0;
            foreach (var c in connections.Values)
            {
                byte[] config = Encoding.UTF8.GetBytes(c.DetachedConfig ?? string.Empty);
                writes.Add(Tuple.Create((uint)IG.CONNECTIONS, (uint)++i, new ScopeServerConnectionInfo(c.Id, c.Target.ToString(),
                    c.Info?.NetIDString ?? string.Empty, c.State, c.Attached, config.Length, Guid.Empty, c.RunStart, c.End).ToAdsBuffer()));
                writes.Add(Tuple.Create((uint)IG.DETACHEDCONFING, (uint)c.Id, config));
            }
        }

        private void Flush(List<Tuple<uint, uint, byte[]>> writes)
        {
            foreach (var w in writes)
                device.Write(w.Item1, w.Item2, w.Item3);
        }

        #endregion

        #region recording

        private void Run()
        {
            while (running)
            {
                var writes = new List<Tuple<uint, uint, byte[]>>();
                lock (sync)
                {
                    long now = Now;
                    foreach (var c in connections.Values.Where(x => x.State == ScopeServerState.RUN || x.State == ScopeServerState.RECORD))
                        Record(c, now, writes);
                }
                Flush(writes);
                Thread.Sleep(2);
            }
        }

        private void Record(Connection c, long now, List<Tuple<uint, uint, byte[]>> writes)
        {
            var released = new Dictionary<TriggerState, List<TriggerNotificationSample>>();
            try
            {
                foreach (var ch in c.Channels.Values)
                {
                    while (ch.Next <= now && (c.StopAt == 0 || ch.Next <= c.StopAt))
                    {
                        var s = new Sample { Time = ch.Next, Value = ch.Read() };
                        ch.Samples.Add(s);
                        c.ReceivedBytes += ch.Description.VariableSize;
                        c.End = Math.Max(c.End, s.Time);
                        ch.Next += ch.SampleTime;
                        foreach (var t in c.Triggers.Values)
                            foreach (var single in t.Settings.singleSettings.Where(x => x.serverChannelHandle == ch.Handle))
                                if (t.Released(single, s))
                                {
                                    if (!released.TryGetValue(t, out var list)) released[t] = list = new List<TriggerNotificationSample>();
                                    list.Add(new TriggerNotificationSample(single.singleTriggerHandle, s.Time));
                                }
                    }
                }
            }
            catch (AdsErrorException)
            {
                c.Stop(c.End, ScopeServerState.UNEXPECTEDSTOP);
            }
            foreach (var r in released.Where(r => r.Key.NotifyLength > 0))
            {
                byte[] header = new TriggerNotificationHeader(r.Key.Settings.triggerGroupHandle, r.Value.ToArray()).ToAdsBuffer();
                writes.Add(Tuple.Create((uint)IG.ADDTRIGGERNOTIFICATION, r.Key.Settings.triggerGroupHandle, Pad(header, r.Key.NotifyLength)));
            }
            c.CutSubData(false);
            if (c.StopAt > 0 && c.End >= c.StopAt)
                c.Stop(c.StopAt, ScopeServerState.REPLY);
            else if (c.RecordLength > 0 && c.State == ScopeServerState.RECORD)
            {
                if (c.Info.StopMode == StopMode.AutoStop && c.End - c.RecordStart >= c.RecordLength)
                    c.Stop(c.RecordStart + c.RecordLength, ScopeServerState.REPLY);
                else if (c.Info.StopMode == StopMode.ClientStop)
                    foreach (var ch in c.Channels.Values)
                        ch.Samples.RemoveAll(x => x.Time < c.End - c.RecordLength);
            }
            foreach (var g in c.Groups.Values.Where(x => x.Live && x.Times.DataFrameTime > 0))
            {
                while (g.Next + g.Times.DataFrameTime <= c.End)
                {
                    long end = g.Next + g.Times.DataFrameTime;
                    byte[] frame = new ResDisplayFrame(g.Handle, c.Times, g.Next, end,
                        g.Frame(g.Next, end, false, g.Times.SampleTime, g.NotifyLength - ResDisplayFrame.HeaderLength)).ToAdsBuffer();
                    writes.Add(Tuple.Create((uint)IG.GETDISP, (uint)g.Handle, Pad(frame, g.NotifyLength)));
                    g.Next = end;
                }
            }
            if (c.State != c.Published || now - c.LastStatus >= 1000000)
            {
                writes.Add(Status(c));
                c.Published = c.State;
                c.LastStatus = now;
            }
        }

        private static byte[] Pad(byte[] data, int length)
        {
            if (data.Length >= length) return data.Take(length).ToArray();
            var padded = new byte[length];
            Array.Copy(data, padded, data.Length);
            return padded;
        }

        /// <summary>The .NET type of a sample of the data type (numbers and BIT only).</summary>
        internal static Type SampleType(Scope2DataType type)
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
            return null;
        }

        internal static double ToDouble(object value) => value is bool b ? (b ? 1 : 0) : value is ByteImage ? 0 : Convert.ToDouble(value);

        #endregion

        #region state

        internal struct Sample
        {
            public long Time;
            public object Value;
        }

        internal class Member
        {
            public int Source, Report;
            public long Shift;
        }

        private class Connection
        {
            public Connection(int id, AmsNetId target)
            {
                Id = id;
                Target = target;
            }

            public readonly int Id;
            public readonly AmsNetId Target;
            public ConnectScopeWriteData Info;
            public bool Attached;
            public ScopeServerState State = ScopeServerState.CONNECTED, Published;
            public long RunStart, RecordStart, End, RecordLength, StopAt, ReceivedBytes, LastStatus;
            public string DetachedConfig;
            public readonly Dictionary<int, Channel> Channels = new Dictionary<int, Channel>();
            public readonly Dictionary<int, Group> Groups = new Dictionary<int, Group>();
            public readonly Dictionary<uint, TriggerState> Triggers = new Dictionary<uint, TriggerState>();
            public readonly Dictionary<int, byte[]> SubData = new Dictionary<int, byte[]>();
            public readonly List<CreateSubDataRequest> PendingSubData = new List<CreateSubDataRequest>();

            /// <summary>Cuts the sub data whose end the record has reached (all of them when it stopped).</summary>
            public void CutSubData(bool all)
            {
                foreach (var req in PendingSubData.Where(p => all || p.EndTime <= End).ToList())
                {
                    SubData[req.ChannelHandle] = Channel(req.ChannelHandle).Block(req.StartTime, Math.Min(req.EndTime, End));
                    PendingSubData.Remove(req);
                }
            }

            public ServerStatusTimes Times => new ServerStatusTimes(RunStart, RecordStart, End);

            public Channel Channel(int handle) =>
                Channels.TryGetValue(handle & 0xFFFFFF, out var ch) ? ch : throw Error(ScopeServerErrorCode.SymbolNameNotFound, handle);

            /// <summary>Ends the record at the time; samples after it are dropped.</summary>
            public void Stop(long end, ScopeServerState state)
            {
                foreach (var ch in Channels.Values) ch.Samples.RemoveAll(s => s.Time > end);
                End = Math.Min(End, end);
                StopAt = 0;
                State = state;
                foreach (var g in Groups.Values) g.Live = false;
                CutSubData(true);
            }

            public void Close()
            {
                foreach (var ch in Channels.Values) ch.Close();
            }
        }

        private class Channel
        {
            private readonly AmsNetId target;
            private TcAdsClient client;
            private uint group, offset;

            public Channel(int handle, ChannelDescription description, AmsNetId target)
            {
                Handle = handle;
                Description = description;
                this.target = target;
                SampleTime = 10000;
            }

            public readonly int Handle;
            public readonly ChannelDescription Description;
            public long SampleTime, Next;
            public readonly List<Sample> Samples = new List<Sample>();

            /// <summary>Opens the target and reads the value once (errors as the target gives them).</summary>
            public void Connect()
            {
                client = new TcAdsClient();
                client.Connect(target, Description.TargetPort);
                if (Description.SymbolBased && !string.IsNullOrEmpty(Description.AdsSymbolName))
                {
                    group = 0xF005;
                    offset = (uint)client.CreateVariableHandle(Description.AdsSymbolName);
                }
                else
                {
                    group = Description.IndexGroup;
                    offset = Description.IndexOffset;
                }
                Read();
            }

            public object Read()
            {
                var stream = new AdsStream((int)Math.Max(1, Description.VariableSize));
                client.Read(group, offset, stream);
                var reader = new BinaryReader(stream);
                switch (Description.DataType)
                {
                    case Scope2DataType.BIT: return reader.ReadByte() != 0;
                    case Scope2DataType.INT8: return reader.ReadSByte();
                    case Scope2DataType.UINT8:
                    case Scope2DataType.BIT_ARRAY_8: return reader.ReadByte();
                    case Scope2DataType.INT16: return reader.ReadInt16();
                    case Scope2DataType.UINT16: return reader.ReadUInt16();
                    case Scope2DataType.INT32: return reader.ReadInt32();
                    case Scope2DataType.UINT32: return reader.ReadUInt32();
                    case Scope2DataType.INT64: return reader.ReadInt64();
                    case Scope2DataType.UINT64: return reader.ReadUInt64();
                    case Scope2DataType.REAL32: return reader.ReadSingle();
                    case Scope2DataType.IMAGE: return new byteImageSampleOperations().Read(reader);
                    default: return reader.ReadDouble();
                }
            }

            public void Close() => client?.Dispose();

            /// <summary>Replay: the samples of the data block that the file's header places under the description's file handle (none without one).</summary>
            public void Load(string file)
            {
                using (var stream = File.OpenRead(file))
                {
                    var header = new DataConfigFileHeader(stream);
                    if (!header.FindChannelConfigInfo(Description.FileHandle, out var info))
                        return;
                    stream.Position = info.ChannelStart;
                    typeof(Channel).GetMethod(nameof(TypedLoad), BindingFlags.NonPublic | BindingFlags.Instance).MakeGenericMethod(SampleType(Description.DataType))
                        .Invoke(this, new object[] { new BinaryReader(stream) });
                }
            }

            private void TypedLoad<T>(BinaryReader reader)
            {
                var block = new DataBlock<T>(reader, SampleOperations.InitSampleOperations<T>());
                SampleTime = block.SampleTime;
                Samples.AddRange(block.Samples.Select(p => new Sample { Time = p.xTime, Value = p.yValue }));
            }

            /// <summary>The samples from start to end as a data block of 029 (absolute times).</summary>
            public byte[] Block(long start, long end)
            {
                var samples = Samples.Where(s => s.Time >= start && s.Time <= end).ToList();
                var method = typeof(Channel).GetMethod(nameof(TypedBlock), BindingFlags.NonPublic | BindingFlags.Static).MakeGenericMethod(SampleType(Description.DataType));
                return (byte[])method.Invoke(null, new object[] { (uint)Handle, samples, start, (uint)(end - start), (uint)SampleTime });
            }

            private static byte[] TypedBlock<T>(uint index, List<Sample> samples, long start, uint width, uint sampleTime) =>
                new DataBlock<T>(index, samples.Select(s => new DataPoint<T>(s.Time, (T)s.Value)), start, width, sampleTime, SampleOperations.InitSampleOperations<T>()).ToAdsBuffer();
        }

        private class Group
        {
            public Group(int handle, Connection owner, SendFrameTimes times)
            {
                Handle = handle;
                Owner = owner;
                Times = times;
            }

            public readonly int Handle;
            public readonly Connection Owner;
            public SendFrameTimes Times;
            public readonly List<Member> Members = new List<Member>();
            public int NotifyLength;
            public bool Live;
            public long Next, PositionOffset;

            /// <summary>The frame data: per member its handle, sample count, samples (time, value),
            /// minimum and maximum. Too many samples for the budget are reduced to the minimum and
            /// maximum of each bucket of the sample time (doubled until they fit), at last to the
            /// last sample of each member.</summary>
            public byte[] Frame(long start, long end, bool includeEnd, long bucket, int budget)
            {
                byte[] data = Build(start, end, includeEnd, 0);
                for (long b = Math.Max(1, bucket); data.Length > budget && b < end - start + 1; b *= 2)
                    data = Build(start, end, includeEnd, b);
                return data.Length > budget ? Build(start, end, includeEnd, -1) : data;
            }

            /// <summary>Bucket 0: all samples, -1: the last one only.</summary>
            private byte[] Build(long start, long end, bool includeEnd, long bucket)
            {
                var ms = new MemoryStream();
                var w = new BinaryWriter(ms);
                foreach (var m in Members)
                {
                    if (!Owner.Channels.TryGetValue(m.Source, out var ch)) continue;
                    var samples = ch.Samples.Where(s => s.Time + m.Shift >= start && (s.Time + m.Shift < end || includeEnd && s.Time + m.Shift == end)).ToList();
                    if (bucket < 0)
                        samples = samples.Skip(Math.Max(0, samples.Count - 1)).ToList();
                    else if (bucket > 0)
                        samples = samples.GroupBy(s => (s.Time - start) / bucket)
                            .SelectMany(b => new[] { b.OrderBy(s => ToDouble(s.Value)).First(), b.OrderBy(s => ToDouble(s.Value)).Last() }.Distinct().OrderBy(s => s.Time)).ToList();
                    w.Write(m.Report);
                    w.Write((long)samples.Count);
                    foreach (var s in samples)
                    {
                        w.Write(s.Time + m.Shift);
                        WriteValue(w, s.Value);
                    }
                    w.Write(samples.Count > 0 ? samples.Min(s => ToDouble(s.Value)) : 0.0);
                    w.Write(samples.Count > 0 ? samples.Max(s => ToDouble(s.Value)) : 0.0);
                }
                return ms.ToArray();
            }

            private static void WriteValue(BinaryWriter w, object v)
            {
                switch (v)
                {
                    case bool x: w.Write(x); break;
                    case sbyte x: w.Write(x); break;
                    case byte x: w.Write(x); break;
                    case short x: w.Write(x); break;
                    case ushort x: w.Write(x); break;
                    case int x: w.Write(x); break;
                    case uint x: w.Write(x); break;
                    case long x: w.Write(x); break;
                    case ulong x: w.Write(x); break;
                    case float x: w.Write(x); break;
                    case ByteImage x: new byteImageSampleOperations().Write(w, x); break;
                    default: w.Write((double)v); break;
                }
            }
        }

        private class TriggerState
        {
            public TriggerState(BindTriggerGroupSettings settings)
            {
                Settings = settings;
            }

            public readonly BindTriggerGroupSettings Settings;
            public int NotifyLength;
            private long start;
            private readonly Dictionary<uint, long> lastRelease = new Dictionary<uint, long>();
            private readonly Dictionary<uint, double[]> last = new Dictionary<uint, double[]>();

            /// <summary>A record starts: intervals count from its start, edges from its first sample.</summary>
            public void Reset(long start)
            {
                this.start = start;
                lastRelease.Clear();
                last.Clear();
            }

            /// <summary>Whether the new sample releases the single trigger: crossing the threshold
            /// upwards (rising edge) or downwards (falling edge), the value staying the same after a
            /// change (on change ends), the interval passed since the last release, or (one shot)
            /// the first crossing of the threshold in the record, either way.</summary>
            public bool Released(BindSingleTriggerSettings single, Sample s)
            {
                double x = ToDouble(s.Value);
                if (single.releaseOption == TriggerReleaseOptions.TimeInterval)
                {
                    if (!lastRelease.TryGetValue(single.singleTriggerHandle, out long previous)) previous = start;
                    if (single.interval <= 0 || s.Time - previous < single.interval) return false;
                    lastRelease[single.singleTriggerHandle] = s.Time;
                    return true;
                }
                bool known = last.TryGetValue(single.singleTriggerHandle, out var prev);
                last[single.singleTriggerHandle] = new[] { known ? prev[1] : x, x };
                if (!known) return false;
                bool rising = prev[1] < single.threshold && x >= single.threshold, falling = prev[1] > single.threshold && x <= single.threshold;
                switch (single.releaseOption)
                {
                    case TriggerReleaseOptions.RisingEdge: return rising;
                    case TriggerReleaseOptions.FallingEdge: return falling;
                    case TriggerReleaseOptions.OnChangeEnds: return prev[0] != prev[1] && x == prev[1];
                }
                if (!(rising || falling) || lastRelease.ContainsKey(single.singleTriggerHandle)) return false;
                lastRelease[single.singleTriggerHandle] = s.Time;
                return true;
            }
        }

        #endregion
    }
}
