using System.Runtime.Serialization;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The built-in data types of OPC UA (Part 6, 5.1.2); the value is the type's encoding mask.
    /// </summary>
    [DataContract(Namespace = Namespaces.OpcUaXsd)]
    public enum BuiltInType : byte
    {
        /// <summary>
        /// Values 0 to 25 go into the low six bits of a Variant mask. They must keep these numbers
        /// and stay below 64, since 0x40 and 0x80 are the dimension and array bits.
        /// </summary>
        [EnumMember] Null = 0,
        [EnumMember] Boolean = 1,
        [EnumMember] SByte = 2,
        [EnumMember] Byte = 3,
        [EnumMember] Int16 = 4,
        [EnumMember] UInt16 = 5,
        [EnumMember] Int32 = 6,
        [EnumMember] UInt32 = 7,
        [EnumMember] Int64 = 8,
        [EnumMember] UInt64 = 9,
        [EnumMember] Float = 10,
        [EnumMember] Double = 11,
        [EnumMember] String = 12,
        [EnumMember] DateTime = 13,
        [EnumMember] Guid = 14,
        [EnumMember] ByteString = 15,
        [EnumMember] XmlElement = 16,
        [EnumMember] NodeId = 17,
        [EnumMember] ExpandedNodeId = 18,
        [EnumMember] StatusCode = 19,
        [EnumMember] QualifiedName = 20,
        [EnumMember] LocalizedText = 21,
        [EnumMember] ExtensionObject = 22,
        [EnumMember] DataValue = 23,
        [EnumMember] Variant = 24,
        [EnumMember] DiagnosticInfo = 25,
        /// <summary>
        /// Number, Integer, UInteger and Enumeration are abstract and are never written under these
        /// values. The encoder writes Enumeration as Int32.
        /// </summary>
        [EnumMember] Number = 26,
        [EnumMember] Integer = 27,
        [EnumMember] UInteger = 28,
        [EnumMember] Enumeration = 29
    }

    /// <summary>
    /// The value ranks of variables and fields.
    /// </summary>
    public static class ValueRanks
    {
        /// <summary>
        /// WriteVariant treats every rank of 0 or more as an array. The negative ranks describe a
        /// scalar or leave the shape open.
        /// </summary>
        public const int ScalarOrOneDimension = -3;
        public const int Any = -2;
        public const int Scalar = -1;
        public const int OneOrMoreDimensions = 0;
        public const int OneDimension = 1;
        public const int TwoDimensions = 2;
    }
}
