using System;
using System.IO;
using System.Linq;
using System.Text;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// A save data response.
    /// </summary>
    public class SaveDataResponse
    {

        private int frameCount;
        /// <summary>
        /// Gets the total number of frames that will be needed to transmit all the data.
        /// </summary>
        public int FrameCount { get { return frameCount; } }

        private int frame;
        /// <summary>
        /// Gets the current buffer floats that are contained in the data.
        /// </summary>
        public int Frame { get { return frame; } }

        private int channelHandle;
        /// <summary>
        /// Gets the channel handle this response
        /// </summary>
        public int ChannelHandle { get { return channelHandle; } }

        private byte[] data;
        /// <summary>
        /// Gets the data requested of dataSize length.
        /// </summary>
        public byte[] Data { get { return data; } }

        /// <summary>
        /// Gets the size in bytes of this object with the current data size.
        /// </summary>
        public virtual int BufferSize { get { return data.Length + 16; } }

        private int dataSize;
        /// <summary>
        /// Gets the size in bytes of the data member.
        /// </summary>
        public int DataSize { get { return dataSize; } }

        /// <summary>
        /// Gets the max data size allowable when writing the data buffer to a file.
        /// </summary>
        public static int MaxDataSize { get { return 1048576; }  }                                 // 1MB

        /// <summary>
        /// Gets the max size after the header is aded.
        /// </summary>
        public static int MaxBlockSize { get { return MaxDataSize + 32; } }     // All data + header size.

        /// <summary>
        /// Constructor that create a data response.
        /// </summary>
        /// <param name="hCahnnel">Handle identifying the channel the response belongs to.</param>
        /// <param name="frameCount">FrameCount containing the total amount of frames that need to be transmitted.</param>
        /// <param name="frame">Frame containing the current data frame.</param>
        /// <param name="data">Data containing the requested data.</param>
        public SaveDataResponse(int hCahnnel, int frameCount, int frame, byte[] data)
        {
            this.channelHandle = hCahnnel;
            this.frameCount = frameCount;
            this.frame = frame;
            this.dataSize = data != null ? data.Length : 0;
            this.data = data;
        }

        public SaveDataResponse()
            : this(0, 0, 0, new byte[0])
        {
        }

        /// <summary>
        /// leaveOpen is true, so disposing the reader does not close the caller's stream.
        /// </summary>
        public SaveDataResponse(Stream readStream, long readBytes)
        {
            using(BinaryReader reader = new BinaryReader(readStream, Encoding.UTF8, true))
            {
                ReadData(reader, readBytes);
            }
        }

        /// <summary>
        /// Creates a response given a read-able stream.
        /// </summary>
        /// <param name="readStream">Read-able stream containing the source data.</param>
        public SaveDataResponse(Stream readStream)
            :this(readStream, readStream.Length)
        {
        }

        /// <summary>
        /// Read the response stream.
        /// </summary>
        /// <param name="reader"></param>
        protected virtual void ReadData(BinaryReader reader, long readBytes)
        {
            this.channelHandle = reader.ReadInt32();
            this.frameCount = reader.ReadInt32();
            this.frame = reader.ReadInt32();
            this.dataSize = reader.ReadInt32();
            int bytesToRead = dataSize;
            Stream baseStream = reader.BaseStream;
            // Clamped to the bytes remaining in a seekable stream, so a truncated message gives a
            // shorter Data while DataSize keeps the declared value.
            if (bytesToRead > 0 && baseStream.CanSeek)
                bytesToRead = (int)Math.Min(bytesToRead, Math.Max(0L, baseStream.Length - baseStream.Position));
            this.data = reader.ReadBytes(bytesToRead);
        }

        /// <summary>
        /// Writes the response to a stream.
        /// </summary>
        /// <param name="writeStream">Writable stream to write to.</param>
        public void ToStream(Stream writeStream)
        {
            ToStream(new BinaryWriter(writeStream));
        }

        /// <summary>
        /// Writes the response to a binary writer.
        /// </summary>
        /// <param name="writer"></param>
        public virtual void ToStream(BinaryWriter writer)
        {
            writer.Write(this.channelHandle);
            writer.Write(this.frameCount);
            writer.Write(this.frame);
            // The length written is taken from the array itself, not from the stored dataSize.
            writer.Write(this.data.Length);
            writer.Write(this.data);
        }

        /// <summary>
        /// Creates a buffer from this data response.
        /// </summary>
        /// <returns>Returns the buffer.</returns>
        public byte[] ToBuffer()
        {
            // The buffer is sized exactly from BufferSize, so a subclass that writes more must
            // raise BufferSize as well.
            byte[] buffer = new byte[this.BufferSize];
            Ads.AdsStream stream = new Ads.AdsStream(buffer);
            ToStream(stream);
            return buffer;
        }
    }

    /// <summary>
    /// Adds an 8-byte ChannelDataLength after the base message.
    /// </summary>
    public class SaveDataHeaderResponse : SaveDataResponse
    {
        public override int BufferSize
        {
            get
            {
                // Example: 100 data bytes give 16 + 100 + 8 = 124.
                return base.BufferSize + 8;
            }
        }
        public SaveDataHeaderResponse(int hChannel, int frameCount, int frame, byte[] data, long channelDataLength)
            : base(hChannel, frameCount, frame, data)
        {
            ChannelDataLength = channelDataLength;
        }
        
        public SaveDataHeaderResponse(Stream readStream, long readBytes)
            : base(readStream, readBytes)
        {
        }

        public long ChannelDataLength { get; private set; }
        
        public override void ToStream(BinaryWriter writer)
        {
            base.ToStream(writer);
            writer.Write(ChannelDataLength);
        }

        protected override void ReadData(BinaryReader reader, long readBytes)
        {
            base.ReadData(reader, readBytes);
            // ChannelDataLength is read only if 8 bytes remain within readBytes; otherwise it
            // stays 0.
            if(reader.BaseStream.Position + 8 <= readBytes)
                ChannelDataLength = reader.ReadInt64();
        }
    }
}
