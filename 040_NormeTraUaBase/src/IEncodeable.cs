using System;
using System.Collections.Generic;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A structure that can be written to and read from a UA encoding.
    /// </summary>
    public interface IEncodeable : ICloneable
    {
        /// <summary>The id of the data type.</summary>
        ExpandedNodeId TypeId { get; }

        /// <summary>The id of the type's default binary encoding.</summary>
        ExpandedNodeId BinaryEncodingId { get; }

        /// <summary>The id of the type's default XML encoding.</summary>
        ExpandedNodeId XmlEncodingId { get; }

        /// <summary>
        /// Encode and Decode must handle the same fields in the same order. The binary form has no
        /// field names to resynchronise on.
        /// </summary>
        void Encode(IEncoder encoder);

        void Decode(IDecoder decoder);

        /// <summary>
        /// This compares the contents, not the references.
        /// </summary>
        bool IsEqual(IEncodeable encodeable);
    }

    /// <summary>
    /// Writes the fields of structures; a binary encoder ignores the field names.
    /// </summary>
    public interface IEncoder
    {
        /// <summary>The context with the namespace table and the factory of known types.</summary>
        MessageContext Context { get; }

        /// <summary>Sets the XML namespace of the fields written next.</summary>
        void PushNamespace(string namespaceUri);

        /// <summary>
        /// This restores the namespace that was in effect before the matching PushNamespace, so
        /// pushes and pops must pair up.
        /// </summary>
        void PopNamespace();

        void WriteBoolean(string fieldName, bool value);
        void WriteBooleanArray(string fieldName, IList<bool> values);
        void WriteSByte(string fieldName, sbyte value);
        void WriteSByteArray(string fieldName, IList<sbyte> values);
        void WriteByte(string fieldName, byte value);
        void WriteByteArray(string fieldName, IList<byte> values);
        void WriteInt16(string fieldName, short value);
        void WriteInt16Array(string fieldName, IList<short> values);
        void WriteUInt16(string fieldName, ushort value);
        void WriteUInt16Array(string fieldName, IList<ushort> values);
        void WriteInt32(string fieldName, int value);
        void WriteInt32Array(string fieldName, IList<int> values);
        void WriteUInt32(string fieldName, uint value);
        void WriteUInt32Array(string fieldName, IList<uint> values);
        void WriteInt64(string fieldName, long value);
        void WriteInt64Array(string fieldName, IList<long> values);
        void WriteUInt64(string fieldName, ulong value);
        void WriteUInt64Array(string fieldName, IList<ulong> values);
        void WriteFloat(string fieldName, float value);
        void WriteFloatArray(string fieldName, IList<float> values);
        void WriteDouble(string fieldName, double value);
        void WriteDoubleArray(string fieldName, IList<double> values);
        void WriteString(string fieldName, string value);
        void WriteStringArray(string fieldName, IList<string> values);
        void WriteDateTime(string fieldName, DateTime value);
        void WriteDateTimeArray(string fieldName, IList<DateTime> values);
        /// <summary>
        /// Guids are passed as Uuid, not as System.Guid.
        /// </summary>
        void WriteGuid(string fieldName, Uuid value);
        void WriteGuidArray(string fieldName, IList<Uuid> values);
        /// <summary>
        /// A ByteString is one value. WriteByteArray writes an array of Byte values.
        /// </summary>
        void WriteByteString(string fieldName, byte[] value);
        void WriteByteStringArray(string fieldName, IList<byte[]> values);
        void WriteXmlElement(string fieldName, XmlElement value);
        void WriteXmlElementArray(string fieldName, IList<XmlElement> values);
        void WriteNodeId(string fieldName, NodeId value);
        void WriteNodeIdArray(string fieldName, IList<NodeId> values);
        void WriteExpandedNodeId(string fieldName, ExpandedNodeId value);
        void WriteExpandedNodeIdArray(string fieldName, IList<ExpandedNodeId> values);
        void WriteStatusCode(string fieldName, StatusCode value);
        void WriteStatusCodeArray(string fieldName, IList<StatusCode> values);
        void WriteDiagnosticInfo(string fieldName, DiagnosticInfo value);
        void WriteDiagnosticInfoArray(string fieldName, IList<DiagnosticInfo> values);
        void WriteQualifiedName(string fieldName, QualifiedName value);
        void WriteQualifiedNameArray(string fieldName, IList<QualifiedName> values);
        void WriteLocalizedText(string fieldName, LocalizedText value);
        void WriteLocalizedTextArray(string fieldName, IList<LocalizedText> values);
        void WriteVariant(string fieldName, Variant value);
        void WriteVariantArray(string fieldName, IList<Variant> values);
        void WriteDataValue(string fieldName, DataValue value);
        void WriteDataValueArray(string fieldName, IList<DataValue> values);
        void WriteExtensionObject(string fieldName, ExtensionObject value);
        void WriteExtensionObjectArray(string fieldName, IList<ExtensionObject> values);
        /// <summary>
        /// The systemType written here must also be passed to ReadEncodeable, or the fields will
        /// not be read back as the same type.
        /// </summary>
        void WriteEncodeable(string fieldName, IEncodeable value, System.Type systemType);
        void WriteEncodeableArray(string fieldName, Array values, System.Type systemType);
        void WriteEnumerated(string fieldName, Enum value);
        void WriteEnumeratedArray(string fieldName, Array values, System.Type systemType);

        /// <summary>Writes a structure known only at run time inline (without a type id).</summary>
        void WriteGenericEncodeable(string fieldName, GenericEncodeableObject value, GenericStructureDataType dataType);
        /// <summary>
        /// All elements share the one dataType, which gives their field layout.
        /// </summary>
        void WriteGenericEncodeableArray(string fieldName, IList<GenericEncodeableObject> values, GenericStructureDataType dataType);
    }

    /// <summary>
    /// Reads the fields of structures in the order they were written.
    /// </summary>
    public interface IDecoder
    {
        /// <summary>
        /// Ids and types read are resolved against this context, so it should match the one the
        /// encoder used.
        /// </summary>
        MessageContext Context { get; }

        void PushNamespace(string namespaceUri);

        void PopNamespace();

        /// <summary>
        /// Every Read method answers the Write method of the same name. The field names and the
        /// order must match what was written.
        /// </summary>
        bool ReadBoolean(string fieldName);
        bool[] ReadBooleanArray(string fieldName);
        sbyte ReadSByte(string fieldName);
        sbyte[] ReadSByteArray(string fieldName);
        byte ReadByte(string fieldName);
        byte[] ReadByteArray(string fieldName);
        short ReadInt16(string fieldName);
        short[] ReadInt16Array(string fieldName);
        ushort ReadUInt16(string fieldName);
        ushort[] ReadUInt16Array(string fieldName);
        int ReadInt32(string fieldName);
        int[] ReadInt32Array(string fieldName);
        uint ReadUInt32(string fieldName);
        uint[] ReadUInt32Array(string fieldName);
        long ReadInt64(string fieldName);
        long[] ReadInt64Array(string fieldName);
        ulong ReadUInt64(string fieldName);
        ulong[] ReadUInt64Array(string fieldName);
        float ReadFloat(string fieldName);
        float[] ReadFloatArray(string fieldName);
        double ReadDouble(string fieldName);
        double[] ReadDoubleArray(string fieldName);
        string ReadString(string fieldName);
        string[] ReadStringArray(string fieldName);
        DateTime ReadDateTime(string fieldName);
        DateTime[] ReadDateTimeArray(string fieldName);
        Uuid ReadGuid(string fieldName);
        Uuid[] ReadGuidArray(string fieldName);
        byte[] ReadByteString(string fieldName);
        byte[][] ReadByteStringArray(string fieldName);
        XmlElement ReadXmlElement(string fieldName);
        XmlElement[] ReadXmlElementArray(string fieldName);
        NodeId ReadNodeId(string fieldName);
        NodeId[] ReadNodeIdArray(string fieldName);
        ExpandedNodeId ReadExpandedNodeId(string fieldName);
        ExpandedNodeId[] ReadExpandedNodeIdArray(string fieldName);
        StatusCode ReadStatusCode(string fieldName);
        StatusCode[] ReadStatusCodeArray(string fieldName);
        DiagnosticInfo ReadDiagnosticInfo(string fieldName);
        DiagnosticInfo[] ReadDiagnosticInfoArray(string fieldName);
        QualifiedName ReadQualifiedName(string fieldName);
        QualifiedName[] ReadQualifiedNameArray(string fieldName);
        LocalizedText ReadLocalizedText(string fieldName);
        LocalizedText[] ReadLocalizedTextArray(string fieldName);
        Variant ReadVariant(string fieldName);
        Variant[] ReadVariantArray(string fieldName);
        DataValue ReadDataValue(string fieldName);
        DataValue[] ReadDataValueArray(string fieldName);
        ExtensionObject ReadExtensionObject(string fieldName);
        ExtensionObject[] ReadExtensionObjectArray(string fieldName);
        /// <summary>
        /// systemType names the structure type to read, the same one given to WriteEncodeable.
        /// </summary>
        IEncodeable ReadEncodeable(string fieldName, System.Type systemType);
        Array ReadEncodeableArray(string fieldName, System.Type systemType);
        /// <summary>
        /// enumType must be the enum type that was written. The value comes back boxed as Enum.
        /// </summary>
        Enum ReadEnumerated(string fieldName, System.Type enumType);
        Array ReadEnumeratedArray(string fieldName, System.Type enumType);

        /// <summary>Reads a structure known only at run time written inline.</summary>
        GenericEncodeableObject ReadGenericEncodeable(string fieldName, GenericStructureDataType dataType);
        /// <summary>
        /// The GenericStructureDataType passed here must be the one used when writing, since
        /// nothing else describes the fields.
        /// </summary>
        GenericEncodeableObject[] ReadGenericEncodeableArray(string fieldName, GenericStructureDataType dataType);
    }
}
