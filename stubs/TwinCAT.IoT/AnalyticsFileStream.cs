// Stand-in for the binary stream of the IoT communication library's analytics data files
// (TwinCAT.IoT.Communication.Stream: TcIoTBinaryStreamHeader, TcIoTBinaryStreamSample,
// TcIoTBinaryStreamSampleWriter). The data file layout is this stand-in's own:
//   "TCAY", revision (u16), version (u16), data size (u32), compression (i32), compression width (i32),
//   header flags (u32), cycle time (u32, 100 ns), layout hash (u32), stream start time (i64 file time),
//   record name (string); then the samples. A sample is its time stamp (absolute: i64; relative: the
//   difference to the sample before, the first to the stream start, as a zigzag varint) and its data bytes.
//   Uncompressed files hold the samples one after the other; compressed ones hold blocks
//   (sample count, raw length, packed length as i32, packed bytes) of samples packed with the method:
//   RLE (runs of equal units of the compression width: varint count, unit), ZLIB (deflate) or Gzip.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;

namespace TwinCAT.IoT.Communication.Stream
{
    public class TcIoTBinaryStreamHeader
    {
        public enum AnalyticsCompressionMethod
        {
            none = 0,
            None = none,
            NONE = none,
            Uncompressed = none,
            RLE = 1,
            ZLIB = 2,
            Gzip = 3,
            Lz4 = ZLIB
        }

        [Flags]
        public enum AnalyticsStreamHeaderFlags : uint
        {
            /// <summary>Absolute time stamps.</summary>
            None = 0,
            AbsoluteTimestamps = 1,
            /// <summary>Each time stamp as the difference to the one before.</summary>
            RelativeTimestamps = 2,
            SenderAbsoluteCycleCycleTimes = AbsoluteTimestamps,
            SenderRelativeCycleCycleTimes = RelativeTimestamps,
            FormatHeaderUncompressed = AbsoluteTimestamps,
            FormatHeaderCompressed = RelativeTimestamps,
            /// <summary>Kept in the header as given; this layout stamps each sample either way.</summary>
            TimestampPerSample = 4,
            TimestampPerDataFile = 8,
            Datascout_CachedRawQuantize = 16
        }

        public TcIoTBinaryStreamHeader(ushort revision, ushort version, uint dataSize, AnalyticsCompressionMethod compression, AnalyticsStreamHeaderFlags flags, uint cycleTime, uint hash)
        {
            Revision = revision;
            Version = version;
            DataSize = dataSize;
            Compression = compression;
            Flags = flags;
            CycleTime = cycleTime;
            Hash = hash;
        }

        public ushort Revision { get; }
        public ushort Version { get; }
        /// <summary>Bytes of the data of one sample.</summary>
        public uint DataSize { get; }
        public AnalyticsCompressionMethod Compression { get; internal set; }
        public int CompressionWidth { get; internal set; }
        public AnalyticsStreamHeaderFlags Flags { get; }
        /// <summary>Cycle time in 100 ns.</summary>
        public uint CycleTime { get; }
        /// <summary>Hash of the symbol layout the data was written with.</summary>
        public uint Hash { get; }
        /// <summary>File time of the first sample of the data file.</summary>
        public long StreamStartTime { get; set; }
        public string RecordName { get; internal set; } = string.Empty;

        internal bool Relative => (Flags & AnalyticsStreamHeaderFlags.RelativeTimestamps) != 0;

        internal TcIoTBinaryStreamHeader Copy(AnalyticsCompressionMethod compression, int width, string recordName) =>
            new TcIoTBinaryStreamHeader(Revision, Version, DataSize, compression, Flags, CycleTime, Hash)
            { StreamStartTime = StreamStartTime, CompressionWidth = width, RecordName = recordName ?? string.Empty };

        internal void Write(BinaryWriter w)
        {
            w.Write(Encoding.ASCII.GetBytes("TCAY"));
            w.Write(Revision); w.Write(Version); w.Write(DataSize); w.Write((int)Compression); w.Write(CompressionWidth);
            w.Write((uint)Flags); w.Write(CycleTime); w.Write(Hash); w.Write(StreamStartTime); w.Write(RecordName);
        }

        internal static TcIoTBinaryStreamHeader Read(BinaryReader r)
        {
            if (Encoding.ASCII.GetString(r.ReadBytes(4)) != "TCAY")
                throw new InvalidDataException("Not an analytics data file.");
            ushort revision = r.ReadUInt16(), version = r.ReadUInt16();
            uint dataSize = r.ReadUInt32();
            var compression = (AnalyticsCompressionMethod)r.ReadInt32();
            int width = r.ReadInt32();
            var flags = (AnalyticsStreamHeaderFlags)r.ReadUInt32();
            uint cycle = r.ReadUInt32(), hash = r.ReadUInt32();
            return new TcIoTBinaryStreamHeader(revision, version, dataSize, compression, flags, cycle, hash)
            { CompressionWidth = width, StreamStartTime = r.ReadInt64(), RecordName = r.ReadString() };
        }
    }

    /// <summary>One sample: its time stamp (file time) and the data bytes of the layout.</summary>
    public class TcIoTBinaryStreamSample
    {
        public TcIoTBinaryStreamSample(long timestamp, byte[] data)
        {
            Timestamp = timestamp;
            Data = data;
        }

        public long Timestamp { get; }
        public byte[] Data { get; }
        public byte[] SampleData => Data;

        /// <summary>The bytes of the symbol in this sample.</summary>
        public byte[] GetValue(TcIoTSymbol symbol)
        {
            var bytes = new byte[symbol.Size];
            Array.Copy(Data, symbol.Offset, bytes, 0, Math.Min(bytes.Length, Math.Max(0, Data.Length - (int)symbol.Offset)));
            return bytes;
        }
    }

    /// <summary>Puts the values of symbols into the data of one sample.</summary>
    public class TcIoTBinaryStreamSampleWriter : IDisposable
    {
        private byte[] data;

        public TcIoTBinaryStreamSampleWriter(uint dataSize)
        {
            data = new byte[dataSize];
        }

        public long Timestamp { get; set; }

        /// <summary>The sample made by the last Flush.</summary>
        public TcIoTBinaryStreamSample Sample { get; private set; }

        /// <summary>Copies the bytes to the symbol's offset, at most the symbol's size.</summary>
        public void Write(TcIoTSymbol symbol, byte[] value)
        {
            if (symbol == null)
                throw new ArgumentNullException(nameof(symbol));
            Array.Copy(value, 0, data, symbol.Offset, Math.Min(value.Length, (int)symbol.Size));
        }

        public void Flush() => Sample = new TcIoTBinaryStreamSample(Timestamp, (byte[])data.Clone());

        public void Dispose() => data = new byte[0];
    }

    /// <summary>The samples of one data file.</summary>
    public class TcIoTBinaryStream
    {
        private readonly string path;

        public TcIoTBinaryStream(string path)
        {
            this.path = path;
            using (var r = new BinaryReader(System.IO.File.OpenRead(path)))
                Header = TcIoTBinaryStreamHeader.Read(r);
        }

        public string FilePath => path;

        public TcIoTBinaryStreamHeader Header { get; }

        public IEnumerable<TcIoTBinaryStreamSample> GetBinaryStreamSamples() => GetBinaryStreamSamples(long.MinValue, long.MaxValue);

        /// <summary>The samples from start to end (both included), read as they are enumerated.</summary>
        public IEnumerable<TcIoTBinaryStreamSample> GetBinaryStreamSamples(long start, long end, CancellationToken token = default(CancellationToken))
        {
            using (var r = new BinaryReader(System.IO.File.OpenRead(path)))
            {
                TcIoTBinaryStreamHeader.Read(r);
                long last = Header.StreamStartTime;
                while (r.BaseStream.Position < r.BaseStream.Length && !token.IsCancellationRequested)
                {
                    var samples = new List<TcIoTBinaryStreamSample>();
                    if (Header.Compression == TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.none)
                    {
                        samples.Add(AnalyticsSampleCodec.ReadSample(r, Header, ref last));
                    }
                    else
                    {
                        int count = r.ReadInt32(), rawLength = r.ReadInt32(), packedLength = r.ReadInt32();
                        byte[] raw = AnalyticsSampleCodec.Unpack(r.ReadBytes(packedLength), rawLength, Header.Compression, Header.CompressionWidth);
                        using (var br = new BinaryReader(new MemoryStream(raw)))
                        {
                            for (int i = 0; i < count; i++)
                                samples.Add(AnalyticsSampleCodec.ReadSample(br, Header, ref last));
                        }
                    }
                    foreach (var s in samples)
                    {
                        if (s.Timestamp > end)
                            yield break;
                        if (s.Timestamp >= start)
                            yield return s;
                    }
                }
            }
        }
    }

    /// <summary>Sample encoding and the compression methods of the data files.</summary>
    internal static class AnalyticsSampleCodec
    {
        public static void WriteSample(BinaryWriter w, TcIoTBinaryStreamHeader header, TcIoTBinaryStreamSample sample, ref long last)
        {
            if (header.Relative)
                WriteVarint(w, sample.Timestamp - last);
            else
                w.Write(sample.Timestamp);
            last = sample.Timestamp;
            var data = new byte[header.DataSize];
            Array.Copy(sample.Data, data, Math.Min(data.Length, sample.Data.Length));
            w.Write(data);
        }

        public static TcIoTBinaryStreamSample ReadSample(BinaryReader r, TcIoTBinaryStreamHeader header, ref long last)
        {
            last = header.Relative ? last + ReadVarint(r) : r.ReadInt64();
            var data = r.ReadBytes((int)header.DataSize);
            if (data.Length < header.DataSize)
                throw new EndOfStreamException("Truncated sample.");
            return new TcIoTBinaryStreamSample(last, data);
        }

        private static void WriteVarint(BinaryWriter w, long value)
        {
            ulong v = (ulong)((value << 1) ^ (value >> 63));
            do
            {
                byte b = (byte)(v & 0x7F);
                v >>= 7;
                w.Write(v != 0 ? (byte)(b | 0x80) : b);
            } while (v != 0);
        }

        private static long ReadVarint(BinaryReader r)
        {
            ulong v = 0;
            int shift = 0;
            byte b;
            do
            {
                b = r.ReadByte();
                v |= (ulong)(b & 0x7F) << shift;
                shift += 7;
            } while ((b & 0x80) != 0);
            return (long)(v >> 1) ^ -(long)(v & 1);
        }

        public static byte[] Pack(byte[] raw, TcIoTBinaryStreamHeader.AnalyticsCompressionMethod method, int width)
        {
            var ms = new MemoryStream();
            switch (method)
            {
                case TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.RLE:
                    using (var w = new BinaryWriter(ms))
                    {
                        width = Math.Max(1, width);
                        for (int i = 0; i < raw.Length;)
                        {
                            int run = 1;
                            while (i + (run + 1) * width <= raw.Length && SameUnit(raw, i, i + run * width, width))
                                run++;
                            WriteVarint(w, run);
                            w.Write(raw, i, Math.Min(width, raw.Length - i));
                            i += run * width;
                        }
                    }
                    return ms.ToArray();
                case TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.ZLIB:
                    using (var z = new DeflateStream(ms, CompressionLevel.Optimal))
                        z.Write(raw, 0, raw.Length);
                    return ms.ToArray();
                case TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.Gzip:
                    using (var z = new GZipStream(ms, CompressionLevel.Optimal))
                        z.Write(raw, 0, raw.Length);
                    return ms.ToArray();
                default:
                    throw new NotSupportedException("Compression method " + method + " is not supported.");
            }
        }

        private static bool SameUnit(byte[] raw, int a, int b, int width)
        {
            for (int k = 0; k < width; k++)
                if (raw[a + k] != raw[b + k])
                    return false;
            return true;
        }

        public static byte[] Unpack(byte[] packed, int rawLength, TcIoTBinaryStreamHeader.AnalyticsCompressionMethod method, int width)
        {
            var raw = new byte[rawLength];
            if (method == TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.RLE)
            {
                width = Math.Max(1, width);
                using (var r = new BinaryReader(new MemoryStream(packed)))
                {
                    for (int pos = 0; pos < rawLength;)
                    {
                        long run = ReadVarint(r);
                        byte[] unit = r.ReadBytes(Math.Min(width, rawLength - pos));
                        for (long k = 0; k < run; k++, pos += unit.Length)
                            Array.Copy(unit, 0, raw, pos, unit.Length);
                    }
                }
                return raw;
            }
            System.IO.Stream z = method == TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.Gzip
                ? (System.IO.Stream)new GZipStream(new MemoryStream(packed), CompressionMode.Decompress)
                : new DeflateStream(new MemoryStream(packed), CompressionMode.Decompress);
            using (z)
            {
                int read = 0, n;
                while (read < rawLength && (n = z.Read(raw, read, rawLength - read)) > 0)
                    read += n;
                if (read < rawLength)
                    throw new InvalidDataException("Truncated block.");
            }
            return raw;
        }
    }
}
