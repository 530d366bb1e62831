using System;
using System.Globalization;
using System.Text;

namespace NormeTra.UaBase
{
    /// <summary>
    /// A sequence of bytes whose text form is its hexadecimal digits (two a byte).
    /// </summary>
    public class ByteString : IFormattable, ICloneable
    {
        public ByteString(byte[] value) { m_value = value; }

        public byte[] Value { get { return m_value; } }

        /// <summary>
        /// Reads the hexadecimal text form back; null or empty text gives an empty string.
        /// </summary>
        public static ByteString Parse(string text)
        {
            // Null and empty text both give an empty array, not a null one.
            if (String.IsNullOrEmpty(text)) return new ByteString(new byte[0]);

            // Each byte takes two digits, so text of odd length cannot be split. Non-hex digits
            // make Byte.Parse throw FormatException.
            if (text.Length % 2 != 0) throw new FormatException("A byte string needs two hexadecimal digits for each byte.");

            byte[] bytes = new byte[text.Length / 2];

            for (int ii = 0; ii < bytes.Length; ii++)
            {
                bytes[ii] = Byte.Parse(text.Substring(ii * 2, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            }

            return new ByteString(bytes);
        }

        public override string ToString() { return ToString(null, null); }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // A null value prints as empty text, the same as an empty array, so Parse(ToString())
            // turns null into empty.
            if (m_value == null) return String.Empty;
            StringBuilder buffer = new StringBuilder(m_value.Length * 2);
            // Uppercase with no separators: bytes 0A FF give "0AFF".
            foreach (byte b in m_value) buffer.Append(b.ToString("X2", CultureInfo.InvariantCulture));
            return buffer.ToString();
        }

        public override bool Equals(object obj)
        {
            // Compares by content with either another ByteString or a raw byte array.
            byte[] other = obj is ByteString ? ((ByteString)obj).m_value : obj as byte[];
            return Utils.IsEqual(m_value, other);
        }

        /// <summary>
        /// Hashes the hex text, so equal contents give equal hashes.
        /// </summary>
        public override int GetHashCode() { return ToString().GetHashCode(); }

        public object Clone() { return new ByteString(m_value != null ? (byte[])m_value.Clone() : null); }

        public static implicit operator byte[](ByteString value) { return value != null ? value.m_value : null; }
        /// <summary>
        /// Wraps the array without copying; Clone makes a copy.
        /// </summary>
        public static implicit operator ByteString(byte[] value) { return new ByteString(value); }

        private byte[] m_value;
    }
}
