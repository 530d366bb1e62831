using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// Copies, compares, converts and creates values of the built-in types.
    /// </summary>
    public static class TypeUtils
    {
        #region Clone and IsEqual
        /// <summary>
        /// Makes a deep copy: value types and strings are returned, arrays are copied element by
        /// element, XML is cloned and anything else through ICloneable.
        /// </summary>
        public static object Clone(object value)
        {
            // A null value copies to null.
            if (value == null) return null;

            Type type = value.GetType();

            // Strings are immutable and a value type comes back as the boxed value passed in, so
            // neither is copied further.
            if (type.IsValueType || value is string) return value;

            Array array = value as Array;

            if (array != null)
            {
                // Array.Clone copies only the slots, which for value-type elements is already a
                // full copy.
                Array clone = (Array)array.Clone();

                // Reference-type elements are replaced one by one with their own deep copies.
                if (!type.GetElementType().IsValueType)
                {
                    int[] indices = new int[array.Rank];

                    for (int ii = 0; ii < array.Length; ii++)
                    {
                        // Turns the flat position ii into one index per dimension, last dimension
                        // fastest: in a 2x3 array ii = 4 gives [1, 1].
                        int rest = ii;
                        for (int jj = array.Rank - 1; jj >= 0; jj--) { indices[jj] = rest % array.GetLength(jj); rest /= array.GetLength(jj); }
                        clone.SetValue(Clone(array.GetValue(indices)), indices);
                    }
                }

                return clone;
            }

            XmlNode node = value as XmlNode;

            // Copies the node with all its children and attributes.
            if (node != null) return node.CloneNode(true);

            ICloneable cloneable = value as ICloneable;

            // How deep this copy goes is up to the type's own Clone.
            if (cloneable != null) return cloneable.Clone();

            // A value that is not an array, XML or ICloneable cannot be copied.
            throw new NotSupportedException("Cannot copy a value of type " + type.FullName + ".");
        }

        /// <summary>
        /// Compares two values: encodeables with IsEqual, sequences element by element, XML by its
        /// text, anything else with Equals.
        /// </summary>
        public static bool IsEqual(object value1, object value2)
        {
            // Also covers both values being null.
            if (Object.ReferenceEquals(value1, value2)) return true;

            // Exactly one value is null. It equals the other only if that one is an empty
            // collection, so null matches new int[0] but not 0 or an empty string.
            if (value1 == null || value2 == null)
            {
                return IsNullOrEmpty(value1) && IsNullOrEmpty(value2) && (value1 is IEnumerable || value2 is IEnumerable);
            }

            IEncodeable encodeable = value1 as IEncodeable;
            // The second value must also be encodeable, and the first value's IsEqual decides.
            if (encodeable != null) return value2 is IEncodeable && encodeable.IsEqual((IEncodeable)value2);

            XmlNode node1 = value1 as XmlNode;
            // Nodes are compared by their serialized text, so the same content with attributes in
            // another order is unequal.
            if (node1 != null) return value2 is XmlNode && node1.OuterXml == ((XmlNode)value2).OuterXml;

            // Strings stay out of this path, so a string never equals a char sequence such as a
            // char[].
            if (!(value1 is string) && value1 is IEnumerable && value2 is IEnumerable && !(value2 is string))
            {
                IEnumerator e1 = ((IEnumerable)value1).GetEnumerator();
                IEnumerator e2 = ((IEnumerable)value2).GetEnumerator();

                // Walks both sequences in step. A different length is unequal and elements compare
                // recursively, so an int[] and a List<int> with the same items are equal.
                while (true)
                {
                    bool more1 = e1.MoveNext();
                    bool more2 = e2.MoveNext();
                    if (more1 != more2) return false;
                    if (!more1) return true;
                    if (!IsEqual(e1.Current, e2.Current)) return false;
                }
            }

            // Two variants are compared by what they hold. Their type info plays no part.
            if (value1 is Variant && value2 is Variant) return IsEqual(((Variant)value1).Value, ((Variant)value2).Value);

            // Equals on boxed numbers also compares the type, so an int 1 and a long 1 are
            // unequal.
            return value1.Equals(value2);
        }

        /// <summary>
        /// Only an ICollection with Count 0 counts as empty. An empty IEnumerable that is not a
        /// collection does not.
        /// </summary>
        private static bool IsNullOrEmpty(object value)
        {
            if (value == null) return true;
            ICollection collection = value as ICollection;
            return collection != null && collection.Count == 0;
        }
        #endregion

        #region Arrays and Defaults
        /// <summary>Creates an array of the .NET type that holds the built-in type.</summary>
        public static Array CreateArray(BuiltInType builtInType, int length)
        {
            return Array.CreateInstance(TypeInfo.GetSystemType(builtInType), length);
        }

        /// <summary>Returns the value a field of the built-in type has when nothing is set.</summary>
        public static Variant GetDefaultValue(BuiltInType builtInType)
        {
            return new Variant(GetDefaultObject(builtInType), new TypeInfo(builtInType, ValueRanks.Scalar));
        }

        private static object GetDefaultObject(BuiltInType builtInType)
        {
            switch (builtInType)
            {
                case BuiltInType.Boolean: return false;
                case BuiltInType.SByte: return (sbyte)0;
                case BuiltInType.Byte: return (byte)0;
                case BuiltInType.Int16: return (short)0;
                case BuiltInType.UInt16: return (ushort)0;
                // An enumeration defaults to the Int32 zero.
                case BuiltInType.Int32: case BuiltInType.Enumeration: return 0;
                case BuiltInType.UInt32: return 0u;
                case BuiltInType.Int64: return 0L;
                case BuiltInType.UInt64: return 0UL;
                case BuiltInType.Float: return 0f;
                case BuiltInType.Double: return 0d;
                case BuiltInType.DateTime: return DateTime.MinValue;
                // The Guid type is held as Uuid, not System.Guid.
                case BuiltInType.Guid: return Uuid.Empty;
                case BuiltInType.NodeId: return NodeId.Null;
                case BuiltInType.ExpandedNodeId: return ExpandedNodeId.Null;
                // A status code that is not set means Good.
                case BuiltInType.StatusCode: return new StatusCode(StatusCodes.Good);
                case BuiltInType.QualifiedName: return QualifiedName.Null;
                case BuiltInType.LocalizedText: return LocalizedText.Null;
                case BuiltInType.ExtensionObject: return new ExtensionObject();
                case BuiltInType.Variant: return Variant.Null;
            }

            // Every type without a case above, such as String, ByteString, XmlElement, DataValue
            // and DiagnosticInfo, defaults to null.
            return null;
        }

        /// <summary>
        /// Makes a type that carries the UA type definition attribute known to the framework: an
        /// encodeable type is registered with the global factory.
        /// </summary>
        public static void RegisterTypeDefinition(Type systemType)
        {
            EncodeableFactory.GlobalFactory.AddEncodeableType(systemType);
        }
        #endregion

        #region Cast
        /// <summary>Converts a value, whose type is found from the value, to the target type.</summary>
        public static object Cast(object value, BuiltInType targetType)
        {
            return Cast(value, TypeInfo.Construct(value), targetType);
        }

        /// <summary>
        /// Converts a scalar or array to the target built-in type; a conversion that would lose
        /// data or has no rule throws InvalidCastException.
        /// </summary>
        public static object Cast(object value, TypeInfo sourceType, BuiltInType targetType)
        {
            // Null converts to null for every target type.
            if (value == null) return null;

            // A variant is unwrapped, and its own type info replaces the one given.
            if (value is Variant) { Variant variant = (Variant)value; return Cast(variant.Value, variant.TypeInfo, targetType); }

            Matrix matrix = value as Matrix;

            if (matrix != null)
            {
                // The elements are cast as a flat one-dimensional array, and the dimensions carry
                // over unchanged.
                return new Matrix((Array)Cast(matrix.Elements, new TypeInfo(matrix.BuiltInType, ValueRanks.OneDimension), targetType), targetType, matrix.Dimensions);
            }

            // A value rank of 0 or more means an array. Without type info, a byte[] is a
            // ByteString scalar, not an array of bytes.
            bool isArray = (sourceType != null && sourceType.ValueRank >= 0) || (value is Array && !(value is byte[]));

            if (isArray && value is IList)
            {
                IList source = (IList)value;
                Array array = CreateArray(targetType, source.Count);

                // Each element is converted on its own, and the first that fails throws for the
                // whole array.
                for (int ii = 0; ii < source.Count; ii++) array.SetValue(CastScalar(source[ii], targetType), ii);

                return array;
            }

            return CastScalar(value, targetType);
        }

        private static object CastScalar(object value, BuiltInType targetType)
        {
            if (value == null) return null;
            // Elements of a variant array arrive wrapped, and a variant holding null gives null.
            if (value is Variant) value = ((Variant)value).Value;
            if (value == null) return null;

            try
            {
                switch (targetType)
                {
                    case BuiltInType.Boolean:
                        if (value is bool) return value;
                        if (value is string) return ToBoolean((string)value);
                        // Any nonzero number is true, so 0.5 gives true.
                        return ToNumber(value) != 0;
                    // The narrowing throws OverflowException when out of range, such as 300 to
                    // Byte. The handler below turns it into InvalidCastException.
                    case BuiltInType.SByte: return checked((sbyte)ToInteger(value));
                    case BuiltInType.Byte: return checked((byte)ToInteger(value));
                    case BuiltInType.Int16: return checked((short)ToInteger(value));
                    case BuiltInType.UInt16: return checked((ushort)ToInteger(value));
                    case BuiltInType.Int32: case BuiltInType.Enumeration: return checked((int)ToInteger(value));
                    // A status code becomes its raw code.
                    case BuiltInType.UInt32: return value is StatusCode ? ((StatusCode)value).Code : checked((uint)ToInteger(value));
                    case BuiltInType.Int64: return checked((long)ToInteger(value));
                    case BuiltInType.UInt64: return value is ulong ? value : checked((ulong)ToInteger(value));
                    case BuiltInType.Float:
                        if (value is float) return value;
                        double d = ToNumber(value);
                        // Finite doubles beyond the Float range throw rather than turning into
                        // infinity: 1e39 throws, 1e38 does not. NaN and infinities convert as they
                        // are.
                        if (!Double.IsNaN(d) && !Double.IsInfinity(d) && (d > Single.MaxValue || d < -Single.MaxValue)) throw new OverflowException();
                        return (float)d;
                    case BuiltInType.Double: return ToNumber(value);
                    case BuiltInType.String: return ToText(value);
                    case BuiltInType.DateTime:
                        if (value is DateTime) return value;
                        // Strings are read as xs:dateTime and returned in UTC.
                        if (value is string) return XmlConvert.ToDateTime((string)value, XmlDateTimeSerializationMode.Utc);
                        // Each break ends at the no-rule exception below the switch.
                        break;
                    case BuiltInType.Guid:
                        if (value is Uuid) return value;
                        if (value is Guid) return new Uuid((Guid)value);
                        if (value is string) return new Uuid((string)value);
                        // The byte array must hold exactly 16 bytes, or the Guid constructor
                        // throws.
                        if (value is byte[]) return new Uuid(new Guid((byte[])value));
                        break;
                    case BuiltInType.ByteString:
                        if (value is byte[]) return value;
                        if (value is Uuid) return ((Uuid)value).ToByteArray();
                        // Uses the byte layout of Guid.ToByteArray.
                        if (value is Guid) return ((Guid)value).ToByteArray();
                        if (value is string) return ByteString.Parse((string)value).Value;
                        break;
                    case BuiltInType.XmlElement:
                        if (value is XmlElement) return value;
                        // The text must be a complete XML document, and its root element is
                        // returned.
                        if (value is string) { XmlDocument document = new XmlDocument(); document.LoadXml((string)value); return document.DocumentElement; }
                        break;
                    case BuiltInType.NodeId:
                        if (value is NodeId) return value;
                        if (value is ExpandedNodeId) return (NodeId)(ExpandedNodeId)value;
                        if (value is string) return NodeId.Parse((string)value);
                        break;
                    case BuiltInType.ExpandedNodeId:
                        if (value is ExpandedNodeId) return value;
                        if (value is NodeId) return new ExpandedNodeId((NodeId)value);
                        if (value is string) return ExpandedNodeId.Parse((string)value);
                        break;
                    case BuiltInType.StatusCode:
                        if (value is StatusCode) return value;
                        if (value is uint) return new StatusCode((uint)value);
                        // The text must be a decimal number.
                        if (value is string) return new StatusCode(Convert.ToUInt32((string)value, CultureInfo.InvariantCulture));
                        break;
                    case BuiltInType.QualifiedName:
                        if (value is QualifiedName) return value;
                        if (value is string) return QualifiedName.Parse((string)value);
                        break;
                    case BuiltInType.LocalizedText:
                        if (value is LocalizedText) return value;
                        if (value is string) return new LocalizedText((string)value);
                        break;
                    case BuiltInType.ExtensionObject:
                        if (value is ExtensionObject) return value;
                        if (value is IEncodeable) return new ExtensionObject((IEncodeable)value);
                        break;
                    case BuiltInType.DataValue:
                        if (value is DataValue) return value;
                        break;
                    case BuiltInType.Variant:
                        // Any value is wrapped with no type info.
                        return new Variant(value, null);
                    case BuiltInType.DiagnosticInfo:
                        if (value is DiagnosticInfo) return value;
                        break;
                }
            }
            catch (InvalidCastException)
            {
                // Cast errors raised here pass through unwrapped, so their specific message is
                // kept.
                throw;
            }
            catch (Exception e)
            {
                // Format, overflow and argument errors become a cast failure naming the value and
                // target, with the original as the inner exception.
                throw new InvalidCastException(String.Format(CultureInfo.InvariantCulture, "Cannot convert {0} '{1}' to {2}.", value.GetType().Name, value, targetType), e);
            }

            // Reached when the target type has no rule for this kind of value.
            throw new InvalidCastException(String.Format(CultureInfo.InvariantCulture, "Cannot convert {0} to {1}.", value.GetType().Name, targetType));
        }

        private static bool ToBoolean(string text)
        {
            // Only "true" and "false" in any case, plus "1" and "0", are accepted. Surrounding
            // spaces are not.
            if (String.Equals(text, "true", StringComparison.OrdinalIgnoreCase) || text == "1") return true;
            if (String.Equals(text, "false", StringComparison.OrdinalIgnoreCase) || text == "0") return false;
            throw new FormatException("Not a boolean: " + text);
        }

        /// <summary>An integer value as decimal; a fraction is a loss of data.</summary>
        private static decimal ToInteger(object value)
        {
            // Decimal holds every Int64 and UInt64 value exactly, so the caller's narrowing is the
            // only range check.
            if (value is bool) return (bool)value ? 1 : 0;
            // Integer style allows a sign and surrounding spaces but no decimal point, so "12.0"
            // fails.
            if (value is string) return Decimal.Parse((string)value, NumberStyles.Integer, CultureInfo.InvariantCulture);
            if (value is StatusCode) return ((StatusCode)value).Code;
            // An enumeration gives its underlying number.
            if (value is Enum) return Convert.ToDecimal(value, CultureInfo.InvariantCulture);

            if (value is float || value is double)
            {
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                // Only whole, finite values pass: 3.0 gives 3, while 3.5, NaN and infinities
                // throw.
                if (Double.IsNaN(d) || Double.IsInfinity(d) || Math.Floor(d) != d) throw new InvalidCastException("The value " + d.ToString(CultureInfo.InvariantCulture) + " has a fraction.");
                return (decimal)d;
            }

            // DateTime is IConvertible but has no numeric value.
            if (value is IConvertible && !(value is DateTime)) return Convert.ToDecimal(value, CultureInfo.InvariantCulture);

            throw new InvalidCastException("Not a number: " + value.GetType().Name);
        }

        private static double ToNumber(object value)
        {
            if (value is bool) return (bool)value ? 1 : 0;
            // With Float style and the invariant culture, "1.5e3" gives 1500, and a comma is never
            // a decimal separator.
            if (value is string) return Double.Parse((string)value, NumberStyles.Float, CultureInfo.InvariantCulture);
            if (value is IConvertible && !(value is DateTime)) return Convert.ToDouble(value, CultureInfo.InvariantCulture);
            throw new InvalidCastException("Not a number: " + value.GetType().Name);
        }

        private static string ToText(object value)
        {
            if (value is string) return (string)value;
            // Lower case as in XML, unlike Boolean.ToString.
            if (value is bool) return (bool)value ? "true" : "false";
            // Written as xs:dateTime in UTC.
            if (value is DateTime) return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.Utc);
            if (value is byte[]) return new ByteString((byte[])value).ToString();
            if (value is XmlElement) return ((XmlElement)value).OuterXml;
            // Only the text is kept, and the locale is dropped.
            if (value is LocalizedText) return ((LocalizedText)value).Text;
            // The invariant culture keeps the text independent of the current culture, so 1.5 is
            // always "1.5".
            if (value is IFormattable) return ((IFormattable)value).ToString(null, CultureInfo.InvariantCulture);
            return value.ToString();
        }
        #endregion
    }
}
