using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using TwinCAT.Ads;
using TwinCAT.Ads.TypeSystem;
using TwinCAT.Scope2.Communications;
using TwinCAT.Scope2.ScopeClient;

namespace Examples.Scope
{
    /// <summary>
    /// The host's part for the scope client verbs, as a scope view does it: reads a scope
    /// configuration, plays the targets its channels name (a PLC, an in-process ADS device, per
    /// target and port with the channels' symbols; its task gives each numeric symbol a waveform:
    /// REAL 100 + 100 sin(2 pi t / 1 s), integers t / 10 ms, BIT on 250 ms and off 250 ms) and the
    /// scope servers (stand-ins) they are recorded by, and connects a scope client with one client
    /// channel per enabled acquisition.
    /// </summary>
    public sealed class ScopeHost : IDisposable
    {
        private readonly List<AdsDevice> plcs = new List<AdsDevice>();
        private readonly List<ScopeServer.ScopeServer> servers = new List<ScopeServer.ScopeServer>();
        private readonly List<Tuple<AdsDevice, Symbol, Scope2DataType>> symbols = new List<Tuple<AdsDevice, Symbol, Scope2DataType>>();
        private Thread task;
        private volatile bool running;

        public IScopeView View { get; private set; }

        public TcAdsScopeClient Client { get; private set; }

        /// <summary>The scope channels of the configuration (XY channels too) and their client channels.</summary>
        public Dictionary<IScopeChannel, ClientChannel> Channels { get; } = new Dictionary<IScopeChannel, ClientChannel>();

        public IEnumerable<ScopeServer.ScopeServer> Servers => servers;

        /// <summary>
        /// Opens the configuration and connects the client (without client, only the targets
        /// and servers are played, for a scope view that connects its own); with waveforms the
        /// PLC task runs.
        /// </summary>
        public static ScopeHost Open(string configuration, bool waveforms = true, bool client = true)
        {
            return Open(ScopeXmlSerializer.ReadScope(configuration), waveforms, client);
        }

        /// <summary>Plays the targets and servers of a configuration already read and connects the client.</summary>
        public static ScopeHost Open(IScopeView view, bool waveforms, bool client = true)
        {
            var host = new ScopeHost { View = view };
            try
            {
                host.Connect(waveforms, client);
            }
            catch
            {
                host.Dispose();
                throw;
            }
            return host;
        }

        private IEnumerable<Tuple<IScopeChannel, IScopeChannelAcquisition>> Acquisitions =>
            View.Charts.SelectMany(c => c.YAxes).SelectMany(a => a.Channels).Select(c => Tuple.Create(c, c.Acquisition))
                .Concat(View.Charts.SelectMany(c => c.XYAxes).SelectMany(a => a.XYChannels)
                    .SelectMany(c => new[] { Tuple.Create((IScopeChannel)c, c.XAcquisition), Tuple.Create((IScopeChannel)c, c.Acquisition) }))
                .Where(t => !t.Item2.Disabled);

        private void Connect(bool waveforms, bool client)
        {
            var acquisitions = Acquisitions.ToList();
            foreach (var target in acquisitions.Select(a => a.Item2).GroupBy(a => new AmsAddress(new AmsNetId(a.AmsNetIdString), a.TargetPort)))
            {
                var plc = new AdsDevice(target.Key, "PLC");
                plcs.Add(plc);
                uint offset = 0;
                foreach (var a in target.GroupBy(a => a.SymbolName).Select(g => g.First()))
                {
                    var symbol = new Symbol(a.SymbolName, new PrimitiveType(a.DataType.GetTcTypeName(), DataTypeConverter.Scope2ToAdsDatatype(a.DataType)), 0x4020, offset);
                    plc.AddSymbol(symbol);
                    symbols.Add(Tuple.Create(plc, symbol, a.DataType));
                    offset += (uint)symbol.Size;
                }
            }
            foreach (var server in acquisitions.Select(a => a.Item2.UseLocalServer ? AmsNetId.Local : new AmsNetId(a.Item2.AmsNetIdString)).Distinct())
                servers.Add(new ScopeServer.ScopeServer(server));

            if (client)
                ConnectClient(acquisitions);
            if (waveforms)
            {
                running = true;
                task = new Thread(Run) { IsBackground = true };
                task.Start();
            }
        }

        private void ConnectClient(List<Tuple<IScopeChannel, IScopeChannelAcquisition>> acquisitions)
        {
            Client = new TcAdsScopeClient();
            foreach (var a in acquisitions)
                Client.AddTarget(new AmsNetId(a.Item2.AmsNetIdString), a.Item2.UseLocalServer);
            Client.ConnectServer(View.Operating.RunMode, View.Operating.StopMode, "default", View.Operating.ServerUseFileStore, View.Title);
            foreach (var a in acquisitions)
            {
                var channel = Client.AddChannel(a.Item1.Name, new AmsNetId(a.Item2.AmsNetIdString), a.Item2.UseLocalServer, new ChannelDescription(a.Item2), a.Item2.SampleTime);
                channel.Tag = a.Item1;
                a.Item2.FileHandle = channel.FileHandle;
                if (!Channels.ContainsKey(a.Item1) || a.Item2 == a.Item1.Acquisition)
                    Channels[a.Item1] = channel;
            }
            Client.SetRecordMode(View.Operating.RecordTime);
        }

        /// <summary>The client channel of the scope channel with the name.</summary>
        public ClientChannel this[string name] => Channels.First(c => c.Key.Name == name).Value;

        /// <summary>Records for the time, then stops the record.</summary>
        public void Record(int milliseconds)
        {
            Client.StartRecord();
            Thread.Sleep(milliseconds);
            Client.StopRecord();
        }

        /// <summary>Sets the symbol of the PLC to the value (as the PLC program would).</summary>
        public void Write(string symbol, double value)
        {
            var s = symbols.First(x => x.Item2.InstancePath == symbol);
            s.Item1.Write(s.Item2.IndexGroup, s.Item2.IndexOffset, Bytes(s.Item3, value));
        }

        private void Run()
        {
            DateTime start = DateTime.UtcNow;
            while (running)
            {
                double t = (DateTime.UtcNow - start).TotalMilliseconds;
                foreach (var s in symbols)
                {
                    double value = s.Item3 == Scope2DataType.REAL32 || s.Item3 == Scope2DataType.REAL64 ? 100 + 100 * Math.Sin(2 * Math.PI * t / 1000)
                        : s.Item3 == Scope2DataType.BIT ? ((long)(t / 250)) % 2 : ((long)(t / 10)) % 30000;
                    s.Item1.Write(s.Item2.IndexGroup, s.Item2.IndexOffset, Bytes(s.Item3, value));
                }
                Thread.Sleep(1);
            }
        }

        internal static byte[] Bytes(Scope2DataType type, double value)
        {
            switch (type)
            {
                case Scope2DataType.BIT: return new[] { (byte)(value != 0 ? 1 : 0) };
                case Scope2DataType.INT8:
                case Scope2DataType.UINT8: return new[] { (byte)value };
                case Scope2DataType.INT16: return BitConverter.GetBytes((short)value);
                case Scope2DataType.UINT16: return BitConverter.GetBytes((ushort)value);
                case Scope2DataType.INT32: return BitConverter.GetBytes((int)value);
                case Scope2DataType.UINT32: return BitConverter.GetBytes((uint)value);
                case Scope2DataType.INT64: return BitConverter.GetBytes((long)value);
                case Scope2DataType.UINT64: return BitConverter.GetBytes((ulong)value);
                case Scope2DataType.REAL32: return BitConverter.GetBytes((float)value);
                default: return BitConverter.GetBytes(value);
            }
        }

        public void Dispose()
        {
            running = false;
            task?.Join(1000);
            Client?.Dispose();
            foreach (var s in servers) s.Dispose();
            foreach (var p in plcs) p.Dispose();
        }
    }
}
