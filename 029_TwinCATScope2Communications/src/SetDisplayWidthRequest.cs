using System.IO;
using System.Linq;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Wire layout: 4-byte channel handle followed by the 8-byte display width, 12 bytes in total.
    /// </summary>
    public struct SetDisplayWidthRequest
    {
        /// <summary>
        /// Channel to update.
        /// </summary>
        private int channelHandle;
        /// <summary>
        /// Gets the channel to update with display streaming.
        /// </summary>
        public int ChannelHandle { get { return channelHandle; } }

        /// <summary>
        /// Channel display width.
        /// </summary>
        private long displayWidth;
        /// <summary>
        /// Gets the display width in ticks.
        /// </summary>
        public long DisplayWidth { get { return displayWidth; } }

        /// <summary>
        /// Create a SetDisplayWidthRequest from a stream.
        /// </summary>
        /// <param name="readStream"></param>
        public SetDisplayWidthRequest(Stream readStream)
            : this(new BinaryReader(readStream))
        {
        }

        /// <summary>
        /// Create a SetDisplayWidthRequest using a binary reader.
        /// </summary>
        /// <param name="reader"></param>
        public SetDisplayWidthRequest(BinaryReader reader)
        {
            channelHandle = reader.ReadInt32();
            displayWidth = reader.ReadInt64();
        }

        /// <summary>
        /// Write SetDisplayWidthRequest into stream format.
        /// </summary>
        /// <returns></returns>
        public TwinCAT.Ads.AdsStream ToAdsStream()
        {
            // The stream's position is left at 12 after writing, so rewind it before reading from
            // it.
            TwinCAT.Ads.AdsStream stream = new Ads.AdsStream(sizeof(int) + sizeof(long));
            BinaryWriter writer = new BinaryWriter(stream);
            writer.Write(channelHandle);
            writer.Write(displayWidth);
            return stream;
        }
    }
}
