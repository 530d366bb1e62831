using System.IO;
using System.Linq;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Wire layout: channel handle then frame, each as a 4-byte int, 8 bytes in total.
    /// </summary>
    public struct SaveDataRequest
    {
        private int channelHandle;
        /// <summary>
        /// Gets the channel handle for reading data.
        /// </summary>
        public int ChannelHandle { get { return channelHandle; } }

        private int frame;
        /// <summary>
        /// Gets the user defined frame size to be used for the request.
        /// </summary>
        public int Frame { get { return frame; } }

        /// <summary>
        /// Gets the length a request should be.
        /// </summary>
        public static int BufferSize { get { return sizeof(int) + sizeof(int); } }

        /// <summary>
        /// Constructor that builds a data save request.
        /// </summary>
        /// <param name="hChannel">Data channel handle to read the data from.</param>
        /// <param name="frame">Frame size to use while reading data.</param>
        public SaveDataRequest(int hChannel, int frame)
        {
            this.channelHandle = hChannel;
            this.frame = frame;
        }

        /// <summary>
        /// Creates a request from a binary stream.
        /// </summary>
        /// <param name="readStream"></param>
        public SaveDataRequest(Stream readStream)
            : this(new BinaryReader(readStream))
        { }

        /// <summary>
        /// Constructor that creates a data request given a BinaryReader.
        /// </summary>
        /// <param name="reader">BinaryReader containing the data to be used.</param>
        public SaveDataRequest(BinaryReader reader)
        {
            this.channelHandle = reader.ReadInt32();
            this.frame = reader.ReadInt32();
        }

        /// <summary>
        /// Writes a request to the given stream.
        /// </summary>
        /// <param name="writeStream">Stream to write request to.</param>
        public void ToStream(Stream writeStream)
        {
            // The BinaryWriter is not disposed, so the caller's stream stays open.
            ToStream(new BinaryWriter(writeStream));
        }

        public void ToStream(BinaryWriter writer)
        {
            writer.Write(this.channelHandle);
            writer.Write(this.frame);
        }
    }
}
