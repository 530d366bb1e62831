/*
 * Describes one channel's recorded data range (handle, start and end timestamps, datapoint count,
 * data size and file path) and converts it to and from a binary buffer that starts with a format
 * version byte. ToAdsStream sizes its stream through GetBufferSize before writing. The buffer
 * constructor reads the fields only for version 1.
 */
using System;
using System.IO;
using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{
    public class ChannelRecordInfo
    {
        public int ChannelHandle;
        public long StartTimestamp;
        public long EndTimestamp;
        public long DatapointAmount;
        public long DataSize;
        public string FilePath;
        /// <summary>
        /// Format version, written first. It stays 1 unless the buffer constructor reads another
        /// value.
        /// </summary>
        private byte Version = 1;
        public ChannelRecordInfo(int channelHandle)
        {
            this.ChannelHandle = channelHandle;
        }
        public ChannelRecordInfo(int channelHandle, long startTimestamp, long endTimestamp, long datapointAmount, long dataSize): this(channelHandle)
        {
            this.StartTimestamp = startTimestamp;
            this.EndTimestamp = endTimestamp;
            this.DatapointAmount = datapointAmount;
            this.DataSize = dataSize;
        }
        public ChannelRecordInfo(byte[] buffer)
        {
            using (AdsBinaryReader reader = new AdsBinaryReader(new AdsStream(buffer)))
            {
                this.Version = reader.ReadByte();
                // For any other version, every field except Version keeps its default, so FilePath
                // stays null.
                if(this.Version == 1)
                {
                    this.ChannelHandle = reader.ReadInt32();
                    this.StartTimestamp = reader.ReadInt64();
                    this.EndTimestamp = reader.ReadInt64();
                    this.DatapointAmount = reader.ReadInt64();
                    this.DataSize = reader.ReadInt64();
                    this.FilePath = reader.ReadString();
                }
            }
        }
        public byte[] ToAdsBuffer()
        {
            using(AdsStream stream = this.ToAdsStream())
            {
                return stream.GetBuffer();
            }
        }

        public AdsStream ToAdsStream()
        {
            AdsStream stream = new AdsStream(this.GetBufferSize());
            BinaryWriter w = new AdsBinaryWriter(stream);
            w.Write(this.Version);
            w.Write(this.ChannelHandle);
            w.Write(this.StartTimestamp);
            w.Write(this.EndTimestamp);
            w.Write(this.DatapointAmount);
            w.Write(this.DataSize);

            w.Write(this.FilePath.ToByteArray(null));

            return stream;
        }
        public int GetBufferSize()
        {
            if(this.Version == 1)
            {
                // One version byte, the Int32 handle and four Int64 values make 37 bytes. A path
                // that encodes to 20 bytes gives 57.
                return 1 + 4 + 8 + 8 + 8 + 8 + this.FilePath.ToByteArray(null).Length;
            }
            // Unknown versions report a size of 0.
            return 0;
        }
    }
}
