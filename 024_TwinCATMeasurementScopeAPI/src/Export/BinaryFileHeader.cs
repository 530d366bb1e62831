/*
 * Builds the top-level header of a binary export file, which holds the file name, a start and end
 * time, and the headers of all channels. ToWriter writes the file fields and then calls
 * WriteHeader on each channel header in array order, all through one BinaryWriter built with the
 * shared encoding.
 */
using System.IO;
using System.Text;

namespace TwinCAT.Measurement.Scope.API.Export
{
    internal class BinaryFileHeader
    {
        internal long HeaderSize;//u64
        // encoding dependent
        internal int NameSize;//u32 
        internal char[] Name;// string
        // number of char (count characters not byte)
        internal long StartTime;//u64
        internal long EndTime;//u64
        internal int ChannelCount;//u32
        internal BinaryChannelHeader[] ChannelHeader;
        // Endianes: Little
        private Encoding encoding = Encoding.UTF8;
        internal BinaryFileHeader(string name, long StartTime, long EndTime, BinaryChannelHeader[] cheader, Encoding encoding)
        {
            // Replaces the UTF-8 default, so the argument always decides the encoding.
            this.encoding = encoding;
            Name = name.ToCharArray();
            NameSize = name.Length;
            this.StartTime = StartTime;
            this.EndTime = EndTime;
            ChannelCount = cheader.Length;
            ChannelHeader = cheader;
            HeaderSize = GetSize();
        }
        private long GetSize()
        {
            // Three longs (HeaderSize, StartTime, EndTime) and two ints (NameSize, ChannelCount),
            // then the name bytes and each channel's HeaderSize. A UTF-8 name "Run" with one
            // 150-byte channel gives 24 + 8 + 3 + 150 = 185.
            long result = sizeof(long) * 3;
            result += sizeof(int) * 2;
            result += encoding.GetByteCount(Name);
            foreach (BinaryChannelHeader bin in ChannelHeader)
            {
                result += bin.HeaderSize;
            }
            return result;
        }
        /// <summary>
        /// Writes the Header to writeStream
        /// </summary>
        /// <param name="writeStream">Stream that will be written to</param>
        internal void ToWriter(Stream writeStream)
        {
            BinaryWriter writer = new BinaryWriter(writeStream,encoding);
            writer.Write(HeaderSize);
            writer.Write(NameSize);
            writer.Write(Name);
            writer.Write(StartTime);
            writer.Write(EndTime);
            writer.Write(ChannelCount);
            foreach (BinaryChannelHeader header in ChannelHeader)
            {
                header.WriteHeader(writer);
            }
        }
    }
}
