// Stand-in for an ADS target device and the ADS router (no such types in the ADS library: the
// router and the devices are the runtime's). An AdsDevice is registered on the in-process router
// under its NetId and port when it is created; TcAdsClient reaches it there. It keeps the bytes
// written per index group and offset, answers reads from them, hands out symbol handles for the
// symbols added to it, and tells watchers when watched bytes change. How a device is set up (its
// symbols, memory and services) is for the program or test that creates it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TwinCAT.Ads.TypeSystem;
using TwinCAT.TypeSystem;

namespace TwinCAT.Ads
{
    /// <summary>Answers a ReadWrite call on an index group that is not a symbol service:
    /// returns the bytes read back (or throws AdsErrorException).</summary>
    public delegate byte[] AdsReadWriteHandler(uint indexGroup, uint indexOffset, byte[] writeData, int readLength);

    /// <summary>The devices reachable from this process, by address.</summary>
    public static class AdsRouter
    {
        private static readonly object sync = new object();
        private static readonly Dictionary<AmsAddress, AdsDevice> devices = new Dictionary<AmsAddress, AdsDevice>();
        private static readonly List<TcAdsClient> clients = new List<TcAdsClient>();

        /// <summary>The NetId of this system; devices on it are also reached through 127.0.0.1.1.1.</summary>
        public static AmsNetId LocalNetId { get; set; } = new AmsNetId("127.0.0.1.1.1");

        public static IList<AdsDevice> Devices
        {
            get { lock (sync) return devices.Values.ToList(); }
        }

        internal static event Action<AdsDevice> DeviceStateChanged;

        internal static AmsAddress Normalize(AmsAddress address) =>
            address.NetId.IsLocal ? new AmsAddress(LocalNetId, address.Port) : address;

        internal static void Add(AdsDevice device)
        {
            lock (sync)
            {
                if (devices.ContainsKey(device.Address))
                    throw new InvalidOperationException("A device is already registered at " + device.Address);
                devices.Add(device.Address, device);
            }
        }

        internal static void Remove(AdsDevice device)
        {
            lock (sync)
            {
                if (devices.TryGetValue(device.Address, out var d) && d == device)
                    devices.Remove(device.Address);
            }
        }

        /// <summary>The device at the address; throws as the router does when there is none.</summary>
        internal static AdsDevice Find(AmsAddress address)
        {
            address = Normalize(address);
            lock (sync)
            {
                if (devices.TryGetValue(address, out var device))
                    return device;
                if (devices.Keys.Any(a => a.NetId == address.NetId))
                    throw new AdsErrorException("Target port not found: " + address, AdsErrorCode.TargetPortNotFound);
                throw new AdsErrorException("Target machine not found: " + address, AdsErrorCode.TargetMachineNotFound);
            }
        }

        internal static void Attach(TcAdsClient client)
        {
            lock (sync) if (!clients.Contains(client)) clients.Add(client);
        }

        internal static void Detach(TcAdsClient client)
        {
            lock (sync) clients.Remove(client);
        }

        internal static void OnSymbolVersionChanged(AdsDevice device)
        {
            List<TcAdsClient> targets;
            lock (sync) targets = clients.Where(c => c.IsConnected && Normalize(c.Address) == device.Address).ToList();
            foreach (var c in targets)
                c.OnSymbolVersionChanged(device.SymbolVersion);
        }

        internal static void OnStateChanged(AdsDevice device) => DeviceStateChanged?.Invoke(device);
    }

    public class AdsDevice : IDisposable
    {
        /// <summary>Index groups of the symbol services (handle by name, value by handle, release handle).</summary>
        internal const uint SymHandleByName = 0xF003, SymValueByHandle = 0xF005, SymReleaseHandle = 0xF006;

        private readonly object sync = new object();
        private readonly Dictionary<uint, SortedDictionary<uint, byte[]>> memory = new Dictionary<uint, SortedDictionary<uint, byte[]>>();
        private readonly List<Symbol> symbols = new List<Symbol>();
        private readonly Dictionary<int, Symbol> handles = new Dictionary<int, Symbol>();
        private readonly List<Watch> watches = new List<Watch>();
        private int nextHandle = 1;
        private AdsState state;

        /// <summary>Creates the device and registers it on the router at the address.</summary>
        public AdsDevice(AmsAddress address, string name, AdsState state = AdsState.Run)
        {
            Address = AdsRouter.Normalize(address);
            Name = name;
            this.state = state;
            AdsRouter.Add(this);
        }

        public AmsAddress Address { get; }

        public string Name { get; set; }

        public AdsVersion Version { get; set; } = new AdsVersion(3, 1, 0);

        public AdsState State
        {
            get { return state; }
            set
            {
                bool changed = state != value;
                state = value;
                if (changed) AdsRouter.OnStateChanged(this);
            }
        }

        public short DeviceState { get; set; }

        /// <summary>Counts the changes of the symbol table.</summary>
        public byte SymbolVersion { get; private set; }

        /// <summary>Answers ReadWrite calls on index groups other than the symbol services.</summary>
        public AdsReadWriteHandler ReadWriteHandler { get; set; }

        /// <summary>Index groups whose offsets name objects (such as a CoE index and subindex) rather than
        /// bytes: each offset keeps the bytes last written to it; a longer read is padded with zeros.</summary>
        public HashSet<uint> ObjectGroups { get; } = new HashSet<uint>();

        /// <summary>False: a read of an object gives the bytes kept, no more (as a CoE SDO upload gives the object's size).</summary>
        public bool PadObjects { get; set; } = true;

        public ReadOnlySymbolCollection Symbols
        {
            get { lock (sync) return new ReadOnlySymbolCollection(symbols.Cast<ISymbol>().ToList()); }
        }

        /// <summary>Adds a symbol to the table (its bytes start as zeros unless already written)
        /// and tells the connected clients that the symbol version changed.</summary>
        public void AddSymbol(Symbol symbol)
        {
            lock (sync)
            {
                symbols.Add(symbol);
                if (symbol.Size > 0 && !TryRead(symbol.IndexGroup, symbol.IndexOffset, symbol.Size, out _))
                    Store(symbol.IndexGroup, symbol.IndexOffset, new byte[symbol.Size]);
                SymbolVersion++;
            }
            AdsRouter.OnSymbolVersionChanged(this);
        }

        /// <summary>The symbol with this instance path (case-insensitive), including members and
        /// array elements of the symbols added; null if there is none.</summary>
        public Symbol FindSymbol(string path)
        {
            List<Symbol> top;
            lock (sync) top = symbols.ToList();
            return Find(top, path.Replace(" ", string.Empty));
        }

        private static Symbol Find(IEnumerable<Symbol> candidates, string path)
        {
            foreach (var s in candidates)
            {
                if (string.Equals(s.InstancePath, path, StringComparison.OrdinalIgnoreCase))
                    return s;
                if (path.StartsWith(s.InstancePath, StringComparison.OrdinalIgnoreCase)
                    && (path[s.InstancePath.Length] == '.' || path[s.InstancePath.Length] == '['))
                {
                    var found = Find(s.SubSymbols.Cast<Symbol>(), path);
                    if (found != null) return found;
                }
            }
            return null;
        }

        /// <summary>Reads bytes kept at the index group and offset.</summary>
        public byte[] Read(uint indexGroup, uint indexOffset, int length)
        {
            lock (sync)
            {
                if (TryRead(indexGroup, indexOffset, length, out var data))
                    return data;
                if (!memory.ContainsKey(indexGroup))
                    throw new AdsErrorException("Invalid index group", AdsErrorCode.DeviceInvalidGroup);
                throw new AdsErrorException("Invalid index offset", AdsErrorCode.DeviceInvalidOffset);
            }
        }

        /// <summary>Keeps the bytes at the index group and offset and notifies the watchers of them.</summary>
        public void Write(uint indexGroup, uint indexOffset, byte[] data)
        {
            if (data == null || data.Length == 0) return;
            lock (sync) Store(indexGroup, indexOffset, data);
            NotifyWatches(indexGroup, indexOffset, data.Length);
            Written?.Invoke(indexGroup, indexOffset, data);
        }

        /// <summary>Raised after bytes are kept, for a device that acts on what it is given.</summary>
        public event Action<uint, uint, byte[]> Written;

        private bool TryRead(uint indexGroup, uint indexOffset, int length, out byte[] data)
        {
            data = null;
            if (!memory.TryGetValue(indexGroup, out var blocks)) return false;
            if (ObjectGroups.Contains(indexGroup))
            {
                if (!blocks.TryGetValue(indexOffset, out var value)) return false;
                data = new byte[PadObjects ? length : Math.Min(length, value.Length)];
                Array.Copy(value, data, Math.Min(length, value.Length));
                return true;
            }
            foreach (var b in blocks)
            {
                if (b.Key <= indexOffset && (long)b.Key + b.Value.Length >= (long)indexOffset + length)
                {
                    data = new byte[length];
                    Array.Copy(b.Value, indexOffset - b.Key, data, 0, length);
                    return true;
                }
            }
            return false;
        }

        private void Store(uint indexGroup, uint indexOffset, byte[] data)
        {
            if (!memory.TryGetValue(indexGroup, out var blocks))
                memory[indexGroup] = blocks = new SortedDictionary<uint, byte[]>();
            if (ObjectGroups.Contains(indexGroup))
            {
                blocks[indexOffset] = data;
                return;
            }
            long start = indexOffset, end = (long)indexOffset + data.Length;
            var overlapping = blocks.Where(b => b.Key < end && b.Key + b.Value.Length > start).ToList();
            foreach (var b in overlapping)
            {
                start = Math.Min(start, b.Key);
                end = Math.Max(end, (long)b.Key + b.Value.Length);
            }
            var merged = new byte[end - start];
            foreach (var b in overlapping)
            {
                Array.Copy(b.Value, 0, merged, b.Key - start, b.Value.Length);
                blocks.Remove(b.Key);
            }
            Array.Copy(data, 0, merged, indexOffset - start, data.Length);
            blocks[(uint)start] = merged;
        }

        public void Dispose() => AdsRouter.Remove(this);

        #region what the clients call

        internal byte[] AdsRead(uint indexGroup, uint indexOffset, int length)
        {
            if (indexGroup == SymValueByHandle)
            {
                var s = SymbolOfHandle((int)indexOffset);
                if (length > s.Size) throw new AdsErrorException("Invalid size", AdsErrorCode.DeviceInvalidSize);
                return Read(s.IndexGroup, s.IndexOffset, length);
            }
            return Read(indexGroup, indexOffset, length);
        }

        internal void AdsWrite(uint indexGroup, uint indexOffset, byte[] data)
        {
            if (indexGroup == SymValueByHandle)
            {
                var s = SymbolOfHandle((int)indexOffset);
                if (data.Length > s.Size) throw new AdsErrorException("Invalid size", AdsErrorCode.DeviceInvalidSize);
                Write(s.IndexGroup, s.IndexOffset, data);
            }
            else if (indexGroup == SymReleaseHandle)
            {
                int handle = BitConverter.ToInt32(data, 0);
                lock (sync)
                    if (!handles.Remove(handle))
                        throw new AdsErrorException("Invalid symbol handle", AdsErrorCode.DeviceSymbolNotFound);
            }
            else
            {
                Write(indexGroup, indexOffset, data);
            }
        }

        internal byte[] AdsReadWrite(uint indexGroup, uint indexOffset, int readLength, byte[] writeData)
        {
            if (indexGroup == SymHandleByName)
            {
                string name = Encoding.ASCII.GetString(writeData).TrimEnd('\0');
                var s = FindSymbol(name) ?? throw new AdsErrorException("Symbol not found: " + name, AdsErrorCode.DeviceSymbolNotFound);
                int handle;
                lock (sync)
                {
                    handle = nextHandle++;
                    handles.Add(handle, s);
                }
                return BitConverter.GetBytes(handle).Take(Math.Min(readLength, 4)).ToArray();
            }
            if (ReadWriteHandler == null)
                throw new AdsErrorException("Service not supported", AdsErrorCode.DeviceServiceNotSupported);
            byte[] read = ReadWriteHandler(indexGroup, indexOffset, writeData, readLength) ?? new byte[0];
            return read.Length > readLength ? read.Take(readLength).ToArray() : read;
        }

        internal Symbol SymbolOfHandle(int handle)
        {
            lock (sync)
                return handles.TryGetValue(handle, out var s) ? s : throw new AdsErrorException("Invalid symbol handle", AdsErrorCode.DeviceSymbolNotFound);
        }

        /// <summary>Watches the bytes; onChange gets them each time a write changes them.</summary>
        internal object AddWatch(uint indexGroup, uint indexOffset, int length, Action<byte[]> onChange)
        {
            var w = new Watch { IndexGroup = indexGroup, IndexOffset = indexOffset, Length = length, OnChange = onChange };
            w.Last = Read(indexGroup, indexOffset, length);
            lock (sync) watches.Add(w);
            return w;
        }

        internal void RemoveWatch(object watch)
        {
            lock (sync) watches.Remove((Watch)watch);
        }

        private void NotifyWatches(uint indexGroup, uint indexOffset, int length)
        {
            var changed = new List<KeyValuePair<Watch, byte[]>>();
            lock (sync)
            {
                foreach (var w in watches.Where(w => w.IndexGroup == indexGroup
                    && (long)w.IndexOffset < (long)indexOffset + length && (long)w.IndexOffset + w.Length > indexOffset))
                {
                    var now = Read(w.IndexGroup, w.IndexOffset, w.Length);
                    if (!now.SequenceEqual(w.Last))
                    {
                        w.Last = now;
                        changed.Add(new KeyValuePair<Watch, byte[]>(w, now));
                    }
                }
            }
            foreach (var c in changed)
                c.Key.OnChange((byte[])c.Value.Clone());
        }

        private class Watch
        {
            public uint IndexGroup, IndexOffset;
            public int Length;
            public byte[] Last;
            public Action<byte[]> OnChange;
        }

        #endregion
    }
}
