using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Wire layout: 4-byte count followed by that many 8-byte SubDataStatus entries.
    /// </summary>
    public struct SubDataNotificationRequest
    {
        /// <summary>
        /// Channels request to notify to this server
        /// </summary>
        public SubDataStatus[] SubChannelStatus { get; private set; } 

        /// <summary>
        /// Create a SubDataNotificationRequest.
        /// </summary>
        /// <param name="channels"></param>
        public SubDataNotificationRequest(SubDataStatus[] channels)
        {
            this.SubChannelStatus = channels;
        }

        /// <summary>
        /// Create a SubDataNotificationRequest from a stream.
        /// </summary>
        /// <param name="readStream"></param>
        public SubDataNotificationRequest(Stream readStream)
            : this(new BinaryReader(readStream))
        { }

        /// <summary>
        /// Create a SubDataNotificationRequest from a binary reader.
        /// </summary>
        /// <param name="reader"></param>
        public SubDataNotificationRequest(BinaryReader reader)
        {
            int cnt = reader.ReadInt32();
            int capacity = cnt;
            Stream baseStream = reader.BaseStream;
            if (cnt > 0)
            {
                // Preallocation is capped by the bytes actually left (remaining / 8), so a huge
                // count cannot reserve memory up front. A non-seekable stream starts at capacity
                // 0.
                capacity = baseStream.CanSeek
                    ? (int)Math.Min(cnt, Math.Max(0L, baseStream.Length - baseStream.Position) / SubDataStatus.BufferSize)
                    : 0;
            }
            // A negative count reaches the List constructor unchanged and throws there.
            List<SubDataStatus> statusArr = new List<SubDataStatus>(capacity);
            // The loop still runs the full count, so a count larger than the data ends in an
            // end-of-stream exception.
            for(int i=0; i<cnt; i++)
            {
                statusArr.Add(new SubDataStatus(reader));
            }
            this.SubChannelStatus = statusArr.ToArray();
        }

        /// <summary>
        /// Write message to stream.
        /// </summary>
        /// <param name="writeStream"></param>
        public void ToStream(Stream writeStream)
        {
            ToStream(new BinaryWriter(writeStream));
        }

        /// <summary>
        /// Write message to binary writer.
        /// </summary>
        /// <param name="writer"></param>
        public void ToStream(BinaryWriter writer)
        {
            // The count is written first, so the reader knows how many entries follow.
            writer.Write(this.SubChannelStatus.Length);
            foreach( SubDataStatus sdS in this.SubChannelStatus)
            {
                sdS.ToStream(writer);
            }
        }
    }

    /// <summary>
    /// Holds the view status of a given Data Set.
    /// </summary>
    public struct SubDataStatus
    {
        /// <summary>
        /// Channel handle request to be updated.
        /// </summary>
        public int ChannelHandle { get; private set; }

        /// <summary>
        /// Returns the required buffer size of a SubDataStatus instance.
        /// </summary>
        public static uint BufferSize { get{ return sizeof(int)*2; } }

        /// <summary>
        /// Current status of a given Data Set.
        /// </summary>
        public DataStatus Status { get; private set; }

        /// <summary>
        /// Creates a channel status update request.
        /// </summary>
        /// <param name="hChannel"></param>
        /// <param name="status"></param>
        public SubDataStatus(int hChannel, DataStatus status)
        {
            Status = status;
            ChannelHandle = hChannel;
        }

        /// <summary>
        /// Creates and channel status update request given a stream.
        /// </summary>
        /// <param name="readStream"></param>
        public SubDataStatus(Stream readStream)
            : this(new BinaryReader(readStream))
        {

        }
        /// <summary>
        /// Creates and channel status update request given a reader.
        /// </summary>
        /// <param name="reader"></param>
        public SubDataStatus(BinaryReader reader)
        {
            ChannelHandle = reader.ReadInt32();
            Status = (DataStatus)reader.ReadInt32();
        }

        /// <summary>
        /// Writes the current data to the given stream.
        /// </summary>
        /// <param name="writeStream"></param>
        public void ToStream(Stream writeStream)
        {
            ToStream(new BinaryWriter(writeStream));
        }

        /// <summary>
        /// Writes the current data to the given binary stream.
        /// </summary>
        /// <param name="writer"></param>
        public void ToStream(BinaryWriter writer)
        {
            writer.Write(this.ChannelHandle);
            writer.Write((int)this.Status);
        }

        /// <summary>
        /// Produces exactly 8 bytes: handle then status as an int.
        /// </summary>
        public byte[] ToBuffer()
        {
            byte[] buffer = new byte[BufferSize];
            Ads.AdsStream stream = new Ads.AdsStream(buffer);
            ToStream(stream);
            return buffer;
        }
    }
}
