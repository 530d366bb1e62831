/*
 * Serializes a snapshot of channel values taken at one timestamp into a three-part binary layout,
 * and parses that layout back. The buffer starts with the Int64 timestamp and an Int32 channel
 * count, followed by one handle, datatype and scalar entry per channel. Array and image payloads
 * follow as separate handle-tagged blocks, and optional per-channel timestamps close the buffer
 * after a -1 separator. Values, ChannelHandles and Timestamps are parallel arrays indexed by
 * channel position, and the parser maps each later block to a position through its handle.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using TwinCAT.Ads;
using TwinCAT.TypeSystem;

namespace TwinCAT.Scope2.Communications
{
    public class PickChannelValuesResponse
    {
		/// <summary>
		/// Set only by the constructor that takes timestamps. It makes ToAdsStream append the
		/// timestamp section and makes GetBufferSize reserve room for it. The buffer constructor
		/// leaves it false, so serializing a parsed response again writes no timestamps.
		/// </summary>
		bool _AddTimes;
        public object[] Values { get; set; }
        /// <summary>
        /// Per-channel timestamps, parallel to ChannelHandles. When parsing, any entry without a
        /// matching pair in the buffer stays 0.
        /// </summary>
        public long[] Timestamps { get; set; }
        /// <summary>
        /// Common timestamp of the whole response, always the first eight bytes of the buffer.
        /// </summary>
        public long TimeStamp;
        /// <summary>
        /// Position i matches Values[i] and Timestamps[i]. The parser finds a block's position
        /// through the first equal handle.
        /// </summary>
        public int[] ChannelHandles;
        /// <summary>
        /// Leaves Timestamps null and _AddTimes false, so serialization writes no timestamp
        /// section.
        /// </summary>
        public PickChannelValuesResponse(long timeStamp, int[] channelHandles, object[] values)
        {
            this.TimeStamp = timeStamp;
            this.ChannelHandles = channelHandles;
            this.Values = values;
        }

        /// <summary>
        /// Supplying timestamps turns on the trailing timestamp section.
        /// </summary>
        public PickChannelValuesResponse(long timeStamp, int[] channelHandles, object[] values, long[] timestamps): this(timeStamp, channelHandles, values)
        {
            Timestamps = timestamps;
			_AddTimes = true;
        }
        /// <summary>
        /// Reads the three sections in order. Each later loop ends when too few bytes remain or
        /// when it reads a handle that is not among ChannelHandles. That is how the -1 separator in
        /// front of the timestamps ends the block loop.
        /// </summary>
        public PickChannelValuesResponse(byte[] buffer)
        {
            using (AdsBinaryReader reader = new AdsBinaryReader(new AdsStream(buffer)))
            {
                this.TimeStamp = reader.ReadInt64();
                int amount = reader.ReadInt32();
                //each entry holds at least 4 bytes handle and 4 bytes datatype
                if (amount < 0 || amount > (reader.BaseStream.Length - reader.BaseStream.Position) / 8)
                {
                    // Example: a 28-byte buffer leaves 16 bytes after the 12-byte header, so a
                    // count above 2 is rejected before any array is allocated.
                    throw new EndOfStreamException();
                }

                // The three arrays share the length amount. Values that are never read stay null
                // and timestamps stay 0.
                this.Values = new object[amount];
                this.ChannelHandles = new int[amount];
                this.Timestamps = new long[amount];
                for (int i = 0; i < this.ChannelHandles.Length; i++)
                {
                    this.ChannelHandles[i] = reader.ReadInt32();
                    // The 32-bit datatype code decides how many bytes the scalar takes. VOID
                    // carries none and leaves Values[i] null.
                    Scope2DataType dataType = (Scope2DataType)reader.ReadUInt32();
                    switch (dataType)
                    {
                        case Scope2DataType.VOID:continue;
                        case Scope2DataType.BIT: this.Values[i] = reader.ReadBoolean(); continue;
                        case Scope2DataType.INT16: this.Values[i] = reader.ReadInt16(); continue;
                        case Scope2DataType.INT32: this.Values[i] = reader.ReadInt32(); continue;
                        case Scope2DataType.INT64: this.Values[i] = reader.ReadInt64(); continue;
                        case Scope2DataType.INT8: this.Values[i] = reader.ReadSByte(); continue;
                        case Scope2DataType.REAL32: this.Values[i] = reader.ReadSingle(); continue;
                        case Scope2DataType.REAL64: this.Values[i] = reader.ReadDouble(); continue;
                        case Scope2DataType.UINT16: this.Values[i] = reader.ReadUInt16(); continue;
                        case Scope2DataType.UINT32: this.Values[i] = reader.ReadUInt32(); continue;
                        case Scope2DataType.UINT64: this.Values[i] = reader.ReadUInt64(); continue;
                        case Scope2DataType.UINT8: this.Values[i] = reader.ReadByte(); continue;
                        // BIT_ARRAY_8 travels as one raw byte, the same as UINT8.
                        case Scope2DataType.BIT_ARRAY_8: this.Values[i] = reader.ReadByte(); continue;
                        case Scope2DataType.STRING_255: this.Values[i] = reader.ReadString(); continue;
                        // Other codes read a string when DataTypeConverter counts them as strings,
                        // and otherwise consume nothing and leave Values[i] null. The break only
                        // leaves the switch, so the loop goes on to the next channel.
                        default:
                            {
                                if (DataTypeConverter.IsString(dataType))
                                {
                                    this.Values[i] = reader.ReadString();
                                }
                                break;
                            }
                    }
                }

                // The strict comparison needs more than 8 bytes left, that is a handle, a header
                // word and at least one payload byte.
                while (reader.BaseStream.Position + 8 < reader.BaseStream.Length)
                {//minimum 4 bytes handle, 4 bytes datatype or 8 bytes long timestamp
                    int itemChannelHandle = reader.ReadInt32();
                    // Besides ending on foreign data, this also consumes the -1 separator that
                    // ToAdsStream writes before the timestamps, as long as no channel uses -1 as
                    // its handle.
                    if (!this.ChannelHandles.Contains(itemChannelHandle))
                    {//cannot process data from unknown channel
                        break;
                    }
                    // With duplicate handles, IndexOf returns the first position, so a block
                    // always lands on the earliest matching channel.
                    int index = Array.IndexOf(this.ChannelHandles, itemChannelHandle);
                    uint lengthInformation = reader.ReadUInt32(); //first byte datatype; remaining three bytes length
                    // The mask 4294967040 equals 0xFFFFFF00 and keeps the upper 24 bits. Example:
                    // header 0x00000305 splits into dataType 5 and size 3.
                    uint dataType = lengthInformation & 255;
                    uint size = (lengthInformation & 4294967040) >> 8;

                    // A non-zero count marks a typed array, which replaces any scalar already
                    // stored at that position. Datatypes outside the listed cases read no
                    // elements.
                    if (size > 0)
                    {//array
                        switch ((Scope2DataType)dataType)
                        {

                            case Scope2DataType.BIT:
                                // CheckedLength rejects a count that the remaining bytes cannot
                                // hold before the array is allocated. Each case below does this
                                // with its own element size.
                                bool[] vbool = new bool[CheckedLength(reader, size, 1)];
                                for (int c = 0; c < size; c++)
                                {
                                    vbool[c] = reader.ReadBoolean();
                                }
                                this.Values[index] = vbool;
                                break;

                            case Scope2DataType.INT16:
                                Int16[] vint16 = new Int16[CheckedLength(reader, size, 2)];
                                for (int c = 0; c < size; c++)
                                {
                                    vint16[c] = reader.ReadInt16();
                                }
                                this.Values[index] = vint16;
                                break;

                            case Scope2DataType.INT32:
                                Int32[] vint32 = new Int32[CheckedLength(reader, size, 4)];
                                for (int c = 0; c < size; c++)
                                {
                                    vint32[c] = reader.ReadInt32();
                                }
                                this.Values[index] = vint32;
                                break;

                            case Scope2DataType.INT64:
                                Int64[] vint64 = new Int64[CheckedLength(reader, size, 8)];
                                for (int c = 0; c < size; c++)
                                {
                                    vint64[c] = reader.ReadInt64();
                                }
                                this.Values[index] = vint64;
                                break;

                            case Scope2DataType.INT8:
                                SByte[] vint8 = new SByte[CheckedLength(reader, size, 1)];
                                for (int c = 0; c < size; c++)
                                {
                                    vint8[c] = reader.ReadSByte();
                                }
                                this.Values[index] = vint8;
                                break;

                            case Scope2DataType.REAL32:
                                float[] vfloat32 = new float[CheckedLength(reader, size, 4)];
                                for (int c = 0; c < size; c++)
                                {
                                    vfloat32[c] = reader.ReadSingle();
                                }
                                this.Values[index] = vfloat32;
                                break;

                            case Scope2DataType.REAL64:
                                double[] vdouble = new double[CheckedLength(reader, size, 8)];
                                for (int c = 0; c < size; c++)
                                {
                                    vdouble[c] = reader.ReadDouble();
                                }
                                this.Values[index] = vdouble;
                                break;

                            case Scope2DataType.UINT16:
                                UInt16[] vuint16 = new UInt16[CheckedLength(reader, size, 2)];
                                for (int c = 0; c < size; c++)
                                {
                                    vuint16[c] = reader.ReadUInt16();
                                }
                                this.Values[index] = vuint16;
                                break;

                            case Scope2DataType.UINT32:
                                UInt32[] vuint32 = new UInt32[CheckedLength(reader, size, 4)];
                                for (int c = 0; c < size; c++)
                                {
                                    vuint32[c] = reader.ReadUInt32();
                                }
                                this.Values[index] = vuint32;
                                break;

                            case Scope2DataType.UINT64:
                                UInt64[] vuint64 = new UInt64[CheckedLength(reader, size, 8)];
                                for (int c = 0; c < size; c++)
                                {
                                    vuint64[c] = reader.ReadUInt64();
                                }
                                this.Values[index] = vuint64;
                                break;

                            case Scope2DataType.UINT8:
                                byte[] vbyte = new byte[CheckedLength(reader, size, 1)];
                                for (int c = 0; c < size; c++)
                                {
                                    vbyte[c] = reader.ReadByte();
                                }
                                this.Values[index] = vbyte;
                                break;
                        }
                    }
                    else
                    {
                        // With size zero, only an image reads anything further, using the
                        // byteImageSampleOperations encoding. Any other type reads nothing after
                        // the header.
                        if ((Scope2DataType)dataType == Scope2DataType.IMAGE)
                        {
                            this.Values[index] = new byteImageSampleOperations().Read(reader);
                        }
                    }
                    
                    }

                //left over bytes -> timestamps
                while (reader.BaseStream.Position + 8 + 4 <= reader.BaseStream.Length)
                {
                    //each timestamp entry: 4 byte handle, 8 byte timestamp
                    int handle = reader.ReadInt32();
                    // Each pair needs 12 bytes. An unknown handle stops the reading and leaves the
                    // remaining Timestamps entries at 0.
                    if (this.ChannelHandles.Contains(handle))
                    {
                        int index = Array.IndexOf(this.ChannelHandles, handle);
                        // Duplicate handles again resolve to the first position, so a later pair
                        // overwrites an earlier one.
                        this.Timestamps[index] = (long)reader.ReadInt64();
                    }
                    else
                    {
                        break;
                    }
                }
            }
        }
        /// <summary>
        /// Throws EndOfStreamException when size elements of elementSize bytes exceed the unread
        /// bytes. Dividing the remainder avoids overflowing a multiplication. Example: size 10 with
        /// 4-byte elements and 20 bytes left compares 10 &gt; 5 and throws.
        /// </summary>
        private static uint CheckedLength(BinaryReader reader, uint size, int elementSize)
        {
            long remaining = reader.BaseStream.Length - reader.BaseStream.Position;
            if (size > remaining / elementSize)
            {
                throw new EndOfStreamException();
            }
            return size;
        }
        /// <summary>
        /// Builds the stream and returns its buffer. The stream is disposed only after GetBuffer
        /// has been taken.
        /// </summary>
        public byte[] ToAdsBuffer()
        {
            using (AdsStream stream = this.ToAdsStream())
            {
                return stream.GetBuffer();
            }
        }

        public AdsStream ToAdsStream()
        {
            // Starts from the fixed estimate and adds the variable-length array and image blocks
            // below. Scalars and strings add nothing beyond the 16 bytes per channel that
            // GetBufferSize already counts.
            int size = this.GetBufferSize();
            for (int i = 0; i < this.ChannelHandles.Length; i++)
            {
                // A null value (VOID or unsupported channel) adds nothing to the estimate.
                if (Values[i] == null) continue;
                Type vType = Values[i].GetType();
                if (vType.IsArray)
                {
                    // Each block has a UInt32 datatype/count word and a UInt32 handle, 8 bytes
                    // together, before its elements. Example: an Int32[3] adds 8 + 3 * 4 = 20, so
                    // one such channel without timestamps totals 12 + 16 + 20 = 48.
                    size = size + Marshal.SizeOf(typeof(UInt32));
                    size = size + Marshal.SizeOf(typeof(UInt32)); //handle

                    Type eType = vType.GetElementType();
                    // The element type, not the array type, decides the datatype code and the
                    // element size.
                    Scope2DataType dataType = DataTypeConverter.TypeToScope2Datatype(eType);
                    switch (dataType)
                    {
                        case Scope2DataType.BIT:
                            size = size + ((Boolean[])Values[i]).Length;
                            break;
                        case Scope2DataType.INT16:
                            size = size + ((Int16[])Values[i]).Length * Marshal.SizeOf(typeof(Int16));
                            break;
                        case Scope2DataType.INT32:
                            size = size + ((Int32[])Values[i]).Length * Marshal.SizeOf(typeof(Int32));
                            break;
                        case Scope2DataType.INT64:
                            size = size + ((Int64[])Values[i]).Length * Marshal.SizeOf(typeof(Int64));
                            break;
                        case Scope2DataType.INT8:
                            size = size + ((SByte[])Values[i]).Length;
                            break;
                        case Scope2DataType.REAL32:
                            size = size + ((Single[])Values[i]).Length * Marshal.SizeOf(typeof(Single));
                            break;
                        case Scope2DataType.REAL64:
                            size = size + ((Double[])Values[i]).Length * Marshal.SizeOf(typeof(Double));
                            break;
                        case Scope2DataType.UINT16:
                            size = size + ((UInt16[])Values[i]).Length * Marshal.SizeOf(typeof(UInt16));
                            break;
                        case Scope2DataType.UINT32:
                            size = size + ((UInt32[])Values[i]).Length * Marshal.SizeOf(typeof(UInt32));
                            break;
                        case Scope2DataType.UINT64:
                            size = size + ((UInt64[])Values[i]).Length * Marshal.SizeOf(typeof(UInt64));
                            break;
                        case Scope2DataType.UINT8:
                            size = size + ((Byte[])Values[i]).Length;
                            break;
                    }
                }
                else
                {
                    // Images add their own byte size as reported by GetByteSize.
                    if (vType == typeof(ByteImage))
                    {
                        ByteImage image = Values[i] as ByteImage;
                        size = size + image.GetByteSize();
                    }
                }
            }

            AdsStream stream = new AdsStream(size);
            AdsBinaryWriter writer = new AdsBinaryWriter(stream);

            // Section one: timestamp, count, then each channel's handle, datatype code and scalar
            // payload, in the order the buffer constructor reads them.
            writer.Write(this.TimeStamp);
            writer.Write(this.ChannelHandles.Length);
            for (int i = 0; i < this.ChannelHandles.Length; i++)
            {
                writer.Write(this.ChannelHandles[i]);
                // The null-conditional operator passes a null value to TypeToScope2Datatype as a
                // null type instead of throwing here.
                Scope2DataType dataType = DataTypeConverter.TypeToScope2Datatype(this.Values[i]?.GetType());
                writer.Write((UInt32)dataType);
                switch (dataType)
                {
                    case Scope2DataType.VOID: continue;
                    case Scope2DataType.BIT: writer.Write((bool)this.Values[i]); continue;
                    case Scope2DataType.INT16: writer.Write((Int16)this.Values[i]); continue;
                    case Scope2DataType.INT32: writer.Write((Int32)this.Values[i]); continue;
                    case Scope2DataType.INT64: writer.Write((Int64)this.Values[i]); continue;
                    case Scope2DataType.INT8: writer.Write((SByte)this.Values[i]); continue;
                    case Scope2DataType.REAL32: writer.Write((Single)this.Values[i]); continue;
                    case Scope2DataType.REAL64: writer.Write((Double)this.Values[i]); continue;
                    case Scope2DataType.UINT16: writer.Write((UInt16)this.Values[i]); continue;
                    case Scope2DataType.UINT32: writer.Write((UInt32)this.Values[i]); continue;
                    case Scope2DataType.UINT64: writer.Write((UInt64)this.Values[i]); continue;
                    case Scope2DataType.UINT8: writer.Write((Byte)this.Values[i]); continue;
                    // BIT_ARRAY_8 writes one raw byte, matching the single ReadByte used when
                    // parsing.
                    case Scope2DataType.BIT_ARRAY_8: writer.Write((Byte)this.Values[i]); continue;
                    case Scope2DataType.STRING_255: writer.Write((string)this.Values[i]); continue;
                    default:
                        {
                            if (DataTypeConverter.IsString(dataType))
                            {
                                writer.Write((string)this.Values[i]);
                            }
                            break;
                        }
                }
            }

            // Section two: each array or ByteImage value gets a handle-tagged block. Null and
            // scalar values get none, so the reader's block loop sees only these.
            for (int i = 0; i < this.ChannelHandles.Length; i++)
            {
                if (Values[i] != null)
                {
                    Type vType = Values[i].GetType();
                    if (vType.IsArray)
                    {
                        writer.Write(this.ChannelHandles[i]);
                        Type eType = vType.GetElementType();
                        Scope2DataType dataType = DataTypeConverter.TypeToScope2Datatype(eType);

                        // The header word packs the datatype into the low byte and the element
                        // count above it, the inverse of the reader's mask and shift. Example: an
                        // Int16[5] gives the code plus (5 << 8), which is the code plus 1280.
                        uint wHeader = (uint)dataType;
                        switch (dataType)
                        {
                            case Scope2DataType.BIT:
                                wHeader = wHeader + (uint)(((Boolean[])Values[i]).Length << 8);
                                writer.Write(wHeader);
                                foreach (bool o in (Boolean[])Values[i]) { writer.Write(o); }
                                break;

                            case Scope2DataType.INT16:
                                wHeader = wHeader + (uint)(((Int16[])Values[i]).Length << 8);
                                writer.Write(wHeader);
                                foreach (Int16 o in (Int16[])Values[i]) { writer.Write(o); }
                                break;

                            case Scope2DataType.INT32:
                                wHeader = wHeader + (uint)(((Int32[])Values[i]).Length << 8);
                                writer.Write(wHeader);
                                foreach (Int32 o in (Int32[])Values[i]) { writer.Write(o); }
                                break;

                            case Scope2DataType.INT64:
                                wHeader = wHeader + (uint)(((Int64[])Values[i]).Length << 8);
                                writer.Write(wHeader);
                                foreach (Int64 o in (Int64[])Values[i]) { writer.Write(o); }
                                break;

                            case Scope2DataType.INT8:
                                wHeader = wHeader + (uint)(((SByte[])Values[i]).Length << 8);
                                writer.Write(wHeader);
                                foreach (SByte o in (SByte[])Values[i]) { writer.Write(o); }
                                break;

                            case Scope2DataType.REAL32:
                                wHeader = wHeader + (uint)(((Single[])Values[i]).Length << 8);
                                writer.Write(wHeader);
                                foreach (Single o in (Single[])Values[i]) { writer.Write(o); }
                                break;

                            case Scope2DataType.REAL64:
                                wHeader = wHeader + (uint)(((Double[])Values[i]).Length << 8);
                                writer.Write(wHeader);
                                foreach (double o in (Double[])Values[i]) { writer.Write(o); }
                                break;

                            case Scope2DataType.UINT16:
                                wHeader = wHeader + (uint)(((UInt16[])Values[i]).Length << 8);
                                writer.Write(wHeader);
                                foreach (UInt16 o in (UInt16[])Values[i]) { writer.Write(o); }
                                break;

                            case Scope2DataType.UINT32:
                                wHeader = wHeader + (uint)(((UInt32[])Values[i]).Length << 8);
                                writer.Write(wHeader);
                                foreach (UInt32 o in (UInt32[])Values[i]) { writer.Write(o); }
                                break;

                            case Scope2DataType.UINT64:
                                wHeader = wHeader + (uint)(((UInt64[])Values[i]).Length << 8);
                                writer.Write(wHeader);
                                foreach (UInt64 o in (UInt64[])Values[i]) { writer.Write(o); }
                                break;

                            case Scope2DataType.UINT8:
                                wHeader = wHeader + (uint)(((Byte[])Values[i]).Length << 8);
                                writer.Write(wHeader);
                                foreach (byte o in (Byte[])Values[i]) { writer.Write(o); }
                                break;
                        }   
                    }
                    else
                    {
                        // An image block carries the datatype without count bits, so the reader
                        // sees size zero and takes its image branch.
                        if (vType == typeof(ByteImage))
                        {
                            ByteImage image = Values[i] as ByteImage;
                            if (image != null)
                            {
                                byteImageSampleOperations op = new byteImageSampleOperations();
                                writer.Write(this.ChannelHandles[i]);
                                writer.Write((uint)(DataTypeConverter.TypeToScope2Datatype(vType)));
                                op.Write(writer, image);

                            }
                        }
                    }
                }
            }

            // Section three: a -1 handle as separator, then a handle and an Int64 timestamp for
            // each channel.
            if (this._AddTimes)
            {
                //create timestamp separator
                writer.Write((Int32)(-1));
                for (int i = 0; i < this.ChannelHandles.Length; i++)
                {
                    // Channels beyond the length of Timestamps get no pair, and the reader leaves
                    // them at 0.
                    if (this.Timestamps.Length > i)
                    {
                        writer.Write(this.ChannelHandles[i]);
                        writer.Write(this.Timestamps[i]);
                    }
                }
            }



            return stream;
        }
        /// <summary>
        /// Fixed estimate: 12 header bytes and 16 per channel, plus 4 for the separator and 12 per
        /// channel when timestamps are added. Example: 3 channels give 60 bytes, or 60 + 4 + 36 =
        /// 100 with timestamps.
        /// </summary>
        public int GetBufferSize()
        {
            if (this._AddTimes)
            {
                return 8 + 4 + (this.ChannelHandles == null ? 0 : this.ChannelHandles.Length) * 16 + //values
                        4 + this.ChannelHandles.Length * 12; //timestamps: separator 4 bytes, 4 bytes channel handle, 8 bytes timestamp-> 12 byte per channel
            }
            return 8 + 4 + (this.ChannelHandles == null ? 0 : this.ChannelHandles.Length) * 16 ; 
        }
    }
}
