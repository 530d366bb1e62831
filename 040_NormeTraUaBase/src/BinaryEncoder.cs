using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Writes values in the OPC UA binary encoding (Part 6, 5.2): little endian, strings and
    /// arrays with an Int32 length (-1 for null); the field names are ignored.
    /// </summary>
    public class BinaryEncoder : IEncoder, IDisposable
    {
        /// <summary>
        /// Writes into its own MemoryStream, so CloseAndReturnBuffer can hand the bytes back.
        /// </summary>
        public BinaryEncoder(MessageContext context) : this(new MemoryStream(), context) { }

        public BinaryEncoder(Stream stream, MessageContext context)
        {
            m_stream = stream;
            // No byte order mark is written.
            m_writer = new BinaryWriter(stream, new UTF8Encoding(false));
            // A null context falls back to the current one. The length limits below are read from
            // the context.
            m_context = context ?? MessageContextExtension.CurrentContext;
        }

        public MessageContext Context { get { return m_context; } }

        /// <summary>
        /// Flushes first so the count includes bytes the writer still holds.
        /// </summary>
        public int Position { get { m_writer.Flush(); return (int)m_stream.Position; } }

        /// <summary>Returns the bytes written and closes the encoder.</summary>
        public byte[] CloseAndReturnBuffer()
        {
            m_writer.Flush();
            MemoryStream memory = m_stream as MemoryStream;
            // Null when the stream is not a MemoryStream. ToArray copies every byte written,
            // whatever the current position.
            byte[] buffer = memory != null ? memory.ToArray() : null;
            // Closing the writer also closes the stream, so the encoder cannot be used afterwards.
            m_writer.Close();
            return buffer;
        }

        public void Close() { m_writer.Flush(); m_writer.Close(); }

        public void Dispose() { Close(); }

        /// <summary>
        /// The binary encoding carries no names, so namespaces have nothing to do here.
        /// </summary>
        public void PushNamespace(string namespaceUri) { }

        public void PopNamespace() { }

        #region Scalars
        /// <summary>
        /// A bool is one byte, 1 for true and 0 for false. BinaryWriter writes all numbers below
        /// little endian, with float and double as IEEE 754.
        /// </summary>
        public void WriteBoolean(string fieldName, bool value) { m_writer.Write(value); }
        public void WriteSByte(string fieldName, sbyte value) { m_writer.Write(value); }
        public void WriteByte(string fieldName, byte value) { m_writer.Write(value); }
        public void WriteInt16(string fieldName, short value) { m_writer.Write(value); }
        public void WriteUInt16(string fieldName, ushort value) { m_writer.Write(value); }
        public void WriteInt32(string fieldName, int value) { m_writer.Write(value); }
        public void WriteUInt32(string fieldName, uint value) { m_writer.Write(value); }
        public void WriteInt64(string fieldName, long value) { m_writer.Write(value); }
        public void WriteUInt64(string fieldName, ulong value) { m_writer.Write(value); }
        public void WriteFloat(string fieldName, float value) { m_writer.Write(value); }
        public void WriteDouble(string fieldName, double value) { m_writer.Write(value); }

        public void WriteString(string fieldName, string value)
        {
            // Null is written as length -1. An empty string is length 0 with no bytes, so the two
            // stay distinct.
            if (value == null) { m_writer.Write(-1); return; }
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            // The limit counts UTF-8 bytes, not characters: "é" is 1 character but 2 bytes. A
            // limit of 0 or less means no limit. Nothing is written when it throws.
            if (m_context.MaxStringLength > 0 && bytes.Length > m_context.MaxStringLength) throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "String is longer than {0} bytes.", m_context.MaxStringLength);
            m_writer.Write(bytes.Length);
            // Raw bytes follow an explicit Int32 length. BinaryWriter.Write(string) would prefix a
            // 7-bit encoded length instead.
            m_writer.Write(bytes);
        }

        /// <summary>Writes the 100 ns intervals since 1601-01-01 UTC; earlier times as 0.</summary>
        public void WriteDateTime(string fieldName, DateTime value)
        {
            // MaxValue is written as Int64.MaxValue rather than as its tick count.
            if (value == DateTime.MaxValue) { m_writer.Write(Int64.MaxValue); return; }
            // Unspecified times are taken as UTC; only Local times are converted.
            value = value.Kind == DateTimeKind.Local ? value.ToUniversalTime() : value;
            long ticks = value.Ticks - s_timeBase;
            // For example, 1601-01-01 00:00:01 UTC gives 10,000,000. DateTime.MinValue falls
            // before the base and is written as 0.
            m_writer.Write(ticks < 0 ? 0L : ticks);
        }

        /// <summary>
        /// Guid.ToByteArray writes the first three fields little endian and the last eight bytes in
        /// order.
        /// </summary>
        public void WriteGuid(string fieldName, Uuid value) { m_writer.Write(((Guid)value).ToByteArray()); }

        public void WriteByteString(string fieldName, byte[] value)
        {
            if (value == null) { m_writer.Write(-1); return; }
            // The same limit rule as for strings applies: 0 or less means no limit, and nothing is
            // written when it throws.
            if (m_context.MaxByteStringLength > 0 && value.Length > m_context.MaxByteStringLength) throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "ByteString is longer than {0} bytes.", m_context.MaxByteStringLength);
            m_writer.Write(value.Length);
            m_writer.Write(value);
        }

        public void WriteXmlElement(string fieldName, XmlElement value)
        {
            // The XML text is sent as a ByteString of its UTF-8 bytes. The ByteString limit
            // therefore applies, and null is written as length -1.
            WriteByteString(null, value != null ? Encoding.UTF8.GetBytes(value.OuterXml) : null);
        }

        public void WriteNodeId(string fieldName, NodeId value)
        {
            // A null id is written as the null NodeId; it is never left out.
            WriteNodeId(value ?? NodeId.Null, 0);
        }

        /// <summary>
        /// flags carries the ExpandedNodeId bits (0x80, 0x40) in the same first byte as the
        /// encoding form.
        /// </summary>
        private void WriteNodeId(NodeId value, byte flags)
        {
            ushort ns = value.NamespaceIndex;

            switch (value.IdType)
            {
                case IdType.Numeric:
                {
                    // A null numeric identifier is written as 0.
                    uint id = (uint)(value.Identifier ?? 0u);
                    // Uses the smallest form that fits. The two-byte form covers namespace 0 with
                    // an id up to 255 (id 85 gives 00 55). The four-byte form covers a namespace
                    // up to 255 with an id up to 65535 (ns 2, id 1000 gives 01 02 E8 03).
                    // Otherwise it writes 02, a UInt16 namespace and a UInt32 id.
                    if (ns == 0 && id <= Byte.MaxValue) { m_writer.Write((byte)(0x00 | flags)); m_writer.Write((byte)id); }
                    else if (ns <= Byte.MaxValue && id <= UInt16.MaxValue) { m_writer.Write((byte)(0x01 | flags)); m_writer.Write((byte)ns); m_writer.Write((ushort)id); }
                    else { m_writer.Write((byte)(0x02 | flags)); m_writer.Write(ns); m_writer.Write(id); }
                    break;
                }
                case IdType.String: m_writer.Write((byte)(0x03 | flags)); m_writer.Write(ns); WriteString(null, (string)value.Identifier); break;
                // A null Guid identifier is written as Guid.Empty.
                case IdType.Guid: m_writer.Write((byte)(0x04 | flags)); m_writer.Write(ns); WriteGuid(null, new Uuid((Guid)(value.Identifier ?? Guid.Empty))); break;
                // Every other id type is written as form 0x05 with a ByteString body.
                default: m_writer.Write((byte)(0x05 | flags)); m_writer.Write(ns); WriteByteString(null, (byte[])value.Identifier); break;
            }
        }

        public void WriteExpandedNodeId(string fieldName, ExpandedNodeId value)
        {
            value = value ?? ExpandedNodeId.Null;
            byte flags = 0;
            // The set bits tell the reader which trailing fields follow the NodeId. The URI comes
            // before the server index.
            if (value.NamespaceUri != null) flags |= 0x80;
            if (value.ServerIndex != 0) flags |= 0x40;
            WriteNodeId(value.InnerNodeId, flags);
            if (value.NamespaceUri != null) WriteString(null, value.NamespaceUri);
            if (value.ServerIndex != 0) m_writer.Write(value.ServerIndex);
        }

        public void WriteStatusCode(string fieldName, StatusCode value) { m_writer.Write(value.Code); }

        public void WriteDiagnosticInfo(string fieldName, DiagnosticInfo value)
        {
            // Null is written as a lone 0 mask byte.
            if (value == null) { m_writer.Write((byte)0); return; }

            byte mask = 0;
            // Indexes below 0 mean a field is absent and leave it out of the mask. An
            // InnerStatusCode of 0 is left out too.
            if (value.SymbolicId >= 0) mask |= 0x01;
            if (value.NamespaceUri >= 0) mask |= 0x02;
            if (value.LocalizedText >= 0) mask |= 0x04;
            if (value.Locale >= 0) mask |= 0x08;
            if (value.AdditionalInfo != null) mask |= 0x10;
            if (value.InnerStatusCode != 0) mask |= 0x20;
            if (value.InnerDiagnosticInfo != null) mask |= 0x40;

            // Locale (0x08) is written before LocalizedText (0x04), so the bit order is not the
            // write order.
            m_writer.Write(mask);
            if ((mask & 0x01) != 0) m_writer.Write(value.SymbolicId);
            if ((mask & 0x02) != 0) m_writer.Write(value.NamespaceUri);
            if ((mask & 0x08) != 0) m_writer.Write(value.Locale);
            if ((mask & 0x04) != 0) m_writer.Write(value.LocalizedText);
            if ((mask & 0x10) != 0) WriteString(null, value.AdditionalInfo);
            if ((mask & 0x20) != 0) m_writer.Write(value.InnerStatusCode);
            // Nested infos are written recursively, each with its own mask.
            if ((mask & 0x40) != 0) WriteDiagnosticInfo(null, value.InnerDiagnosticInfo);
        }

        public void WriteQualifiedName(string fieldName, QualifiedName value)
        {
            // A null name is written as QualifiedName.Null: the namespace index, then the name
            // string.
            value = value ?? QualifiedName.Null;
            m_writer.Write(value.NamespaceIndex);
            WriteString(null, value.Name);
        }

        public void WriteLocalizedText(string fieldName, LocalizedText value)
        {
            // A null text and one whose parts are both null each give a lone 0 mask. An empty
            // string still sets its bit.
            byte mask = 0;
            if (value != null && value.Locale != null) mask |= 0x01;
            if (value != null && value.Text != null) mask |= 0x02;
            m_writer.Write(mask);
            if ((mask & 0x01) != 0) WriteString(null, value.Locale);
            if ((mask & 0x02) != 0) WriteString(null, value.Text);
        }

        /// <summary>Writes the encoding mask (type, array and dimension bits) and the value.</summary>
        public void WriteVariant(string fieldName, Variant value)
        {
            object contents = value.Value;

            // A null value is the single byte 0, the Null type with no body.
            if (contents == null) { m_writer.Write((byte)0); return; }

            BuiltInType builtInType = value.TypeInfo.BuiltInType;
            // Enumerations are written as Int32, and WriteScalar converts the enum value.
            if (builtInType == BuiltInType.Enumeration) builtInType = BuiltInType.Int32;

            Matrix matrix = contents as Matrix;

            if (matrix != null)
            {
                // 0xC0 is the array bit 0x80 plus the dimensions bit 0x40. The flattened elements
                // come first, then the dimension count and each length. For example, a 2x3 Int32
                // matrix gives 0xC6, length 6, six Int32s, then 2, 2, 3.
                m_writer.Write((byte)((byte)builtInType | 0xC0));
                WriteArrayElements(matrix.Elements, builtInType);
                m_writer.Write(matrix.Dimensions.Length);
                foreach (int dimension in matrix.Dimensions) m_writer.Write(dimension);
                return;
            }

            // Any rank of 0 or more that is not a Matrix is written as a one-dimensional array, so
            // contents must then be an IList.
            if (value.TypeInfo.ValueRank >= 0)
            {
                m_writer.Write((byte)((byte)builtInType | 0x80));
                // Elements carry no type byte of their own; all of them use builtInType.
                WriteArrayElements((System.Collections.IList)contents, builtInType);
                return;
            }

            m_writer.Write((byte)builtInType);
            WriteScalar(builtInType, contents);
        }

        public void WriteDataValue(string fieldName, DataValue value)
        {
            // Null is written as a lone 0 mask byte, the same as a value with every part absent.
            if (value == null) { m_writer.Write((byte)0); return; }

            byte mask = 0;
            if (!value.WrappedValue.IsNull) mask |= 0x01;
            // A Good status, DateTime.MinValue timestamps and zero picoseconds are left out of the
            // mask.
            if (value.StatusCode != StatusCodes.Good) mask |= 0x02;
            if (value.SourceTimestamp != DateTime.MinValue) mask |= 0x04;
            if (value.ServerTimestamp != DateTime.MinValue) mask |= 0x08;
            if (value.SourcePicoseconds != 0) mask |= 0x10;
            if (value.ServerPicoseconds != 0) mask |= 0x20;

            m_writer.Write(mask);
            if ((mask & 0x01) != 0) WriteVariant(null, value.WrappedValue);
            if ((mask & 0x02) != 0) WriteStatusCode(null, value.StatusCode);
            if ((mask & 0x04) != 0) WriteDateTime(null, value.SourceTimestamp);
            // Each picoseconds field follows its own timestamp, so 0x10 is written before 0x08.
            if ((mask & 0x10) != 0) m_writer.Write(value.SourcePicoseconds);
            if ((mask & 0x08) != 0) WriteDateTime(null, value.ServerTimestamp);
            if ((mask & 0x20) != 0) m_writer.Write(value.ServerPicoseconds);
        }

        /// <summary>
        /// Writes the type (encoding) id, the body kind and the body; an encodeable body is encoded
        /// here under its binary encoding id.
        /// </summary>
        public void WriteExtensionObject(string fieldName, ExtensionObject value)
        {
            // Without a body, only the type id and body kind 0 are written. A null object gets the
            // null NodeId.
            if (value == null || value.Body == null)
            {
                WriteNodeId(null, value != null ? ToLocal(value.TypeId) : NodeId.Null);
                m_writer.Write((byte)0);
                return;
            }

            IEncodeable encodeable = value.Body as IEncodeable;

            if (encodeable != null)
            {
                // The id written is the binary encoding id, not value.TypeId.
                WriteNodeId(null, ToLocal(encodeable.BinaryEncodingId));
                m_writer.Write((byte)1);
                // The body is encoded into a separate buffer so its byte count can precede it as a
                // ByteString length. The same context, and so the same limits, apply.
                BinaryEncoder body = new BinaryEncoder(m_context);
                encodeable.Encode(body);
                WriteByteString(null, body.CloseAndReturnBuffer());
                return;
            }

            WriteNodeId(null, ToLocal(value.TypeId));

            // Kind 1 is for bytes already encoded and kind 2 is for XML. Any other body type
            // throws.
            if (value.Body is byte[]) { m_writer.Write((byte)1); WriteByteString(null, (byte[])value.Body); return; }
            if (value.Body is XmlElement) { m_writer.Write((byte)2); WriteXmlElement(null, (XmlElement)value.Body); return; }

            throw new StatusException(StatusCodes.BadEncodingError, "Cannot encode an extension object body of type {0}.", value.Body.GetType().Name);
        }

        public void WriteEncodeable(string fieldName, IEncodeable value, Type systemType)
        {
            // A null value with a known type is written as a default instance, so every field is
            // still present. With no type, or a type that is not IEncodeable, nothing is written.
            if (value == null && systemType != null) value = Activator.CreateInstance(systemType) as IEncodeable;
            if (value != null) value.Encode(this);
        }

        public void WriteEnumerated(string fieldName, Enum value)
        {
            // Null is written as 0. A value outside the Int32 range makes Convert.ToInt32 throw
            // OverflowException.
            m_writer.Write(value != null ? Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture) : 0);
        }

        /// <summary>
        /// A null value is replaced by a new GenericEncodeableObject of dataType, which is encoded
        /// in its place.
        /// </summary>
        public void WriteGenericEncodeable(string fieldName, GenericEncodeableObject value, GenericStructureDataType dataType)
        {
            (value ?? new GenericEncodeableObject(dataType)).Encode(this);
        }
        #endregion

        #region Arrays
        /// <summary>
        /// This overload serves non-generic collections, which IList&lt;T&gt; does not implement.
        /// For null it writes -1 and returns false, so the caller writes no elements. A limit of 0
        /// or less means no limit. When it throws, not even the length is written.
        /// </summary>
        private bool WriteLength(System.Collections.ICollection values)
        {
            if (values == null) { m_writer.Write(-1); return false; }
            if (m_context.MaxArrayLength > 0 && values.Count > m_context.MaxArrayLength) throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "Array is longer than {0}.", m_context.MaxArrayLength);
            m_writer.Write(values.Count);
            return true;
        }

        /// <summary>
        /// Applies the same rules as WriteLength, for generic lists.
        /// </summary>
        private void WriteList<T>(IList<T> values, Action<T> write)
        {
            if (values == null) { m_writer.Write(-1); return; }
            if (m_context.MaxArrayLength > 0 && values.Count > m_context.MaxArrayLength) throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "Array is longer than {0}.", m_context.MaxArrayLength);
            m_writer.Write(values.Count);
            foreach (T value in values) write(value);
        }

        public void WriteBooleanArray(string fieldName, IList<bool> values) { WriteList(values, v => WriteBoolean(null, v)); }
        public void WriteSByteArray(string fieldName, IList<sbyte> values) { WriteList(values, v => WriteSByte(null, v)); }
        public void WriteByteArray(string fieldName, IList<byte> values) { WriteList(values, v => WriteByte(null, v)); }
        public void WriteInt16Array(string fieldName, IList<short> values) { WriteList(values, v => WriteInt16(null, v)); }
        public void WriteUInt16Array(string fieldName, IList<ushort> values) { WriteList(values, v => WriteUInt16(null, v)); }
        public void WriteInt32Array(string fieldName, IList<int> values) { WriteList(values, v => WriteInt32(null, v)); }
        public void WriteUInt32Array(string fieldName, IList<uint> values) { WriteList(values, v => WriteUInt32(null, v)); }
        public void WriteInt64Array(string fieldName, IList<long> values) { WriteList(values, v => WriteInt64(null, v)); }
        public void WriteUInt64Array(string fieldName, IList<ulong> values) { WriteList(values, v => WriteUInt64(null, v)); }
        public void WriteFloatArray(string fieldName, IList<float> values) { WriteList(values, v => WriteFloat(null, v)); }
        public void WriteDoubleArray(string fieldName, IList<double> values) { WriteList(values, v => WriteDouble(null, v)); }
        public void WriteStringArray(string fieldName, IList<string> values) { WriteList(values, v => WriteString(null, v)); }
        public void WriteDateTimeArray(string fieldName, IList<DateTime> values) { WriteList(values, v => WriteDateTime(null, v)); }
        public void WriteGuidArray(string fieldName, IList<Uuid> values) { WriteList(values, v => WriteGuid(null, v)); }
        public void WriteByteStringArray(string fieldName, IList<byte[]> values) { WriteList(values, v => WriteByteString(null, v)); }
        public void WriteXmlElementArray(string fieldName, IList<XmlElement> values) { WriteList(values, v => WriteXmlElement(null, v)); }
        public void WriteNodeIdArray(string fieldName, IList<NodeId> values) { WriteList(values, v => WriteNodeId(null, v)); }
        public void WriteExpandedNodeIdArray(string fieldName, IList<ExpandedNodeId> values) { WriteList(values, v => WriteExpandedNodeId(null, v)); }
        public void WriteStatusCodeArray(string fieldName, IList<StatusCode> values) { WriteList(values, v => WriteStatusCode(null, v)); }
        public void WriteDiagnosticInfoArray(string fieldName, IList<DiagnosticInfo> values) { WriteList(values, v => WriteDiagnosticInfo(null, v)); }
        public void WriteQualifiedNameArray(string fieldName, IList<QualifiedName> values) { WriteList(values, v => WriteQualifiedName(null, v)); }
        public void WriteLocalizedTextArray(string fieldName, IList<LocalizedText> values) { WriteList(values, v => WriteLocalizedText(null, v)); }
        public void WriteVariantArray(string fieldName, IList<Variant> values) { WriteList(values, v => WriteVariant(null, v)); }
        public void WriteDataValueArray(string fieldName, IList<DataValue> values) { WriteList(values, v => WriteDataValue(null, v)); }
        public void WriteExtensionObjectArray(string fieldName, IList<ExtensionObject> values) { WriteList(values, v => WriteExtensionObject(null, v)); }
        public void WriteGenericEncodeableArray(string fieldName, IList<GenericEncodeableObject> values, GenericStructureDataType dataType) { WriteList(values, v => WriteGenericEncodeable(null, v, dataType)); }

        public void WriteEncodeableArray(string fieldName, Array values, Type systemType)
        {
            // Null elements become default instances of systemType through WriteEncodeable.
            if (!WriteLength(values)) return;
            foreach (object value in values) WriteEncodeable(null, (IEncodeable)value, systemType);
        }

        public void WriteEnumeratedArray(string fieldName, Array values, Type systemType)
        {
            if (!WriteLength(values)) return;
            // Null elements are written as 0. Every element must be an Enum.
            foreach (object value in values) WriteEnumerated(null, (Enum)value);
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Used for Variant arrays and matrices. A null list writes only -1.
        /// </summary>
        private void WriteArrayElements(System.Collections.IList values, BuiltInType builtInType)
        {
            if (!WriteLength(values)) return;
            foreach (object value in values) WriteScalar(builtInType, value);
        }

        private void WriteScalar(BuiltInType builtInType, object value)
        {
            switch (builtInType)
            {
                case BuiltInType.Boolean: WriteBoolean(null, (bool)value); break;
                case BuiltInType.SByte: WriteSByte(null, (sbyte)value); break;
                case BuiltInType.Byte: WriteByte(null, (byte)value); break;
                case BuiltInType.Int16: WriteInt16(null, (short)value); break;
                case BuiltInType.UInt16: WriteUInt16(null, (ushort)value); break;
                // Convert accepts enum values and other integer types, not only a boxed int.
                case BuiltInType.Int32: WriteInt32(null, Convert.ToInt32(value, System.Globalization.CultureInfo.InvariantCulture)); break;
                case BuiltInType.UInt32: WriteUInt32(null, (uint)value); break;
                case BuiltInType.Int64: WriteInt64(null, (long)value); break;
                case BuiltInType.UInt64: WriteUInt64(null, (ulong)value); break;
                case BuiltInType.Float: WriteFloat(null, (float)value); break;
                case BuiltInType.Double: WriteDouble(null, (double)value); break;
                case BuiltInType.String: WriteString(null, (string)value); break;
                case BuiltInType.DateTime: WriteDateTime(null, (DateTime)value); break;
                // Accepts either a Guid or a Uuid.
                case BuiltInType.Guid: WriteGuid(null, value is Guid ? new Uuid((Guid)value) : (Uuid)value); break;
                case BuiltInType.ByteString: WriteByteString(null, (byte[])value); break;
                case BuiltInType.XmlElement: WriteXmlElement(null, (XmlElement)value); break;
                case BuiltInType.NodeId: WriteNodeId(null, (NodeId)value); break;
                case BuiltInType.ExpandedNodeId: WriteExpandedNodeId(null, (ExpandedNodeId)value); break;
                case BuiltInType.StatusCode: WriteStatusCode(null, (StatusCode)value); break;
                case BuiltInType.QualifiedName: WriteQualifiedName(null, (QualifiedName)value); break;
                case BuiltInType.LocalizedText: WriteLocalizedText(null, (LocalizedText)value); break;
                // A bare encodeable is wrapped in an ExtensionObject first.
                case BuiltInType.ExtensionObject: WriteExtensionObject(null, value is IEncodeable ? new ExtensionObject((IEncodeable)value) : (ExtensionObject)value); break;
                case BuiltInType.DataValue: WriteDataValue(null, (DataValue)value); break;
                // A value that is not a Variant is wrapped in a new Variant before writing.
                case BuiltInType.Variant: WriteVariant(null, value is Variant ? (Variant)value : new Variant(value, null)); break;
                case BuiltInType.DiagnosticInfo: WriteDiagnosticInfo(null, (DiagnosticInfo)value); break;
                // Null and the abstract types reach this branch. Enumeration never does, because
                // WriteVariant maps it to Int32 first.
                default: throw new StatusException(StatusCodes.BadEncodingError, "Cannot encode a value of type {0}.", builtInType);
            }
        }

        /// <summary>An id with a namespace URI as a local id of the context's namespace table.</summary>
        private NodeId ToLocal(ExpandedNodeId id)
        {
            // A null id stays null, with no namespace lookup.
            if (NodeId.IsNull(id)) return NodeId.Null;
            // Maps the namespace URI to its index in the context's namespace table.
            NodeId local = id.ToNodeId(m_context.NamespaceUris);
            if (local == null) throw new StatusException(StatusCodes.BadEncodingError, "The namespace of {0} is not in the namespace table.", id);
            return local;
        }

        /// <summary>
        /// Ticks at 1601-01-01 UTC, the zero point of the binary DateTime.
        /// </summary>
        internal static readonly long s_timeBase = new DateTime(1601, 1, 1, 0, 0, 0, DateTimeKind.Utc).Ticks;
        #endregion

        private Stream m_stream;
        private BinaryWriter m_writer;
        private MessageContext m_context;
    }
}
