using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Reads values written in the OPC UA XML encoding (Part 6, 5.3). Fields are found by their
    /// element names in the order they were written; a missing field reads as its default.
    /// </summary>
    public class XmlDecoder : IDecoder, IDisposable
    {
        /// <summary>A decoder over the children of the element (or, for variant contents, the element).</summary>
        public XmlDecoder(XmlElement element, MessageContext context)
        {
            // When no context is given, the current one is used.
            m_context = context ?? MessageContextExtension.CurrentContext;
            m_element = element;
            // The cursor starts before the first child of the element.
            m_current = new Cursor(element);
        }

        public MessageContext Context { get { return m_context; } }

        /// <summary>
        /// Nothing is held open, so closing and disposing do nothing.
        /// </summary>
        public void Close() { }

        public void Dispose() { }

        /// <summary>
        /// Namespaces are not tracked, and fields are matched by local name only.
        /// </summary>
        public void PushNamespace(string namespaceUri) { }

        public void PopNamespace() { }

        #region Scalars
        /// <summary>
        /// A missing field reads as false. A field that is present but empty or malformed makes
        /// XmlConvert throw, and the same holds for the numeric readers below.
        /// </summary>
        public bool ReadBoolean(string fieldName) { string t = ReadText(fieldName); return t != null && XmlConvert.ToBoolean(t); }
        public sbyte ReadSByte(string fieldName) { string t = ReadText(fieldName); return t != null ? XmlConvert.ToSByte(t) : (sbyte)0; }
        public byte ReadByte(string fieldName) { string t = ReadText(fieldName); return t != null ? XmlConvert.ToByte(t) : (byte)0; }
        public short ReadInt16(string fieldName) { string t = ReadText(fieldName); return t != null ? XmlConvert.ToInt16(t) : (short)0; }
        public ushort ReadUInt16(string fieldName) { string t = ReadText(fieldName); return t != null ? XmlConvert.ToUInt16(t) : (ushort)0; }
        public int ReadInt32(string fieldName) { string t = ReadText(fieldName); return t != null ? XmlConvert.ToInt32(t) : 0; }
        public uint ReadUInt32(string fieldName) { string t = ReadText(fieldName); return t != null ? XmlConvert.ToUInt32(t) : 0u; }
        public long ReadInt64(string fieldName) { string t = ReadText(fieldName); return t != null ? XmlConvert.ToInt64(t) : 0L; }
        public ulong ReadUInt64(string fieldName) { string t = ReadText(fieldName); return t != null ? XmlConvert.ToUInt64(t) : 0UL; }
        /// <summary>
        /// XmlConvert also accepts INF, -INF and NaN.
        /// </summary>
        public float ReadFloat(string fieldName) { string t = ReadText(fieldName); return t != null ? XmlConvert.ToSingle(t) : 0f; }
        public double ReadDouble(string fieldName) { string t = ReadText(fieldName); return t != null ? XmlConvert.ToDouble(t) : 0d; }
        /// <summary>
        /// A missing field gives null, and an empty element gives an empty string.
        /// </summary>
        public string ReadString(string fieldName) { return ReadText(fieldName); }
        /// <summary>
        /// A missing field gives DateTime.MinValue, and a present value is converted to UTC.
        /// </summary>
        public DateTime ReadDateTime(string fieldName) { string t = ReadText(fieldName); return t != null ? XmlConvert.ToDateTime(t, XmlDateTimeSerializationMode.Utc) : DateTime.MinValue; }

        public Uuid ReadGuid(string fieldName)
        {
            XmlElement element = Next(fieldName);
            if (element == null) return Uuid.Empty;
            // Accepts the value either in a String child, as Uuid is serialized, or as the
            // element's own text.
            XmlElement text = Child(element, "String");
            return new Uuid((text ?? element).InnerText.Trim());
        }

        /// <summary>
        /// A missing field gives null, and an empty element gives a zero-length array.
        /// </summary>
        public byte[] ReadByteString(string fieldName) { string t = ReadText(fieldName); return t != null ? Convert.FromBase64String(t) : null; }

        public XmlElement ReadXmlElement(string fieldName)
        {
            XmlElement element = Next(fieldName);
            if (element == null) return null;
            // The first child element is the value. Text and comment nodes are skipped.
            foreach (XmlNode node in element.ChildNodes) if (node is XmlElement) return (XmlElement)node;
            return null;
        }

        public NodeId ReadNodeId(string fieldName)
        {
            XmlElement element = Next(fieldName);
            if (element == null) return NodeId.Null;
            XmlElement identifier = Child(element, "Identifier");
            return NodeId.Parse(identifier != null ? identifier.InnerText.Trim() : null);
        }

        public ExpandedNodeId ReadExpandedNodeId(string fieldName)
        {
            XmlElement element = Next(fieldName);
            if (element == null) return ExpandedNodeId.Null;
            XmlElement identifier = Child(element, "Identifier");
            return ExpandedNodeId.Parse(identifier != null ? identifier.InnerText.Trim() : null);
        }

        public StatusCode ReadStatusCode(string fieldName)
        {
            XmlElement element = Next(fieldName);
            // Both a missing field and a missing Code read as Good.
            if (element == null) return StatusCodes.Good;
            XmlElement code = Child(element, "Code");
            return code != null ? new StatusCode(XmlConvert.ToUInt32(code.InnerText.Trim())) : StatusCodes.Good;
        }

        public DiagnosticInfo ReadDiagnosticInfo(string fieldName)
        {
            XmlElement element = Next(fieldName);
            if (element == null) return null;

            DiagnosticInfo value = new DiagnosticInfo();
            // Inner fields must appear in this order because the cursor only moves forward. A
            // field written ahead of the previous one is not found.
            Enter(element);
            string text;
            if ((text = ReadText("SymbolicId")) != null) value.SymbolicId = XmlConvert.ToInt32(text);
            if ((text = ReadText("NamespaceUri")) != null) value.NamespaceUri = XmlConvert.ToInt32(text);
            if ((text = ReadText("Locale")) != null) value.Locale = XmlConvert.ToInt32(text);
            if ((text = ReadText("LocalizedText")) != null) value.LocalizedText = XmlConvert.ToInt32(text);
            value.AdditionalInfo = ReadText("AdditionalInfo");
            value.InnerStatusCode = ReadStatusCode("InnerStatusCode").Code;
            // Nested info is read recursively under the same rules.
            value.InnerDiagnosticInfo = ReadDiagnosticInfo("InnerDiagnosticInfo");
            Leave();
            return value;
        }

        public QualifiedName ReadQualifiedName(string fieldName)
        {
            XmlElement element = Next(fieldName);
            if (element == null) return QualifiedName.Null;
            Enter(element);
            // A missing NamespaceIndex gives 0.
            ushort ns = ReadUInt16("NamespaceIndex");
            string name = ReadText("Name");
            Leave();
            return new QualifiedName(name, ns);
        }

        public LocalizedText ReadLocalizedText(string fieldName)
        {
            XmlElement element = Next(fieldName);
            // A missing field gives null.
            if (element == null) return null;
            Enter(element);
            LocalizedText value = new LocalizedText(ReadText("Locale"), ReadText("Text"));
            Leave();
            return value;
        }

        public Variant ReadVariant(string fieldName)
        {
            XmlElement element = Next(fieldName);
            if (element == null) return Variant.Null;
            // Only the first element inside Value is read. Its name gives the type, and any
            // further elements are ignored.
            XmlElement value = Child(element, "Value");
            if (value == null) return Variant.Null;

            foreach (XmlNode node in value.ChildNodes)
            {
                if (node is XmlElement)
                {
                    TypeInfo typeInfo;
                    object contents = ReadContents((XmlElement)node, out typeInfo);
                    return new Variant(contents, typeInfo);
                }
            }

            return Variant.Null;
        }

        /// <summary>Reads the element the decoder was made for as the contents of a variant.</summary>
        public object ReadVariantContents(out TypeInfo typeInfo)
        {
            // Reads m_element itself, not one of its children.
            return ReadContents(m_element, out typeInfo);
        }

        public DataValue ReadDataValue(string fieldName)
        {
            XmlElement element = Next(fieldName);
            if (element == null) return null;
            Enter(element);
            DataValue value = new DataValue();
            // Fields are read in this order, and each missing one keeps its default.
            value.WrappedValue = ReadVariant("Value");
            value.StatusCode = ReadStatusCode("StatusCode");
            value.SourceTimestamp = ReadDateTime("SourceTimestamp");
            value.SourcePicoseconds = ReadUInt16("SourcePicoseconds");
            value.ServerTimestamp = ReadDateTime("ServerTimestamp");
            value.ServerPicoseconds = ReadUInt16("ServerPicoseconds");
            Leave();
            return value;
        }

        /// <summary>
        /// Reads an extension object; a body whose encoding id is registered with the factory is
        /// decoded into its type, else kept as its XML element.
        /// </summary>
        public ExtensionObject ReadExtensionObject(string fieldName)
        {
            XmlElement element = Next(fieldName);
            if (element == null) return null;

            Enter(element);
            // TypeId has to come before Body in the element.
            ExpandedNodeId typeId = ReadExpandedNodeId("TypeId");
            XmlElement body = Next("Body");
            Leave();

            XmlElement contents = null;
            // The first element inside Body holds the encoded contents.
            if (body != null) foreach (XmlNode node in body.ChildNodes) if (node is XmlElement) { contents = (XmlElement)node; break; }

            // No Body, or an empty one, gives an object without a body.
            if (contents == null) return new ExtensionObject(typeId, null);

            // A ByteString element carries a binary-encoded body, which is kept as bytes.
            if (contents.LocalName == "ByteString") return new ExtensionObject(typeId, Convert.FromBase64String(contents.InnerText.Trim()));

            // With no factory, or with an unknown type id, the XML element is kept as the body.
            Type systemType = m_context.Factory != null ? m_context.Factory.GetSystemType(typeId) : null;

            if (systemType != null)
            {
                // The registered type needs a public parameterless constructor.
                IEncodeable encodeable = (IEncodeable)Activator.CreateInstance(systemType);
                // The children of the contents element are the fields Decode reads.
                Enter(contents);
                encodeable.Decode(this);
                Leave();
                return new ExtensionObject(encodeable);
            }

            return new ExtensionObject(typeId, contents);
        }

        public IEncodeable ReadEncodeable(string fieldName, Type systemType)
        {
            XmlElement element = Next(fieldName);
            if (element == null) return null;
            IEncodeable value = (IEncodeable)Activator.CreateInstance(systemType);
            Enter(element);
            value.Decode(this);
            Leave();
            return value;
        }

        /// <summary>Reads an enumeration value written as "Name_Value" (or its name or number).</summary>
        public Enum ReadEnumerated(string fieldName, Type enumType)
        {
            // A missing field gives the zero value. "Name_2" and "2" both give 2, and numbers that
            // are not defined members are still accepted.
            string text = ReadText(fieldName);
            if (text == null) return (Enum)Enum.ToObject(enumType, 0);
            int index = text.LastIndexOf('_');
            int number;
            // The number after the last underscore counts, so a name that itself holds underscores
            // still works.
            if (index >= 0 && Int32.TryParse(text.Substring(index + 1), NumberStyles.Integer, CultureInfo.InvariantCulture, out number)) return (Enum)Enum.ToObject(enumType, number);
            if (Int32.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out number)) return (Enum)Enum.ToObject(enumType, number);
            // Text in neither form must match a member name exactly, or Enum.Parse throws.
            return (Enum)Enum.Parse(enumType, text);
        }

        public GenericEncodeableObject ReadGenericEncodeable(string fieldName, GenericStructureDataType dataType)
        {
            XmlElement element = Next(fieldName);
            GenericEncodeableObject value = new GenericEncodeableObject(dataType);
            // A missing field gives an empty object of the data type, not null.
            if (element == null) return value;
            Enter(element);
            value.Decode(this);
            Leave();
            return value;
        }
        #endregion

        #region Arrays
        private T[] ReadList<T>(string fieldName, Func<string, T> read)
        {
            XmlElement element = Next(fieldName);
            // A missing field gives null, and a present one with no children gives an empty array.
            if (element == null) return null;

            List<T> values = new List<T>();
            Enter(element);

            foreach (XmlNode node in element.ChildNodes)
            {
                if (node is XmlElement)
                {
                    // A limit of 0 or less means no limit. The check runs before adding, so with a
                    // limit of 3 a fourth element throws.
                    if (m_context.MaxArrayLength > 0 && values.Count >= m_context.MaxArrayLength) throw new StatusException(StatusCodes.BadEncodingLimitsExceeded, "Array is longer than {0}.", m_context.MaxArrayLength);
                    // Each child is read by its own name. All earlier children are used up, so
                    // Next finds this very child, whatever it is called.
                    values.Add(read(node.LocalName));
                }
            }

            Leave();
            return values.ToArray();
        }

        public bool[] ReadBooleanArray(string fieldName) { return ReadList(fieldName, ReadBoolean); }
        public sbyte[] ReadSByteArray(string fieldName) { return ReadList(fieldName, ReadSByte); }
        public byte[] ReadByteArray(string fieldName) { return ReadList(fieldName, ReadByte); }
        public short[] ReadInt16Array(string fieldName) { return ReadList(fieldName, ReadInt16); }
        public ushort[] ReadUInt16Array(string fieldName) { return ReadList(fieldName, ReadUInt16); }
        public int[] ReadInt32Array(string fieldName) { return ReadList(fieldName, ReadInt32); }
        public uint[] ReadUInt32Array(string fieldName) { return ReadList(fieldName, ReadUInt32); }
        public long[] ReadInt64Array(string fieldName) { return ReadList(fieldName, ReadInt64); }
        public ulong[] ReadUInt64Array(string fieldName) { return ReadList(fieldName, ReadUInt64); }
        public float[] ReadFloatArray(string fieldName) { return ReadList(fieldName, ReadFloat); }
        public double[] ReadDoubleArray(string fieldName) { return ReadList(fieldName, ReadDouble); }
        public string[] ReadStringArray(string fieldName) { return ReadList(fieldName, n => ReadText(n) ?? String.Empty); }
        public DateTime[] ReadDateTimeArray(string fieldName) { return ReadList(fieldName, ReadDateTime); }
        public Uuid[] ReadGuidArray(string fieldName) { return ReadList(fieldName, ReadGuid); }
        public byte[][] ReadByteStringArray(string fieldName) { return ReadList(fieldName, n => ReadByteString(n) ?? new byte[0]); }
        public XmlElement[] ReadXmlElementArray(string fieldName) { return ReadList(fieldName, ReadXmlElement); }
        public NodeId[] ReadNodeIdArray(string fieldName) { return ReadList(fieldName, ReadNodeId); }
        public ExpandedNodeId[] ReadExpandedNodeIdArray(string fieldName) { return ReadList(fieldName, ReadExpandedNodeId); }
        public StatusCode[] ReadStatusCodeArray(string fieldName) { return ReadList(fieldName, ReadStatusCode); }
        public DiagnosticInfo[] ReadDiagnosticInfoArray(string fieldName) { return ReadList(fieldName, ReadDiagnosticInfo); }
        public QualifiedName[] ReadQualifiedNameArray(string fieldName) { return ReadList(fieldName, ReadQualifiedName); }
        public LocalizedText[] ReadLocalizedTextArray(string fieldName) { return ReadList(fieldName, ReadLocalizedText); }
        public Variant[] ReadVariantArray(string fieldName) { return ReadList(fieldName, ReadVariant); }
        public DataValue[] ReadDataValueArray(string fieldName) { return ReadList(fieldName, ReadDataValue); }
        public ExtensionObject[] ReadExtensionObjectArray(string fieldName) { return ReadList(fieldName, ReadExtensionObject); }
        public GenericEncodeableObject[] ReadGenericEncodeableArray(string fieldName, GenericStructureDataType dataType) { return ReadList(fieldName, n => ReadGenericEncodeable(n, dataType)); }

        public Array ReadEncodeableArray(string fieldName, Type systemType)
        {
            // Items are read as IEncodeable and copied into an array of systemType, so callers can
            // cast it to the typed array.
            IEncodeable[] values = ReadList(fieldName, n => ReadEncodeable(n, systemType));
            if (values == null) return null;
            Array array = Array.CreateInstance(systemType, values.Length);
            Array.Copy(values, array, values.Length);
            return array;
        }

        public Array ReadEnumeratedArray(string fieldName, Type enumType)
        {
            Enum[] values = ReadList(fieldName, n => ReadEnumerated(n, enumType));
            if (values == null) return null;
            Array array = Array.CreateInstance(enumType, values.Length);
            // SetValue stores each boxed Enum into the typed enum array.
            for (int ii = 0; ii < values.Length; ii++) array.SetValue(values[ii], ii);
            return array;
        }
        #endregion

        #region Private Methods
        /// <summary>Reads a typed element: a scalar (Int32), a list (ListOfInt32) or a Matrix.</summary>
        private object ReadContents(XmlElement element, out TypeInfo typeInfo)
        {
            string name = element.LocalName;

            // A matrix holds Dimensions and Elements, and each element's own name gives its type.
            if (name == "Matrix")
            {
                Enter(element);
                int[] dimensions = ReadInt32Array("Dimensions");
                XmlElement elements = Next("Elements");
                Leave();
                BuiltInType elementType = BuiltInType.Null;
                List<object> values = new List<object>();

                if (elements != null)
                {
                    Enter(elements);
                    foreach (XmlNode node in elements.ChildNodes)
                    {
                        if (!(node is XmlElement)) continue;
                        elementType = ParseType(node.LocalName);
                        values.Add(ReadScalar(elementType, node.LocalName));
                    }
                    Leave();
                }

                Array array = TypeUtils.CreateArray(elementType, values.Count);
                for (int ii = 0; ii < values.Count; ii++) array.SetValue(values[ii], ii);
                // The value rank is the number of dimensions. Without Dimensions it is 2 and the
                // dimensions are empty.
                typeInfo = new TypeInfo(elementType, dimensions != null ? dimensions.Length : 2);
                return new Matrix(array, elementType, dimensions ?? new int[0]);
            }

            if (name.StartsWith("ListOf", StringComparison.Ordinal))
            {
                // "ListOfInt32" gives Int32.
                BuiltInType elementType = ParseType(name.Substring(6));
                List<object> values = new List<object>();
                Enter(element);
                // Each child is read as the list's type, whatever its own name.
                foreach (XmlNode node in element.ChildNodes) if (node is XmlElement) values.Add(ReadScalar(elementType, node.LocalName));
                Leave();
                Array array = TypeUtils.CreateArray(elementType, values.Count);
                for (int ii = 0; ii < values.Count; ii++) array.SetValue(values[ii], ii);
                typeInfo = new TypeInfo(elementType, ValueRanks.OneDimension);
                return array;
            }

            BuiltInType builtInType = ParseType(name);
            // A scalar is read through its parent so Next can find it by name. An element without
            // an element parent is copied under a new Value element, and the source is left
            // unchanged.
            XmlElement parent = element.ParentNode as XmlElement;

            if (parent == null)
            {
                XmlDocument document = new XmlDocument();
                parent = document.CreateElement("Value");
                parent.AppendChild(document.ImportNode(element, true));
                element = (XmlElement)parent.FirstChild;
            }

            Enter(parent);
            // Starts the search at this element, so an earlier sibling with the same name is not
            // read instead.
            m_current.Position = IndexOf(parent, element);
            object value = ReadScalar(builtInType, name);
            Leave();
            typeInfo = new TypeInfo(builtInType, ValueRanks.Scalar);
            return value;
        }

        private static BuiltInType ParseType(string name)
        {
            BuiltInType builtInType;
            // Enum.TryParse also accepts numeric text and is case-sensitive. Members after
            // DiagnosticInfo are rejected.
            if (!Enum.TryParse(name, out builtInType) || builtInType > BuiltInType.DiagnosticInfo) throw new StatusException(StatusCodes.BadDecodingError, "'{0}' is not the name of a built-in type.", name);
            return builtInType;
        }

        private object ReadScalar(BuiltInType builtInType, string name)
        {
            switch (builtInType)
            {
                case BuiltInType.Boolean: return ReadBoolean(name);
                case BuiltInType.SByte: return ReadSByte(name);
                case BuiltInType.Byte: return ReadByte(name);
                case BuiltInType.Int16: return ReadInt16(name);
                case BuiltInType.UInt16: return ReadUInt16(name);
                case BuiltInType.Int32: return ReadInt32(name);
                case BuiltInType.UInt32: return ReadUInt32(name);
                case BuiltInType.Int64: return ReadInt64(name);
                case BuiltInType.UInt64: return ReadUInt64(name);
                case BuiltInType.Float: return ReadFloat(name);
                case BuiltInType.Double: return ReadDouble(name);
                case BuiltInType.String: return ReadText(name) ?? String.Empty;
                case BuiltInType.DateTime: return ReadDateTime(name);
                case BuiltInType.Guid: return ReadGuid(name);
                case BuiltInType.ByteString: return ReadByteString(name) ?? new byte[0];
                case BuiltInType.XmlElement: return ReadXmlElement(name);
                case BuiltInType.NodeId: return ReadNodeId(name);
                case BuiltInType.ExpandedNodeId: return ReadExpandedNodeId(name);
                case BuiltInType.StatusCode: return ReadStatusCode(name);
                case BuiltInType.QualifiedName: return ReadQualifiedName(name);
                case BuiltInType.LocalizedText: return ReadLocalizedText(name);
                case BuiltInType.ExtensionObject: return ReadExtensionObject(name);
                case BuiltInType.DataValue: return ReadDataValue(name);
                case BuiltInType.Variant: return ReadVariant(name);
                case BuiltInType.DiagnosticInfo: return ReadDiagnosticInfo(name);
            }

            // Types with no case here, such as Null, cannot be decoded.
            throw new StatusException(StatusCodes.BadDecodingError, "Cannot decode a value of type {0}.", builtInType);
        }

        private string ReadText(string fieldName)
        {
            XmlElement element = Next(fieldName);
            // InnerText joins all descendant text and is not trimmed.
            return element != null ? element.InnerText : null;
        }

        /// <summary>The next child of the current element with the name; null (and no move) if none.</summary>
        private XmlElement Next(string fieldName)
        {
            // Searches only from the cursor on. A match moves the cursor past it, so elements
            // skipped over can no longer be read. No match leaves the cursor in place, so a
            // missing optional field does not hide later ones.
            XmlNodeList children = m_current.Element.ChildNodes;

            for (int ii = m_current.Position; ii < children.Count; ii++)
            {
                XmlElement element = children[ii] as XmlElement;

                if (element != null && element.LocalName == fieldName)
                {
                    m_current.Position = ii + 1;
                    return element;
                }
            }

            return null;
        }

        private static XmlElement Child(XmlElement element, string name)
        {
            // Looks at all children from the start and ignores the cursor.
            foreach (XmlNode node in element.ChildNodes) if (node is XmlElement && node.LocalName == name) return (XmlElement)node;
            return null;
        }

        private static int IndexOf(XmlElement parent, XmlElement child)
        {
            for (int ii = 0; ii < parent.ChildNodes.Count; ii++) if (parent.ChildNodes[ii] == child) return ii;
            return 0;
        }

        /// <summary>
        /// Every Enter needs a matching Leave, or later reads search the wrong element.
        /// </summary>
        private void Enter(XmlElement element) { m_stack.Push(m_current); m_current = new Cursor(element); }

        private void Leave() { m_current = m_stack.Pop(); }

        private class Cursor
        {
            public Cursor(XmlElement element) { Element = element; }
            public XmlElement Element;
            /// <summary>
            /// An index into ChildNodes, text nodes included.
            /// </summary>
            public int Position;
        }
        #endregion

        private MessageContext m_context;
        private XmlElement m_element;
        private Cursor m_current;
        private Stack<Cursor> m_stack = new Stack<Cursor>();
    }
}
