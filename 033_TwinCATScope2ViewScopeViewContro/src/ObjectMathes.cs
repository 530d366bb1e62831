using System;
using System.Globalization;

namespace TwinCAT.Scope2.View.ScopeViewControlLib
{
    /// <summary>
    /// Arithmetic on sample values given as objects (the differences of cursor values).
    /// </summary>
    internal static class ObjectMathes
    {
        /// <summary>
        /// a - b in the type of a (b converted to it); bools give whether they differ; values
        /// that are no numbers give null.
        /// </summary>
        public static object Subtract(object a, object b)
        {
            if (a == null || b == null)
                return null;
            if (a is bool)
                return (bool)a != Convert.ToBoolean(b, CultureInfo.InvariantCulture);
            switch (Type.GetTypeCode(a.GetType()))
            {
                case TypeCode.SByte: return (sbyte)((sbyte)a - Convert.ToSByte(b, CultureInfo.InvariantCulture));
                case TypeCode.Byte: return (byte)((byte)a - Convert.ToByte(b, CultureInfo.InvariantCulture));
                case TypeCode.Int16: return (short)((short)a - Convert.ToInt16(b, CultureInfo.InvariantCulture));
                case TypeCode.UInt16: return (ushort)((ushort)a - Convert.ToUInt16(b, CultureInfo.InvariantCulture));
                case TypeCode.Int32: return (int)a - Convert.ToInt32(b, CultureInfo.InvariantCulture);
                case TypeCode.UInt32: return unchecked((uint)a - Convert.ToUInt32(b, CultureInfo.InvariantCulture));
                case TypeCode.Int64: return (long)a - Convert.ToInt64(b, CultureInfo.InvariantCulture);
                case TypeCode.UInt64: return unchecked((ulong)a - Convert.ToUInt64(b, CultureInfo.InvariantCulture));
                case TypeCode.Single: return (float)a - Convert.ToSingle(b, CultureInfo.InvariantCulture);
                case TypeCode.Double: return (double)a - Convert.ToDouble(b, CultureInfo.InvariantCulture);
                default: return null;
            }
        }

        /// <summary>The hex digits of an integer in its own width (two's complement for negative values).</summary>
        public static string ToHexString(object value)
        {
            switch (Type.GetTypeCode(value.GetType()))
            {
                case TypeCode.SByte: return ((byte)(sbyte)value).ToString("X");
                case TypeCode.Int16: return ((ushort)(short)value).ToString("X");
                case TypeCode.Int32: return ((uint)(int)value).ToString("X");
                case TypeCode.Int64: return ((ulong)(long)value).ToString("X");
                default: return Convert.ToUInt64(value, CultureInfo.InvariantCulture).ToString("X");
            }
        }
    }
}
