using System;
using System.Collections.Generic;
using TwinCAT.IoT.MQTT;
using TwinCAT.Scope2.Communications.TargetDefinitions;
using TwinCAT.TargetBrowser.Utilities.Units;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Where a channel's samples come from: an ADS symbol or address, a database, an IoT file, an
    /// MQTT stream or an OPC UA node.
    /// </summary>
    public interface IScopeChannelAcquisition
    {
        /// <summary>
        /// The members up to DataAccess hold the addressing, sampling and array settings. The
        /// groups below are prefixed by the source they belong to.
        /// </summary>
        Scope2DataType DataType { get; set; }
        uint IndexGroup { get; set; }
        uint IndexOffset { get; set; }
        Unit Unit { get; set; }
        int TargetPort { get; set; }
        uint VariableSize { get; set; }
        string SymbolName { get; set; }
        string SymbolComment { get; set; }
        bool IsSymbolBased { get; set; }
        int FileHandle { get; set; }
        string AmsNetIdString { get; set; }
        bool UseLocalServer { get; set; }
        uint SampleTime { get; set; }
        bool Disabled { get; set; }
        uint Oversample { get; set; }
        bool UseTaskSampletime { get; set; }
        bool ForceOversampling { get; set; }
        bool IsArray { get; set; }
        int ArrayLength { get; set; }
        int ContextMask { get; set; }
        long TimeOffset { get; set; }
        DataAccessMode DataAccess { get; set; }

        /// <summary>
        /// Database source settings. Each source keeps its own list of record time ranges:
        /// DbRecords, IotFileRecords and MqttRecords.
        /// </summary>
        string DbSelect { get; set; }
        string DbColumn { get; set; }
        string DbTimeCol { get; set; }
        uint DbId { get; set; }
        string DbTable { get; set; }
        List<RecordTimeRange> DbRecords { get; set; }

        string IotFilePath { get; set; }
        ulong IotFileTimeRangeId { get; set; }
        List<RecordTimeRange> IotFileRecords { get; set; }
        string IotFileSymbolName { get; set; }
        uint IotFileValueByteOffset { get; set; }

        /// <summary>
        /// MQTT stream settings, with their own connection settings and command topic.
        /// </summary>
        string MqttHost { get; set; }
        Guid MqttLayout { get; set; }
        string MqttTopic { get; set; }
        ulong MqttTimeRangeId { get; set; }
        List<RecordTimeRange> MqttRecords { get; set; }
        ConnectionSettings MqttConnectionSettings { get; set; }
        string MqttSymbolName { get; set; }
        uint MqttValueByteOffset { get; set; }
        string MqttCmdTopic { get; set; }

        /// <summary>
        /// OPC UA settings: the node address and its symbol.
        /// </summary>
        bool IsHistorical { get; set; }
        OpcUaAddress OpcUaAddress { get; set; }
        OpcSymbol OpcUaSymbol { get; set; }
    }
}
