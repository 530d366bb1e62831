using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Privalix.TwinCAT.TypeSystem;

namespace TwinCAT.Analytics.Engine
{
    /// <summary>
    /// A runtime value as a .NET object: numbers and BOOL as their .NET type, strings as string,
    /// enumerations as the text of their value, arrays and structures as object[] of their
    /// elements; types without a .NET counterpart (ids, pointers) as their bytes. Aliases count as
    /// their base type.
    /// </summary>
    internal class DynamicValue
    {
        /// <summary>
        /// Names match regardless of case. TIME and LTIME are read as their unsigned integer sizes.
        /// </summary>
        private static readonly Dictionary<string, Type> _clrTypes = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase)
        {
            { "BOOL", typeof(bool) }, { "BYTE", typeof(byte) }, { "USINT", typeof(byte) }, { "SINT", typeof(sbyte) },
            { "WORD", typeof(ushort) }, { "UINT", typeof(ushort) }, { "INT", typeof(short) },
            { "DWORD", typeof(uint) }, { "UDINT", typeof(uint) }, { "DINT", typeof(int) }, { "TIME", typeof(uint) },
            { "LWORD", typeof(ulong) }, { "ULINT", typeof(ulong) }, { "LINT", typeof(long) }, { "LTIME", typeof(ulong) },
            { "REAL", typeof(float) }, { "LREAL", typeof(double) },
        };

        private readonly ITcValue _value;

        internal DynamicValue(ITcValue value)
        {
            _value = value;
        }

        private static ITcType Resolve(ITcType type)
        {
            // The alias chain is followed to its end. An alias without a base reference is kept as
            // it is.
            while (type.TypeCategory == TcTypeCategory.Alias && type.BaseTypeRef != null)
                type = type.BaseTypeRef.Type;
            return type;
        }

        public object GetValueObject()
        {
            ITcType type = Resolve(_value.Type);
            byte[] data = _value.Data;
            Type clr;
            switch (type.TypeCategory)
            {
                case TcTypeCategory.String:
                    // The text ends at the first zero byte, or at the buffer's end if there is
                    // none.
                    int end = Array.IndexOf(data, (byte)0);
                    return Encoding.Default.GetString(data, 0, end < 0 ? data.Length : end);
                case TcTypeCategory.Enum:
                    // The enumeration's base type must be listed in _clrTypes, else
                    // KeyNotFoundException. A number with no named value comes back as a long.
                    long raw = Convert.ToInt64(FromBytes(data, _clrTypes[Resolve(type.BaseTypeRef.Type).Name]));
                    ITcEnumInfo info = type.EnumInfos.FirstOrDefault(e => e.Value == raw);
                    return info != null ? (object)info.Text.Text : raw;
                case TcTypeCategory.Array:
                case TcTypeCategory.Struct:
                    return _value.SubValues.Select(v => new DynamicValue(v).GetValueObject()).ToArray();
                default:
                    // An unlisted type name comes back as its raw bytes.
                    return _clrTypes.TryGetValue(type.Name, out clr) ? FromBytes(data, clr) : data;
            }
        }

        /// <summary>
        /// The bytes of the value given as text, or null for a type it cannot encode (the value's
        /// own SetValueString takes those). Enumerations take a text or a number, arrays and
        /// structures their elements comma-separated.
        /// </summary>
        public Array SetValueString(string text)
        {
            ITcType type = Resolve(_value.Type);
            switch (type.TypeCategory)
            {
                case TcTypeCategory.String:
                    // The last byte stays 0 as the terminator, so a buffer of n bytes takes at
                    // most n - 1 bytes of text and longer text is cut.
                    byte[] str = new byte[type.GetByteSize()];
                    byte[] chars = Encoding.Default.GetBytes(text ?? string.Empty);
                    Array.Copy(chars, str, Math.Min(chars.Length, str.Length - 1));
                    return str;
                case TcTypeCategory.Enum:
                    // A name matches regardless of case. Otherwise the text must parse as an
                    // integer, else FormatException; null text throws here.
                    ITcEnumInfo info = type.EnumInfos.FirstOrDefault(e => string.Equals(e.Text.Text, text.Trim(), StringComparison.OrdinalIgnoreCase));
                    long number = info != null ? info.Value : long.Parse(text.Trim(), CultureInfo.InvariantCulture);
                    return ToBytes(Convert.ChangeType(number, _clrTypes[Resolve(type.BaseTypeRef.Type).Name], CultureInfo.InvariantCulture));
                case TcTypeCategory.Array:
                case TcTypeCategory.Struct:
                    // Surrounding brackets are stripped and items are assigned to elements by
                    // position.
                    string[] items = (text ?? string.Empty).Trim('[', ']').Split(',');
                    // The current bytes are the starting point, so missing or empty items and
                    // elements that cannot be encoded keep their values.
                    byte[] bytes = _value.Data;
                    int offset = 0;
                    for (int i = 0; i < _value.SubValues.Count; i++)
                    {
                        ITcValue element = _value.SubValues[i];
                        int size = element.Data.Length;
                        byte[] b = i < items.Length && items[i].Trim().Length > 0 ? new DynamicValue(element).SetValueString(items[i]) as byte[] : null;
                        // Exactly the element's size is copied, so an encoded element must be at
                        // least that long.
                        if (b != null)
                            Array.Copy(b, 0, bytes, offset, size);
                        offset += size;
                    }
                    return bytes;
                case TcTypeCategory.Primitive:
                    Type clr;
                    if (!_clrTypes.TryGetValue(type.Name, out clr))
                        return null;
                    string t = text.Trim();
                    // BOOL takes "1", "0", or true/false in any case. Other text throws
                    // FormatException.
                    object value = clr == typeof(bool)
                        ? (object)(t == "1" || (t != "0" && bool.Parse(t)))
                        : Convert.ChangeType(t, clr, CultureInfo.InvariantCulture);
                    return ToBytes(value);
                default:
                    return null;
            }
        }

        private static object FromBytes(byte[] data, Type clr)
        {
            switch (Type.GetTypeCode(clr))
            {
                // Multi-byte values use BitConverter, that is, the machine's byte order.
                case TypeCode.Boolean: return data[0] != 0;
                case TypeCode.Byte: return data[0];
                case TypeCode.SByte: return (sbyte)data[0];
                case TypeCode.Int16: return BitConverter.ToInt16(data, 0);
                case TypeCode.UInt16: return BitConverter.ToUInt16(data, 0);
                case TypeCode.Int32: return BitConverter.ToInt32(data, 0);
                case TypeCode.UInt32: return BitConverter.ToUInt32(data, 0);
                case TypeCode.Int64: return BitConverter.ToInt64(data, 0);
                case TypeCode.UInt64: return BitConverter.ToUInt64(data, 0);
                case TypeCode.Single: return BitConverter.ToSingle(data, 0);
                // Only LREAL (double) is left for the default branch.
                default: return BitConverter.ToDouble(data, 0);
            }
        }

        private static byte[] ToBytes(object value)
        {
            if (value is bool)
                return new[] { (byte)((bool)value ? 1 : 0) };
            if (value is byte || value is sbyte)
                return new[] { unchecked((byte)Convert.ToInt32(value)) };
            // dynamic picks the GetBytes overload for the runtime type; e.g. a ushort gives 2
            // bytes and a double 8.
            return (byte[])BitConverter.GetBytes((dynamic)value);
        }
    }
}
