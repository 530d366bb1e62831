/*
 * Converts display-frame traffic between field objects and little-endian byte layouts carried in
 * AdsStream buffers. A client's frame request goes through ReqDisplayFrame. DisplayInfoSet carries
 * a handle plus server status. ResDisplayFrame adds frame times and a length-prefixed data block.
 * Each class reads fields in the same order its writer emits them, so any field change must be
 * made on both sides.
 */
using System;
using System.IO;

using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Client request to receive a display frame
    /// </summary>
    public class ReqDisplayFrame
    {
        /// <summary>
        /// Fixed length every serialized request gets, whatever its field values.
        /// </summary>
        public const int Buffersize = 84;

        public long StartTime;
        public long EndTime;
        public SendFrameTimes SendFrameTimes;
        public long ReadBufferSize;
        public int ServerHandle;

        public long DisplayWidth;
        public int CompressionMode;

        public ReqDisplayFrame(
            long StartTime,
            long EndTime,
            SendFrameTimes SendFrameTimes,
            long ReadBufferSize,
            int ServerHandle,
            long displayWidth,
            int CompressionMode)
        {
            this.StartTime = StartTime;
            this.EndTime = EndTime;
            this.SendFrameTimes = SendFrameTimes;
            this.ReadBufferSize = ReadBufferSize;
            this.ServerHandle = ServerHandle;
            this.DisplayWidth = displayWidth;
            this.CompressionMode = CompressionMode;
        }

        public ReqDisplayFrame(
            byte[] buffer)
        {
            // The reader owns this AdsStream and closes it at the end of the constructor.
            BinaryReader reader = new BinaryReader(new AdsStream(buffer));
            this.StartTime = reader.ReadInt64();
            this.EndTime = reader.ReadInt64();
            // Passes whether the buffer is 76 bytes or shorter, so SendFrameTimes can choose how
            // many bytes it consumes.
            this.SendFrameTimes = new SendFrameTimes(reader, buffer.Length <= 76);
            this.ReadBufferSize = reader.ReadInt64();
            this.ServerHandle = reader.ReadInt32();

            // DisplayWidth is optional on the wire; it is read only when at least 8 bytes remain,
            // otherwise it falls back to the constant.
            if (buffer.Length >= (reader.BaseStream.Position + 8))
                this.DisplayWidth = reader.ReadInt64();
            else
                this.DisplayWidth = 100000000;

            // CompressionMode is read only when 4 bytes remain after DisplayWidth, so shorter
            // buffers yield mode 0.
            if (buffer.Length >= (reader.BaseStream.Position + 4))
                this.CompressionMode = reader.ReadInt32();
            else
                this.CompressionMode = 0;

            reader.Close();
        }

        public byte[] ToAdsBuffer()
        {
            AdsStream stream = ToAdsStream();
            try
            {
                // The buffer is taken before the finally block closes the stream.
                return stream.GetBuffer();
            }
            finally
            {
                stream.Close();
            }
        }

        public AdsStream ToAdsStream()
        {
            // Always writes the full layout including DisplayWidth and CompressionMode, so the
            // output is never one of the shorter forms the byte constructor accepts; the returned
            // stream's position sits after the written data.
            AdsStream stream = new AdsStream(new byte[this.GetBufferSize()]);
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write((long)this.StartTime);
            writer.Write((long)this.EndTime);
            this.SendFrameTimes.Write(writer);
            writer.Write((long)this.ReadBufferSize);
            writer.Write((int)this.ServerHandle);
            writer.Write((long)this.DisplayWidth);
            writer.Write((int)this.CompressionMode);

            return stream;
        }

        public int GetBufferSize()
        {
            return ReqDisplayFrame.Buffersize;
        }
    }

    /// <summary>
    /// Pairs a handle with server status times in a fixed 28-byte record.
    /// </summary>
    public class DisplayInfoSet
    {
        public int Handle;
        // Server Information
        public ServerStatusTimes ServerStatusTimes;

        public DisplayInfoSet(
            int sendGroupHandle,
            ServerStatusTimes ServerStatusTimes)
        {
            Handle = sendGroupHandle;
            this.ServerStatusTimes = ServerStatusTimes;
        }

        public DisplayInfoSet(AdsStream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            Handle = reader.ReadInt32();
            // Reads from the caller's stream without closing it, leaving its position after the
            // record.
            ServerStatusTimes = new ServerStatusTimes(reader);
        }

        public byte[] ToAdsBuffer()
        {
            // The array is returned after the writer disposes the stream, since it stays valid on
            // its own.
            byte[] buffer = new byte[DisplayInfoSet.Size];
            AdsStream stream = new AdsStream(buffer);
            using (BinaryWriter writer = new BinaryWriter(stream))
            {
                writer.Write(Handle);
                ServerStatusTimes.Write(writer);

                return buffer;
            }
        }
        /// <summary>
        /// 28 bytes: 4 for Handle, leaving 24 for ServerStatusTimes.
        /// </summary>
        public static int Size = 28;
    }

    /// <summary>
    /// Server response to display frame request
    /// </summary>

    public class ResDisplayFrame
    {
        /// <summary>
        /// 48 bytes: 4 for Handle, 8+8 for frame times and 4 for DataLength, leaving 24 for
        /// ServerStatusTimes.
        /// </summary>
        public static int HeaderLength = 48;

        public int Handle;
        public ServerStatusTimes ServerStatusTimes;
        public long FrameStartTime;
        public long FrameEndTime;
        public int DataLength;
        public byte[] DataBuffer;

        public ResDisplayFrame(
            int sendGroupHandle,
            ServerStatusTimes ServerStatusTimes,
            long FrameStartTime,
            long FrameEndTime,
            byte[] data)
        {
            Handle = sendGroupHandle;
            this.ServerStatusTimes = ServerStatusTimes;
            this.FrameStartTime = FrameStartTime;
            this.FrameEndTime = FrameEndTime;
            DataLength = data.Length;
            DataBuffer = data;
        }

        public ResDisplayFrame(AdsStream stream)
        {
            BinaryReader reader = new BinaryReader(stream);
            Handle = reader.ReadInt32();
            ServerStatusTimes = new ServerStatusTimes(reader);
            FrameStartTime = reader.ReadInt64();
            FrameEndTime = reader.ReadInt64();
            DataLength = reader.ReadInt32();
            // On a seekable stream the read is clamped to the remaining bytes. For example,
            // DataLength 1000 with 200 bytes left reads 200, while DataLength keeps 1000.
            int bytesToRead = DataLength;
            if (bytesToRead > 0 && stream.CanSeek)
                bytesToRead = (int)Math.Min(bytesToRead, Math.Max(0L, stream.Length - stream.Position));
            DataBuffer = reader.ReadBytes(bytesToRead);
        }

        public ResDisplayFrame(byte[] buffer) : this(new AdsStream(buffer))
        {
        }

        public byte[] ToAdsBuffer()
        {
            AdsStream stream = ToAdsStream();
            try
            {
                return stream.GetBuffer();
            }
            finally
            {
                stream.Close();
            }
        }

        public AdsStream ToAdsStream()
        {
            AdsStream stream = new AdsStream(new byte[GetBufferSize()]);
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(Handle);
            ServerStatusTimes.Write(writer);
            writer.Write(FrameStartTime);
            writer.Write(FrameEndTime);
            writer.Write(DataLength);
            writer.Write(DataBuffer);

            return stream;
        }

        public int GetBufferSize()
        {
            // The size comes from DataBuffer.Length rather than the DataLength field.
            return DataBuffer.Length + ResDisplayFrame.HeaderLength;
        }
    }
}
