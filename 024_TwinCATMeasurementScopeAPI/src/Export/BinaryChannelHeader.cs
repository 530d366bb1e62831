/*
 * Builds and writes the binary header block for one exported channel. The constructor copies the
 * channel name, the acquisition metadata and the interpreter scaling into fields, then computes
 * HeaderSize with GetSize. WriteHeader later emits those fields through a BinaryWriter. Both
 * methods test the same HeaderKonfig flags, so the fields they count and the fields they write
 * stay in step. HeaderSize matches the written bytes only when the writer uses the same encoding
 * that was passed to the constructor. SampleCount, DataSize and DataStartPosition are not set here
 * and are written as they stand when WriteHeader runs.
 */
namespace TwinCAT.Measurement.Scope.API.Export
{
    using System.IO;
    using System.Text;
    using TwinCAT.Measurement.Scope.API.Model;
    using TwinCAT.Scope2.Communications;
    using TwinCAT.Measurement.Scope.API;

    /// <summary>
    /// One instance per channel; BinaryFileHeader adds up their HeaderSize values and writes them
    /// in array order.
    /// </summary>
    internal class BinaryChannelHeader
    {
        /// <summary>
        /// Used only to count string bytes in GetSize; the writer's own encoding decides which
        /// bytes are actually written.
        /// </summary>
        private Encoding encoding;
        // misc
        internal long HeaderSize;//u64
        // Index 0
        // HeaderConfig.HeaderName
        internal int NameSize;// u32
        /// <summary>
        /// Name and the other char arrays store their length in the matching Size field as a
        /// character count, not a byte count, and with a multi-byte encoding the two differ.
        /// </summary>
        internal char[] Name;
        // Index 1
        internal int NetIdSize;// u32
        internal char[] NetId;
        // HeaderConfig.HeaderNetID
        // Index 2
        // HeaderConfig.HeaderPortnumber
        internal int Port;// u32
        // Index 3
        // HeaderConfig.HeaderSampleTime
        internal long Sampletime;// u64
        // Index 4
        // HeaderConfig.HeaderSymbolBased
        internal bool SymbolBased;// bool
        // Index 5
        // HeaderConfig.HeaderSymbolName
        internal int SymbolNameSize;// u32
        internal char[] symbolName;
        // Index 6
        // HeaderConfig.HeaderSymbolComment
        internal int SymbolCommentSize;// u32
        internal char[] SymbolComment;
        // Index 7
        // HeaderConfig.HeaderIndexGroup
        internal long IndexGroup;// u64
        // Index 8
        // HeaderConfig.HeaderIndexOffset
        internal long IndexOffset;// u64
        // Index 9
        // HeaderConfig.HeaderDataType
        internal int DataTypeSize;// u32
        internal char[] DataType;
        /// <summary>
        /// Numeric value of the data type enum, written right after the DataType text.
        /// </summary>
        internal int DataTypeId;// u32
        // Index 10
        // HeaderConfig.HeaderVariableSize
        internal int VariableSize;// u32
        // Index 11
        internal long SampleCount;// u64
        // Index 12
        internal long DataSize;// u64
        // Index 13
        internal long DataStartPosition;// u64
        // Index 14
        // HeaderConfig.HeaderScaleFactor
        internal double ScaleFactor;// f64
        // Index 15
        // HeaderConfig.HeaderOffset
        internal double Offset;// f64
        // Index 16
        // HeaderConfig.HeaderBitmask
        internal ulong BitMask;// u64
        // Index 17 type unit
        // HeaderConfig.HeaderUnit
        internal char[] Unit;
        internal int UnitSize;
        // Index 18
        // HeaderConfig.HeaderUnitScaleFactor
        internal double UnitScaleFactor;
        // Index 19
        // HeaderConfig.HeaderUnitOffset
        internal double UnitOffset;
        /// <summary>
        /// Flag set that chooses which optional fields GetSize counts and WriteHeader emits; it
        /// cannot change after construction.
        /// </summary>
        internal readonly HeaderKonfig Header;
        /// <summary>
        /// creates the header of a single channel
        /// </summary>
        /// <param name="name">the name of the channel</param>
        /// <param name="inter">the interpreter of the channel</param>
        /// <param name="encoding">Encoding used</param>
        /// <param name="config">config which fields should be exportetd</param>
        internal BinaryChannelHeader(string name, Model.AcquisitionInterpreter inter, Encoding encoding,
            HeaderKonfig config = HeaderKonfig.Name | HeaderKonfig.SymbolComment | HeaderKonfig.DataType | HeaderKonfig.SampleTime | HeaderKonfig.VariableSize |
                HeaderKonfig.SymbolBased | HeaderKonfig.IndexGroup | HeaderKonfig.IndexOffset | HeaderKonfig.SymbolName | HeaderKonfig.NetID |
                HeaderKonfig.Port | HeaderKonfig.Offset | HeaderKonfig.ScaleFactor | HeaderKonfig.BitMask
            )
        {
            this.encoding = encoding;
            Header = config;
            Name = name.ToCharArray();
            NameSize = name.Length;
            SetValues(inter.Acquisition);
            ScaleFactor = inter.ScaleFactor;
            Offset = inter.Offset;
            BitMask = inter.BitMask;
            // The unit text, scale and offset are always filled, but the default config has no
            // Unit, UnitScaleFactor or UnitOffset flag, so they are written only when the caller
            // asks for them.
            Unit = inter.ResultingUnit.ToString().ToCharArray();
            UnitSize = Unit.Length;
            UnitScaleFactor = inter.ResultingUnit.UnitScaleResult;
            UnitOffset = inter.ResultingUnit.UnitOffsetResult;
            // Must run last, because GetSize reads every char array set above, and a field set
            // afterwards would not be counted.
            HeaderSize = GetSize();
        }
        private void SetValues(Acquisition acq)
        {
            NetId = acq.AmsNetId.ToString().ToCharArray();
            NetIdSize = NetId.Length;
            // Port, SymbolBased, IndexGroup and IndexOffset exist only on AdsAcquisition; any
            // other acquisition type gets 0 or false here.
            Port = (acq as AdsAcquisition)?.TargetPort ?? 0;
            Sampletime = (long)acq.SampleTime;
            SymbolBased = (acq as AdsAcquisition)?.SymbolBased ?? false;
            // GetSymbolName never returns null, so symbolName is at worst an empty array.
            symbolName = GetSymbolName(acq).ToCharArray();
            SymbolNameSize = symbolName.Length;
            // maybe null comment
            if (acq.Comment != null)
            {
                SymbolComment = acq.Comment.ToCharArray();
            }
            else
            {
                // An empty array keeps GetSize and WriteHeader working, and the field then costs
                // only its 4-byte length prefix holding 0.
                SymbolComment = new char[0];
            }
            SymbolCommentSize = SymbolComment.Length;
            // IndexGroup and IndexOffset are widened into longs and written as 8 bytes each.
            IndexGroup = (acq as AdsAcquisition)?.IndexGroup ?? 0u;
            IndexOffset = (acq as AdsAcquisition)?.IndexOffset ?? 0u;
            // DataType holds the enum name as text, and DataTypeId holds its numeric value.
            DataType = acq.DataType.ToString().ToCharArray();
            DataTypeSize = DataType.Length;
            DataTypeId = (int)acq.DataType;
            VariableSize = (int)acq.VariableSize;
        }

        /// <summary>
        /// gets the symbol name of acquisition
        /// </summary>
        /// <param name="acq">the acquisition</param>
        /// <returns>the symbol name or an empty string</returns>
        protected string GetSymbolName(Acquisition acq)
        {
            // The first matching case wins, so the case order decides the result for an
            // acquisition that matches more than one type. A database acquisition supplies its
            // column name instead of a symbol name.
            switch (acq)
            {
                case IotFileAcquisition someFileAcquisition:
                    return someFileAcquisition.SymbolName ?? "";
                case MqttAcquisition mqttAcquisition:
                    return mqttAcquisition.SymbolName ?? "";
                case OpcAcquisition opcNodeAcquisition:
                    return opcNodeAcquisition.SymbolName ?? "";
                case DbAcquisition dbAcquisition:
                    return dbAcquisition.Column ?? "";
                case AdsAcquisition adsAcquisition:
                    return adsAcquisition.SymbolName ?? "";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// calculates the size of a single header in bytes
        /// </summary>
        /// <returns>the size of the header in bytes</returns>
        private long GetSize()
        {
            // 64 bit = 8 byte * n
            long size = 0;
            // Each string field costs its encoded byte count plus a 4-byte length prefix; with
            // UTF-8, the name "Ch1" adds 3 + 4 = 7 bytes.
            if ((Header & HeaderKonfig.Name) != 0)
            {
                size += encoding.GetByteCount(Name) + sizeof(int);
            }
            if ((Header & HeaderKonfig.NetID) != 0)
            {
                size += encoding.GetByteCount(NetId) + sizeof(int);
            }
            if ((Header & HeaderKonfig.Port) != 0)
            {
                size += sizeof(int);
            }
            if ((Header & HeaderKonfig.SampleTime) != 0)
            {
                size += sizeof(long);
            }
            // BinaryWriter writes a bool as one byte.
            if ((Header & HeaderKonfig.SymbolBased) != 0)
            {
                size += sizeof(byte);
            }
            if ((Header & HeaderKonfig.SymbolName) != 0)
            {
                size += encoding.GetByteCount(symbolName) + sizeof(int);
            }
            if ((Header & HeaderKonfig.SymbolComment) != 0)
            {
                size += encoding.GetByteCount(SymbolComment) + sizeof(int);
            }
            if ((Header & HeaderKonfig.IndexGroup) != 0)
            {
                size += sizeof(long);
            }            
            if ((Header & HeaderKonfig.IndexOffset) != 0)
            {
                size += sizeof(long);
            }
            // The text bytes plus two ints: the length prefix and DataTypeId.
            if ((Header & HeaderKonfig.DataType) != 0)
            {
                size += encoding.GetByteCount(DataType) + sizeof(int) + sizeof(int);
            }
            if ((Header & HeaderKonfig.VariableSize) != 0)
            {
                size += sizeof(int);
            }
            if ((Header & HeaderKonfig.Offset) != 0)
            {
                size += sizeof(double);
            }
            if ((Header & HeaderKonfig.ScaleFactor) != 0)
            {
                size += sizeof(double);
            }
            // BitMask is a ulong, written as 8 bytes.
            if ((Header & HeaderKonfig.BitMask) != 0)
            {
                size += 8;
            }
            if ((Header & HeaderKonfig.Unit) != 0)
            {
                size += encoding.GetByteCount(Unit) + sizeof(int);// type unit as string
            }
            if ((Header & HeaderKonfig.UnitScaleFactor) != 0)
            {
                size += sizeof(double);// type unit as double
            }
            if ((Header & HeaderKonfig.UnitOffset) != 0)
            {
                size += sizeof(double);
            }

            // These are the four longs that WriteHeader always writes: HeaderSize itself,
            // SampleCount, DataSize and DataStartPosition. With the default config the fixed-width
            // parts come to 113 bytes (81 from the flagged fields plus these 32). The encoded
            // Name, NetId, SymbolName, SymbolComment and DataType text is added on top.
            size += 4*8;
            return size;

        }
        /// <summary>
        /// writes the header to the stream
        /// </summary>
        /// <param name="writer">the binary writer for the underling stream</param>
        internal void WriteHeader(BinaryWriter writer)
        {
            // Write HeaderSize
            writer.Write(HeaderSize);


            // Name and Size
            if ((Header & HeaderKonfig.Name) != 0)
            {
                writer.Write(NameSize);
                // Writing a char array adds no length prefix of its own, so NameSize, written just
                // before it, is the only length marker a reader gets; the same holds for every
                // string field below.
                writer.Write(Name);
            }

            // Index 1
            // NetID and Size
            if ((Header & HeaderKonfig.NetID) != 0)
            {
                writer.Write(NetIdSize);
                writer.Write(NetId);
            }
            // Index 2
            // Port

            if ((Header & HeaderKonfig.Port) != 0)
            {
                writer.Write(Port);
            }

            // Index 3
            // SampleTime

            if ((Header & HeaderKonfig.SampleTime) != 0)
            {
                writer.Write(Sampletime);
            }
            // Index 4
            // SymbolBased
            if ((Header & HeaderKonfig.SymbolBased) != 0)
            {
                writer.Write(SymbolBased);
            }

            // Index 5
            // SymbolName and Size
            if ((Header & HeaderKonfig.SymbolName) != 0)
            {
                writer.Write(SymbolNameSize);
                writer.Write(symbolName);
            }


            // Index 6
            // symbolComment and Size
            if ((Header & HeaderKonfig.SymbolComment) != 0)
            {
                writer.Write(SymbolCommentSize);
                writer.Write(SymbolComment);
            }
            // Index 7
            // IndexGroup
            if ((Header & HeaderKonfig.IndexGroup) != 0)
            {
                writer.Write(IndexGroup);
            }
            // Index 8
            // IndexOffset
            if ((Header & HeaderKonfig.IndexOffset) != 0)
            {
                writer.Write(IndexOffset);
            }

            // Index 9
            // DataType and Size
            if ((Header & HeaderKonfig.DataType) != 0)
            {
                writer.Write(DataTypeSize);
                writer.Write(DataType);
                // The id follows the text, which matches the two ints counted for DataType in
                // GetSize.
                writer.Write(DataTypeId);
            }
            // Index 10
            // VariableSize
            if ((Header & HeaderKonfig.VariableSize) != 0)
            {
                writer.Write(VariableSize);
            }

            // Index 11
            // SampleCount
            writer.Write(SampleCount);

            // Index 12
            // DataSize
            writer.Write(DataSize);

            // Index 13
            // DataStartPosition
            
            writer.Write(DataStartPosition);
            // Index 14
            // Offset
            if ((Header & HeaderKonfig.Offset) != 0)
            {
                // Offset is written before ScaleFactor, so a reader must take them in this order.
                writer.Write(Offset);
            }
            // Index 15
            // ScaleFactor
            if ((Header & HeaderKonfig.ScaleFactor) != 0)
            {
                writer.Write(ScaleFactor);
            }
            // Index 16
            // Bitmask
            if ((Header & HeaderKonfig.BitMask) != 0)
            {
                writer.Write(BitMask);
            }
            // Index 17
            // type of the unit
            // currently dependant on string length, so when the type changed, there is a need to change the reader
            if ((Header & HeaderKonfig.Unit) != 0)
            {
                // A reader can find the end of the unit text only from UnitSize, which is a
                // character count, so it must decode with the same encoding.
                writer.Write(UnitSize);
                writer.Write(Unit);
            }
            // Index 18
            if ((Header & HeaderKonfig.UnitScaleFactor) != 0)
            {
                writer.Write(UnitScaleFactor);
            }
            // Index 19
            if ((Header & HeaderKonfig.UnitOffset) != 0)
            {
                writer.Write(UnitOffset);
            }

        }
    }
}
