/*
 * Reads and writes a fixed binary layout. It starts with a 64-bit start, a 64-bit size and a
 * 32-bit channel count. One 20-byte record per channel follows, each holding a 64-bit start, a
 * 64-bit size and a 32-bit handle. A header is either built empty for a known channel count and
 * filled through the setters, or parsed from a BinaryReader or stream. ToStream and ToBuffer write
 * the same fields back in the same order. IndexOf and FindChannelConfigInfo locate a channel
 * record by its handle.
 */
using System;
using System.Collections.Generic;
using TwinCAT.Ads;
using System.IO;

namespace TwinCAT.Scope2.Communications
{
    public class DataConfigFileHeader
    {
        long configStart;
        public long ConfigStart
        {
            get
            {
                return configStart;
            }
            set
            {
                configStart = value;
            }
        }
        long configSize;
        public long ConfigSize
        {
            get
            {
                return configSize;
            }
            set
            {
                configSize = value;
            }
        }
        /// <summary>
        /// Set only in the constructors and never changed, so it always equals the length of the
        /// channelInfos array created alongside it.
        /// </summary>
        int channels;
        public int Channels
        {
            get
            {
                return channels;
            }
            
        }
        ChannelConfigInfo[] channelInfos;
        public ChannelConfigInfo[] ChannelInfos
        {
            get
            {
                return channelInfos;
            }
        }
        /// <summary>
        /// Exact byte count that ToStream writes: 8 + 8 + 4 header bytes plus 20 per channel. For
        /// example, 3 channels give 20 + 60 = 80.
        /// </summary>
        public int BufferSize
        {
            get
            {
                return 20 + (channels * ChannelConfigInfo.BufferSize);
            }
        }

        /// <summary>
        /// Creates a record object for every slot, so ChannelInfos has no null entries. Starts,
        /// sizes and handles stay zero until the caller sets them.
        /// </summary>
        public DataConfigFileHeader(int channels)
        {
            this.channels = channels;
            this.channelInfos = new ChannelConfigInfo[channels];
            for (int i = 0; i < channels; i++)
            {
                this.channelInfos[i] = new ChannelConfigInfo();
            }
            this.channelInfos.Initialize();
            this.configSize = 0;
            this.configStart = 0;
            
        }
        /// <summary>
        /// Reads fields in the same order ToStream writes them, and leaves the reader positioned
        /// just past the last channel record.
        /// </summary>
        public DataConfigFileHeader(BinaryReader reader)
        {
            this.configStart = reader.ReadInt64();
            this.configSize = reader.ReadInt64();
            this.channels = reader.ReadInt32();
            if (channels < 0)
                throw new InvalidDataException("Channel count must not be negative.");
            // On a seekable stream the count may not exceed the remaining bytes divided by the
            // 20-byte record size, so 100 bytes left allow at most 5 channels. A non-seekable
            // stream skips this check, and running out of data then surfaces as an end-of-stream
            // exception from the reads.
            if (reader.BaseStream.CanSeek &&
                channels > (reader.BaseStream.Length - reader.BaseStream.Position) / ChannelConfigInfo.BufferSize)
                throw new InvalidDataException("Channel count exceeds the available data.");
            List<ChannelConfigInfo> infos = new List<ChannelConfigInfo>();
            for (int i =0; i<channels;i++)
            {
                infos.Add(new ChannelConfigInfo(reader));
            }
            this.channelInfos = infos.ToArray();
        }
        /// <summary>
        /// The BinaryReader is not disposed here, so the caller's stream stays open after parsing.
        /// </summary>
        public DataConfigFileHeader(Stream readStream)
            : this(new BinaryReader(readStream))
        {
        }
        /// <summary>
        /// Writes Channels records in index order after the three header fields, which is exactly
        /// the order the reader constructor expects.
        /// </summary>
        public void ToStream(BinaryWriter writer)
        {
            writer.Write(this.configStart);
            writer.Write(configSize);
            writer.Write(channels);
            for (int i = 0; i < channels; i++)
            {
                channelInfos[i].ToStream(writer);
            }

        }
        public void ToStream(Stream writeStream)
        {
            this.ToStream(new BinaryWriter(writeStream));
        }
        /// <summary>
        /// Allocates exactly BufferSize bytes and lets ToStream fill them through an AdsStream over
        /// that array, so the returned array holds the whole header.
        /// </summary>
        public byte[] ToBuffer()
        {
            byte[] retBuffer = new byte[BufferSize];
            AdsStream stream = new AdsStream(retBuffer);
            this.ToStream(stream);
            return retBuffer;
        }
        ///// <returns>index otherwise -1 on failure</returns>
        public int IndexOf(int clientChannelHandle )
        {
            // Checks records in index order, so when several share a handle the lowest index wins.
            for (int i = 0; i < Channels; i++)
            {
                if (ChannelInfos[i].Handle == clientChannelHandle)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Same search as IndexOf, but it hands back the record itself. info is null whenever false
        /// is returned.
        /// </summary>
        public bool FindChannelConfigInfo(int clientChannelHandle, out ChannelConfigInfo info)
        {
            for (int i = 0; i < Channels; i++)
            {
                if (ChannelInfos[i].Handle == clientChannelHandle)
                {
                    info = ChannelInfos[i];
                    return true;
                }
            }
            info = null;
            return false;
        }

        /// <summary>
        /// Each record is exactly BufferSize (20) bytes: two 64-bit values, then a 32-bit handle.
        /// </summary>
        public class ChannelConfigInfo
        {
            long channelStart;
            public long ChannelStart
            {
                get
                {
                    return channelStart;
                }
                set
                {
                    channelStart = value;
                }
            }
            long channelSize;
            public long ChannelSize
            {
                get
                {
                    return channelSize;
                }
                set
                {
                    channelSize = value;
                }
            }

            int handle;
            public int Handle
            {
                get
                {
                    return handle;
                }
                set
                {
                    handle =value;
                }
            }
            public static int BufferSize
            {
                get
                {
                    return 20;
                }
            }

            public ChannelConfigInfo(Int64 channelStart, Int64 channelSize, int handle)
            {
                this.channelStart =channelStart;
                this.channelSize = channelSize;
                this.handle = handle;
            }
            public ChannelConfigInfo()
            {
            }
            /// <summary>
            /// Field order must match ToStream(BinaryWriter) below, since the header reader and
            /// writer rely on the two agreeing.
            /// </summary>
            public ChannelConfigInfo(BinaryReader reader)
            {
                this.channelStart = reader.ReadInt64();
                this.channelSize = reader.ReadInt64();
                this.handle = reader.ReadInt32();
            }
            public ChannelConfigInfo(Stream readStream)
                : this(new BinaryReader(readStream))
            {
            }
            /// <summary>
            /// Wraps the stream in a new writer and delegates to the BinaryWriter overload; the
            /// header's ToStream calls that overload directly with its own writer.
            /// </summary>
            public void ToStream(Stream writeStream)
            {
                BinaryWriter writer = new BinaryWriter(writeStream);
                this.ToStream(writer);
            }
            public void ToStream(BinaryWriter writer)
            {
                writer.Write(this.channelStart);
                writer.Write(channelSize);
                writer.Write(handle); 
            }
        }

    }
}
