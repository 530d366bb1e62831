// Stand-in for the ADS library's data buffers (TwinCAT.Ads: AdsStream, AdsBinaryReader,
// AdsBinaryWriter): a memory stream and binary reader/writer with the PLC string helpers.
using System.IO;
using System.Text;

namespace TwinCAT.Ads
{
    /// <summary>A memory stream that ADS reads fill and ADS writes send from its start.</summary>
    public class AdsStream : MemoryStream
    {
        public AdsStream() { }

        /// <summary>A buffer of a fixed length, all zero.</summary>
        public AdsStream(int length) : base(new byte[length], 0, length, true, true) { }

        /// <summary>A buffer over the given bytes (fixed length).</summary>
        public AdsStream(byte[] buffer) : base(buffer, 0, buffer.Length, true, true) { }
    }

    public class AdsBinaryReader : BinaryReader
    {
        internal static readonly Encoding Ansi = Encoding.GetEncoding("iso-8859-1");

        public AdsBinaryReader(AdsStream stream) : base(stream, Ansi) { }

        /// <summary>Reads a PLC STRING of byteLength bytes; the text ends at the first zero byte.</summary>
        public string ReadPlcAnsiString(int byteLength)
        {
            byte[] b = ReadBytes(byteLength);
            int end = System.Array.IndexOf(b, (byte)0);
            return Ansi.GetString(b, 0, end < 0 ? b.Length : end);
        }
    }

    public class AdsBinaryWriter : BinaryWriter
    {
        public AdsBinaryWriter(AdsStream stream) : base(stream, AdsBinaryReader.Ansi) { }

        /// <summary>Writes a PLC STRING of byteLength bytes: the text, cut to leave room for the
        /// closing zero byte, then zeros.</summary>
        public void WritePlcAnsiString(string value, int byteLength)
        {
            byte[] b = new byte[byteLength];
            byte[] text = AdsBinaryReader.Ansi.GetBytes(value ?? string.Empty);
            System.Array.Copy(text, b, System.Math.Min(text.Length, System.Math.Max(byteLength - 1, 0)));
            Write(b);
        }
    }
}
