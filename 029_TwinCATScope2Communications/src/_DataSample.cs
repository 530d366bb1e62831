/*
 * Four small message types, each mapping to a fixed binary layout read with AdsBinaryReader. The
 * first three also write themselves back with AdsBinaryWriter. Each of those three has a stream
 * constructor that holds the field order, and a byte-array constructor that wraps the array in an
 * AdsStream and delegates to it. Their ToAdsBuffer allocates a stream of exactly BufferSize bytes
 * and fills it through ToAdsStream. AdditionalRecordOutput also keeps a static handle counter
 * shared by all its instances. AmsRouterStatus is only read, from a stream.
 */
using System;
using System.IO;
using TwinCAT.Ads;

namespace TwinCAT.Scope2.Communications
{
    public class AdditionalRecordOutput
    {
        /// <summary>
        /// Static, so it is shared by every instance in the process; the code only ever increments
        /// it or raises it to a larger value.
        /// </summary>
        static uint HandleCount;
        uint handle;
        public uint Handle
        {
            get
            {
                return handle;
            }
        }
        public long StartTime;
        public long RecordLength;
        public long StopTime;
        public bool StopRecording;

        public AdditionalRecordOutput(long startTime, long recordLength, long stopTime)
        {
            // Pre-increments, so the first handle issued in a process is 1.
            this.handle = ++AdditionalRecordOutput.HandleCount;
            this.StartTime = startTime;
            this.RecordLength = recordLength;
            this.StopTime = stopTime;
        }

        public AdditionalRecordOutput()
        {
            // uint.MaxValue marks a record without an assigned handle, and this constructor leaves
            // the counter untouched.
            this.handle = uint.MaxValue;
            this.StartTime = 0;
            this.RecordLength = 0;
            this.StopTime = 0;
        }
        public AdditionalRecordOutput(AdsStream stream)
        {
            AdsStream sourceStream = stream;
            if (sourceStream != null)
            {
                AdsBinaryReader reader;

                reader = new AdsBinaryReader(sourceStream);


                this.handle = reader.ReadUInt32();
                this.StartTime = reader.ReadInt64();
                this.RecordLength = reader.ReadInt64();
                this.StopTime = reader.ReadInt64();

                // Raises the counter to any handle read from the stream except the uint.MaxValue
                // marker, so later new handles come after it. For example, reading handle 7 while
                // the counter is 3 makes the next new handle 8.
                if (this.Handle != uint.MaxValue)
                    if (AdditionalRecordOutput.HandleCount < this.Handle)
                        AdditionalRecordOutput.HandleCount = this.Handle;


            }
            else
                throw new ArgumentNullException("stream");
        }
        public AdditionalRecordOutput(byte[] buffer)
            : this(new AdsStream(buffer))
        {
        }


        /// <summary>
        /// 4 + 3 × 8 = 28 bytes, in the order handle, StartTime, RecordLength, StopTime.
        /// StopRecording is not part of the layout.
        /// </summary>
        public const int BufferSize = sizeof(uint) + sizeof(long) * 3;
        public byte[] ToAdsBuffer()
        {
            using (AdsStream stream = new AdsStream(AdditionalRecordOutput.BufferSize))
            {
                this.ToAdsStream(stream);
                // GetBuffer hands back the stream's array, which stays usable after the using
                // block disposes the stream.
                return ((MemoryStream)stream).GetBuffer();
            }
        }
        /// <summary>
        /// Writes at the stream's current position, so several records can be appended one after
        /// another to one stream.
        /// </summary>
        public void ToAdsStream(AdsStream stream)
        {
            BinaryWriter writer = new AdsBinaryWriter(stream);
            writer.Write((uint)this.handle);
            writer.Write((long)this.StartTime);
            writer.Write((long)this.RecordLength);
            writer.Write((long)this.StopTime);
        }

    }

    /// <summary>
    /// 8-byte record: OldPort, then NewPort, both 32-bit.
    /// </summary>
    public class ReconnectClientData
    {

        int oldPort;
        public int OldPort
        {
            get
            {
                return this.oldPort;
            }
        }

        int newPort;
        public int NewPort
        {
            get
            {
                return this.newPort;
            }
        }


        public ReconnectClientData(int oldPort, int newPort)
        {
            this.oldPort = oldPort;
            this.newPort = newPort;
        }
        public ReconnectClientData(AdsStream stream)
        {
            AdsStream sourceStream = stream;
            if (sourceStream != null)
            {
                AdsBinaryReader reader;

                reader = new AdsBinaryReader(sourceStream);


                this.oldPort = reader.ReadInt32();
                this.newPort = reader.ReadInt32();

            }
            else
                throw new ArgumentNullException("stream");
        }
        public ReconnectClientData(byte[] buffer)
            : this(new AdsStream(buffer))
        {
        }

        /// <summary>
        /// Two 32-bit ints, matching the two reads in the stream constructor.
        /// </summary>
        public const int BufferSize = sizeof(int) * 2;
        public byte[] ToAdsBuffer()
        {
            using (AdsStream stream = new AdsStream(ReconnectClientData.BufferSize))
            {
                this.ToAdsStream(stream);
                return ((MemoryStream)stream).GetBuffer();
            }
        }
        public void ToAdsStream(AdsStream stream)
        {
            BinaryWriter writer = new AdsBinaryWriter(stream);
            writer.Write((int)this.OldPort);
            writer.Write((int)this.NewPort);
        }
    }



    /// <summary>
    /// 12-byte record: a 64-bit check time followed by a 32-bit maximum count of missing cycles.
    /// </summary>
    public class ClientLiveCycleData
    {
        long checkTime;
        public long CheckTime
        {
            get
            {
                return this.checkTime;
            }
        }

        int maxMissingCycles;
        public int MaxMissingCycles
        {
            get
            {
                return this.maxMissingCycles;
            }
        }

        public ClientLiveCycleData(long checkTime, int maxMissing)
        {
            this.checkTime = checkTime;
            this.maxMissingCycles = maxMissing;
        }
        public ClientLiveCycleData(AdsStream stream)
        {
            AdsStream sourceStream = stream;
            if (sourceStream != null)
            {
                AdsBinaryReader reader;

                reader = new AdsBinaryReader(sourceStream);


                this.checkTime = reader.ReadInt64();
                this.maxMissingCycles = reader.ReadInt32();

            }
            else
                throw new ArgumentNullException("stream");
        }
        public ClientLiveCycleData(byte[] buffer)
            : this(new AdsStream(buffer))
        {
        }

        public const int BufferSize = sizeof(long) + sizeof(int);
        public byte[] ToAdsBuffer()
        {
            using (AdsStream stream = new AdsStream(ClientLiveCycleData.BufferSize))
            {
                this.ToAdsStream(stream);
                return ((MemoryStream)stream).GetBuffer();
            }
        }
        public void ToAdsStream(AdsStream stream)
        {
            BinaryWriter writer = new AdsBinaryWriter(stream);
            writer.Write((long)this.checkTime);
            writer.Write((int)this.maxMissingCycles);
        }
    }


    /// <summary>
    /// Snapshot parsed from a stream only; the type has no writer or buffer size.
    /// </summary>
    public class AmsRouterStatus
    {
        public UInt32 TotalMemory;
        public UInt32 UsedMemory;
        public int PortCount;
        public int DriverCount;
        public int TransportCount;

        public AmsRouterStatus(AdsStream stream)
        {

            AdsBinaryReader reader = new AdsBinaryReader(stream);

            this.TotalMemory = reader.ReadUInt32();
            this.UsedMemory = reader.ReadUInt32();
            this.PortCount = reader.ReadInt32();
            this.DriverCount = reader.ReadInt32();
            this.TransportCount = reader.ReadInt32();

            // These three values are read only to move the stream past the end of the 32-byte
            // record of eight 32-bit fields, and are then discarded.
            int dummy1 = reader.ReadInt32();
            int dummy2 = reader.ReadInt32();
            int dummy3 = reader.ReadInt32();


        }
    }
}
