// Stand-in for the ADS library's state, info and event types (TwinCAT.Ads: AdsState, StateInfo,
// DeviceInfo, AdsVersion, AdsTransMode, AdsDatatypeId, notification event arguments,
// AdsClientSettings, TcAdsSymbolInfo, TargetInfo). Enum values are those of the ADS protocol.
using System;

namespace TwinCAT.Ads
{
    public enum AdsState : short
    {
        Invalid = 0,
        Idle = 1,
        Reset = 2,
        Init = 3,
        Start = 4,
        Run = 5,
        Stop = 6,
        SaveConfig = 7,
        LoadConfig = 8,
        PowerFailure = 9,
        PowerGood = 10,
        Error = 11,
        Shutdown = 12,
        Suspend = 13,
        Resume = 14,
        Config = 15,
        Reconfig = 16,
        Stopping = 17,
        Incompatible = 18,
        Exception = 19,
    }

    /// <summary>The ADS state and the device-specific state of a device.</summary>
    public struct StateInfo
    {
        public StateInfo(AdsState adsState, short deviceState)
        {
            AdsState = adsState;
            DeviceState = deviceState;
        }

        public AdsState AdsState { get; set; }

        public short DeviceState { get; set; }
    }

    public struct AdsVersion
    {
        public AdsVersion(byte version, byte revision, short build)
        {
            Version = version;
            Revision = revision;
            Build = build;
        }

        public byte Version { get; }

        public byte Revision { get; }

        public short Build { get; }

        public override string ToString() => Version + "." + Revision + "." + Build;
    }

    /// <summary>The name and version that a device reports.</summary>
    public struct DeviceInfo
    {
        public DeviceInfo(string name, AdsVersion version)
        {
            Name = name;
            Version = version;
        }

        public string Name { get; }

        public AdsVersion Version { get; }
    }

    public enum AdsTransMode
    {
        /// <summary>A notification is sent each time the watched bytes change.</summary>
        OnChange = 4,
    }

    /// <summary>ADS data type ids.</summary>
    public enum AdsDatatypeId
    {
        ADST_VOID = 0,
        ADST_INT16 = 2,
        ADST_INT32 = 3,
        ADST_REAL32 = 4,
        ADST_REAL64 = 5,
        ADST_INT8 = 16,
        ADST_UINT8 = 17,
        ADST_UINT16 = 18,
        ADST_UINT32 = 19,
        ADST_INT64 = 20,
        ADST_UINT64 = 21,
        ADST_STRING = 30,
        ADST_WSTRING = 31,
        ADST_REAL80 = 32,
        ADST_BIT = 33,
        ADST_BIGTYPE = 65,
        ADST_MAXTYPES = 67,
    }

    public delegate void AdsNotificationEventHandler(object sender, AdsNotificationEventArgs e);

    /// <summary>The watched bytes were copied into DataStream at Offset.</summary>
    public class AdsNotificationEventArgs : EventArgs
    {
        internal AdsNotificationEventArgs(int notificationHandle, AdsStream dataStream, int offset, int length, object userData)
        {
            NotificationHandle = notificationHandle;
            DataStream = dataStream;
            Offset = offset;
            Length = length;
            UserData = userData;
        }

        public int NotificationHandle { get; }

        public AdsStream DataStream { get; }

        public int Offset { get; }

        public int Length { get; }

        public object UserData { get; }
    }

    public delegate void AdsNotificationExEventHandler(object sender, AdsNotificationExEventArgs e);

    /// <summary>The watched symbol's new value, converted to the registered type.</summary>
    public class AdsNotificationExEventArgs : EventArgs
    {
        internal AdsNotificationExEventArgs(int notificationHandle, object value, object userData)
        {
            NotificationHandle = notificationHandle;
            Value = value;
            UserData = userData;
        }

        public int NotificationHandle { get; }

        public object Value { get; }

        public object UserData { get; }
    }

    /// <summary>The device's symbol table changed (e.g. after an online change).</summary>
    public class AdsSymbolVersionChangedEventArgs : EventArgs
    {
        internal AdsSymbolVersionChangedEventArgs(byte symbolVersion)
        {
            SymbolVersion = symbolVersion;
        }

        public byte SymbolVersion { get; }
    }

    public class AdsClientSettings
    {
        public static AdsClientSettings Default => new AdsClientSettings();

        /// <summary>Timeout of each call in milliseconds.</summary>
        public int Timeout { get; set; } = 5000;
    }

    /// <summary>Where a symbol lies on its device and what it holds.</summary>
    public class TcAdsSymbolInfo
    {
        internal TcAdsSymbolInfo(string name, long indexGroup, long indexOffset, int size, string type, AdsDatatypeId datatype, string comment)
        {
            Name = name;
            IndexGroup = indexGroup;
            IndexOffset = indexOffset;
            Size = size;
            Type = type;
            Datatype = datatype;
            Comment = comment;
        }

        public string Name { get; }

        public long IndexGroup { get; }

        public long IndexOffset { get; }

        public int Size { get; }

        public string Type { get; }

        public AdsDatatypeId Datatype { get; }

        public string Comment { get; }
    }

    /// <summary>A target of the system service's routes, with its name, system state and whether its address is registered.</summary>
    public class TargetInfo
    {
        public TargetInfo(AmsNetId netId, string name, AdsState state, bool isRegistered)
        {
            NetId = netId;
            Name = name;
            State = state;
            IsRegistered = isRegistered;
        }

        public AmsNetId NetId { get; }

        public string Name { get; }

        public AdsState State { get; }

        public bool IsRegistered { get; }
    }
}
