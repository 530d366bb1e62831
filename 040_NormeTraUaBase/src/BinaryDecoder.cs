using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Reads values written in the OPC UA binary encoding (Part 6, 5.2).
    /// </summary>
    public class BinaryDecoder : IDecoder, IDisposable
    {
        /// <summary>
        /// A null buffer becomes an empty stream, so the first read throws at end of stream.
        /// </summary>
        public BinaryDecoder(byte[] buffer, MessageContext context) : this(new MemoryStream(buffer ?? new byte[0], false), context) { }

        public BinaryDecoder(byte[] buffer, int start, int count, MessageContext context) : this(new MemoryStream(buffer, start, count, false), context) { }

        public BinaryDecoder(Stream stream, MessageContext context)
        {
            m_stream = stream;
            m_reader = new BinaryReader(stream, new UTF8Encoding(false));
            // A null context falls back to MessageContextExtension.CurrentContext.
            m_context = context ?? MessageContextExtension.CurrentContext;
        }

        public MessageContext Context { get { return m_context; } }

        public int Position { get { return (int)m_stream.Position; } }

        /// <summary>
        /// Closing the BinaryReader also closes the underlying stream.
        /// </summary>
        public void Close() { m_reader.Close(); }

        public void Dispose() { Close(); }

        /// <summary>
        /// The binary form carries no namespaces or field names. These calls and every fieldName
        /// are ignored, so fields must be read in exactly the encoded order.
        /// </summary>
        public void PushNamespace(string namespaceUri) { }

        public void PopNamespace() { }

        #region Scalars
        public bool ReadBoolean(string fieldName) { return m_reader.ReadBoolean(); }
        public sbyte ReadSByte(string fieldName) { return m_reader.ReadSByte(); }
        public byte ReadByte(string fieldName) { return m_reader.ReadByte(); }
        public short ReadInt16(string fieldName) { return m_reader.ReadInt16(); }
        public ushort ReadUInt16(string fieldName) { return m_reader.ReadUInt16(); }
        public int ReadInt32(string fieldName) { return m_reader.ReadInt32(); }
        public uint ReadUInt32(string fieldName) { return m_reader.ReadUInt32(); }
        public long ReadInt64(string fieldName) { return m_reader.ReadInt64(); }
        public ulong ReadUInt64(string fieldName) { return m_reader.ReadUInt64(); }
        public float ReadFloat(string fieldName) { return m_reader.ReadSingle(); }
        public double ReadDouble(string fieldName) { return m_reader.ReadDouble(); }

        public string ReadString(string fieldName)
        {
            // Length-prefixed UTF-8. A negative length gives null, not "", and the context's
            // MaxStringLength applies.
            byte[] bytes = ReadBytes(m_context.MaxStringLength);
            return bytes != null ? Encoding.UTF8.GetString(bytes) : null;
        }

        public DateTime ReadDateTime(string fieldName)
        {
            // Ticks are counted from BinaryEncoder.s_timeBase. Zero or less gives MinValue, and a
            // value whose sum would pass MaxValue is clamped to MaxValue instead of overflowing.
            long ticks = m_reader.ReadInt64();
            if (ticks >= DateTime.MaxValue.Ticks - BinaryEncoder.s_timeBase) return DateTime.MaxValue;
            if (ticks <= 0) return DateTime.MinValue;
            return new DateTime(ticks + BinaryEncoder.s_timeBase, DateTimeKind.Utc);
        }

        public Uuid ReadGuid(string fieldName)
        {
            byte[] bytes = m_reader.ReadBytes(16);
            // BinaryReader.ReadBytes returns fewer bytes at end of stream instead of throwing, so
            // a short read is caught here.
            if (bytes.Length < 16) throw new StatusException(StatusCodes.BadDecodingError, "Unexpected end of stream reading a Guid.");
            return new Uuid(new Guid(bytes));
        }

        public byte[] ReadByteString(string fieldName) { return ReadBytes(m_context.MaxByteStringLength); }

        public XmlElement ReadXmlElement(string fieldName)
        {
            byte[] bytes = ReadByteString(null);
            // A null or empty body gives null. Malformed text makes LoadXml throw.
            if (bytes == null || bytes.Length == 0) return null;
            XmlDocument document = new XmlDocument();
            document.LoadXml(Encoding.UTF8.GetString(bytes));
            return document.DocumentElement;
        }

        public NodeId ReadNodeId(string fieldName)
        {
            byte flags;
            return ReadNodeId(out flags);
        }

        private NodeId ReadNodeId(out byte flags)
        {
            byte encoding = m_reader.ReadByte();
            // The top two bits are ExpandedNodeId flags (0x80 namespace URI, 0x40 server index),
            // and the low six bits choose the form. For example, 0x81 gives flags 0x80 and form
            // 0x01.
            flags = (byte)(encoding & 0xC0);

            switch (encoding & 0x3F)
            {
                // Forms 0x00 and 0x01 are compact: a byte id in namespace 0, or a byte namespace
                // and a UInt16 id. The others all give a UInt16 namespace first.
                case 0x00: return new NodeId((uint)m_reader.ReadByte(), 0);
                case 0x01: { byte ns = m_reader.ReadByte(); return new NodeId((uint)m_reader.ReadUInt16(), ns); }
                case 0x02: { ushort ns = m_reader.ReadUInt16(); return new NodeId(m_reader.ReadUInt32(), ns); }
                case 0x03: { ushort ns = m_reader.ReadUInt16(); return new NodeId(ReadString(null), ns); }
                case 0x04: { ushort ns = m_reader.ReadUInt16(); return new NodeId((Guid)ReadGuid(null), ns); }
                case 0x05: { ushort ns = m_reader.ReadUInt16(); return new NodeId(ReadByteString(null), ns); }
            }

            throw new StatusException(StatusCodes.BadDecodingError, "Invalid NodeId encoding byte 0x{0:X2}.", encoding);
        }

        public ExpandedNodeId ReadExpandedNodeId(string fieldName)
        {
            byte flags;
            NodeId nodeId = ReadNodeId(out flags);
            // The namespace URI comes before the server index whatever the bit order, and a
            // missing index is 0.
            string namespaceUri = (flags & 0x80) != 0 ? ReadString(null) : null;
            uint serverIndex = (flags & 0x40) != 0 ? m_reader.ReadUInt32() : 0;
            return new ExpandedNodeId(nodeId, namespaceUri, serverIndex);
        }

        public StatusCode ReadStatusCode(string fieldName) { return new StatusCode(m_reader.ReadUInt32()); }

        public DiagnosticInfo ReadDiagnosticInfo(string fieldName)
        {
            byte mask = m_reader.ReadByte();
            // A zero mask gives null, not an empty DiagnosticInfo.
            if (mask == 0) return null;

            DiagnosticInfo value = new DiagnosticInfo();
            if ((mask & 0x01) != 0) value.SymbolicId = m_reader.ReadInt32();
            if ((mask & 0x02) != 0) value.NamespaceUri = m_reader.ReadInt32();
            // Locale (0x08) is read before LocalizedText (0x04). The wire order does not follow
            // the bit order, so these lines must not be sorted by bit.
            if ((mask & 0x08) != 0) value.Locale = m_reader.ReadInt32();
            if ((mask & 0x04) != 0) value.LocalizedText = m_reader.ReadInt32();
            if ((mask & 0x10) != 0) value.AdditionalInfo = ReadString(null);
            if ((mask & 0x20) != 0) value.InnerStatusCode = m_reader.ReadUInt32();
            if ((mask & 0x40) != 0) value.InnerDiagnosticInfo = ReadDiagnosticInfo(null);
            return value;
        }

        public QualifiedName ReadQualifiedName(string fieldName)
        {
            ushort ns = m_reader.ReadUInt16();
            string name = ReadString(null);
            return new QualifiedName(name, ns);
        }

        public LocalizedText ReadLocalizedText(string fieldName)
        {
            byte mask = m_reader.ReadByte();
            // A zero mask gives a LocalizedText with neither field set.
            LocalizedText value = new LocalizedText();
            if ((mask & 0x01) != 0) value.Locale = ReadString(null);
            if ((mask & 0x02) != 0) value.Text = ReadString(null);
            return value;
        }

        public Variant ReadVariant(string fieldName)
        {
            byte mask = m_reader.ReadByte();
            if (mask == 0) return Variant.Null;

            // The low six bits give the type, 0x80 marks an array, and 0x40 adds dimensions after
            // the elements. For example, 0x86 is a one-dimensional array of type 0x06.
            BuiltInType builtInType = (BuiltInType)(mask & 0x3F);

            if ((mask & 0x80) == 0)
            {
                return new Variant(ReadScalar(builtInType), new TypeInfo(builtInType, ValueRanks.Scalar));
            }

            Array elements = ReadArrayElements(builtInType);

            if ((mask & 0x40) != 0)
            {
                int[] dimensions = ReadInt32Array(null);
                int count = 1;
                // The product of the dimensions must equal the element count; for example, [2, 3]
                // needs 6 elements. An empty dimension list gives 1.
                foreach (int dimension in dimensions) count *= dimension;
                if (elements == null || count != elements.Length) throw new StatusException(StatusCodes.BadDecodingError, "The array dimensions do not match the length of the array.");
                // The value rank is the number of dimensions.
                return new Variant(new Matrix(elements, builtInType, dimensions), new TypeInfo(builtInType, dimensions.Length));
            }

            return new Variant(elements, new TypeInfo(builtInType, ValueRanks.OneDimension));
        }

        public DataValue ReadDataValue(string fieldName)
        {
            byte mask = m_reader.ReadByte();
            DataValue value = new DataValue();
            if ((mask & 0x01) != 0) value.WrappedValue = ReadVariant(null);
            if ((mask & 0x02) != 0) value.StatusCode = ReadStatusCode(null);
            if ((mask & 0x04) != 0) value.SourceTimestamp = ReadDateTime(null);
            // The order is value, status, source time, source picoseconds (0x10), then server time
            // (0x08) and server picoseconds, so the bits are not read in ascending order.
            if ((mask & 0x10) != 0) value.SourcePicoseconds = m_reader.ReadUInt16();
            if ((mask & 0x08) != 0) value.ServerTimestamp = ReadDateTime(null);
            if ((mask & 0x20) != 0) value.ServerPicoseconds = m_reader.ReadUInt16();
            return value;
        }

        /// <summary>
        /// Reads an extension object; a body whose encoding id is registered with the factory is
        /// decoded into its type, else kept as bytes or XML.
        /// </summary>
        public ExtensionObject ReadExtensionObject(string fieldName)
        {
            NodeId typeId = ReadNodeId(null);
            byte encoding = m_reader.ReadByte();
            // Made absolute with the context's namespace table, so the factory lookup does not
            // depend on the sender's namespace indexes.
            ExpandedNodeId absoluteId = ExpandedNodeId.ToExpandedNodeId(typeId, m_context.NamespaceUris);

            // 0 means no body, 2 an XML body and 1 a binary body; any other value fails.
            if (encoding == 0) return new ExtensionObject(absoluteId, null);

            if (encoding == 2) return new ExtensionObject(absoluteId, ReadXmlElement(null));

            if (encoding != 1) throw new StatusException(StatusCodes.BadDecodingError, "Invalid extension object encoding {0}.", encoding);

            byte[] body = ReadByteString(null);
            // The absolute id is tried first, then the raw NodeId. Without a factory or a match,
            // the body stays as bytes.
            Type systemType = m_context.Factory != null ? (m_context.Factory.GetSystemType(absoluteId) ?? m_context.Factory.GetSystemType(typeId)) : null;

            if (systemType != null && body != null)
            {
                IEncodeable encodeable = (IEncodeable)Activator.CreateInstance(systemType);
                // The body is decoded by its own decoder over only its bytes, so a type that reads
                // too little cannot shift the outer stream; the shared context keeps the same
                // limits.
                using (BinaryDecoder decoder = new BinaryDecoder(body, m_context)) encodeable.Decode(decoder);
                return new ExtensionObject(encodeable);
            }

            return new ExtensionObject(absoluteId, body);
        }

        public IEncodeable ReadEncodeable(string fieldName, Type systemType)
        {
            // systemType needs a public parameterless constructor and must implement IEncodeable.
            // It is decoded straight from this stream, with no length prefix.
            IEncodeable value = (IEncodeable)Activator.CreateInstance(systemType);
            value.Decode(this);
            return value;
        }

        public Enum ReadEnumerated(string fieldName, Type enumType)
        {
            // Enum.ToObject accepts Int32 values that the enum does not define.
            return (Enum)Enum.ToObject(enumType, m_reader.ReadInt32());
        }

        public GenericEncodeableObject ReadGenericEncodeable(string fieldName, GenericStructureDataType dataType)
        {
            GenericEncodeableObject value = new GenericEncodeableObject(dataType);
            value.Decode(this);
            return value;
        }
        #endregion

        #region Arrays
        private int ReadLength()
        {
            int length = m_reader.ReadInt32();
            // Any negative length means a null array.
            if (length < 0) return -1;
            // A MaxArrayLength of 0 or less turns the limit off.
            if (m_context.MaxArrayLength > 0 && length > m_context.MaxArrayLength) throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "Array length {0} exceeds the limit {1}.", length, m_context.MaxArrayLength);
            // Every element takes at least one byte, so a count above the bytes left cannot be
            // valid; it is rejected before allocating. This needs a stream that supports Length
            // and Position.
            if (length > m_stream.Length - m_stream.Position) throw new StatusException(StatusCodes.BadDecodingError, "Array length {0} exceeds the data left in the stream.", length);
            return length;
        }

        private T[] ReadList<T>(Func<T> read)
        {
            int length = ReadLength();
            if (length < 0) return null;
            T[] values = new T[length];
            for (int ii = 0; ii < length; ii++) values[ii] = read();
            return values;
        }

        public bool[] ReadBooleanArray(string fieldName) { return ReadList(() => ReadBoolean(null)); }
        public sbyte[] ReadSByteArray(string fieldName) { return ReadList(() => ReadSByte(null)); }
        public byte[] ReadByteArray(string fieldName) { return ReadList(() => ReadByte(null)); }
        public short[] ReadInt16Array(string fieldName) { return ReadList(() => ReadInt16(null)); }
        public ushort[] ReadUInt16Array(string fieldName) { return ReadList(() => ReadUInt16(null)); }
        public int[] ReadInt32Array(string fieldName) { return ReadList(() => ReadInt32(null)); }
        public uint[] ReadUInt32Array(string fieldName) { return ReadList(() => ReadUInt32(null)); }
        public long[] ReadInt64Array(string fieldName) { return ReadList(() => ReadInt64(null)); }
        public ulong[] ReadUInt64Array(string fieldName) { return ReadList(() => ReadUInt64(null)); }
        public float[] ReadFloatArray(string fieldName) { return ReadList(() => ReadFloat(null)); }
        public double[] ReadDoubleArray(string fieldName) { return ReadList(() => ReadDouble(null)); }
        public string[] ReadStringArray(string fieldName) { return ReadList(() => ReadString(null)); }
        public DateTime[] ReadDateTimeArray(string fieldName) { return ReadList(() => ReadDateTime(null)); }
        public Uuid[] ReadGuidArray(string fieldName) { return ReadList(() => ReadGuid(null)); }
        public byte[][] ReadByteStringArray(string fieldName) { return ReadList(() => ReadByteString(null)); }
        public XmlElement[] ReadXmlElementArray(string fieldName) { return ReadList(() => ReadXmlElement(null)); }
        public NodeId[] ReadNodeIdArray(string fieldName) { return ReadList(() => ReadNodeId(null)); }
        public ExpandedNodeId[] ReadExpandedNodeIdArray(string fieldName) { return ReadList(() => ReadExpandedNodeId(null)); }
        public StatusCode[] ReadStatusCodeArray(string fieldName) { return ReadList(() => ReadStatusCode(null)); }
        public DiagnosticInfo[] ReadDiagnosticInfoArray(string fieldName) { return ReadList(() => ReadDiagnosticInfo(null)); }
        public QualifiedName[] ReadQualifiedNameArray(string fieldName) { return ReadList(() => ReadQualifiedName(null)); }
        public LocalizedText[] ReadLocalizedTextArray(string fieldName) { return ReadList(() => ReadLocalizedText(null)); }
        public Variant[] ReadVariantArray(string fieldName) { return ReadList(() => ReadVariant(null)); }
        public DataValue[] ReadDataValueArray(string fieldName) { return ReadList(() => ReadDataValue(null)); }
        public ExtensionObject[] ReadExtensionObjectArray(string fieldName) { return ReadList(() => ReadExtensionObject(null)); }
        public GenericEncodeableObject[] ReadGenericEncodeableArray(string fieldName, GenericStructureDataType dataType) { return ReadList(() => ReadGenericEncodeable(null, dataType)); }

        public Array ReadEncodeableArray(string fieldName, Type systemType)
        {
            int length = ReadLength();
            if (length < 0) return null;
            // Gives an array of the requested element type, not object[].
            Array values = Array.CreateInstance(systemType, length);
            for (int ii = 0; ii < length; ii++) values.SetValue(ReadEncodeable(null, systemType), ii);
            return values;
        }

        public Array ReadEnumeratedArray(string fieldName, Type enumType)
        {
            int length = ReadLength();
            if (length < 0) return null;
            Array values = Array.CreateInstance(enumType, length);
            for (int ii = 0; ii < length; ii++) values.SetValue(ReadEnumerated(null, enumType), ii);
            return values;
        }
        #endregion

        #region Private Methods
        private byte[] ReadBytes(int limit)
        {
            int length = m_reader.ReadInt32();
            if (length < 0) return null;
            // A limit of 0 or less means none. Checking against the bytes left rejects a corrupt
            // length before allocating, so ReadBytes then returns exactly length bytes.
            if (limit > 0 && length > limit) throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "Length {0} exceeds the limit {1}.", length, limit);
            if (length > m_stream.Length - m_stream.Position) throw new StatusException(StatusCodes.BadDecodingError, "Length {0} exceeds the data left in the stream.", length);
            return m_reader.ReadBytes(length);
        }

        private Array ReadArrayElements(BuiltInType builtInType)
        {
            int length = ReadLength();
            if (length < 0) return null;
            Array values = TypeUtils.CreateArray(builtInType, length);
            // Each element is read as a scalar of the single type named in the Variant mask.
            for (int ii = 0; ii < length; ii++) values.SetValue(ReadScalar(builtInType), ii);
            return values;
        }

        private object ReadScalar(BuiltInType builtInType)
        {
            switch (builtInType)
            {
                case BuiltInType.Boolean: return ReadBoolean(null);
                case BuiltInType.SByte: return ReadSByte(null);
                case BuiltInType.Byte: return ReadByte(null);
                case BuiltInType.Int16: return ReadInt16(null);
                case BuiltInType.UInt16: return ReadUInt16(null);
                case BuiltInType.Int32: return ReadInt32(null);
                case BuiltInType.UInt32: return ReadUInt32(null);
                case BuiltInType.Int64: return ReadInt64(null);
                case BuiltInType.UInt64: return ReadUInt64(null);
                case BuiltInType.Float: return ReadFloat(null);
                case BuiltInType.Double: return ReadDouble(null);
                case BuiltInType.String: return ReadString(null);
                case BuiltInType.DateTime: return ReadDateTime(null);
                case BuiltInType.Guid: return ReadGuid(null);
                case BuiltInType.ByteString: return ReadByteString(null);
                case BuiltInType.XmlElement: return ReadXmlElement(null);
                case BuiltInType.NodeId: return ReadNodeId(null);
                case BuiltInType.ExpandedNodeId: return ReadExpandedNodeId(null);
                case BuiltInType.StatusCode: return ReadStatusCode(null);
                case BuiltInType.QualifiedName: return ReadQualifiedName(null);
                case BuiltInType.LocalizedText: return ReadLocalizedText(null);
                case BuiltInType.ExtensionObject: return ReadExtensionObject(null);
                case BuiltInType.DataValue: return ReadDataValue(null);
                case BuiltInType.Variant: return ReadVariant(null);
                case BuiltInType.DiagnosticInfo: return ReadDiagnosticInfo(null);
            }

            // Any type value without a case above fails decoding, including ones inside arrays.
            throw new StatusException(StatusCodes.BadDecodingError, "Invalid built-in type {0} in a Variant.", (int)builtInType);
        }
        #endregion

        private Stream m_stream;
        private BinaryReader m_reader;
        private MessageContext m_context;
    }
}
