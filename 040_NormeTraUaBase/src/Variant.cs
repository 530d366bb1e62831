#region Using Directives

using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

#endregion

namespace NormeTra.UaBase
{
    /// <summary>
    /// A union like structure that can be used with any simple datatype.
    /// </summary>
	[DataContractAttribute(Namespace="http://opcfoundation.org/UA/2008/02/Types.xsd")]
    public struct Variant : IFormattable, ICloneable
    {
        #region Public Members

        /// <summary>
        /// The null value.
        /// </summary>
        public static readonly Variant Null = new Variant(null, null);    

        /// <summary>
        /// Creates a variant that contains the specified built in data type.
        /// </summary>
        /// <param name="source">
        /// The source object to save as a value in the variant.
        /// </param>
        /// <param name="info">
        /// Type information for the value.
        /// </param>
        public Variant(object source, TypeInfo info) { m_typeInfo = null; m_value = null; Set(info, source); }
        #region Constructors

        /// <summary>
        /// Boolean
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(bool source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.Boolean, source); }

        /// <summary>
        /// Boolean Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<bool> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.Boolean, source); }

        /// <summary>
        /// SByte
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(sbyte source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.SByte, source); }

        /// <summary>
        /// SByte Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<sbyte> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.SByte, source); }

        /// <summary>
        /// Byte
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(byte source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.Byte, source); }

        /// <summary>
        /// Byte Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<byte> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.ByteString, source); }

        /// <summary>
        /// Int16
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(short source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.Int16, source); }

        /// <summary>
        /// Int16 Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<short> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.Int16, source); }

        /// <summary>
        /// UInt16
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(ushort source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.UInt16, source); }

        /// <summary>
        /// UInt16 Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<ushort> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.UInt16, source); }

        /// <summary>
        /// Int32
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(int source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.Int32, source); }

        /// <summary>
        /// Int32 Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<int> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.Int32, source); }

        /// <summary>
        /// UInt32
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(uint source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.UInt32, source); }

        /// <summary>
        /// UInt32 Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<uint> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.UInt32, source); }

        /// <summary>
        /// Int64
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(long source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.Int64, source); }

        /// <summary>
        /// Int64 Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<long> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.Int64, source); }

        /// <summary>
        /// UInt64
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(ulong source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.UInt64, source); }

        /// <summary>
        /// UInt64 Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<ulong> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.UInt64, source); }

        /// <summary>
        /// Float
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(float source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.Float, source); }

        /// <summary>
        /// Float Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<float> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.Float, source); }

        /// <summary>
        /// Double
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(double source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.Double, source); }

        /// <summary>
        /// Double Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<double> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.Double, source); }

        /// <summary>
        /// DateTime
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(DateTime source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.DateTime, source); }

        /// <summary>
        /// DateTime Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<DateTime> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.DateTime, source); }

        /// <summary>
        /// Guid
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(Guid source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.Guid, source); }
        /// <summary>
        /// Guid Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<Guid> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.Guid, source); }
        /// <summary>
        /// UUID
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(Uuid source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.Guid, source); }
        /// <summary>
        /// UUID Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<Uuid> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.Guid, source); }


        /// <summary>
        /// String
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(string source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.String, source); }

        /// <summary>
        /// String Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<string> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.String, source); }

        /// <summary>
        /// ByteString Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<byte[]> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.ByteString, source); }

        /// <summary>
        /// QualifiedName
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(QualifiedName source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.QualifiedName, source); }

        /// <summary>
        /// QualifiedName Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<QualifiedName> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.QualifiedName, source); }

        /// <summary>
        /// LocalizedText
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(LocalizedText source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.LocalizedText, source); }

        /// <summary>
        /// LocalizedText Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<LocalizedText> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.LocalizedText, source); }


        /// <summary>
        /// NodeId
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(NodeId source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.NodeId, source); }

        /// <summary>
        /// NodeId Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<NodeId> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.NodeId, source); }

        /// <summary>
        /// ExpandedNodeId
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(ExpandedNodeId source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.ExpandedNodeId, source); }

        /// <summary>
        /// ExpandedNodeId Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<ExpandedNodeId> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.ExpandedNodeId, source); }

        /// <summary>
        /// StatusCode 
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(StatusCode source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.StatusCode, source); }

        /// <summary>
        /// StatusCode Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<StatusCode> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.StatusCode, source); }


        /// <summary>
        /// XmlElement
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>

        public Variant(XmlElement source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.XmlElement, source); }


        /// <summary>
        /// XmlElement Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<XmlElement> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.XmlElement, source); }


        /// <summary>
        /// IEncodeable
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEncodeable source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.ExtensionObject, source); }


        /// <summary>
        /// IEncodeable Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<IEncodeable> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.ExtensionObject, source); }


        /// <summary>
        /// ExtensionObject
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(ExtensionObject source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Scalars.ExtensionObject, source); }


        /// <summary>
        /// ExtensionObject Array
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<ExtensionObject> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.ExtensionObject, source); }

        /// <summary>
        /// Variant
        /// </summary>
        /// <param name="source">
        /// The source.
        /// </param>
        public Variant(IEnumerable<Variant> source) { m_typeInfo = null; m_value = null; Set(TypeInfo.Arrays.Variant, source); }
        #endregion
        /// <summary>
        /// Gets the type info.
        /// </summary>
        /// <value>The type info.</value>
        public TypeInfo TypeInfo {  get {if (m_typeInfo == null) return TypeInfo.Unknown; return m_typeInfo; }}
        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public object Value { get { return m_value; } }


        /// <summary>
        /// Gets or sets the value as encoded in a DataContractSerializer.
        /// </summary>
        /// <value>
        /// The XML encoded value.
        /// </value>
        [DataMemberAttribute(Name="Value", Order=1)]
        private XmlElement XmlEncodedValue
        {
            // Encodes the current value and type with the message context active at the time of
            // serialization. The DataContractSerializer writes the result under the member name
            // Value.
            get
            {
                XmlEncoder encoder = new XmlEncoder(MessageContextExtension.CurrentContext);
                encoder.WriteVariantContents(m_value, m_typeInfo);
                // The encoder output is parsed into a fresh document, and its root element becomes
                // the serialized member.
                var document = new XmlDocument() { InnerXml = encoder.Close() };
                return document.DocumentElement;
            }

            // Called by the DataContractSerializer when it reads the Value member back.
            set
            {
                // A missing Value element clears the value.
                if (value == null)
                {
                    m_value = null;
                    return;
                }

                // The decoder uses the current message context, so decoding needs the same context
                // that was used when encoding.
                TypeInfo typeInfo = null;
                XmlDecoder decoder = new XmlDecoder(value, MessageContextExtension.CurrentContext);

                try
                {
                    // The fields are assigned only after decoding succeeds, so a decoding failure
                    // leaves the previous value and type in place.
                    object decodedValue = decoder.ReadVariantContents(out typeInfo);
                    m_value = decodedValue;
                    m_typeInfo = typeInfo;
                }
                catch (Exception e)
                {
                    // Any decoding failure surfaces as a StatusException with BadDecodingError
                    // that carries the original exception.
                    throw new StatusException(e, StatusCodes.BadDecodingError, "Error decoding Variant value.");
                }
                finally
                {
                    // The decoder is closed whether decoding succeeded or failed.
                    decoder.Close();
                }
            }
        }

        #endregion

        #region ICloneable Members

        /// <summary>
        /// Clones this instance.
        /// </summary>
        /// <returns>A copy of the variant.</returns>
        public object Clone() { return this; }

        #endregion

        #region IFormattable Members


        /// <summary>
        /// Returns the value formatted as a string.
        /// </summary>
        /// <param name="format">The format to use.</param>
        /// <param name="formatProvider">The provider to use.</param>
        /// <returns>The value formatted as a string.</returns>
        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Only the default format is supported. Any non-empty format string throws
            // FormatException; null and empty behave the same.
            if (!String.IsNullOrEmpty(format)) throw new FormatException();
            return Format(formatProvider);
        }

        /// <summary>
        /// Returns the value formatted as a string.
        /// </summary>
        /// <param name="formatProvider">The provider to use.</param>
        /// <returns>The value formatted as a string.</returns>
        public string Format(IFormatProvider formatProvider)
        {
            StringBuilder buffer = new StringBuilder();
            Format(buffer, m_value, formatProvider);
            return buffer.ToString();
        }

        /// <summary>
        /// Recursively formats a value.
        /// </summary>
        /// <param name="buffer">The buffer to write to.</param>
        /// <param name="value">The value to write.</param>
        /// <param name="formatProvider">The provider to use.</param>
        private void Format(StringBuilder buffer, object value, IFormatProvider formatProvider)
        {
            // A null value, including a null element inside an array, prints as (null).
            if (value == null)
            {
                buffer.Append("(null)");
                return;
            }

            // The type is recomputed from the runtime value instead of using m_typeInfo, because
            // recursive calls format individual elements that have no stored type info of their
            // own.
            TypeInfo typeInfo = TypeInfo.Construct(value);

            // A scalar byte[] is printed through ByteString's own formatting rather than as an
            // array of bytes.
            if (typeInfo.BuiltInType == BuiltInType.ByteString && typeInfo.ValueRank < 0)
            {
                buffer.AppendFormat(formatProvider, "{0}", (ByteString)(byte[])value);
                return;
            }

            // A scalar XmlElement prints as its outer XML markup.
            if (typeInfo.BuiltInType == BuiltInType.XmlElement && typeInfo.ValueRank < 0)
            {
                XmlElement xmlElement = (XmlElement)value;
                buffer.AppendFormat(formatProvider, "{0}", xmlElement.OuterXml);
                return;
            }

            if (typeInfo.BuiltInType == BuiltInType.DateTime && typeInfo.ValueRank < 0)
            {
                DateTime datetime = (DateTime)value;

                // The DateTime extremes print as the fixed words MinDate and MaxDate instead of
                // dates.
                if (datetime == DateTime.MinValue)
                {
                    buffer.Append("MinDate");
                    return;
                }

                if (datetime == DateTime.MaxValue)
                {
                    buffer.Append("MaxDate");
                    return;
                }

                // Other dates print with millisecond precision, for example 2010-03-04
                // 05:06:07.089. The provider can affect the digits but not the order of the
                // fields.
                buffer.AppendFormat(formatProvider, "{0:yyyy-MM-dd HH:mm:ss.fff}", datetime);
                return;
            }

            Array array = value as System.Array;

            // One-dimensional arrays print in braces with elements separated by pipes; for
            // example, an int array holding 1, 2 and 3 prints as {1|2|3}, and an empty array
            // prints as {}.
            if (array != null && typeInfo.ValueRank <= ValueRanks.OneDimension)
            {
                buffer.Append("{");

                if (array.Length > 0)
                {
                    Format(buffer, array.GetValue(0), formatProvider);
                }

                // The loop starts at index 1 because element 0 is written before it without a
                // leading separator.
                for (int ii = 1; ii < array.Length; ii++)
                {
                    buffer.Append("|");
                    // Elements are formatted recursively, so nested values and arrays use the same
                    // rules.
                    Format(buffer, array.GetValue(ii), formatProvider);
                }

                buffer.Append("}");
                return;
            }

            // Multi-dimensional arrays and Matrix values fall through to here and use the value's
            // own ToString.
            buffer.AppendFormat(formatProvider, "{0}", value);
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The type of the value in the variant.
        /// </summary>
        public BuiltInType DataType { get { return (m_typeInfo != null)?m_typeInfo.BuiltInType:BuiltInType.Null; }}

        /// <summary>
        /// The rank of the value in the variant.
        /// </summary>
        public int ValueRank { get { return (m_typeInfo != null)?m_typeInfo.ValueRank:ValueRanks.Scalar; }}

        /// <summary>
        /// Returns true if the value is null.
        /// </summary>
        public bool IsNull { get { return m_value == null; }}

        /// <summary>
        /// True if the value is an array.
        /// </summary>
        public bool IsArray { get { return (m_typeInfo != null) && (m_typeInfo.ValueRank >= 0); }}

        /// <summary>
        /// True if the value is a matrix.
        /// </summary>
        public bool IsMatrix { get { return (m_typeInfo != null) && (m_typeInfo.ValueRank > ValueRanks.OneDimension); }}

        /// <summary>
        /// The number of elements contained in the array or matrix (-1 is returned if the value is not an array).
        /// </summary>
        public int ArrayLength
        {
            get
            {
                // Length is -1 for scalars and for null, so callers must not treat -1 as empty.
                Array array = m_value as Array;
                Matrix matrix;

                if (array == null)
                {
                    matrix = m_value as Matrix;

                    if (matrix == null)
                    {
                        return -1;
                    }

                    // A Matrix reports its flattened element count.
                    return matrix.Elements.Length;
                }

                // The length of a native array is the product of its dimensions. For example, a 2
                // by 3 array gives 6, and any zero dimension gives 0.
                int arrayLength = 1;

                for (int ii = 0; ii < array.Rank; ii++)
                {
                    arrayLength *= array.GetLength(ii);
                }

                return arrayLength;
            }
        }

        /// <summary>
        /// The dimensions of the array or matrix (null is returned if the value is not an array).
        /// </summary>
        public int[] Dimensions
        {
            get
            {
                // Dimensions are null for scalars and null values; a one-dimensional array returns
                // a single-element array.
                Array array = m_value as Array;
                Matrix matrix;

                if (array == null)
                {
                    matrix = m_value as Matrix;

                    if (matrix == null)
                    {
                        return null;
                    }

                    return matrix.Dimensions;
                }

                // For example, a 2 by 3 array yields the array {2, 3}.
                int[] dimensions = new int[array.Rank];

                for (int ii = 0; ii < dimensions.Length; ii++)
                {
                    dimensions[ii] = array.GetLength(ii);
                }

                return dimensions;
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Convenience method for extracting extension object values.
        /// Returns false if the variant did not contain an ExtensionObject.
        /// </summary>
        /// <typeparam name="T">A .NET type that represents the decoded extension object.</typeparam>
        /// <param name="defaultValue">The value to return if the assignment fails.</param>
        /// <returns>The extension object value.</returns>
        public T GetValue<T>(T defaultValue)
        {
            // The exact-type match is tried first, so a value that already has type T is returned
            // without any unwrapping.
            if (typeof(T).IsInstanceOfType(m_value))
            {
                return (T)m_value;
            }

            // Enums are accepted only from a boxed int. Unboxing an int to an enum succeeds when
            // the enum's underlying type is int. Any other stored value yields defaultValue, and
            // the ExtensionObject checks below are never reached for enums.
            if (typeof(T).IsEnum)
            {
                if (typeof(int).IsInstanceOfType(m_value))
                {
                    return (T)m_value;
                }

                return defaultValue;
            }
            // A scalar ExtensionObject yields its decoded body when that body is a T.
            ExtensionObject extension = m_value as ExtensionObject;

            if (extension != null)
            {
                if (typeof(T).IsInstanceOfType(extension.Body))
                {
                    return (T)extension.Body;
                }
            }

            IEnumerable<ExtensionObject> extensions;

            // Only one-dimensional array types are unpacked from ExtensionObject arrays; matrices
            // return defaultValue.
            if (typeof(T).IsArray)
            {
                if (typeof(T).GetArrayRank() == 1)
                {
                    extensions = m_value as IEnumerable<ExtensionObject>;

                    if (extensions != null)
                    {
                        // The first pass checks every element before anything is built, so one
                        // null element or one mismatched body makes the whole result defaultValue
                        // rather than a partial array.
                        int count = 0;

                        foreach (ExtensionObject element in extensions)
                        {
                            if (element == null || !typeof(T).GetElementType().IsInstanceOfType(element.Body))
                            {
                                return defaultValue;
                            }
                            count++;
                        }

                        // For example, three ExtensionObjects whose bodies are Foo objects,
                        // requested as Foo[], give a Foo[] of length 3 in the original order.
                        Array array = Array.CreateInstance(typeof(T).GetElementType(), count);

                        int ii = 0;

                        // The sequence is enumerated a second time, so it must return the same
                        // elements on each pass, as stored arrays do.
                        foreach (ExtensionObject element in extensions)
                        {
                            array.SetValue(element.Body, ii++);
                        }

                        return (T)(object)array;
                    }
                }
            }

            return defaultValue;
        }

        /// <summary>
        /// This function returns the value stored in the Variant cast to another type. 
        /// </summary>
        /// <param name="targetType">The new type.</param>
        /// <returns>A new variant with a value cast appropriately.</returns>
        public Variant ConvertTo(BuiltInType targetType) { return new Variant(TypeUtils.Cast(m_value, m_typeInfo, targetType), new TypeInfo(targetType, m_typeInfo.ValueRank)); }


        /// <summary>
        /// Convenience method for setting byte[] ValueTypes.
        /// </summary>
        /// <param name="ba">The ba.</param>
        public void setByteArray(IEnumerable<byte> ba)
        {
            // Sets the fields directly rather than through Set, so the value stays a Byte array
            // with rank OneDimension instead of becoming a scalar ByteString.
            m_typeInfo = new TypeInfo(BuiltInType.Byte, ValueRanks.OneDimension);
            // A byte array is stored as the same instance; other lists are copied into a new
            // byte[].
            m_value = NormalizeArray(m_typeInfo, ba);
        }
        /// <summary>
        /// Check if safe cast [Variant to Boolean] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a Boolean.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to Boolean.</exception>
        public bool ToBoolean() 
        {
            // The conversion rules and the InvalidCastException come from TypeUtils.Cast; this
            // method only unboxes the result.
            return (bool)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Boolean);    
        }


        /// <summary>
        /// Check if safe cast [Variant to SByte] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a SByte.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to SByte.</exception>
        public sbyte ToSByte()
        {
            return (sbyte)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.SByte);
        }


        /// <summary>
        /// Check if safe cast [Variant to Byte] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a Byte.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to Byte.</exception>
        public byte ToByte()
        {
            return (byte)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Byte);
        }


        /// <summary>
        /// Check if safe cast [Variant to Int16] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a Int16.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to Int16.</exception>
        public short ToInt16()
        {
            return (short)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Int16);
        }


        /// <summary>
        /// Check if safe cast [Variant to UInt16] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a UInt16.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to UInt16.</exception>
        public ushort ToUInt16()
        {
            return (ushort)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.UInt16);
        }


        /// <summary>
        /// Check if safe cast [Variant to Int32] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a Int32.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to Int32.</exception>
        public int ToInt32()
        {
            return (int)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Int32);
        }


        /// <summary>
        /// Check if safe cast [Variant to UInt32] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a UInt32.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to UInt32.</exception>
        public uint ToUInt32()
        {
            return (uint)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.UInt32);
        }


        /// <summary>
        /// Check if safe cast [Variant to Int64] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a Int64.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to Int64.</exception>
        public long ToInt64()
        {
            return (long)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Int64);
        }


        /// <summary>
        /// Check if safe cast [Variant to UInt64] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a UInt64.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to UInt64.</exception>
        public ulong ToUInt64()
        {
            return (ulong)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.UInt64);
        }


        /// <summary>
        /// Check if safe cast [Variant to Float] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a Float.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to Float.</exception>
        public float ToFloat()
        {
            return (float)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Float);
        }


        /// <summary>
        /// Check if safe cast [Variant to Double] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a Double.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to Double.</exception>
        public double ToDouble()
        {
            return (double)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Double);
        }


        /// <summary>
        /// Converts the Value to a String.
        /// </summary>
        /// <returns>The value as a String.</returns>
        public override string ToString()
        {
            // Formats with the default format and a null provider, so the current culture's rules
            // apply.
            return ToString(null, null);
        }


        /// <summary>
        /// Check if safe cast [Variant to DateTime] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a DateTime.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to DateTime.</exception>
        public DateTime ToDateTime()
        {
            return (DateTime)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.DateTime);
        }


        /// <summary>
        /// Check if safe cast [Variant to Uuid] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a Uuid.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to Uuid.</exception>
        public Uuid ToGuid()
        {
            // Guids are stored as Uuid, which is why the result is cast to Uuid rather than Guid.
            return (Uuid)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Guid);
        }


        /// <summary>
        /// Check if safe cast [Variant to ByteString] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a ByteString.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to ByteString.</exception>
        public byte[] ToByteString()
        {
            // A value set through setByteArray is already a byte[] and is returned directly,
            // without conversion.
            if (m_typeInfo.BuiltInType == BuiltInType.Byte && m_typeInfo.ValueRank == ValueRanks.OneDimension) return m_value as byte[];

            return (byte[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.ByteString);
        }


        /// <summary>
        /// Check if safe cast [Variant to XmlElement] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a XmlElement.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to XmlElement.</exception>
        public XmlElement ToXmlElement()
        {
            return (XmlElement)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.XmlElement);
        }


        /// <summary>
        /// Check if safe cast [Variant to NodeId] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a NodeId.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to NodeId.</exception>
        public NodeId ToNodeId()
        {
            return (NodeId)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.NodeId);
        }


        /// <summary>
        /// Check if safe cast [Variant to ExpandedNodeId] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a ExpandedNodeId.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to ExpandedNodeId.</exception>
		public ExpandedNodeId ToExpandedNodeId()
        {
			return (ExpandedNodeId)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.ExpandedNodeId);
        }


        /// <summary>
        /// Check if safe cast [Variant to QualifiedName] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a QualifiedName.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to QualifiedName.</exception>
        public QualifiedName ToQualifiedName()
        {
            return (QualifiedName)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.QualifiedName);
        }


        /// <summary>
        /// Check if safe cast [Variant to LocalizedText] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a LocalizedText.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to LocalizedText.</exception>
        public LocalizedText ToLocalizedText()
        {
            return (LocalizedText)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.LocalizedText);
        }


        /// <summary>
        /// Check if safe cast [Variant to StatusCode] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a StatusCode.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to StatusCode.</exception>
        public StatusCode ToStatusCode()
        {
            return (StatusCode)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.StatusCode);
        }


        /// <summary>
        /// Check if safe cast [Variant to ExtensionObject] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.
        /// </summary>
        /// <returns>The value as a ExtensionObject.</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to ExtensionObject.</exception>
        public ExtensionObject ToExtensionObject()
        {
            return (ExtensionObject)TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.ExtensionObject);
        }


        /// <summary>
        /// Check if safe cast [Variant to Boolean[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a Boolean[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to Boolean[].</exception>
        public bool[] ToBooleanArray()
        {
            // Array conversions pass the element type to Cast; the stored rank decides whether an
            // array comes back.
            return (bool[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Boolean);
        }


        /// <summary>
        /// Check if safe cast [Variant to SByte[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a SByte[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to SByte[].</exception>
        public sbyte[] ToSByteArray()
        {
            return (sbyte[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.SByte);
        }


        /// <summary>
        /// Check if safe cast [Variant to Byte[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a Byte[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to Byte[].</exception>
        public byte[] ToByteArray()
        {
            // A scalar ByteString is already its bytes, so they are copied into a new array
            // instead of being converted element by element.
            if (m_typeInfo.BuiltInType == BuiltInType.ByteString && m_typeInfo.ValueRank == ValueRanks.Scalar)
                return (m_value as IEnumerable<byte>).ToArray();

            // Other values are converted as Byte elements, using the stored rank.
            return (byte[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Byte);
        }


        /// <summary>
        /// Check if safe cast [Variant to Int16[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a Int16[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to Int16[].</exception>
        public short[] ToInt16Array()
        {
            return (short[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Int16);
        }


        /// <summary>
        /// Check if safe cast [Variant to UInt16[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a UInt16[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to UInt16[].</exception>
        public ushort[] ToUInt16Array()
        {
            return (ushort[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.UInt16);
        }


        /// <summary>
        /// Check if safe cast [Variant to Int32[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a Int32[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to Int32[].</exception>
        public int[] ToInt32Array()
        {
            return (int[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Int32);
        }


        /// <summary>
        /// Check if safe cast [Variant to UInt32[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a UInt32[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to UInt32[].</exception>
        public uint[] ToUInt32Array()
        {
            return (uint[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.UInt32);
        }


        /// <summary>
        /// Check if safe cast [Variant to Int64[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a Int64[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to Int64[].</exception>
        public long[] ToInt64Array()
        {
            return (long[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Int64);
        }


        /// <summary>
        /// Check if safe cast [Variant to UInt64[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a UInt64[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to UInt64[].</exception>
        public ulong[] ToUInt64Array()
        {
            return (ulong[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.UInt64);
        }


        /// <summary>
        /// Check if safe cast [Variant to Float[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a Float[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to Float[].</exception>
        public float[] ToFloatArray()
        {
            return (float[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Float);
        }


        /// <summary>
        /// Check if safe cast [Variant to Double[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a Double[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to Double[].</exception>
        public double[] ToDoubleArray()
        {
            return (double[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Double);
        }

        /// <summary>
        /// Check if safe cast [Variant to String[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a String[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to String[].</exception>
        public string[] ToStringArray()
        {
            return (string[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.String);
        }


        /// <summary>
        /// Check if safe cast [Variant to DateTime[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a DateTime[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to DateTime[].</exception>
        public DateTime[] ToDateTimeArray()
        {
            return (DateTime[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.DateTime);
        }


        /// <summary>
        /// Check if safe cast [Variant to Uuid[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a Uuid[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to Uuid[].</exception>
        public Uuid[] ToGuidArray()
        {
            return (Uuid[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Guid);
        }


        /// <summary>
        /// Check if safe cast [Variant to ByteString[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a ByteString[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to ByteString[].</exception>
        public byte[][] ToByteStringArray()
        {
            return (byte[][])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.ByteString);
        }


        /// <summary>
        /// Check if safe cast [Variant to XmlElement[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a XmlElement[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to XmlElement[].</exception>
        public XmlElement[] ToXmlElementArray()
        {
            return (XmlElement[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.XmlElement);
        }


        /// <summary>
        /// Check if safe cast [Variant to NodeId[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a NodeId[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to NodeId[].</exception>
        public NodeId[] ToNodeIdArray()
        {
            return (NodeId[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.NodeId);
        }


        /// <summary>
        /// Check if safe cast [Variant to ExpandedNodeId[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a ExpandedNodeId[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to ExpandedNodeId[].</exception>
        public ExpandedNodeId[] ToExpandedNodeIdArray()
        {
            return (ExpandedNodeId[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.ExpandedNodeId);
        }


        /// <summary>
        /// Check if safe cast [Variant to QualifiedName[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a QualifiedName[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to QualifiedName[].</exception>
        public QualifiedName[] ToQualifiedNameArray()
        {
            return (QualifiedName[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.QualifiedName);
        }


        /// <summary>
        /// Check if safe cast [Variant to LocalizedText[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a LocalizedText[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to LocalizedText[].</exception>
        public LocalizedText[] ToLocalizedTextArray()
        {
            return (LocalizedText[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.LocalizedText);
        }


        /// <summary>
        /// Check if safe cast [Variant to StatusCode[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a StatusCode[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to StatusCode[].</exception>
        public StatusCode[] ToStatusCodeArray()
        {
            return (StatusCode[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.StatusCode);
        }


        /// <summary>
        /// Check if safe cast [Variant to ExtensionObject[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a ExtensionObject[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to ExtensionObject[].</exception>
        public ExtensionObject[] ToExtensionObjectArray()
        {
            return (ExtensionObject[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.ExtensionObject);
        }


        /// <summary>
        /// Check if safe cast [Variant to Variant[]] is possible and performe cast operation if safe. 
        /// Throws InvalidcastException if cast can cause a loss of data.  
        /// </summary>
        /// <returns>The value as a Variant[].</returns>
        /// <exception cref="System.InvalidCastException">Value cannot be cast safely to Variant[].</exception>
        public Variant[] ToVariantArray()
        {
            return (Variant[])TypeUtils.Cast(m_value, m_typeInfo, BuiltInType.Variant);
        }
        #endregion

        #region Implicit Operators

        /// <summary>
        /// Performs an implicit cast from System.Boolean to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(bool source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.Boolean[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(bool[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.SByte to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(sbyte source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.SByte[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(sbyte[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.Byte to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(byte source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.Byte[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(byte[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.Int16 to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(short source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.Int16[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(short[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.UInt16 to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(ushort source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.UInt16[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(ushort[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.Int32 to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(int source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.Int32[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(int[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.UInt32 to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(uint source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.UInt32[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(uint[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.Int64 to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(long source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.Int64[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(long[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.UInt64 to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(ulong source) { return new Variant(source); }
        /// <summary>
        /// Performs an implicit cast from System.UInt64[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(ulong[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.Single to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(float source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.Single[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(float[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.Double to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(double source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.Double[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(double[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.DateTime to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(DateTime source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.DateTime[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(DateTime[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.Guid to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(Guid source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.Guid[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(Guid[] source) { return new Variant(source); }


        /// <summary>
        /// Performs an implicit cast from Uuid to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>
        public static implicit operator Variant(Uuid source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from Uuid[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(Uuid[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.String to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(string source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.String[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(string[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from an array of byte strings to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(byte[][] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from NormeTra.UaBase.QualifiedName to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(QualifiedName source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from NormeTra.UaBase.QualifiedName[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(QualifiedName[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from NormeTra.UaBase.LocalizedText to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(LocalizedText source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from NormeTra.UaBase.LocalizedText[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(LocalizedText[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from NormeTra.UaBase.NodeId to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(NodeId source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from NormeTra.UaBase.NodeId[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(NodeId[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from NormeTra.UaBase.ExpandedNodeId to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(ExpandedNodeId source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from NormeTra.UaBase.ExpandedNodeId[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(ExpandedNodeId[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from NormeTra.UaBase.StatusCode to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(StatusCode source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from NormeTra.UaBase.StatusCode[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(StatusCode[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.Xml.XmlElement to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(XmlElement source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from System.Xml.XmlElement[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(XmlElement[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from NormeTra.UaBase.EncodeableObject to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(EncodeableObject source) { return new Variant((IEncodeable)source); }

        /// <summary>
        /// Performs an implicit cast from NormeTra.UaBase.EncodeableObject[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(EncodeableObject[] source) { return new Variant((IEnumerable<IEncodeable>)source); }

        /// <summary>
        /// Performs an implicit cast from NormeTra.UaBase.ExtensionObject to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(ExtensionObject source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from NormeTra.UaBase.ExtensionObject[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(ExtensionObject[] source) { return new Variant(source); }

        /// <summary>
        /// Performs an implicit cast from NormeTra.UaBase.Variant[] to NormeTra.UaBase.Variant
        /// </summary>
        /// <param name="source">The value to assign.</param>
        /// <returns>The result of the cast operation.</returns>

        public static implicit operator Variant(Variant[] source) { return new Variant(source); }
        #endregion


        #region Private Methods

        /// <summary>
        /// Changes the value to the type specified.
        /// </summary>
        /// <param name="typeInfo">The new type info.</param>
        /// <param name="value">The new value.</param>
        internal void Set(TypeInfo typeInfo, object value)
        {
            // A Variant passed in as the value is unwrapped so that its own value and type replace
            // the arguments; this stops a Variant from being nested inside another Variant.
            Variant? variant = value as Variant?;

            if (variant != null)
            {
                value = variant.Value.Value;
                // The inner Variant's TypeInfo property never returns null, so the caller's
                // typeInfo is always discarded here and the inner type wins.
                typeInfo = variant.Value.TypeInfo;
            }

            // When no type is given, the type is inferred from the runtime value, as happens for
            // Variant.Null and the general object constructor.
            if (typeInfo == null)
            {
                typeInfo = TypeInfo.Construct(value);
            }
            else
            {
                switch (typeInfo.BuiltInType)
                {
                    // Number, Integer and UInteger are abstract types that cannot be stored, so
                    // the concrete type is taken from the runtime value instead.
                    case BuiltInType.Number: { typeInfo = TypeInfo.Construct(value); break; }
                    case BuiltInType.Integer: { typeInfo = TypeInfo.Construct(value); break; }
                    case BuiltInType.UInteger: { typeInfo = TypeInfo.Construct(value); break; }
                    // A one-dimensional Byte array is stored as a scalar ByteString. For example,
                    // new Variant(new byte[] { 1, 2 }) reports DataType ByteString with ValueRank
                    // Scalar, not Byte with rank OneDimension.
                    case BuiltInType.Byte:
                    {
                        if (typeInfo.ValueRank == ValueRanks.OneDimension)
                        {
                            typeInfo = TypeInfo.Scalars.ByteString;
                        }
                        break;
                    }
                }
            }

            // The type is assigned before normalizing because Normalize selects its conversion
            // from this final type, not from the one the caller passed.
            m_typeInfo = typeInfo;
            m_value = Normalize(typeInfo, value);
        }

        /// <summary>
        /// Converts a value to a scalar or array.
        /// </summary>
        /// <param name="typeInfo">The type info for the value to convert.</param>
        /// <param name="value">The value to convert.</param>
        /// <returns>The value with a normalized representation.</returns>
        private object Normalize(TypeInfo typeInfo, object value)
        {
            // ByteString, Guid and ExtensionObject need element conversion and are handled before
            // the generic rank checks below, whatever their rank.
            switch (typeInfo.BuiltInType)
            {
                case BuiltInType.ByteString: { return NormalizeByteString(typeInfo, value); }
                case BuiltInType.Guid: { return NormalizeGuid(typeInfo, value); }
                case BuiltInType.ExtensionObject: { return NormalizeExtensionObject(typeInfo, value); }
            }

            // Any other one-dimensional value becomes a typed array, and any higher rank becomes a
            // Matrix; scalars are stored unchanged.
            if (typeInfo.ValueRank == ValueRanks.OneDimension)
            {
                return NormalizeArray(typeInfo, value);
            }

            if (typeInfo.ValueRank > ValueRanks.OneDimension)
            {
                return NormalizeMatrix(typeInfo, value);
            }

            return value;
        }

        /// <summary>
        /// Converts a value to a guid or array of guids.
        /// </summary>
        /// <param name="typeInfo">The type info.</param>
        /// <param name="value">The value.</param>
        /// <returns>The guid or array of guids.</returns>
        private object NormalizeGuid(TypeInfo typeInfo, object value)
        {
            // Scalar Guids are stored as Uuid so that ToGuid can always cast the stored value to
            // Uuid.
            if (typeInfo.ValueRank == ValueRanks.Scalar)
            {
                if (typeof(Guid).IsInstanceOfType(value))
                {
                    return new Uuid((Guid)value);
                }

                // A value that is already a Uuid, or of any other type, is stored as given.
                return value;
            }

            if (typeInfo.ValueRank == ValueRanks.OneDimension)
            {
                // A sequence of Guid is copied element by element into a new Uuid array, so later
                // changes to the caller's collection do not reach the variant.
                IEnumerable<Guid> source = value as IEnumerable<Guid>;

                if (source != null)
                {
                    List<Uuid> list = new List<Uuid>();

                    foreach (Guid element in source)
                    {
                        list.Add((Uuid)element);
                    }

                    // An empty Guid sequence yields an empty Uuid array, not null.
                    return list.ToArray();
                }

                // Values that are not Guid sequences, such as a Uuid array, go through the generic
                // array normalization.
                return NormalizeArray(typeInfo, value);
            }

            if (typeInfo.ValueRank > ValueRanks.OneDimension)
            {
                // A multi-dimensional array enumerates only as object, so a Guid array is found by
                // its element type; other values fall through to NormalizeMatrix.
                Array array = value as Array;

                if (array != null && array.GetType().GetElementType() == typeof(Guid))
                {
                    List<Uuid> list = new List<Uuid>();
                    int[] dimensions = new int[array.Rank];

                    // The elements are flattened in row order and converted to Uuid, the element
                    // type that a Guid Matrix holds.
                    foreach (Guid element in array)
                    {
                        list.Add((Uuid)element);
                    }

                    // copy the dimensions.
                    for (int ii = 0; ii < dimensions.Length; ii++)
                    {
                        dimensions[ii] = array.GetLength(ii);
                    }

                    return new Matrix(list.ToArray(), BuiltInType.Guid, dimensions);
                }

                return NormalizeMatrix(typeInfo, value);
            }

            return value;
        }

        /// <summary>
        /// Converts a value to an extension object or array of extension objects.
        /// </summary>
        /// <param name="typeInfo">The type info.</param>
        /// <param name="value">The value.</param>
        /// <returns>The extension object or array of extension objects.</returns>
        private object NormalizeExtensionObject(TypeInfo typeInfo, object value)
        {
            // A bare IEncodeable is wrapped in an ExtensionObject, so the stored scalar is always
            // an ExtensionObject when the input was encodeable.
            if (typeInfo.ValueRank == ValueRanks.Scalar)
            {
                IEncodeable source = value as IEncodeable;

                if (source != null)
                {
                    return new ExtensionObject(source);
                }

                // An ExtensionObject, or any other value, is stored as given.
                return value;
            }

            if (typeInfo.ValueRank == ValueRanks.OneDimension)
            {
                // Each encodeable element is wrapped in its own ExtensionObject. A null element is
                // passed to the ExtensionObject constructor as it is.
                IEnumerable<IEncodeable> source = value as IEnumerable<IEncodeable>;

                if (source != null)
                {
                    List<ExtensionObject> list = new List<ExtensionObject>();

                    foreach (IEncodeable element in source)
                    {
                        list.Add(new ExtensionObject(element));
                    }

                    return list.ToArray();
                }

                // An ExtensionObject array is not an IEnumerable of IEncodeable, so it reaches
                // this branch and is kept as the array it already is.
                return NormalizeArray(typeInfo, value);
            }

            if (typeInfo.ValueRank > ValueRanks.OneDimension)
            {
                IEnumerable<IEncodeable> source = value as IEnumerable<IEncodeable>;

                if (source != null)
                {
                    Array array = value as Array;

                    if (array != null)
                    {
                        Matrix matrix = new Matrix(array, BuiltInType.ExtensionObject);
                        List<ExtensionObject> list = new List<ExtensionObject>();

                        // Every flattened element is treated as IEncodeable while the matrix is
                        // rebuilt as ExtensionObjects with the same dimensions.
                        foreach (IEncodeable element in matrix.Elements)
                        {
                            list.Add(new ExtensionObject(element));
                        }

                        // copy the dimensions.
                        return new Matrix(list.ToArray(), BuiltInType.ExtensionObject, matrix.Dimensions);
                    }
                }

                return NormalizeMatrix(typeInfo, value);
            }

            return value;
        }

        /// <summary>
        /// Converts an value to an array.
        /// </summary>
        /// <param name="typeInfo">The TypeInfo for the value.</param>
        /// <param name="value">The value.</param>
        /// <returns>The array or value if the value could not be converted.</returns>
        private object NormalizeArray(TypeInfo typeInfo, object value)
        {
            // An array of any element type is returned unchanged. It is not copied, so the variant
            // shares it with the caller.
            if (value is Array)
            {
                return value;
            }

            // Non-array lists are copied into a typed array of the built-in type, normalizing each
            // element as a scalar. For example, a List of three Guid values becomes a Uuid array
            // of length 3.
            IList source = value as IList;

            if (source != null)
            {
                Array array = TypeUtils.CreateArray(typeInfo.BuiltInType, source.Count);

                // The element type info uses rank Scalar, so Guid and ExtensionObject elements are
                // converted individually by Normalize.
                TypeInfo scalarTypeInfo = new TypeInfo(typeInfo.BuiltInType, ValueRanks.Scalar);

                for (int ii = 0; ii < source.Count; ii++)
                {
                    object normalizedValue = Normalize(scalarTypeInfo, source[ii]);
                    array.SetValue(normalizedValue, ii);
                }

                return array;
            }

            // Sequences that are neither arrays nor IList, such as a lazy LINQ query, are stored
            // as they are and are not materialized.
            return value;
        }

        /// <summary>
        /// Converts an value to an matrix.
        /// </summary>
        /// <param name="typeInfo">The TypeInfo for the value.</param>
        /// <param name="value">The value.</param>
        /// <returns>The matrix or value if the value could not be converted.</returns>
        private object NormalizeMatrix(TypeInfo typeInfo, object value)
        {
            // An existing Matrix is kept; a multi-dimensional array is wrapped with the declared
            // built-in type.
            if (value is Matrix)
            {
                return value;
            }

            Array array = value as Array;

            if (array != null)
            {
                return new Matrix(array, typeInfo.BuiltInType);
            }

            return value;
        }

        /// <summary>
        /// Converts an value to an bytestring or array of bytestrings.
        /// </summary>
        /// <param name="typeInfo">The TypeInfo for the value.</param>
        /// <param name="value">The value.</param>
        /// <returns>The bytestring or array of bytestrings or value if the value could not be converted.</returns>
        private object NormalizeByteString(TypeInfo typeInfo, object value)
        {
            // A scalar ByteString is always stored as byte[]; a ByteString object is converted to
            // its bytes.
            if (typeInfo.ValueRank == ValueRanks.Scalar)
            {
                if (value is Byte[])
                {
                    return value;
                }

                ByteString bytestring = value as ByteString;

                // Object.ReferenceEquals is used so that the null test does not depend on any
                // equality operator overloads defined on ByteString.
                if (!Object.ReferenceEquals(bytestring, null))
                {
                    return (byte[])bytestring;
                }
            }

            // ByteString arrays and matrices use the generic array and matrix normalization.
            if (typeInfo.ValueRank == ValueRanks.OneDimension)
            {
                return NormalizeArray(typeInfo, value);
            }

            if (typeInfo.ValueRank > ValueRanks.OneDimension)
            {
                return NormalizeMatrix(typeInfo, value);
            }

            return value;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Holds the normalized value: null, a scalar, a one-dimensional array, or a Matrix for
        /// higher ranks.
        /// </summary>
        private object m_value;
        /// <summary>
        /// Null only for a default-constructed struct; readers map null to Unknown, Null or Scalar.
        /// </summary>
        private TypeInfo m_typeInfo;
        #endregion
    }


}
