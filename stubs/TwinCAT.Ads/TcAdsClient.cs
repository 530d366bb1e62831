// Stand-in for the ADS library's client (TwinCAT.Ads.TcAdsClient). It talks to the AdsDevice
// registered on the in-process router at the address it is connected to; an address without a
// device gives AdsErrorException with TargetPortNotFound or TargetMachineNotFound.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TwinCAT.Ads.TypeSystem;

namespace TwinCAT.Ads
{
    public class TcAdsClient : IDisposable
    {
        private readonly Dictionary<int, KeyValuePair<AdsDevice, object>> notifications = new Dictionary<int, KeyValuePair<AdsDevice, object>>();
        private int nextNotificationHandle = 1;
        private bool disposed;

        public TcAdsClient() { }

        public TcAdsClient(AdsClientSettings settings)
        {
            Timeout = settings.Timeout;
        }

        /// <summary>Timeout of each call in milliseconds (calls in this process do not wait).</summary>
        public int Timeout { get; set; } = 5000;

        public bool IsConnected { get; private set; }

        /// <summary>The address of the target device.</summary>
        public AmsAddress Address { get; private set; }

        public AmsAddress ServerAddress => Address;

        public int ServerPort => Address?.Port ?? 0;

        public event AdsNotificationEventHandler AdsNotification;

        public event AdsNotificationExEventHandler AdsNotificationEx;

        /// <summary>Raised with AdsSymbolVersionChangedEventArgs when the target's symbol table changes.</summary>
        public event EventHandler AdsSymbolVersionChanged;

        public void Connect(AmsAddress address)
        {
            if (disposed) throw new ObjectDisposedException(nameof(TcAdsClient));
            Address = address ?? throw new ArgumentNullException(nameof(address));
            IsConnected = true;
            AdsRouter.Attach(this);
        }

        public void Connect(AmsNetId netId, int port) => Connect(new AmsAddress(netId, port));

        public void Connect(string netId, int port) => Connect(new AmsAddress(netId, port));

        public void Connect(int port) => Connect(new AmsAddress(AmsNetId.Local, port));

        public void Disconnect()
        {
            foreach (var n in notifications.Values) n.Key.RemoveWatch(n.Value);
            notifications.Clear();
            IsConnected = false;
            AdsRouter.Detach(this);
        }

        public void Dispose()
        {
            if (disposed) return;
            Disconnect();
            disposed = true;
        }

        /// <summary>The target device; throws when not connected or when the router has none there.</summary>
        internal AdsDevice Device
        {
            get
            {
                if (disposed) throw new ObjectDisposedException(nameof(TcAdsClient));
                if (!IsConnected) throw new AdsErrorException("The client is not connected", AdsErrorCode.ClientPortNotOpen);
                return AdsRouter.Find(Address);
            }
        }

        #region read, write

        public int Read(long indexGroup, long indexOffset, AdsStream dataStream) => Read((uint)indexGroup, (uint)indexOffset, dataStream);

        public void Write(long indexGroup, long indexOffset, AdsStream dataStream, int offset, int length) => Write((uint)indexGroup, (uint)indexOffset, dataStream, offset, length);

        public int ReadWrite(long indexGroup, long indexOffset, AdsStream readStream, AdsStream writeStream) => ReadWrite((uint)indexGroup, (uint)indexOffset, readStream, writeStream);

        public int Read(uint indexGroup, uint indexOffset, AdsStream dataStream) => Read(indexGroup, indexOffset, dataStream, 0, (int)dataStream.Length);

        /// <summary>Reads length bytes into the stream at offset; the stream position stays.</summary>
        public int Read(uint indexGroup, uint indexOffset, AdsStream dataStream, int offset, int length)
        {
            byte[] data = Device.AdsRead(indexGroup, indexOffset, length);
            Put(dataStream, offset, data);
            return data.Length;
        }

        public int Read(uint indexGroup, uint indexOffset, byte[] buffer, int offset, int length)
        {
            byte[] data = Device.AdsRead(indexGroup, indexOffset, length);
            Array.Copy(data, 0, buffer, offset, data.Length);
            return data.Length;
        }

        public AdsErrorCode TryRead(uint indexGroup, uint indexOffset, AdsStream dataStream, out int readBytes)
        {
            readBytes = 0;
            try
            {
                readBytes = Read(indexGroup, indexOffset, dataStream);
                return AdsErrorCode.NoError;
            }
            catch (AdsErrorException e)
            {
                return e.ErrorCode;
            }
        }

        public void Write(uint indexGroup, uint indexOffset) => Device.AdsWrite(indexGroup, indexOffset, new byte[0]);

        /// <summary>Writes the stream's bytes from its start.</summary>
        public void Write(uint indexGroup, uint indexOffset, AdsStream dataStream) => Write(indexGroup, indexOffset, dataStream, 0, (int)dataStream.Length);

        public void Write(uint indexGroup, uint indexOffset, AdsStream dataStream, int offset, int length) =>
            Device.AdsWrite(indexGroup, indexOffset, Take(dataStream, offset, length));

        public int ReadWrite(uint indexGroup, uint indexOffset, AdsStream readStream, AdsStream writeStream)
        {
            byte[] data = Device.AdsReadWrite(indexGroup, indexOffset, (int)readStream.Length, Take(writeStream, 0, (int)writeStream.Length));
            Put(readStream, 0, data);
            return data.Length;
        }

        public int ReadWrite(uint indexGroup, uint indexOffset, byte[] readBuffer, int readOffset, int readLength, byte[] writeBuffer, int writeOffset, int writeLength)
        {
            byte[] write = new byte[writeLength];
            Array.Copy(writeBuffer, writeOffset, write, 0, writeLength);
            byte[] data = Device.AdsReadWrite(indexGroup, indexOffset, readLength, write);
            Array.Copy(data, 0, readBuffer, readOffset, Math.Min(data.Length, readLength));
            return data.Length;
        }

        private static void Put(AdsStream stream, int offset, byte[] data)
        {
            long position = stream.Position;
            stream.Position = offset;
            stream.Write(data, 0, data.Length);
            stream.Position = position;
        }

        private static byte[] Take(AdsStream stream, int offset, int length)
        {
            byte[] data = new byte[length];
            Array.Copy(stream.ToArray(), offset, data, 0, length);
            return data;
        }

        #endregion

        #region state, device info

        public StateInfo ReadState()
        {
            var device = Device;
            return new StateInfo(device.State, device.DeviceState);
        }

        public AdsErrorCode TryReadState(out StateInfo stateInfo)
        {
            stateInfo = new StateInfo();
            try
            {
                stateInfo = ReadState();
                return AdsErrorCode.NoError;
            }
            catch (AdsErrorException e)
            {
                return e.ErrorCode;
            }
        }

        /// <summary>Sets the target's ADS state and device state.</summary>
        public void WriteControl(StateInfo stateInfo)
        {
            var device = Device;
            device.DeviceState = stateInfo.DeviceState;
            device.State = stateInfo.AdsState;
        }

        public DeviceInfo ReadDeviceInfo()
        {
            var device = Device;
            return new DeviceInfo(device.Name, device.Version);
        }

        #endregion

        #region values and symbols

        /// <summary>Reads a value of a primitive type (bool, integers, float, double).</summary>
        public object ReadAny(uint indexGroup, uint indexOffset, Type type) =>
            FromBytes(Device.AdsRead(indexGroup, indexOffset, SizeOf(type)), type);

        public object ReadSymbol(string name, Type type, bool reloadSymbolInfo)
        {
            // reloadSymbolInfo is ignored, and the symbol is looked up on the device on each call.
            var symbol = FindSymbol(name);
            return ReadAny(symbol.IndexGroup, symbol.IndexOffset, type);
        }

        public TcAdsSymbolInfo ReadSymbolInfo(string name)
        {
            var s = FindSymbol(name);
            return new TcAdsSymbolInfo(s.InstancePath, s.IndexGroup, s.IndexOffset, s.Size, s.TypeName, DataTypeIdOf(s.DataType), s.Comment);
        }

        public int CreateVariableHandle(string variableName)
        {
            var read = new AdsStream(4);
            ReadWrite(AdsDevice.SymHandleByName, 0, read, new AdsStream(Encoding.ASCII.GetBytes(variableName)));
            return BitConverter.ToInt32(read.ToArray(), 0);
        }

        public void DeleteVariableHandle(int variableHandle) =>
            Write(AdsDevice.SymReleaseHandle, 0, new AdsStream(BitConverter.GetBytes(variableHandle)));

        private Symbol FindSymbol(string name) =>
            Device.FindSymbol(name) ?? throw new AdsErrorException("Symbol not found: " + name, AdsErrorCode.DeviceSymbolNotFound);

        private static AdsDatatypeId DataTypeIdOf(TwinCAT.TypeSystem.IDataType type)
        {
            while (type is TwinCAT.TypeSystem.IAliasType alias) type = alias.BaseType;
            if (type is PrimitiveType p) return p.DataTypeId;
            if (type is TwinCAT.TypeSystem.IEnumType e) return DataTypeIdOf(e.BaseType);
            if (type is TwinCAT.TypeSystem.IStringType s) return s.Encoding == Encoding.Unicode ? AdsDatatypeId.ADST_WSTRING : AdsDatatypeId.ADST_STRING;
            return AdsDatatypeId.ADST_BIGTYPE;
        }

        /// <summary>
        /// Only primitive types have a size here and others throw ArgumentException, whereas the
        /// library's ReadAny also reads arrays and structs.
        /// </summary>
        internal static int SizeOf(Type type)
        {
            if (type == typeof(bool) || type == typeof(byte) || type == typeof(sbyte)) return 1;
            if (type == typeof(short) || type == typeof(ushort)) return 2;
            if (type == typeof(int) || type == typeof(uint) || type == typeof(float)) return 4;
            if (type == typeof(long) || type == typeof(ulong) || type == typeof(double)) return 8;
            throw new ArgumentException("Type not supported: " + type);
        }

        internal static object FromBytes(byte[] b, Type type)
        {
            if (type == typeof(bool)) return b[0] != 0;
            if (type == typeof(byte)) return b[0];
            if (type == typeof(sbyte)) return (sbyte)b[0];
            if (type == typeof(short)) return BitConverter.ToInt16(b, 0);
            if (type == typeof(ushort)) return BitConverter.ToUInt16(b, 0);
            if (type == typeof(int)) return BitConverter.ToInt32(b, 0);
            if (type == typeof(uint)) return BitConverter.ToUInt32(b, 0);
            if (type == typeof(float)) return BitConverter.ToSingle(b, 0);
            if (type == typeof(long)) return BitConverter.ToInt64(b, 0);
            if (type == typeof(ulong)) return BitConverter.ToUInt64(b, 0);
            if (type == typeof(double)) return BitConverter.ToDouble(b, 0);
            throw new ArgumentException("Type not supported: " + type);
        }

        #endregion

        #region notifications

        /// <summary>Watches the bytes that fill the stream; AdsNotification is raised with them
        /// each time they change.</summary>
        public int AddDeviceNotification(uint indexGroup, uint indexOffset, AdsStream dataStream, AdsTransMode transMode, int cycleTime, int maxDelay, object userData)
        {
            int length = (int)dataStream.Length;
            int handle = nextNotificationHandle++;
            var device = Device;
            // transMode, cycleTime and maxDelay are ignored, so the watch fires only when the
            // bytes change, whereas the library with AdsTransMode.Cyclic also sends at every cycle
            // time.
            var watch = device.AddWatch(indexGroup, indexOffset, length, data =>
            {
                Put(dataStream, 0, data);
                AdsNotification?.Invoke(this, new AdsNotificationEventArgs(handle, dataStream, 0, length, userData));
            });
            notifications.Add(handle, new KeyValuePair<AdsDevice, object>(device, watch));
            return handle;
        }

        /// <summary>Watches a symbol; AdsNotificationEx is raised with its value as the given type
        /// each time it changes.</summary>
        public int AddDeviceNotificationEx(string variableName, AdsTransMode transMode, int cycleTime, int maxDelay, object userData, Type type)
        {
            var symbol = FindSymbol(variableName);
            int handle = nextNotificationHandle++;
            var device = Device;
            // As in AddDeviceNotification, transMode, cycleTime and maxDelay are ignored here.
            var watch = device.AddWatch(symbol.IndexGroup, symbol.IndexOffset, SizeOf(type), data =>
                AdsNotificationEx?.Invoke(this, new AdsNotificationExEventArgs(handle, FromBytes(data, type), userData)));
            notifications.Add(handle, new KeyValuePair<AdsDevice, object>(device, watch));
            return handle;
        }

        public void DeleteDeviceNotification(int notificationHandle)
        {
            if (!notifications.TryGetValue(notificationHandle, out var n))
                throw new AdsErrorException("Invalid notification handle", AdsErrorCode.DeviceNotifyHandleInvalid);
            n.Key.RemoveWatch(n.Value);
            notifications.Remove(notificationHandle);
        }

        internal void OnSymbolVersionChanged(byte symbolVersion) =>
            AdsSymbolVersionChanged?.Invoke(this, new AdsSymbolVersionChangedEventArgs(symbolVersion));

        #endregion
    }
}
