using System;
using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The ids of the node attributes (Part 6, A.1).
    /// </summary>
    public static class Attributes
    {
        /// <summary>
        /// These are wire values compared by number; renumbering breaks every read or write request
        /// that names an attribute.
        /// </summary>
        public const uint NodeId = 1;
        public const uint NodeClass = 2;
        public const uint BrowseName = 3;
        public const uint DisplayName = 4;
        public const uint Description = 5;
        public const uint WriteMask = 6;
        public const uint UserWriteMask = 7;
        public const uint IsAbstract = 8;
        public const uint Symmetric = 9;
        public const uint InverseName = 10;
        public const uint ContainsNoLoops = 11;
        public const uint EventNotifier = 12;
        public const uint Value = 13;
        public const uint DataType = 14;
        public const uint ValueRank = 15;
        public const uint ArrayDimensions = 16;
        public const uint AccessLevel = 17;
        public const uint UserAccessLevel = 18;
        public const uint MinimumSamplingInterval = 19;
        public const uint Historizing = 20;
        public const uint Executable = 21;
        public const uint UserExecutable = 22;
        public const uint DataTypeDefinition = 23;
        public const uint RolePermissions = 24;
        public const uint UserRolePermissions = 25;
        public const uint AccessRestrictions = 26;
        public const uint AccessLevelEx = 27;
    }

    /// <summary>The classes of nodes (Part 3, 8.29); one bit each.</summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum NodeClass
    {
        /// <summary>
        /// The EnumMember text, name then number, is what appears in XML; renaming a member there
        /// changes the serialized form.
        /// </summary>
        [EnumMember(Value = "Unspecified_0")] Unspecified = 0,
        [EnumMember(Value = "Object_1")] Object = 1,
        [EnumMember(Value = "Variable_2")] Variable = 2,
        [EnumMember(Value = "Method_4")] Method = 4,
        [EnumMember(Value = "ObjectType_8")] ObjectType = 8,
        [EnumMember(Value = "VariableType_16")] VariableType = 16,
        [EnumMember(Value = "ReferenceType_32")] ReferenceType = 32,
        [EnumMember(Value = "DataType_64")] DataType = 64,
        [EnumMember(Value = "View_128")] View = 128
    }

    /// <summary>The encoding a request asked for.</summary>
    public enum RequestEncoding
    {
        Binary = 0,
        Xml = 1
    }

    /// <summary>Tells which node attributes a NodeAttributes structure specifies (Part 4, 7.19.1).</summary>
    [Flags]
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum NodeAttributesMask
    {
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
        [EnumMember(Value = "Value_2097152")] Value = 2097152,
        [EnumMember(Value = "DataTypeDefinition_4194304")] DataTypeDefinition = 4194304,
        [EnumMember(Value = "RolePermissions_8388608")] RolePermissions = 8388608,
        [EnumMember(Value = "AccessRestrictions_16777216")] AccessRestrictions = 16777216,
        /// <summary>
        /// 33554431 is 2^25 - 1, every bit from AccessLevel (1) through AccessRestrictions
        /// (16777216 = 2^24). A new flag needs All widened.
        /// </summary>
        [EnumMember(Value = "All_33554431")] All = 33554431
    }
}
