using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Class for descibring a send group
    /// </summary>
    public class SendGroupDescription
    {
        /// <summary>
        /// Matches SendFrameTimes.BufferSize: one Int32 and five Int64 values, 4 + 5 * 8 = 44.
        /// </summary>
        public const int BufferSize = 44;

        /// <summary>
        /// Ctor to create send group description with full length
        /// (handle, frame times, delay time)
        /// </summary>
        public SendGroupDescription(SendFrameTimes SendFrameTimes)
        {
            this.SendFrameTimes = SendFrameTimes;
        }

        /// <summary>
        /// Ctor to create send group description with reader (ads structure)
        /// </summary>
        public SendGroupDescription(AdsBinaryReader reader)
        {
            // Reader input drops the delay time and leaves it 0; byte-array input reads it when
            // eight bytes remain.
            this.SendFrameTimes = new SendFrameTimes(reader, true);
        }

        /// <summary>
        /// Ctor to create send group description from byte array
        /// </summary>
        public SendGroupDescription(byte[] data)
        {
            AdsBinaryReader reader = new AdsBinaryReader(new AdsStream(data));
            this.SendFrameTimes = new SendFrameTimes(reader, false);
            reader.Close();
        }

        /// <summary>
        /// Get the ADS buffer of this instance
        /// </summary>
        /// <returns></returns>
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
            AdsStream stream = new AdsStream(new byte[this.GetBufferSize()]);
            AdsBinaryWriter writer = new AdsBinaryWriter(stream);
            // Delay time is always written, so the output is the full 44 bytes.
            SendFrameTimes.Write(writer);

            return stream;
        }

        public int GetBufferSize()
        {
            return BufferSize;
        }



        #region Members
        public SendFrameTimes SendFrameTimes;
        #endregion
    }
}
