/*
 * Serializes one scope server client connection record to and from AdsStream buffers. The record
 * holds index, client name and net id, state, connection flag and config size. A
 * headless-connection GUID and processing start and end times trail the record. The reader treats
 * the trailing fields as optional, so shorter records still parse with defaults. The writer always
 * emits all of them into a fixed-size buffer.
 */
using System;
using System.IO;
using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{
    public class ScopeServerConnectionInfo
    {
        public int Index;
        public string ClientName;
        public string ClientNetId;
        public ScopeServerState State;
        public bool IsConnected;
        public int ConfigSize;
        /// <summary>
        /// Stays Guid.Empty when the source record ends before the GUID.
        /// </summary>
        public Guid HeadlessServerConId = Guid.Empty;

        // Scope Server processing times
        public long StartTime;
        public long EndTime;

        public ScopeServerConnectionInfo(
            int idx,
            string clientName,
            string netId,
            ScopeServerState state,
            bool isConnected,
            int configSize,
            Guid headlessServerConId,
            long startTime,
            long endTime)
        {
            Index = idx;
            ClientName = clientName;
            ClientNetId = netId;
            State = state;
            IsConnected = isConnected;
            ConfigSize = configSize;
            HeadlessServerConId = headlessServerConId;
            StartTime = startTime;
            EndTime = endTime;
        }

        public ScopeServerConnectionInfo(AdsStream stream)
        {
            // Closing this reader at the end also closes the caller's stream.
            AdsBinaryReader reader = new AdsBinaryReader(stream);
            this.Index = reader.ReadInt32();
            this.ClientName = reader.ReadString();
            this.ClientNetId = reader.ReadString();
            this.State = (ScopeServerState)reader.ReadUInt32();
            this.IsConnected = reader.ReadBoolean();
            this.ConfigSize = reader.ReadInt32();

            // The GUID is read only when at least 16 bytes remain.
            if (stream.Position <= (stream.Length - 16))
            {
                // Head-less Server Connection Guid
                HeadlessServerConId = reader.ReadGuid();
            }
            // The times are read only when at least 8 bytes remain; otherwise StartTime and
            // EndTime stay 0.
            if (stream.Position <= (stream.Length - 8))
            {
                // Scope Server processing times
                this.StartTime = reader.ReadInt64();
                this.EndTime = reader.ReadInt64();       
            }

            reader.Close();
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
            // Sized by BufferSize regardless of string lengths, so unused trailing bytes stay
            // zero.
            AdsStream stream = new AdsStream(new byte[BufferSize]);
            BinaryWriter writer = new AdsBinaryWriter(stream);

            writer.Write(this.Index);
            writer.Write(this.ClientName);
            writer.Write(this.ClientNetId);
            writer.Write((UInt32)this.State);
            writer.Write(this.IsConnected);
            writer.Write(this.ConfigSize);

            writer.Write(HeadlessServerConId.ToByteArray());

            // Scope Server processing times
            writer.Write((long)this.StartTime);
            writer.Write((long)this.EndTime);

            return stream;
        }

        public static int BufferSize
        {
            // 4 index + 2×256 for the two strings + 4 state + 1 flag + 4 config + 16 GUID + 8 + 8
            // times = 557 bytes.
            get { return 4 + (256 * 2) + 4 + 1 + 4 + 16 /* headless Guid */ + 8 /* Proc Start */ + 8 /* Proc End */; }
        }
    }
}
