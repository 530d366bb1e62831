using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Writes values in the OPC UA XML encoding (Part 6, 5.3): an element per field, arrays as a
    /// list of elements named after their type, variants as their type's element.
    /// </summary>
    public class XmlEncoder : IEncoder, IDisposable
    {
        /// <summary>An encoder that writes top-level elements (e.g. the contents of a variant).</summary>
        public XmlEncoder(MessageContext context) : this(null, context) { }

        /// <summary>An encoder that writes the fields inside a root element of the given name.</summary>
        public XmlEncoder(XmlQualifiedName root, MessageContext context)
        {
            // A null context falls back to the current context.
            m_context = context ?? MessageContextExtension.CurrentContext;
            m_document = new XmlDocument();
            m_hasRoot = root != null;
            // Without a root name, a placeholder "Root" element holds the top-level elements, and
            // Close returns only its inner XML, so the placeholder never appears in the output.
            m_root = m_document.CreateElement(m_hasRoot ? root.Name : "Root", m_hasRoot ? root.Namespace : Namespaces.OpcUaXsd);
            m_document.AppendChild(m_root);
            m_current = m_root;
            m_namespaces.Push(m_hasRoot ? root.Namespace : Namespaces.OpcUaXsd);
        }

        public MessageContext Context { get { return m_context; } }

        /// <summary>Returns the XML written: the root element, or the top-level elements.</summary>
        public string Close()
        {
            // Close only serializes, so it can be called more than once and writing may continue
            // afterwards.
            return m_hasRoot ? m_root.OuterXml : m_root.InnerXml;
        }

        public void Dispose() { }

        public void PushNamespace(string namespaceUri) { m_namespaces.Push(namespaceUri); }

        /// <summary>
        /// The bottom entry pushed by the constructor is never popped, so AddElement can always
        /// Peek a namespace. An unbalanced extra pop is ignored rather than throwing.
        /// </summary>
        public void PopNamespace() { if (m_namespaces.Count > 1) m_namespaces.Pop(); }

        #region Scalars
        public void WriteBoolean(string fieldName, bool value) { WriteText(fieldName, XmlConvert.ToString(value)); }
        public void WriteSByte(string fieldName, sbyte value) { WriteText(fieldName, XmlConvert.ToString(value)); }
        public void WriteByte(string fieldName, byte value) { WriteText(fieldName, XmlConvert.ToString(value)); }
        public void WriteInt16(string fieldName, short value) { WriteText(fieldName, XmlConvert.ToString(value)); }
        public void WriteUInt16(string fieldName, ushort value) { WriteText(fieldName, XmlConvert.ToString(value)); }
        public void WriteInt32(string fieldName, int value) { WriteText(fieldName, XmlConvert.ToString(value)); }
        public void WriteUInt32(string fieldName, uint value) { WriteText(fieldName, XmlConvert.ToString(value)); }
        public void WriteInt64(string fieldName, long value) { WriteText(fieldName, XmlConvert.ToString(value)); }
        public void WriteUInt64(string fieldName, ulong value) { WriteText(fieldName, XmlConvert.ToString(value)); }
        public void WriteFloat(string fieldName, float value) { WriteText(fieldName, XmlConvert.ToString(value)); }
        public void WriteDouble(string fieldName, double value) { WriteText(fieldName, XmlConvert.ToString(value)); }
        public void WriteString(string fieldName, string value) { if (value != null) WriteText(fieldName, value); }
        /// <summary>
        /// Written in UTC serialization mode.
        /// </summary>
        public void WriteDateTime(string fieldName, DateTime value) { WriteText(fieldName, XmlConvert.ToString(value, XmlDateTimeSerializationMode.Utc)); }
        /// <summary>
        /// The Guid is written as a child String element, not as the field's own text.
        /// </summary>
        public void WriteGuid(string fieldName, Uuid value) { Write(fieldName, e => AddText(e, "String", value.ToString())); }
        public void WriteByteString(string fieldName, byte[] value) { if (value != null) WriteText(fieldName, Convert.ToBase64String(value)); }

        public void WriteXmlElement(string fieldName, XmlElement value)
        {
            if (value != null) Write(fieldName, e => e.AppendChild(m_document.ImportNode(value, true)));
        }

        public void WriteNodeId(string fieldName, NodeId value)
        {
            if (value != null) Write(fieldName, e => AddText(e, "Identifier", value.ToString()));
        }

        public void WriteExpandedNodeId(string fieldName, ExpandedNodeId value)
        {
            if (value != null) Write(fieldName, e => AddText(e, "Identifier", value.ToString()));
        }

        public void WriteStatusCode(string fieldName, StatusCode value)
        {
            Write(fieldName, e => AddText(e, "Code", XmlConvert.ToString(value.Code)));
        }

        public void WriteDiagnosticInfo(string fieldName, DiagnosticInfo value)
        {
            if (value == null) return;

            Write(fieldName, e =>
            {
                // A negative index means the field is absent and is left out. Zero is a valid
                // index and is written.
                if (value.SymbolicId >= 0) AddText(e, "SymbolicId", XmlConvert.ToString(value.SymbolicId));
                if (value.NamespaceUri >= 0) AddText(e, "NamespaceUri", XmlConvert.ToString(value.NamespaceUri));
                if (value.Locale >= 0) AddText(e, "Locale", XmlConvert.ToString(value.Locale));
                if (value.LocalizedText >= 0) AddText(e, "LocalizedText", XmlConvert.ToString(value.LocalizedText));
                if (value.AdditionalInfo != null) AddText(e, "AdditionalInfo", value.AdditionalInfo);
                // The nested writers add to m_current, which is this DiagnosticInfo element
                // because Write pushed it before calling the lambda.
                if (value.InnerStatusCode != 0) WriteStatusCode("InnerStatusCode", value.InnerStatusCode);
                if (value.InnerDiagnosticInfo != null) WriteDiagnosticInfo("InnerDiagnosticInfo", value.InnerDiagnosticInfo);
            });
        }

        public void WriteQualifiedName(string fieldName, QualifiedName value)
        {
            if (value == null) return;

            Write(fieldName, e =>
            {
                // NamespaceIndex is always written, even when it is 0. Name is left out when null.
                AddText(e, "NamespaceIndex", XmlConvert.ToString(value.NamespaceIndex));
                if (value.Name != null) AddText(e, "Name", value.Name);
            });
        }

        public void WriteLocalizedText(string fieldName, LocalizedText value)
        {
            if (value == null) return;

            Write(fieldName, e =>
            {
                if (value.Locale != null) AddText(e, "Locale", value.Locale);
                if (value.Text != null) AddText(e, "Text", value.Text);
            });
        }

        /// <summary>Writes a variant as the element of its type inside a Value element.</summary>
        public void WriteVariant(string fieldName, Variant value)
        {
            Write(fieldName, e =>
            {
                XmlElement element = AddElement(e, "Value");
                // Value becomes current, so the type element is written inside it.
                Push(element);
                WriteVariantContents(value.Value, value.TypeInfo);
                Pop();
            });
        }

        /// <summary>Writes the element of the value's type: e.g. Int32, ListOfInt32 or Matrix.</summary>
        public void WriteVariantContents(object value, TypeInfo typeInfo)
        {
            // A null value, a missing TypeInfo or the Null type writes nothing, so the enclosing
            // Value element stays empty.
            if (value == null || typeInfo == null || typeInfo.BuiltInType == BuiltInType.Null) return;

            // An enumeration is written as Int32. WriteScalar converts with Convert.ToInt32, so a
            // boxed enum value is accepted there.
            BuiltInType builtInType = typeInfo.BuiltInType == BuiltInType.Enumeration ? BuiltInType.Int32 : typeInfo.BuiltInType;
            Matrix matrix = value as Matrix;

            // Type elements belong to the OPC UA XSD namespace whatever namespace the caller has
            // pushed. This is balanced by the PopNamespace below.
            PushNamespace(Namespaces.OpcUaXsd);

            // Matrix is tested before ValueRank, so a Matrix value is always written as a Matrix
            // element whatever its rank says.
            if (matrix != null)
            {
                XmlElement element = AddElement(m_current, "Matrix");
                Push(element);
                WriteInt32Array("Dimensions", matrix.Dimensions);
                Write("Elements", e => WriteElements(e, matrix.Elements, builtInType));
                Pop();
            }
            else if (typeInfo.ValueRank >= 0)
            {
                // The value must implement IList here. For example, an Int32 array becomes
                // ListOfInt32 with one Int32 child per item.
                Write("ListOf" + builtInType, e => WriteElements(e, (IList)value, builtInType));
            }
            else
            {
                // A scalar becomes the element named after its type, e.g. Double holding the
                // number.
                WriteScalar(builtInType.ToString(), builtInType, value);
            }

            PopNamespace();
        }

        public void WriteDataValue(string fieldName, DataValue value)
        {
            if (value == null) return;

            Write(fieldName, e =>
            {
                // Default parts are left out: a null value, Good status, DateTime.MinValue
                // timestamps and zero picoseconds.
                if (!value.WrappedValue.IsNull) WriteVariant("Value", value.WrappedValue);
                if (value.StatusCode != StatusCodes.Good) WriteStatusCode("StatusCode", value.StatusCode);
                if (value.SourceTimestamp != DateTime.MinValue) WriteDateTime("SourceTimestamp", value.SourceTimestamp);
                if (value.SourcePicoseconds != 0) WriteUInt16("SourcePicoseconds", value.SourcePicoseconds);
                if (value.ServerTimestamp != DateTime.MinValue) WriteDateTime("ServerTimestamp", value.ServerTimestamp);
                if (value.ServerPicoseconds != 0) WriteUInt16("ServerPicoseconds", value.ServerPicoseconds);
            });
        }

        /// <summary>
        /// Writes the type (XML encoding) id and the body; an encodeable body is written as the
        /// element of its type.
        /// </summary>
        public void WriteExtensionObject(string fieldName, ExtensionObject value)
        {
            if (value == null) return;

            Write(fieldName, e =>
            {
                IEncodeable encodeable = value.Body as IEncodeable;
                // For an encodeable body, its XML encoding id is written as TypeId in place of
                // value.TypeId.
                WriteExpandedNodeId("TypeId", encodeable != null ? encodeable.XmlEncodingId : value.TypeId);

                // With no body only TypeId is written, and no Body element appears.
                if (value.Body == null) return;

                Write("Body", body =>
                {
                    if (encodeable != null)
                    {
                        GenericEncodeableObject generic = encodeable as GenericEncodeableObject;
                        // A generic structure uses its type definition name when one is set.
                        // Otherwise the factory's XML name for the CLR type is used.
                        XmlQualifiedName name = generic != null && generic.TypeDefinition != null && generic.TypeDefinition.Name != null ? generic.TypeDefinition.Name : EncodeableFactory.GetXmlName(encodeable.GetType());
                        XmlElement element = m_document.CreateElement(name.Name, name.Namespace);
                        body.AppendChild(element);
                        Push(element);
                        // The encodeable writes its fields into the pushed type element, using the
                        // namespace on top of the stack.
                        encodeable.Encode(this);
                        Pop();
                    }
                    else if (value.Body is XmlElement)
                    {
                        body.AppendChild(m_document.ImportNode((XmlElement)value.Body, true));
                    }
                    else if (value.Body is byte[])
                    {
                        AddText(body, "ByteString", Convert.ToBase64String((byte[])value.Body));
                    }
                    else
                    {
                        // By this point TypeId and an empty Body element have already been
                        // appended to the document.
                        throw new StatusException(StatusCodes.BadEncodingError, "Cannot encode an extension object body of type {0}.", value.Body.GetType().Name);
                    }
                });
            });
        }

        public void WriteEncodeable(string fieldName, IEncodeable value, Type systemType)
        {
            // A null value with a known type is replaced by a default instance, so the element
            // still appears. Null with no type writes nothing.
            if (value == null && systemType != null) value = Activator.CreateInstance(systemType) as IEncodeable;
            if (value == null) return;
            Write(fieldName, e => value.Encode(this));
        }

        /// <summary>Writes an enumeration value as "Name_Value".</summary>
        public void WriteEnumerated(string fieldName, Enum value)
        {
            if (value == null) return;
            // For example, a member Red with value 2 is written as "Red_2". Convert.ToInt32 throws
            // OverflowException for underlying values outside the Int32 range.
            WriteText(fieldName, value.ToString() + "_" + Convert.ToInt32(value, CultureInfo.InvariantCulture).ToString(CultureInfo.InvariantCulture));
        }

        public void WriteGenericEncodeable(string fieldName, GenericEncodeableObject value, GenericStructureDataType dataType)
        {
            // A null structure is replaced by an empty one of dataType, so the element is always
            // written.
            GenericEncodeableObject structure = value ?? new GenericEncodeableObject(dataType);
            Write(fieldName, e => structure.Encode(this));
        }
        #endregion

        #region Arrays
        private void WriteList<T>(string fieldName, IList<T> values, string elementName, Action<string, T> write)
        {
            if (values == null) return;

            Write(fieldName, e =>
            {
                // Items are written in the OPC UA XSD namespace, while the list element itself
                // takes the caller's namespace.
                PushNamespace(Namespaces.OpcUaXsd);
                foreach (T value in values) write(elementName, value);
                PopNamespace();
            });
        }

        public void WriteBooleanArray(string fieldName, IList<bool> values) { WriteList(fieldName, values, "Boolean", WriteBoolean); }
        public void WriteSByteArray(string fieldName, IList<sbyte> values) { WriteList(fieldName, values, "SByte", WriteSByte); }
        public void WriteByteArray(string fieldName, IList<byte> values) { WriteList(fieldName, values, "Byte", WriteByte); }
        public void WriteInt16Array(string fieldName, IList<short> values) { WriteList(fieldName, values, "Int16", WriteInt16); }
        public void WriteUInt16Array(string fieldName, IList<ushort> values) { WriteList(fieldName, values, "UInt16", WriteUInt16); }
        public void WriteInt32Array(string fieldName, IList<int> values) { WriteList(fieldName, values, "Int32", WriteInt32); }
        public void WriteUInt32Array(string fieldName, IList<uint> values) { WriteList(fieldName, values, "UInt32", WriteUInt32); }
        public void WriteInt64Array(string fieldName, IList<long> values) { WriteList(fieldName, values, "Int64", WriteInt64); }
        public void WriteUInt64Array(string fieldName, IList<ulong> values) { WriteList(fieldName, values, "UInt64", WriteUInt64); }
        public void WriteFloatArray(string fieldName, IList<float> values) { WriteList(fieldName, values, "Float", WriteFloat); }
        public void WriteDoubleArray(string fieldName, IList<double> values) { WriteList(fieldName, values, "Double", WriteDouble); }
        /// <summary>
        /// A null string in a list still becomes an empty element, so the element count matches the
        /// list count. WriteString, by contrast, writes nothing for null.
        /// </summary>
        public void WriteStringArray(string fieldName, IList<string> values) { WriteList(fieldName, values, "String", (n, v) => WriteText(n, v ?? String.Empty)); }
        public void WriteDateTimeArray(string fieldName, IList<DateTime> values) { WriteList(fieldName, values, "DateTime", WriteDateTime); }
        public void WriteGuidArray(string fieldName, IList<Uuid> values) { WriteList(fieldName, values, "Guid", WriteGuid); }
        public void WriteByteStringArray(string fieldName, IList<byte[]> values) { WriteList(fieldName, values, "ByteString", (n, v) => WriteText(n, v != null ? Convert.ToBase64String(v) : String.Empty)); }
        public void WriteXmlElementArray(string fieldName, IList<XmlElement> values) { WriteList(fieldName, values, "XmlElement", (n, v) => Write(n, e => { if (v != null) e.AppendChild(m_document.ImportNode(v, true)); })); }
        public void WriteNodeIdArray(string fieldName, IList<NodeId> values) { WriteList(fieldName, values, "NodeId", (n, v) => WriteNodeId(n, v ?? NodeId.Null)); }
        public void WriteExpandedNodeIdArray(string fieldName, IList<ExpandedNodeId> values) { WriteList(fieldName, values, "ExpandedNodeId", (n, v) => WriteExpandedNodeId(n, v ?? ExpandedNodeId.Null)); }
        public void WriteStatusCodeArray(string fieldName, IList<StatusCode> values) { WriteList(fieldName, values, "StatusCode", WriteStatusCode); }
        public void WriteDiagnosticInfoArray(string fieldName, IList<DiagnosticInfo> values) { WriteList(fieldName, values, "DiagnosticInfo", (n, v) => WriteDiagnosticInfo(n, v ?? new DiagnosticInfo())); }
        public void WriteQualifiedNameArray(string fieldName, IList<QualifiedName> values) { WriteList(fieldName, values, "QualifiedName", (n, v) => WriteQualifiedName(n, v ?? QualifiedName.Null)); }
        public void WriteLocalizedTextArray(string fieldName, IList<LocalizedText> values) { WriteList(fieldName, values, "LocalizedText", (n, v) => WriteLocalizedText(n, v ?? LocalizedText.Null)); }
        public void WriteVariantArray(string fieldName, IList<Variant> values) { WriteList(fieldName, values, "Variant", WriteVariant); }
        public void WriteDataValueArray(string fieldName, IList<DataValue> values) { WriteList(fieldName, values, "DataValue", (n, v) => WriteDataValue(n, v ?? new DataValue())); }
        public void WriteExtensionObjectArray(string fieldName, IList<ExtensionObject> values) { WriteList(fieldName, values, "ExtensionObject", (n, v) => WriteExtensionObject(n, v ?? new ExtensionObject())); }

        public void WriteGenericEncodeableArray(string fieldName, IList<GenericEncodeableObject> values, GenericStructureDataType dataType)
        {
            if (values == null) return;
            // The item element takes the data type's name, falling back to ExtensionObject when it
            // has none.
            string elementName = dataType.Name != null ? dataType.Name.Name : "ExtensionObject";
            Write(fieldName, e => { foreach (GenericEncodeableObject value in values) WriteGenericEncodeable(elementName, value, dataType); });
        }

        public void WriteEncodeableArray(string fieldName, Array values, Type systemType)
        {
            if (values == null) return;
            string elementName = EncodeableFactory.GetXmlName(systemType).Name;
            // Null entries become default instances through WriteEncodeable. Entries that are not
            // IEncodeable throw InvalidCastException.
            Write(fieldName, e => { foreach (object value in values) WriteEncodeable(elementName, (IEncodeable)value, systemType); });
        }

        public void WriteEnumeratedArray(string fieldName, Array values, Type systemType)
        {
            if (values == null) return;
            // Each item is named after the CLR enum type and takes the namespace on top of the
            // stack.
            Write(fieldName, e => { foreach (object value in values) WriteEnumerated(systemType.Name, (Enum)value); });
        }
        #endregion

        #region Private Methods
        private void WriteElements(XmlElement parent, IList values, BuiltInType builtInType)
        {
            // Writes into m_current, which the caller's Write has set to the list element.
            PushNamespace(Namespaces.OpcUaXsd);
            foreach (object value in values) WriteScalar(builtInType.ToString(), builtInType, value);
            PopNamespace();
        }

        private void WriteScalar(string name, BuiltInType builtInType, object value)
        {
            switch (builtInType)
            {
                case BuiltInType.Boolean: WriteBoolean(name, (bool)value); break;
                case BuiltInType.SByte: WriteSByte(name, (sbyte)value); break;
                case BuiltInType.Byte: WriteByte(name, (byte)value); break;
                case BuiltInType.Int16: WriteInt16(name, (short)value); break;
                case BuiltInType.UInt16: WriteUInt16(name, (ushort)value); break;
                // Int32 goes through Convert so enum values and other convertible numbers are
                // accepted. The other cases unbox and need the exact boxed type.
                case BuiltInType.Int32: WriteInt32(name, Convert.ToInt32(value, CultureInfo.InvariantCulture)); break;
                case BuiltInType.UInt32: WriteUInt32(name, (uint)value); break;
                case BuiltInType.Int64: WriteInt64(name, (long)value); break;
                case BuiltInType.UInt64: WriteUInt64(name, (ulong)value); break;
                case BuiltInType.Float: WriteFloat(name, (float)value); break;
                case BuiltInType.Double: WriteDouble(name, (double)value); break;
                case BuiltInType.String: WriteText(name, (string)value ?? String.Empty); break;
                case BuiltInType.DateTime: WriteDateTime(name, (DateTime)value); break;
                // Accepts either System.Guid or Uuid.
                case BuiltInType.Guid: WriteGuid(name, value is Guid ? new Uuid((Guid)value) : (Uuid)value); break;
                case BuiltInType.ByteString: WriteText(name, value != null ? Convert.ToBase64String((byte[])value) : String.Empty); break;
                case BuiltInType.XmlElement: Write(name, e => { if (value != null) e.AppendChild(m_document.ImportNode((XmlElement)value, true)); }); break;
                case BuiltInType.NodeId: WriteNodeId(name, (NodeId)value ?? NodeId.Null); break;
                case BuiltInType.ExpandedNodeId: WriteExpandedNodeId(name, (ExpandedNodeId)value ?? ExpandedNodeId.Null); break;
                case BuiltInType.StatusCode: WriteStatusCode(name, (StatusCode)value); break;
                case BuiltInType.QualifiedName: WriteQualifiedName(name, (QualifiedName)value ?? QualifiedName.Null); break;
                case BuiltInType.LocalizedText: WriteLocalizedText(name, (LocalizedText)value ?? LocalizedText.Null); break;
                // A bare encodeable is wrapped in an ExtensionObject, and null becomes an empty
                // one.
                case BuiltInType.ExtensionObject: WriteExtensionObject(name, value is IEncodeable ? new ExtensionObject((IEncodeable)value) : (ExtensionObject)value ?? new ExtensionObject()); break;
                case BuiltInType.DataValue: WriteDataValue(name, (DataValue)value ?? new DataValue()); break;
                case BuiltInType.Variant: WriteVariant(name, value is Variant ? (Variant)value : new Variant(value, null)); break;
                case BuiltInType.DiagnosticInfo: WriteDiagnosticInfo(name, (DiagnosticInfo)value ?? new DiagnosticInfo()); break;
                default: throw new StatusException(StatusCodes.BadEncodingError, "Cannot encode a value of type {0}.", builtInType);
            }
        }

        private void WriteText(string fieldName, string text)
        {
            XmlElement element = AddElement(m_current, fieldName);
            // Setting InnerText escapes markup characters in the text.
            element.InnerText = text;
        }

        private void Write(string fieldName, Action<XmlElement> fill)
        {
            // The element takes the namespace on top of the stack. Push makes nested writes land
            // inside it, and Pop restores the previous parent.
            XmlElement element = AddElement(m_current, fieldName);
            Push(element);
            fill(element);
            Pop();
        }

        private XmlElement AddElement(XmlElement parent, string name)
        {
            XmlElement element = m_document.CreateElement(name, m_namespaces.Peek());
            parent.AppendChild(element);
            return element;
        }

        private void AddText(XmlElement parent, string name, string text)
        {
            // Unlike AddElement, this always uses the OPC UA XSD namespace, independent of the
            // stack.
            XmlElement element = m_document.CreateElement(name, Namespaces.OpcUaXsd);
            element.InnerText = text;
            parent.AppendChild(element);
        }

        /// <summary>
        /// Each Push must be matched by one Pop, or later elements attach to the wrong parent.
        /// </summary>
        private void Push(XmlElement element) { m_parents.Push(m_current); m_current = element; }

        private void Pop() { m_current = m_parents.Pop(); }
        #endregion

        private MessageContext m_context;
        private XmlDocument m_document;
        private XmlElement m_root;
        private XmlElement m_current;
        private bool m_hasRoot;
        private Stack<XmlElement> m_parents = new Stack<XmlElement>();
        private Stack<string> m_namespaces = new Stack<string>();
    }
}
