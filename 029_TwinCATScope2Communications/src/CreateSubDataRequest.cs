using System.IO;
using System.Linq;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Request that sets up what chunck of data is to be stored on the server side as a sub data set.
    /// </summary>
    public struct CreateSubDataRequest
    {
        /// <summary>
        /// Wire layout: 4-byte channel handle, then 8-byte start and end times, 20 bytes in total.
        /// </summary>
        private int channelHandle;
        /// <summary>
        /// Gets the channel handle being requested.
        /// </summary>
        public int ChannelHandle { get { return channelHandle; } }

        private long startTime;
        /// <summary>
        /// Gets the start time of the subset of data requested.
        /// </summary>
        public long StartTime { get { return startTime; } }

        private long endTime;
        /// <summary>
        /// Gets the end time of the subset of data requested.
        /// </summary>
        public long EndTime { get { return endTime; } }

        /// <summary>
        /// Gets the required buffer size for this request.
        /// </summary>
        public static int BufferSize { get { return sizeof(int) + (sizeof(long) * 2); } }

        /// <summary>
        /// Creates a request to create a Sub data set.
        /// </summary>
        /// <param name="ChannelHandle">Channel handle to create subset from</param>
        /// <param name="StartTime">Start timestamp in ticks</param>
        /// <param name="EndTime">End timestamp in ticks</param>
        public CreateSubDataRequest(int ChannelHandle, long StartTime, long EndTime)
        {
            this.channelHandle = ChannelHandle;
            this.startTime = StartTime;
            this.endTime = EndTime;
        }

        /// <summary>
        /// Parses the 20-byte layout straight from a byte array.
        /// </summary>
        public CreateSubDataRequest(byte[] data)
            : this(new TwinCAT.Ads.AdsStream(data))
        {
        }

        public CreateSubDataRequest(Stream readStream)
            : this(new BinaryReader(readStream))
        { }

        /// <summary>
        /// Builds a request from a BinaryReader.
        /// </summary>
        /// <param name="reader">BinaryReader containing the source data.</param>
        public CreateSubDataRequest(BinaryReader reader)
        {
            this.channelHandle = reader.ReadInt32();
            this.startTime = reader.ReadInt64();
            this.endTime = reader.ReadInt64();
        }

        public void ToStream(Stream writerStream)
        {
            ToStream(new BinaryWriter(writerStream));
        }

        /// <summary>
        /// Writes the request to the given binary writer.
        /// </summary>
        /// <param name="writer">BinaryWriter to write the request to.</param>
        public void ToStream(BinaryWriter writer)
        {
            // The order must match the reading constructor: handle, start, end.
            writer.Write(this.ChannelHandle);
            writer.Write(this.StartTime);
            writer.Write(this.EndTime);
        }
    }
}
