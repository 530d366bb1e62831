using System.Collections.Generic;
using System.IO;
using System.Text;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// A string sample of a string channel.
    /// </summary>
    public class StringVar
    {
        public StringVar()
            : this(string.Empty)
        {
        }

        public StringVar(string value)
        {
            // A null value is stored as empty text, so a sample built by either constructor always
            // has text to compare, hash and print.
            Value = value ?? string.Empty;
        }

        public string Value { get; set; }

        public override string ToString()
        {
            return Value;
        }

        public override bool Equals(object obj)
        {
            return obj is StringVar other && other.Value == Value;
        }

        public override int GetHashCode()
        {
            return Value.GetHashCode();
        }

        /// <summary>
        /// A sample on the wire: with a DefaultSize, DefaultSize bytes holding the text up to the
        /// first zero byte (as a PLC string); without, an Int32 byte count and the text.
        /// </summary>
        internal static StringVar Read(BinaryReader reader, Encoding encoding, uint defaultSize)
        {
            // A DefaultSize of 0 selects the length-prefixed form: an Int32 byte count, then that
            // many bytes.
            if (defaultSize == 0)
                return new StringVar(encoding.GetString(reader.ReadBytes(reader.ReadInt32())));
            byte[] bytes = reader.ReadBytes((int)defaultSize);
            // If there is no zero byte, the whole field is text. With DefaultSize 8 and bytes
            // "AB\0\0\0\0\0\0", the value is "AB".
            int end = System.Array.IndexOf(bytes, (byte)0);
            return new StringVar(encoding.GetString(bytes, 0, end < 0 ? bytes.Length : end));
        }

        internal static void Write(BinaryWriter writer, StringVar sample, Encoding encoding, uint defaultSize)
        {
            byte[] text = encoding.GetBytes(sample?.Value ?? string.Empty);
            if (defaultSize == 0)
            {
                writer.Write(text.Length);
                writer.Write(text);
                return;
            }
            byte[] bytes = new byte[defaultSize];
            // At most DefaultSize - 1 bytes are copied, so the last byte stays zero as the
            // terminator and longer text is cut. With DefaultSize 4, "HELLO" is written as
            // "HEL\0".
            System.Array.Copy(text, bytes, System.Math.Min(text.Length, (int)defaultSize - 1));
            writer.Write(bytes);
        }

        internal static int GetSize(StringVar sample, Encoding encoding, uint defaultSize)
        {
            // With DefaultSize 0, "abc" in a single-byte encoding takes 4 + 3 = 7 bytes. With
            // DefaultSize 10, any sample takes 10 bytes.
            return defaultSize != 0 ? (int)defaultSize : sizeof(int) + encoding.GetByteCount(sample?.Value ?? string.Empty);
        }
    }

    /// <summary>
    /// String samples in the PLC's single-byte encoding.
    /// </summary>
    public struct stringSampleOperations : IVariableSampleOperations<StringVar>
    {
        /// <summary>
        /// ISO-8859-1 maps each byte to one character, so every field of bytes decodes without
        /// loss.
        /// </summary>
        private static readonly Encoding Ansi = Encoding.GetEncoding("iso-8859-1");

        public stringSampleOperations(uint defaultSize)
        {
            DefaultSize = defaultSize;
        }

        public uint DefaultSize { get; set; }

        public StringVar[] CreateArray(uint length) { return new StringVar[length]; }

        public StringVar Read(BinaryReader reader) { return StringVar.Read(reader, Ansi, DefaultSize); }

        public StringVar[] ReadBlock(BinaryReader reader, uint length)
        {
            StringVar[] samples = CreateArray(length);
            // Samples are read one after another, each consuming its own bytes, so the reader ends
            // just after the last sample.
            for (int i = 0; i < samples.Length; i++) samples[i] = Read(reader);
            return samples;
        }

        public void Write(BinaryWriter writer, StringVar data) { StringVar.Write(writer, data, Ansi, DefaultSize); }

        public void WriteBlock(BinaryWriter writer, StringVar[] data) { foreach (StringVar s in data) Write(writer, s); }

        /// <summary>
        /// This counts only fixed-size samples. With DefaultSize 0 it returns 0, because
        /// length-prefixed samples have no common size.
        /// </summary>
        public int GetSize(int length) { return length * (int)DefaultSize; }

        public int GetSize(StringVar sample) { return StringVar.GetSize(sample, Ansi, DefaultSize); }

        public int GetSize(List<StringVar> samples) { int size = 0; foreach (StringVar s in samples) size += GetSize(s); return size; }
    }

    /// <summary>
    /// String samples encoded as UTF-8.
    /// </summary>
    public struct utfStringSampleOperations : IVariableSampleOperations<StringVar>
    {
        public utfStringSampleOperations(uint defaultSize)
        {
            DefaultSize = defaultSize;
        }

        public uint DefaultSize { get; set; }

        public StringVar[] CreateArray(uint length) { return new StringVar[length]; }

        public StringVar Read(BinaryReader reader) { return StringVar.Read(reader, Encoding.UTF8, DefaultSize); }

        public StringVar[] ReadBlock(BinaryReader reader, uint length)
        {
            StringVar[] samples = CreateArray(length);
            for (int i = 0; i < samples.Length; i++) samples[i] = Read(reader);
            return samples;
        }

        public void Write(BinaryWriter writer, StringVar data) { StringVar.Write(writer, data, Encoding.UTF8, DefaultSize); }

        public void WriteBlock(BinaryWriter writer, StringVar[] data) { foreach (StringVar s in data) Write(writer, s); }

        public int GetSize(int length) { return length * (int)DefaultSize; }

        public int GetSize(StringVar sample) { return StringVar.GetSize(sample, Encoding.UTF8, DefaultSize); }

        public int GetSize(List<StringVar> samples) { int size = 0; foreach (StringVar s in samples) size += GetSize(s); return size; }
    }
}
