using System.IO;

using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{
    /// <summary>
    /// Class for connect scope read data (from Server to Client)
    /// </summary>
    public class ConnectScopeReadData
    {
        /// <summary>
        /// Ctor with members
        /// </summary>
        /// <param name="connectionId"></param>
        public ConnectScopeReadData(int connectionId = (-1))
        {
            // -1 is the default when no connection id is given.
            this.ConnectionId = connectionId;
        }

        /// <summary>
        /// Ctor with buffer
        /// </summary>
        /// <param name="buffer"></param>
        public ConnectScopeReadData(byte[] buffer) : this(new AdsStream(buffer))
        {
        }

        /// <summary>
        /// Ctor with stream
        /// </summary>
        /// <param name="stream"></param>
        public ConnectScopeReadData(AdsStream stream)
        {
            // The reader is not closed, so the caller's stream stays open.
            BinaryReader reader = new BinaryReader(stream);
            this.ConnectionId = reader.ReadInt32();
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
            AdsStream stream = new AdsStream(GetBufferSize());
            AdsBinaryWriter writer = new AdsBinaryWriter(stream);
            writer.Write(this.ConnectionId);
            return stream;
        }

        /// <summary>
        /// Get buffer size of this
        /// </summary>
        /// <returns></returns>
        public int GetBufferSize()
        {
            return Size;
        }

        /// <summary>
        /// Total size of this in bytes
        /// </summary>
        public static int Size
        {
            // One Int32 connection id.
            get { return (4); }
        }

        #region Members
        public int ConnectionId;
        #endregion
    }
}
