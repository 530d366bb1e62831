using System;
using System.Collections.Generic;
using System.Xml;

namespace NormeTra.UaBase
{
    /// <summary>
    /// The built-in type and value rank of a value.
    /// </summary>
    public class TypeInfo : IFormattable
    {
        public TypeInfo()
        {
            // Null with rank Any; this is what Unknown holds.
            m_builtInType = BuiltInType.Null;
            m_valueRank = ValueRanks.Any;
        }

        public TypeInfo(BuiltInType builtInType, int valueRank)
        {
            m_builtInType = builtInType;
            m_valueRank = valueRank;
        }

        public BuiltInType BuiltInType { get { return m_builtInType; } }

        public int ValueRank { get { return m_valueRank; } }

        public static readonly TypeInfo Unknown = new TypeInfo();

        /// <summary>
        /// Returns the type info of a value by its run-time type; Unknown if it is not a UA type.
        /// </summary>
        public static TypeInfo Construct(object value)
        {
            if (value == null) return TypeInfo.Unknown;
            // A Variant already carries its own type info.
            if (value is Variant) return ((Variant)value).TypeInfo;
            // The rank of a Matrix is its number of dimensions.
            if (value is Matrix) return new TypeInfo(((Matrix)value).BuiltInType, ((Matrix)value).Dimensions.Length);

            TypeInfo typeInfo = Construct(value.GetType());

            // Catches encodeable values whose run-time type did not map to a built-in type.
            if (typeInfo.BuiltInType == BuiltInType.Null && value is IEncodeable) return TypeInfo.Scalars.ExtensionObject;

            return typeInfo;
        }

        /// <summary>
        /// Returns the type info of a .NET type: a built-in type, its array, or Unknown.
        /// </summary>
        public static TypeInfo Construct(Type systemType)
        {
            if (systemType == null) return TypeInfo.Unknown;

            BuiltInType builtInType = GetBuiltInType(systemType);

            // byte[] maps to a scalar ByteString here, never to an array of Byte.
            if (builtInType != BuiltInType.Null) return new TypeInfo(builtInType, ValueRanks.Scalar);

            if (systemType.IsArray)
            {
                Type elementType = systemType.GetElementType();
                // A multi-dimensional array keeps its rank: int[,] gives Int32 with rank 2.
                int rank = systemType.GetArrayRank();

                if (elementType == typeof(byte) && rank == 1) return TypeInfo.Scalars.ByteString;

                builtInType = GetBuiltInType(elementType);

                // Jagged arrays of other types give Unknown; byte[][] gives a one-dimensional
                // ByteString array.
                if (builtInType == BuiltInType.Null && elementType.IsArray && elementType.GetElementType() == typeof(byte)) builtInType = BuiltInType.ByteString;

                if (builtInType != BuiltInType.Null) return new TypeInfo(builtInType, rank);
            }

            // Collections such as List<int> count as one-dimensional arrays if they implement
            // IEnumerable of their single type argument.
            if (systemType.IsGenericType && systemType.GetGenericArguments().Length == 1)
            {
                Type elementType = systemType.GetGenericArguments()[0];

                if (typeof(IEnumerable<>).MakeGenericType(elementType).IsAssignableFrom(systemType))
                {
                    builtInType = GetBuiltInType(elementType);
                    if (builtInType != BuiltInType.Null) return new TypeInfo(builtInType, ValueRanks.OneDimension);
                }
            }

            return TypeInfo.Unknown;
        }

        /// <summary>
        /// Returns the built-in type that holds values of a .NET type; Null if none does.
        /// </summary>
        public static BuiltInType GetBuiltInType(Type systemType)
        {
            if (systemType == null) return BuiltInType.Null;
            // Checked before the type code, which for an enum is that of its underlying integer
            // type.
            if (systemType.IsEnum) return BuiltInType.Enumeration;

            // Type codes cover only the primitive types, string and DateTime; the others are
            // matched below by type.
            switch (Type.GetTypeCode(systemType))
            {
                case TypeCode.Boolean: return BuiltInType.Boolean;
                case TypeCode.SByte: return BuiltInType.SByte;
                case TypeCode.Byte: return BuiltInType.Byte;
                case TypeCode.Int16: return BuiltInType.Int16;
                case TypeCode.UInt16: return BuiltInType.UInt16;
                case TypeCode.Int32: return BuiltInType.Int32;
                case TypeCode.UInt32: return BuiltInType.UInt32;
                case TypeCode.Int64: return BuiltInType.Int64;
                case TypeCode.UInt64: return BuiltInType.UInt64;
                case TypeCode.Single: return BuiltInType.Float;
                case TypeCode.Double: return BuiltInType.Double;
                case TypeCode.String: return BuiltInType.String;
                case TypeCode.DateTime: return BuiltInType.DateTime;
            }

            // Guid and Uuid both map to Guid.
            if (systemType == typeof(Guid) || systemType == typeof(Uuid)) return BuiltInType.Guid;
            if (systemType == typeof(byte[]) || systemType == typeof(ByteString)) return BuiltInType.ByteString;
            // Subclasses of XmlElement count as well.
            if (typeof(XmlElement).IsAssignableFrom(systemType)) return BuiltInType.XmlElement;
            if (systemType == typeof(NodeId)) return BuiltInType.NodeId;
            if (systemType == typeof(ExpandedNodeId)) return BuiltInType.ExpandedNodeId;
            if (systemType == typeof(StatusCode)) return BuiltInType.StatusCode;
            if (systemType == typeof(QualifiedName)) return BuiltInType.QualifiedName;
            if (systemType == typeof(LocalizedText)) return BuiltInType.LocalizedText;
            // Any IEncodeable type maps to ExtensionObject.
            if (systemType == typeof(ExtensionObject) || typeof(IEncodeable).IsAssignableFrom(systemType)) return BuiltInType.ExtensionObject;
            if (systemType == typeof(DataValue)) return BuiltInType.DataValue;
            if (systemType == typeof(Variant)) return BuiltInType.Variant;
            if (systemType == typeof(DiagnosticInfo)) return BuiltInType.DiagnosticInfo;

            // Null means no built-in type holds the values, for example decimal, char or object.
            return BuiltInType.Null;
        }

        /// <summary>
        /// Returns the .NET type that holds a built-in type.
        /// </summary>
        public static Type GetSystemType(BuiltInType builtInType)
        {
            // Not the exact reverse of GetBuiltInType: Enumeration gives int, Guid gives Uuid, and
            // ByteString gives byte[].
            switch (builtInType)
            {
                case BuiltInType.Boolean: return typeof(bool);
                case BuiltInType.SByte: return typeof(sbyte);
                case BuiltInType.Byte: return typeof(byte);
                case BuiltInType.Int16: return typeof(short);
                case BuiltInType.UInt16: return typeof(ushort);
                case BuiltInType.Int32: case BuiltInType.Enumeration: return typeof(int);
                case BuiltInType.UInt32: return typeof(uint);
                case BuiltInType.Int64: return typeof(long);
                case BuiltInType.UInt64: return typeof(ulong);
                case BuiltInType.Float: return typeof(float);
                case BuiltInType.Double: return typeof(double);
                case BuiltInType.String: return typeof(string);
                case BuiltInType.DateTime: return typeof(DateTime);
                case BuiltInType.Guid: return typeof(Uuid);
                case BuiltInType.ByteString: return typeof(byte[]);
                case BuiltInType.XmlElement: return typeof(XmlElement);
                case BuiltInType.NodeId: return typeof(NodeId);
                case BuiltInType.ExpandedNodeId: return typeof(ExpandedNodeId);
                case BuiltInType.StatusCode: return typeof(StatusCode);
                case BuiltInType.QualifiedName: return typeof(QualifiedName);
                case BuiltInType.LocalizedText: return typeof(LocalizedText);
                case BuiltInType.ExtensionObject: return typeof(ExtensionObject);
                case BuiltInType.DataValue: return typeof(DataValue);
                case BuiltInType.Variant: return typeof(Variant);
                case BuiltInType.DiagnosticInfo: return typeof(DiagnosticInfo);
            }

            // Null, and any value not listed, gives object.
            return typeof(object);
        }

        public override bool Equals(object obj)
        {
            TypeInfo other = obj as TypeInfo;
            return other != null && other.m_builtInType == m_builtInType && other.m_valueRank == m_valueRank;
        }

        /// <summary>
        /// Equal type infos always give equal hashes, because both fields feed the hash.
        /// </summary>
        public override int GetHashCode() { return ((int)m_builtInType << 8) ^ m_valueRank; }

        public override string ToString() { return ToString(null, null); }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // Rank 1 prints "Int32[]", rank 2 "Int32[,]", and rank 0 also prints "[]"; negative
            // ranks print the bare type name. The format and provider are ignored.
            if (m_valueRank >= 0) return m_builtInType + "[" + (m_valueRank > 1 ? new string(',', m_valueRank - 1) : "") + "]";
            return m_builtInType.ToString();
        }

        /// <summary>The scalar type infos of the built-in types.</summary>
        public static class Scalars
        {
            public static readonly TypeInfo Boolean = new TypeInfo(BuiltInType.Boolean, ValueRanks.Scalar);
            public static readonly TypeInfo SByte = new TypeInfo(BuiltInType.SByte, ValueRanks.Scalar);
            public static readonly TypeInfo Byte = new TypeInfo(BuiltInType.Byte, ValueRanks.Scalar);
            public static readonly TypeInfo Int16 = new TypeInfo(BuiltInType.Int16, ValueRanks.Scalar);
            public static readonly TypeInfo UInt16 = new TypeInfo(BuiltInType.UInt16, ValueRanks.Scalar);
            public static readonly TypeInfo Int32 = new TypeInfo(BuiltInType.Int32, ValueRanks.Scalar);
            public static readonly TypeInfo UInt32 = new TypeInfo(BuiltInType.UInt32, ValueRanks.Scalar);
            public static readonly TypeInfo Int64 = new TypeInfo(BuiltInType.Int64, ValueRanks.Scalar);
            public static readonly TypeInfo UInt64 = new TypeInfo(BuiltInType.UInt64, ValueRanks.Scalar);
            public static readonly TypeInfo Float = new TypeInfo(BuiltInType.Float, ValueRanks.Scalar);
            public static readonly TypeInfo Double = new TypeInfo(BuiltInType.Double, ValueRanks.Scalar);
            public static readonly TypeInfo String = new TypeInfo(BuiltInType.String, ValueRanks.Scalar);
            public static readonly TypeInfo DateTime = new TypeInfo(BuiltInType.DateTime, ValueRanks.Scalar);
            public static readonly TypeInfo Guid = new TypeInfo(BuiltInType.Guid, ValueRanks.Scalar);
            public static readonly TypeInfo ByteString = new TypeInfo(BuiltInType.ByteString, ValueRanks.Scalar);
            public static readonly TypeInfo XmlElement = new TypeInfo(BuiltInType.XmlElement, ValueRanks.Scalar);
            public static readonly TypeInfo NodeId = new TypeInfo(BuiltInType.NodeId, ValueRanks.Scalar);
            public static readonly TypeInfo ExpandedNodeId = new TypeInfo(BuiltInType.ExpandedNodeId, ValueRanks.Scalar);
            public static readonly TypeInfo StatusCode = new TypeInfo(BuiltInType.StatusCode, ValueRanks.Scalar);
            public static readonly TypeInfo QualifiedName = new TypeInfo(BuiltInType.QualifiedName, ValueRanks.Scalar);
            public static readonly TypeInfo LocalizedText = new TypeInfo(BuiltInType.LocalizedText, ValueRanks.Scalar);
            public static readonly TypeInfo ExtensionObject = new TypeInfo(BuiltInType.ExtensionObject, ValueRanks.Scalar);
            public static readonly TypeInfo DataValue = new TypeInfo(BuiltInType.DataValue, ValueRanks.Scalar);
            public static readonly TypeInfo Variant = new TypeInfo(BuiltInType.Variant, ValueRanks.Scalar);
            public static readonly TypeInfo DiagnosticInfo = new TypeInfo(BuiltInType.DiagnosticInfo, ValueRanks.Scalar);
        }

        /// <summary>The one-dimensional array type infos of the built-in types.</summary>
        public static class Arrays
        {
            public static readonly TypeInfo Boolean = new TypeInfo(BuiltInType.Boolean, ValueRanks.OneDimension);
            public static readonly TypeInfo SByte = new TypeInfo(BuiltInType.SByte, ValueRanks.OneDimension);
            public static readonly TypeInfo Byte = new TypeInfo(BuiltInType.Byte, ValueRanks.OneDimension);
            public static readonly TypeInfo Int16 = new TypeInfo(BuiltInType.Int16, ValueRanks.OneDimension);
            public static readonly TypeInfo UInt16 = new TypeInfo(BuiltInType.UInt16, ValueRanks.OneDimension);
            public static readonly TypeInfo Int32 = new TypeInfo(BuiltInType.Int32, ValueRanks.OneDimension);
            public static readonly TypeInfo UInt32 = new TypeInfo(BuiltInType.UInt32, ValueRanks.OneDimension);
            public static readonly TypeInfo Int64 = new TypeInfo(BuiltInType.Int64, ValueRanks.OneDimension);
            public static readonly TypeInfo UInt64 = new TypeInfo(BuiltInType.UInt64, ValueRanks.OneDimension);
            public static readonly TypeInfo Float = new TypeInfo(BuiltInType.Float, ValueRanks.OneDimension);
            public static readonly TypeInfo Double = new TypeInfo(BuiltInType.Double, ValueRanks.OneDimension);
            public static readonly TypeInfo String = new TypeInfo(BuiltInType.String, ValueRanks.OneDimension);
            public static readonly TypeInfo DateTime = new TypeInfo(BuiltInType.DateTime, ValueRanks.OneDimension);
            public static readonly TypeInfo Guid = new TypeInfo(BuiltInType.Guid, ValueRanks.OneDimension);
            public static readonly TypeInfo ByteString = new TypeInfo(BuiltInType.ByteString, ValueRanks.OneDimension);
            public static readonly TypeInfo XmlElement = new TypeInfo(BuiltInType.XmlElement, ValueRanks.OneDimension);
            public static readonly TypeInfo NodeId = new TypeInfo(BuiltInType.NodeId, ValueRanks.OneDimension);
            public static readonly TypeInfo ExpandedNodeId = new TypeInfo(BuiltInType.ExpandedNodeId, ValueRanks.OneDimension);
            public static readonly TypeInfo StatusCode = new TypeInfo(BuiltInType.StatusCode, ValueRanks.OneDimension);
            public static readonly TypeInfo QualifiedName = new TypeInfo(BuiltInType.QualifiedName, ValueRanks.OneDimension);
            public static readonly TypeInfo LocalizedText = new TypeInfo(BuiltInType.LocalizedText, ValueRanks.OneDimension);
            public static readonly TypeInfo ExtensionObject = new TypeInfo(BuiltInType.ExtensionObject, ValueRanks.OneDimension);
            public static readonly TypeInfo DataValue = new TypeInfo(BuiltInType.DataValue, ValueRanks.OneDimension);
            public static readonly TypeInfo Variant = new TypeInfo(BuiltInType.Variant, ValueRanks.OneDimension);
            public static readonly TypeInfo DiagnosticInfo = new TypeInfo(BuiltInType.DiagnosticInfo, ValueRanks.OneDimension);
        }

        private BuiltInType m_builtInType;
        private int m_valueRank;
    }
}
