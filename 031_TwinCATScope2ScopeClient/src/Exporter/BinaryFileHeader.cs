/*
 * Builds the top-level record of a binary export: the file name, the start and end times and the
 * channel count, followed by each channel's own header. The total size is computed once at
 * construction from the name and every channel's precomputed HeaderSize.
 */
using System;
using System.IO;
using System.Text;

namespace TwinCAT.Scope2.ScopeClient.Exporter
{
	internal class BinaryFileHeader
	{
		internal long HeaderSize;
		internal Int32 NameSize;
        internal Char[] Name;
        internal Int64 StartTime;
        internal Int64 EndTime;
        internal Int32 ChannelCount;
        internal BinaryChannelHeader[] ChannelHeader;
        Encoding encoding = Encoding.UTF8;

        internal BinaryFileHeader(String name, Int64 StartTime, Int64 EndTime, BinaryChannelHeader[] cheader)
        {
            this.Name = name.ToCharArray();
            this.NameSize = name.Length;
            this.StartTime = StartTime;
            this.EndTime = EndTime;
            this.ChannelCount = cheader.Length;
            this.ChannelHeader = cheader;
            this.HeaderSize = GetSize();
        }

        private Int64 GetSize()
        {
            // The 32 fixed bytes are HeaderSize, StartTime and EndTime at eight each, plus
            // NameSize and ChannelCount at four each; a name "Run" therefore gives 35 bytes before
            // the channels are added.
            Int64 size = 24;
            size += 8;
            size += encoding.GetByteCount(this.Name);
            foreach (var item in ChannelHeader)
            {
                size += item.HeaderSize;
            }
            return size;
        }

        internal void ToWriter(Stream writeStream)
        {
            // The UTF-8 writer matches the counts made in both GetSize methods, and it is passed
            // to every channel header.
            BinaryWriter writer = new BinaryWriter(writeStream, this.encoding);
            writer.Write(this.HeaderSize);         // Header Anfang
            writer.Write(this.NameSize);
            writer.Write(this.Name);
            writer.Write(this.StartTime);
            writer.Write(this.EndTime);
            writer.Write(this.ChannelCount);

            foreach (var item in ChannelHeader)
            {
                item.WriteHeader(writer);
            }
        }
	}
}
