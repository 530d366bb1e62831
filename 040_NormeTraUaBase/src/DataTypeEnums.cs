using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The extended access level of a variable (Part 3, 8.58).
    /// </summary>
    [Flags]
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum AccessLevelExType : uint
    {
        /// <summary>
        /// The EnumMember string is the serialized form: the member name and its number joined by
        /// '_'. Both parts must match the member. Bits 0-6 and 8-10 are used, and 128 is not a
        /// member.
        /// </summary>
        [EnumMember(Value = "None_0")] None = 0,
        [EnumMember(Value = "CurrentRead_1")] CurrentRead = 1,
        [EnumMember(Value = "CurrentWrite_2")] CurrentWrite = 2,
        [EnumMember(Value = "HistoryRead_4")] HistoryRead = 4,
        [EnumMember(Value = "HistoryWrite_8")] HistoryWrite = 8,
        [EnumMember(Value = "SemanticChange_16")] SemanticChange = 16,
        [EnumMember(Value = "StatusWrite_32")] StatusWrite = 32,
        [EnumMember(Value = "TimestampWrite_64")] TimestampWrite = 64,
        [EnumMember(Value = "NonatomicRead_256")] NonatomicRead = 256,
        [EnumMember(Value = "NonatomicWrite_512")] NonatomicWrite = 512,
        [EnumMember(Value = "WriteFullArrayOnly_1024")] WriteFullArrayOnly = 1024,
    }

    /// <summary>
    /// Whether an object produces events and keeps their history (Part 3, 8.59).
    /// </summary>
    [Flags]
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum EventNotifierType : byte
    {
        /// <summary>
        /// 2 is not a member. SubscribeToEvents is bit 0, and the history flags are bits 2 and 3.
        /// </summary>
        [EnumMember(Value = "None_0")] None = 0,
        [EnumMember(Value = "SubscribeToEvents_1")] SubscribeToEvents = 1,
        [EnumMember(Value = "HistoryRead_4")] HistoryRead = 4,
        [EnumMember(Value = "HistoryWrite_8")] HistoryWrite = 8,
    }

    /// <summary>
    /// The kinds of structures (Part 3, 8.49).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum StructureType
    {
        /// <summary>
        /// This is not a flags type, so exactly one value applies. The default, 0, is Structure.
        /// </summary>
        [EnumMember(Value = "Structure_0")] Structure = 0,
        [EnumMember(Value = "StructureWithOptionalFields_1")] StructureWithOptionalFields = 1,
        [EnumMember(Value = "Union_2")] Union = 2,
    }

    /// <summary>
    /// The types of applications (Part 4, 7.1).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum ApplicationType
    {
        /// <summary>
        /// The default, 0, is Server.
        /// </summary>
        [EnumMember(Value = "Server_0")] Server = 0,
        [EnumMember(Value = "Client_1")] Client = 1,
        [EnumMember(Value = "ClientAndServer_2")] ClientAndServer = 2,
        [EnumMember(Value = "DiscoveryServer_3")] DiscoveryServer = 3,
    }

    /// <summary>
    /// Whether a secure channel token is issued or renewed (Part 4, 5.5.2).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum SecurityTokenRequestType
    {
        /// <summary>
        /// The default, 0, is Issue, so an unset request type asks for a new token.
        /// </summary>
        [EnumMember(Value = "Issue_0")] Issue = 0,
        [EnumMember(Value = "Renew_1")] Renew = 1,
    }

    /// <summary>
    /// The attributes a client may write (Part 3, 8.60).
    /// </summary>
    [Flags]
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum AttributeWriteMask : uint
    {
        /// <summary>
        /// Each attribute is one bit, and bit n has the value 1 &lt;&lt; n. For example,
        /// AccessLevelEx is 1 &lt;&lt; 25 = 33554432. All 26 bits fit in the uint.
        /// </summary>
        [EnumMember(Value = "None_0")] None = 0,
        [EnumMember(Value = "AccessLevel_1")] AccessLevel = 1,
        [EnumMember(Value = "ArrayDimensions_2")] ArrayDimensions = 2,
        [EnumMember(Value = "BrowseName_4")] BrowseName = 4,
        [EnumMember(Value = "ContainsNoLoops_8")] ContainsNoLoops = 8,
        [EnumMember(Value = "DataType_16")] DataType = 16,
        [EnumMember(Value = "Description_32")] Description = 32,
        [EnumMember(Value = "DisplayName_64")] DisplayName = 64,
        [EnumMember(Value = "EventNotifier_128")] EventNotifier = 128,
        [EnumMember(Value = "Executable_256")] Executable = 256,
        [EnumMember(Value = "Historizing_512")] Historizing = 512,
        [EnumMember(Value = "InverseName_1024")] InverseName = 1024,
        [EnumMember(Value = "IsAbstract_2048")] IsAbstract = 2048,
        [EnumMember(Value = "MinimumSamplingInterval_4096")] MinimumSamplingInterval = 4096,
        [EnumMember(Value = "NodeClass_8192")] NodeClass = 8192,
        [EnumMember(Value = "NodeId_16384")] NodeId = 16384,
        [EnumMember(Value = "Symmetric_32768")] Symmetric = 32768,
        [EnumMember(Value = "UserAccessLevel_65536")] UserAccessLevel = 65536,
        [EnumMember(Value = "UserExecutable_131072")] UserExecutable = 131072,
        [EnumMember(Value = "UserWriteMask_262144")] UserWriteMask = 262144,
        [EnumMember(Value = "ValueRank_524288")] ValueRank = 524288,
        [EnumMember(Value = "WriteMask_1048576")] WriteMask = 1048576,
        [EnumMember(Value = "ValueForVariableType_2097152")] ValueForVariableType = 2097152,
        [EnumMember(Value = "DataTypeDefinition_4194304")] DataTypeDefinition = 4194304,
        [EnumMember(Value = "RolePermissions_8388608")] RolePermissions = 8388608,
        [EnumMember(Value = "AccessRestrictions_16777216")] AccessRestrictions = 16777216,
        [EnumMember(Value = "AccessLevelEx_33554432")] AccessLevelEx = 33554432,
    }

    /// <summary>
    /// The directions of references to follow in a browse (Part 4, 7.5).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum BrowseDirection
    {
        /// <summary>
        /// Invalid, 3, follows the three valid directions.
        /// </summary>
        [EnumMember(Value = "Forward_0")] Forward = 0,
        [EnumMember(Value = "Inverse_1")] Inverse = 1,
        [EnumMember(Value = "Both_2")] Both = 2,
        [EnumMember(Value = "Invalid_3")] Invalid = 3,
    }

    /// <summary>
    /// The fields returned by a browse (Part 4, 5.8.2).
    /// </summary>
    [Flags]
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum BrowseResultMask
    {
        [EnumMember(Value = "None_0")] None = 0,
        [EnumMember(Value = "ReferenceTypeId_1")] ReferenceTypeId = 1,
        [EnumMember(Value = "IsForward_2")] IsForward = 2,
        [EnumMember(Value = "NodeClass_4")] NodeClass = 4,
        [EnumMember(Value = "BrowseName_8")] BrowseName = 8,
        [EnumMember(Value = "DisplayName_16")] DisplayName = 16,
        [EnumMember(Value = "TypeDefinition_32")] TypeDefinition = 32,
        /// <summary>
        /// These are combined masks. All = 63 sets all six field bits, ReferenceTypeInfo = 3 is
        /// ReferenceTypeId | IsForward, and TargetInfo = 60 is 4 + 8 + 16 + 32, the four target
        /// fields.
        /// </summary>
        [EnumMember(Value = "All_63")] All = 63,
        [EnumMember(Value = "ReferenceTypeInfo_3")] ReferenceTypeInfo = 3,
        [EnumMember(Value = "TargetInfo_60")] TargetInfo = 60,
    }

    /// <summary>
    /// The operators of a content filter (Part 4, 7.4.3).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum FilterOperator
    {
        /// <summary>
        /// The numbers run from 0 to 17 without gaps.
        /// </summary>
        [EnumMember(Value = "Equals_0")] Equals = 0,
        [EnumMember(Value = "IsNull_1")] IsNull = 1,
        [EnumMember(Value = "GreaterThan_2")] GreaterThan = 2,
        [EnumMember(Value = "LessThan_3")] LessThan = 3,
        [EnumMember(Value = "GreaterThanOrEqual_4")] GreaterThanOrEqual = 4,
        [EnumMember(Value = "LessThanOrEqual_5")] LessThanOrEqual = 5,
        [EnumMember(Value = "Like_6")] Like = 6,
        [EnumMember(Value = "Not_7")] Not = 7,
        [EnumMember(Value = "Between_8")] Between = 8,
        [EnumMember(Value = "InList_9")] InList = 9,
        [EnumMember(Value = "And_10")] And = 10,
        [EnumMember(Value = "Or_11")] Or = 11,
        [EnumMember(Value = "Cast_12")] Cast = 12,
        [EnumMember(Value = "InView_13")] InView = 13,
        [EnumMember(Value = "OfType_14")] OfType = 14,
        [EnumMember(Value = "RelatedTo_15")] RelatedTo = 15,
        [EnumMember(Value = "BitwiseAnd_16")] BitwiseAnd = 16,
        [EnumMember(Value = "BitwiseOr_17")] BitwiseOr = 17,
    }

    /// <summary>
    /// How a history update changes the stored values (Part 11, 6.8.3).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum PerformUpdateType
    {
        /// <summary>
        /// Numbering starts at 1, so default(PerformUpdateType), which is 0, names no member.
        /// </summary>
        [EnumMember(Value = "Insert_1")] Insert = 1,
        [EnumMember(Value = "Replace_2")] Replace = 2,
        [EnumMember(Value = "Update_3")] Update = 3,
        [EnumMember(Value = "Remove_4")] Remove = 4,
    }

    /// <summary>
    /// Whether a monitored item samples and reports (Part 4, 7.17).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum MonitoringMode
    {
        /// <summary>
        /// The default, 0, is Disabled.
        /// </summary>
        [EnumMember(Value = "Disabled_0")] Disabled = 0,
        [EnumMember(Value = "Sampling_1")] Sampling = 1,
        [EnumMember(Value = "Reporting_2")] Reporting = 2,
    }

    /// <summary>
    /// What makes a data change report (Part 4, 7.22.2).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum DataChangeTrigger
    {
        /// <summary>
        /// The default, 0, is Status.
        /// </summary>
        [EnumMember(Value = "Status_0")] Status = 0,
        [EnumMember(Value = "StatusValue_1")] StatusValue = 1,
        [EnumMember(Value = "StatusValueTimestamp_2")] StatusValueTimestamp = 2,
    }

    /// <summary>
    /// The kinds of deadband (Part 4, 7.22.2).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum DeadbandType
    {
        /// <summary>
        /// The default, 0, is None.
        /// </summary>
        [EnumMember(Value = "None_0")] None = 0,
        [EnumMember(Value = "Absolute_1")] Absolute = 1,
        [EnumMember(Value = "Percent_2")] Percent = 2,
    }

    /// <summary>
    /// The redundancy a server supports (Part 5, 12.5).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum RedundancySupport
    {
        /// <summary>
        /// The default, 0, is None.
        /// </summary>
        [EnumMember(Value = "None_0")] None = 0,
        [EnumMember(Value = "Cold_1")] Cold = 1,
        [EnumMember(Value = "Warm_2")] Warm = 2,
        [EnumMember(Value = "Hot_3")] Hot = 3,
        [EnumMember(Value = "Transparent_4")] Transparent = 4,
        [EnumMember(Value = "HotAndMirrored_5")] HotAndMirrored = 5,
    }

    /// <summary>
    /// The states of a server (Part 5, 12.6).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum ServerState
    {
        /// <summary>
        /// The default, 0, is Running, so an unset ServerState reads as running.
        /// </summary>
        [EnumMember(Value = "Running_0")] Running = 0,
        [EnumMember(Value = "Failed_1")] Failed = 1,
        [EnumMember(Value = "NoConfiguration_2")] NoConfiguration = 2,
        [EnumMember(Value = "Suspended_3")] Suspended = 3,
        [EnumMember(Value = "Shutdown_4")] Shutdown = 4,
        [EnumMember(Value = "Test_5")] Test = 5,
        [EnumMember(Value = "CommunicationFault_6")] CommunicationFault = 6,
        [EnumMember(Value = "Unknown_7")] Unknown = 7,
    }

    /// <summary>
    /// The changes a model change event reports (Part 5, 12.16).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum ModelChangeStructureVerbMask
    {
        /// <summary>
        /// Each value is a single bit, so values combine, for example NodeAdded | ReferenceAdded =
        /// 5. 0 names no member.
        /// </summary>
        [EnumMember(Value = "NodeAdded_1")] NodeAdded = 1,
        [EnumMember(Value = "NodeDeleted_2")] NodeDeleted = 2,
        [EnumMember(Value = "ReferenceAdded_4")] ReferenceAdded = 4,
        [EnumMember(Value = "ReferenceDeleted_8")] ReferenceDeleted = 8,
        [EnumMember(Value = "DataTypeChanged_16")] DataTypeChanged = 16,
    }

    /// <summary>
    /// The scales of an axis (Part 8, 5.6.7).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum AxisScaleEnumeration
    {
        [EnumMember(Value = "Linear_0")] Linear = 0,
        [EnumMember(Value = "Log_1")] Log = 1,
        [EnumMember(Value = "Ln_2")] Ln = 2,
    }

    /// <summary>
    /// How an exception deviation is given (Part 11, 5.2.2).
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum ExceptionDeviationFormat
    {
        /// <summary>
        /// Unknown, 4, follows the defined formats.
        /// </summary>
        [EnumMember(Value = "AbsoluteValue_0")] AbsoluteValue = 0,
        [EnumMember(Value = "PercentOfValue_1")] PercentOfValue = 1,
        [EnumMember(Value = "PercentOfRange_2")] PercentOfRange = 2,
        [EnumMember(Value = "PercentOfEURange_3")] PercentOfEURange = 3,
        [EnumMember(Value = "Unknown_4")] Unknown = 4,
    }
}
