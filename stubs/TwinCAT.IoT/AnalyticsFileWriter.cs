// Stand-in for the writer of the IoT communication library's analytics files
// (TwinCAT.IoT.Communication.File: TcIoTFileWriter, TcIoTFileDataWriter). A folder holds the
// symbol layout (Analytics.tas, as XML; see TcIoTSymbolStream) and the data files written with it (see
// TcIoTBinaryStream for their layout); with appendLayoutFolder each layout gets its own sub-folder
// named after its hash.
using System;
using System.IO;
using TwinCAT.IoT.Communication.Stream;

namespace TwinCAT.IoT.Communication.File
{
    public class TcIoTFileWriter : IDisposable
    {
        internal const string LayoutFileName = "Analytics.tas";

        private readonly TcIoTSymbolStream symbols;

        public TcIoTFileWriter(string path, TcIoTSymbolStream symbolStream, bool appendLayoutFolder)
        {
            symbols = symbolStream;
            Folder = appendLayoutFolder ? Path.Combine(path, "Layout_" + symbolStream.Header.Hash.ToString("X8")) : path;
            Directory.CreateDirectory(Folder);
            symbolStream.ToXml(symbolStream.Header.Hash).Save(Path.Combine(Folder, LayoutFileName));
        }

        /// <summary>The folder of the layout and the data files.</summary>
        public string Folder { get; }

        public TcIoTFileDataWriter CreateDataFileWriter(string fileName, TcIoTBinaryStreamHeader header, string recordName) =>
            new TcIoTFileDataWriter(Path.Combine(Folder, fileName), header.Copy(TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.none, 0, recordName), -1);

        /// <summary>A data file whose samples are packed in blocks with the method: a block at each
        /// Flush, or every maxBlockSamples samples when that is positive.</summary>
        public TcIoTFileDataWriter CreateDataFileCompressWriter(string fileName, TcIoTBinaryStreamHeader header, string recordName,
            TcIoTBinaryStreamHeader.AnalyticsCompressionMethod compression, int compressionWidth, int maxBlockSamples = -1) =>
            new TcIoTFileDataWriter(Path.Combine(Folder, fileName), header.Copy(compression, compressionWidth, recordName), maxBlockSamples);

        public void Dispose()
        {
        }
    }

    /// <summary>Writes the samples of one data file.</summary>
    public class TcIoTFileDataWriter : IDisposable
    {
        private readonly TcIoTBinaryStreamHeader header;
        private readonly int maxBlockSamples;
        private FileStream file;
        private BinaryWriter writer;
        private MemoryStream block = new MemoryStream();
        private BinaryWriter blockWriter;
        private int blockSamples;
        private long last;

        internal TcIoTFileDataWriter(string path, TcIoTBinaryStreamHeader header, int maxBlockSamples)
        {
            this.header = header;
            this.maxBlockSamples = maxBlockSamples;
            file = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read);
            writer = new BinaryWriter(file);
            header.Write(writer);
            blockWriter = new BinaryWriter(block);
            last = header.StreamStartTime;
        }

        private bool Compressed => header.Compression != TcIoTBinaryStreamHeader.AnalyticsCompressionMethod.none;

        /// <summary>Bytes written to the file so far (samples of an open block not counted).</summary>
        public long StreamPosition => file?.Position ?? 0;

        public void Write(TcIoTBinaryStreamSample sample)
        {
            if (file == null)
                throw new ObjectDisposedException(nameof(TcIoTFileDataWriter));
            AnalyticsSampleCodec.WriteSample(Compressed ? blockWriter : writer, header, sample, ref last);
            if (Compressed && ++blockSamples == maxBlockSamples)
                WriteBlock();
        }

        private void WriteBlock()
        {
            if (blockSamples == 0)
                return;
            byte[] raw = block.ToArray();
            byte[] packed = AnalyticsSampleCodec.Pack(raw, header.Compression, header.CompressionWidth);
            writer.Write(blockSamples);
            writer.Write(raw.Length);
            writer.Write(packed.Length);
            writer.Write(packed);
            block.SetLength(0);
            blockSamples = 0;
        }

        public void Flush()
        {
            if (file == null)
                return;
            WriteBlock();
            writer.Flush();
        }

        public void Dispose()
        {
            if (file == null)
                return;
            Flush();
            writer.Dispose();
            file = null;
        }
    }
}
