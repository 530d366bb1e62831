/*
 * Carries server status over ADS: the three 64-bit timestamps of ServerStatusTimes and, in
 * StatusNotificationSample, a 32-bit state before them and an optional 64-bit received-byte count
 * after them. ServerStatusTimes can read itself from a shared BinaryReader and write itself to a
 * shared BinaryWriter, which StatusNotificationSample uses to embed it right after the state. The
 * received-byte count is written only for protocol version 1 or higher and read only when the
 * buffer is long enough, so shorter 28-byte messages still parse.
 */
using System.IO;
using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{
    public struct ServerStatusTimes
    {
        /// <summary>
        /// Three Int64 values of 8 bytes each.
        /// </summary>
        public const int BufferSize = 24;

        public long RunStartTime;
        public long RecordStartTime;
        public long EndTime;

        public ServerStatusTimes(long RunStartTime, long RecordStartTime, long EndTime)
        {
            this.RunStartTime = RunStartTime;
            this.RecordStartTime = RecordStartTime;
            this.EndTime = EndTime;
        }

        public ServerStatusTimes(byte[] data)
        {
            AdsBinaryReader reader = new AdsBinaryReader(new AdsStream(data));
            RunStartTime = reader.ReadInt64();
            RecordStartTime = reader.ReadInt64();
            EndTime = reader.ReadInt64();
            reader.Close();
        }

        /// <summary>
        /// Reads from the reader's current position without closing it, so a caller can keep
        /// reading after the three values.
        /// </summary>
        public ServerStatusTimes(BinaryReader reader)
        {
            RunStartTime = reader.ReadInt64();
            RecordStartTime = reader.ReadInt64();
            EndTime = reader.ReadInt64();
        }

        public byte[] ToAdsBuffer()
        {
            using (AdsStream stream = ToAdsStream())
            {
                return stream.GetBuffer();
            }
        }

        /// <summary>
        /// The returned stream is left positioned after the 24 written bytes.
        /// </summary>
        public AdsStream ToAdsStream()
        {
            AdsStream stream = new AdsStream(ServerStatusTimes.BufferSize);
            BinaryWriter writer = new BinaryWriter(stream);

            writer.Write(RunStartTime);
            writer.Write(RecordStartTime);
            writer.Write(EndTime);

            return stream;
        }

        public void Write(BinaryWriter writer)
        {
            writer.Write(RunStartTime);
            writer.Write(RecordStartTime);
            writer.Write(EndTime);
        }
    }

    public class StatusNotificationSample
    {
        public ScopeServerState state;
        public ServerStatusTimes Times;
        public long ReceivedBytes;
        public int ProtocollVersion;

        public static int BufferLength
        {
            get
            {
                // 4 bytes of state, 24 bytes of times and 8 bytes of ReceivedBytes, giving 36.
                return sizeof(uint) + 3 * sizeof(ulong) + 8;
            }
        }

        // convenience constructor
        public StatusNotificationSample(ScopeServerState state, ServerStatusTimes times, long receivedBytes, int ProtocollVersion)
        {
            this.state = state;
            Times = times;
            ReceivedBytes = receivedBytes;
            this.ProtocollVersion = ProtocollVersion;
        }

        /// <summary>
        /// ProtocollVersion is not read from the stream and stays 0.
        /// </summary>
        public StatusNotificationSample(AdsStream stream)
        {
            AdsBinaryReader reader = new AdsBinaryReader(stream);

            state = (ScopeServerState)reader.ReadUInt32();
            Times = new ServerStatusTimes(reader);

            //maintain backwards compatibility
            if (reader.BaseStream.Position <= reader.BaseStream.Length - 8)
            {
                // For a stream read from its start, the position after state and times is 28, so
                // ReceivedBytes is read only from a stream of 36 bytes or more and otherwise stays
                // 0.
                ReceivedBytes = reader.ReadInt64();
            }
            reader.Close();
        }

        public StatusNotificationSample(byte[] buffer)
        {
            AdsBinaryReader reader = new AdsBinaryReader(new AdsStream(buffer));

            state = (ScopeServerState)reader.ReadUInt32();
            Times = new ServerStatusTimes(reader);

            //maintain backwards compatibility
            if (reader.BaseStream.Position <= reader.BaseStream.Length-8)
            {
                // Same length check as the stream constructor: a 28-byte buffer leaves
                // ReceivedBytes at 0, a 36-byte buffer fills it.
                ReceivedBytes = reader.ReadInt64();
            }
            reader.Close();
        }

        public byte[] ToAdsBuffer()
        {
            using (AdsStream stream = ToAdsStream())
            {
                return stream.GetBuffer();
            }
        }

        public AdsStream ToAdsStream()
        {
            // Version 0 gets 36 - 8 = 28 bytes with no ReceivedBytes; version 1 or later gets the
            // full 36.
            AdsStream stream = new AdsStream(StatusNotificationSample.BufferLength - ((ProtocollVersion==0)?8:0));

            AdsBinaryWriter writer = new AdsBinaryWriter(stream);

            writer.Write((uint)state);
            Times.Write(writer);
            if (ProtocollVersion >= 1)
            {
                writer.Write(ReceivedBytes);
            }

            return stream;
        }
    }
}
